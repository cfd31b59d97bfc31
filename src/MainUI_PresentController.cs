using System.Collections;
using Models;
using UnityEngine;

/// <summary>
/// The present box: one UIPresentEntry per present of the box. A tapped present is taken through
/// present/receive; what it gave is merged and the box the server sends back is listed again.
/// </summary>
[RequireComponent(typeof(APIGenericController))]
public class MainUI_PresentController : AUIMenuEventListener
{
	public UIPresentEntry EntryPrefab;

	public Transform EntryHolder;

	private APIGenericController apiController;

	private PoolSystem<UIPresentEntry> entryPool = new PoolSystem<UIPresentEntry>();

	public bool IsInProcess { get; private set; }

	public override Coroutine Initialize()
	{
		apiController = GetComponent<APIGenericController>();
		entryPool.GeneratePoolFromPrefab(EntryPrefab, 0, EntryHolder);
		return null;
	}

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		Refresh();
	}

	private void Refresh()
	{
		entryPool.DeactivateAll();
		foreach (UserPresentModel present in MonoSingleton<WebModelData>.GetInstance.UserInfos.present.list)
		{
			UIPresentEntry entry = entryPool.Get();
			entry.gameObject.SetActive(true);
			entry.Initialize(present);
			// A pooled entry is reused, so its handler is removed before it is added again.
			entry.OnTapEntry -= OnTap_Entry;
			entry.OnTapEntry += OnTap_Entry;
		}
	}

	private void OnTap_Entry(UIEntry<UserPresentModel> entry)
	{
		if (!IsInProcess)
		{
			StartCoroutine(Receive_IE(entry.Model));
		}
	}

	private IEnumerator Receive_IE(UserPresentModel present)
	{
		IsInProcess = true;
		apiController.OnReceivedApiResult += OnReceivedApiResult;
		Hashtable data = new Hashtable();
		data.Add("id", present.id);
		yield return apiController.LaunchRequest("present/receive", data, true);
		apiController.OnReceivedApiResult -= OnReceivedApiResult;
		IsInProcess = false;
	}

	private void OnReceivedApiResult(ApiConstants.RequestErrors errorCode, Hashtable data)
	{
		if (errorCode == ApiConstants.RequestErrors.NO_ERROR)
		{
			MonoSingleton<WebModelData>.GetInstance.UserInfos.MergePresentData(data);
			MonoSingleton<WebModelData>.GetInstance.UserInfos.ReplacePresentsFromHashtable(data);
			MainUI_UserInfoController.Refresh();
			Refresh();
		}
	}
}
