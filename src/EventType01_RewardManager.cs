/*
 * Lists the challenges of the selected event and claims their rewards. CreateChallenge runs as a
 * coroutine: it splits the challenges into incomplete and completed lists, fills one pool for
 * each, and updates the progress text and gauge. Tapping a cleared challenge opens a reward dialog
 * whose confirm starts GetChallengeReward_IE. A successful result merges the rewards, marks the
 * challenge completed and builds the list again. TargetChallenge holds the challenge between the
 * tap and the result.
 */
using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

public class EventType01_RewardManager : EventRewardBase
{
	public enum eRewardInfoType
	{
		Mission,
		Ranking,
		Num
	}

	public EventUIChallengeEntry ChallengeEntryPrefab;

	public EventUIChallengeEntry CompletedChallengeEntryPrefab;

	public EventUI_ChallengeDetailsController DetailsController;

	public Transform missionEntryHolder;

	public Text _challenge_num_txt;

	public UIGauge _gauge;

	public APIGenericController APIController;

	public GameObject[] viewr;

	public Text[] no_itme_text;

	/// <summary>
	/// Set once the pools exist, so they are built only for the first non-null challenge list.
	/// </summary>
	private bool m_Initialize;

	private PoolSystem<EventUIChallengeEntry> missionEntryPool = new PoolSystem<EventUIChallengeEntry>();

	private PoolSystem<EventUIChallengeEntry> missionCompletedEntryPool = new PoolSystem<EventUIChallengeEntry>();

	/// <summary>
	/// Cleared challenge whose reward dialog is open; read by OnTap_GetReward and by a successful
	/// result, which then clears it.
	/// </summary>
	private UserChallengeCleared TargetChallenge;

	private int m_MaxChallengeNum;

	private int m_CompleteChallengeNum;

	private bool isRefreshing;

	public override void Initialize()
	{
		base.Initialize();
	}

	private void InitList(int count)
	{
		MonoSingleton<EventManager>.GetInstance.SetTextFont(base.gameObject);
		// Both pools get the full challenge count, since any challenge may end up in either list.
		missionEntryPool.GeneratePoolFromPrefab(ChallengeEntryPrefab, count, missionEntryHolder);
		missionCompletedEntryPool.GeneratePoolFromPrefab(CompletedChallengeEntryPrefab, count, missionEntryHolder);
		m_Initialize = true;
	}

	public override void Create()
	{
		Refresh(MonoSingleton<EventManager>.GetInstance.NowSelectEventID, eRewardInfoType.Mission);
	}

	private Coroutine Refresh(int event_id, eRewardInfoType type)
	{
		// Returns null without starting anything when isRefreshing is set.
		if (!isRefreshing)
		{
			return StartCoroutine(CreateChallenge(event_id, type));
		}
		return null;
	}

	private IEnumerator CreateChallenge(int event_id, eRewardInfoType type)
	{
		List<MasterData_Challenge> chlList = MonoSingleton<WebModelData>.GetInstance.MasterData.Challenges.GetEventChallengeList(event_id);
		int entryCount = 0;
		// Counts start at zero, so a null list leads RefreshChallengeNum to clear the count text.
		m_MaxChallengeNum = (m_CompleteChallengeNum = 0);
		if (chlList != null)
		{
			if (!m_Initialize)
			{
				InitList(chlList.Count);
			}
			List<MasterData_Challenge> NonCompletechallenges = new List<MasterData_Challenge>();
			List<MasterData_Challenge> Completechallenges = new List<MasterData_Challenge>();
			missionEntryPool.DeactivateAll();
			missionCompletedEntryPool.DeactivateAll();
			// Waits one frame after deactivating the pools before filling them again.
			yield return null;
			m_MaxChallengeNum = chlList.Count;
			for (int i = 0; i < chlList.Count; i++)
			{
				if (chlList[i].IsCompleted)
				{
					Completechallenges.Add(chlList[i]);
				}
				else
				{
					NonCompletechallenges.Add(chlList[i]);
				}
			}
			NonCompletechallenges.Sort((MasterData_Challenge a, MasterData_Challenge b) => a.sort - b.sort);
			Completechallenges.Sort((MasterData_Challenge a, MasterData_Challenge b) => a.sort - b.sort);
			m_CompleteChallengeNum = Completechallenges.Count;
			// Incomplete challenges are placed first and get the tap handler; completed ones
			// follow without it.
			for (int j = 0; j < NonCompletechallenges.Count; j++)
			{
				EventUIChallengeEntry entry = missionEntryPool.Get();
				entry.Initialize(NonCompletechallenges[j]);
				entry.OnTapEntry -= OnTap_Entry;
				entry.OnTapEntry += OnTap_Entry;
				entryCount++;
				entry.gameObject.SetActive(value: true);
			}
			for (int k = 0; k < Completechallenges.Count; k++)
			{
				EventUIChallengeEntry completedEntry = missionCompletedEntryPool.Get();
				completedEntry.Initialize(Completechallenges[k]);
				entryCount++;
				completedEntry.gameObject.SetActive(value: true);
			}
		}
		// Index 0 is shown for Mission and index 1 for Ranking; the empty-list texts show when no
		// entry was placed.
		viewr[0].SetActive(type == eRewardInfoType.Mission);
		viewr[1].SetActive(type == eRewardInfoType.Ranking);
		no_itme_text[0].gameObject.SetActive(entryCount <= 0);
		no_itme_text[1].gameObject.SetActive(entryCount <= 0);
		RefreshChallengeNum();
	}

