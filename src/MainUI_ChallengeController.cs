/*
 * Lists the challenges from ChallengeManager in pooled UIChallengeEntry rows, rebuilt when the
 * menu activates and when it regains focus. Tapping a cleared entry posts challenge/reward. A
 * successful result merges the reward, marks the challenge completed, and redraws the user info
 * and the list.
 */
using System.Collections;
using Models;
using UnityEngine;

/// <summary>
/// The challenge menu: one UIChallengeEntry per challenge whose reward is not received; a tapped
/// cleared challenge gives its reward through challenge/reward.
/// </summary>
[RequireComponent(typeof(APIGenericController))]
public class MainUI_ChallengeController : AUIMenuEventListener
{
	public UIChallengeEntry EntryPrefab;

	public Transform EntryHolder;

	private APIGenericController apiController;

	private PoolSystem<UIChallengeEntry> entryPool = new PoolSystem<UIChallengeEntry>();

	/// <summary>
	/// Non-zero while a reward request runs: it blocks further taps and tells OnReceivedApiResult
	/// which challenge to mark completed.
	/// </summary>
	private int targetChallengeID;

	public override Coroutine Initialize()
	{
		apiController = GetComponent<APIGenericController>();
		entryPool.GeneratePoolFromPrefab(EntryPrefab, 0, EntryHolder);
		return null;
	}

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		// Runs before Refresh, so the list is built after any weekly reset.
		MonoSingleton<ChallengeManager>.GetInstance.CheckWeeklyReset();
		Refresh();
	}

	/// <summary>
	/// Back from a menu opened over the list (a follow in the friend menu) redraws the counts.
	/// </summary>
	public override void OnGainFocus()
	{
		base.OnGainFocus();
		Refresh();
	}

	private void Refresh()
	{
		entryPool.DeactivateAll();
		foreach (MasterData_Challenge challenge in MonoSingleton<ChallengeManager>.GetInstance.GetChallengeList())
		{
			UIChallengeEntry entry = entryPool.Get();
			entry.gameObject.SetActive(true);
			entry.Initialize(challenge);
			// Pooled entries are reused across refreshes; removing the handler first keeps one
			// subscription per entry, so a tap sends one request.
			entry.OnTapEntry -= OnTap_Entry;
			entry.OnTapEntry += OnTap_Entry;
		}
	}

	private void OnTap_Entry(UIEntry<MasterData_Challenge> entry)
	{
		if (targetChallengeID == 0 && ((UIChallengeEntry)entry).IsCleared)
		{
			StartCoroutine(Reward_IE(entry.Model.challenge_id));
		}
	}

	private IEnumerator Reward_IE(int challengeID)
	{
		targetChallengeID = challengeID;
		// Subscribed only for this request and removed after it, so results of other requests
		// through the same controller are not taken as rewards.
		apiController.OnReceivedApiResult += OnReceivedApiResult;
		Hashtable data = new Hashtable();
		data.Add("challenge_id", challengeID);
		yield return apiController.LaunchRequest("challenge/reward", data, true);
		apiController.OnReceivedApiResult -= OnReceivedApiResult;
		targetChallengeID = 0;
	}

	private void OnReceivedApiResult(ApiConstants.RequestErrors errorCode, Hashtable data)
	{
		if (errorCode == ApiConstants.RequestErrors.NO_ERROR)
		{
			MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeRewardData(data);
			MonoSingleton<ChallengeManager>.GetInstance.SetChallengeCompleted(targetChallengeID);
			MainUI_UserInfoController.Refresh();
			Refresh();
		}
	}
}