	private IEnumerator HideView(UITweener viewTweener)
	{
		// Hides an active view by playing its tween backwards and deactivating it after the
		// tween's duration; an inactive view is left alone.
		if (viewTweener.gameObject.activeSelf)
		{
			viewTweener.PlayReverse();
			yield return new WaitForSeconds(viewTweener.duration);
			viewTweener.gameObject.SetActive(value: false);
		}
	}

	private void RefreshChallengeNum()
	{
		// With a total of zero, the count text is cleared and the gauge is left as it is, so the
		// division never runs on zero. For example, 3 of 4 completed sets the gauge to 0.75.
		if (_challenge_num_txt != null && _gauge != null && m_MaxChallengeNum > 0)
		{
			_challenge_num_txt.text = string.Format(MonoSingleton<EventManager>.GetInstance.GetSceneText("Event_Challenge_Count"), m_CompleteChallengeNum, m_MaxChallengeNum);
			_gauge.SetValue((float)m_CompleteChallengeNum / (float)m_MaxChallengeNum);
		}
		else if (_challenge_num_txt != null)
		{
			_challenge_num_txt.text = string.Empty;
		}
	}

	public void OnTap_Entry(UIEntry<MasterData_Challenge> entry)
	{
		UserChallengeCleared clearedChallenge = MonoSingleton<WebModelData>.GetInstance.UserInfos.challenge_list.GetClearedChallenge(entry.Model.challenge_id);
		// Only a cleared challenge with at least one reward opens the reward dialog, which shows
		// its first reward; challenges that are not cleared open the details view when one is set.
		if (clearedChallenge != null)
		{
			if (entry.Model.ChallengeRewards.Count > 0)
			{
				TargetChallenge = clearedChallenge;
				DialogManager.OpenDialog_ConfirmReward(entry.Model.ChallengeRewards[0], entry.Model.description, OnTap_GetReward);
			}
		}
		else if (DetailsController != null)
		{
			DetailsController.Show(entry.Model);
		}
	}

	private void OnTap_GetReward()
	{
		if (TargetChallenge != null)
		{
			StartCoroutine(GetChallengeReward_IE(TargetChallenge));
		}
	}

	private IEnumerator GetChallengeReward_IE(UserChallengeCleared challenge)
	{
		DialogManager.OpenDialog_LoadingIcon();
		Hashtable data = new Hashtable();
		data.Add("challenge_id", challenge.challenge_id);
		data.Add("period", challenge.period);
		// Subscribes only for the length of this request, and unsubscribes after it before closing
		// the loading icon.
		APIController.OnReceivedApiResult += OnReceivedResult;
		yield return APIController.LaunchRequest("challenge/reward", data);
		APIController.OnReceivedApiResult -= OnReceivedResult;
		DialogManager.CloseDialog_LoadingIcon();
		// Refreshes the home icon only when a UIHomeAnimator exists in the scene.
		UIHomeAnimator anim = Object.FindObjectOfType<UIHomeAnimator>();
		if ((bool)anim)
		{
			anim._home_icon.RefreshIcon();
		}
	}

	private void OnReceivedResult(ApiConstants.RequestErrors errorCode, Hashtable data)
	{
		// On any error nothing changes, and TargetChallenge keeps its value.
		if (errorCode == ApiConstants.RequestErrors.NO_ERROR)
		{
			MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeRewardData(data);
			MonoSingleton<ChallengeManager>.GetInstance.SetChallengeCompleted(TargetChallenge.challenge_id);
			MainUI_UserInfoController.Refresh();
			TargetChallenge = null;
			Refresh(MonoSingleton<EventManager>.GetInstance.NowSelectEventID, eRewardInfoType.Mission);
		}
	}
}
