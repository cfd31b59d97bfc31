/*
 * Runs the post-battle result screen as one coroutine that plays its stages in order: drops and
 * experience, then sub-mission and luck rewards, then hero points. An event-point stage follows
 * when the selected event quest is open, and follow prompts for party members or the chosen
 * support come last. Reward data is read from the quest result hashtable into model objects and
 * handed to each stage's controller, which is shown only while its stage runs. The static
 * TappedNext flag, set by OnTap_Next, ends the waits between stages and lets stage controllers
 * skip animations, so it is reset before each stage.
 */
using UnityEngine;
using System.Collections;
using Models;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class BattleResultSceneController : ASceneController
{
	public DropController dropController;
	public SubMissionResultController subMissionController;
	public HeroPointController heroPointController;
	public GameObject NoDropIcon;

	/// <summary>
	/// Created by GetAssets from the event prefab. It stays null outside open event quests, and
	/// whether it is set later decides if the screen exits to the event top.
	/// </summary>
	EventPointController eventPointController;
	public Transform eventPointHolder;

	/// <summary>
	/// Set by TapCheck, the callback for the achievement and follow dialogs. It is cleared before
	/// each dialog so the loop waiting on it holds until that dialog answers.
	/// </summary>
	bool isTapOK;

	/// <summary>
	/// Static so DropController and HeroPointController can read it as their skip signal; true
	/// means the player tapped since the last reset.
	/// </summary>
	public static bool TappedNext;

	readonly string m_prefab_name = "Result/Event{0}_QuestResult";

	protected override void Awake()
	{
		base.Awake();

		// ログインしていない場合はとばす
		if (!MonoSingleton<WebModelData>.GetInstance.UserAccount.IsLoggedIn)
		{
			// End starts End_IE, which opens the home menu when no one is logged in, so the result
			// coroutine is never started.
			End();
			return;
		}
		if (SimpleSingleton<TutorialManager>.GetInstance.IsFinished == true)
		{
			SoundManager.PlayBGM("2", false);
		}
		StartCoroutine(DoAnim_IE());
	}

	/// <summary>
	/// Returns null both when the key is missing and when its value is not a Hashtable.
	/// </summary>
	System.Collections.Hashtable GetHashtable(System.Collections.Hashtable root, string key)
	{
		System.Collections.Hashtable res = null;
		if (root != null && root.ContainsKey(key) == true)
		{
			res = root[key] as System.Collections.Hashtable;
		}
		return res;
	}

	/// <summary>
	/// A null root or missing key gives an empty list so callers can loop without a check, but a
	/// present value of another type still gives null through the as cast.
	/// </summary>
	ArrayList GetArraylist(System.Collections.Hashtable root, string key)
	{
		ArrayList res = null;
		if (root != null && root.ContainsKey(key) == true)
		{
			res = root[key] as ArrayList;
		}
		else
		{
			res = new ArrayList();
		}
		return res;
	}

	/// <summary>
	/// Missing keys give 0. The stored value must be a boxed long, since unboxing straight to any
	/// other type throws, and the cast to int wraps values outside the int range.
	/// </summary>
	int GetInt(System.Collections.Hashtable root, string key)
	{
		int res = 0;
		if (root != null && root.ContainsKey(key) == true)
		{
			res = (int)(long)root[key];
		}
		return res;
	}

	private IEnumerator DoAnim_IE()
	{
		TappedNext = false;

		// All three stage panels start hidden, and only the drop panel is initialized and shown
		// before the load waits, so the quest name and current rank are visible during them.
		dropController.gameObject.SetActive(false);
		subMissionController.gameObject.SetActive(false);
		heroPointController.gameObject.SetActive(false);

		dropController.Initialize();
		dropController.gameObject.SetActive(true);

		// Stays 0 when no event is selected, which skips both event-related blocks below.
		int event_id = 0;
		if (MonoSingleton<EventManager>.GetInstance.NowSelectEventID > 0)
		{
			event_id = MonoSingleton<EventManager>.GetInstance.NowSelectEventID;
		}
		if (event_id > 0)
		{
			if (MonoSingleton<EventManager>.GetInstance.CheckEventQuest() == true &&
				MonoSingleton<EventManager>.GetInstance.CheckSelectEventOpen(event_id) == true)
			{
				// GetAssets waits for the bundle callback. eventPointController stays null when the
				// prefab did not load, and the event stage then shows no points.
				yield return StartCoroutine(GetAssets());
			}
		}

		// Result data is read only after the world reports ready; this wait has no timeout.
		while (!MonoSingleton<WorldManager>.GetInstance.IsReady)
		{
			yield return null;
		}

		yield return new WaitForSeconds(0.5f);

		var resultData = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.QuestResultData;

		var questRewardData = GetHashtable(resultData, "quest_reward");
		Models.QuestRewardInfo questRewardInfo = new Models.QuestRewardInfo();
		questRewardInfo.LoadData(questRewardData);

		// Each mission entry becomes a RewardInfo; an element that is not a Hashtable reaches
		// LoadData as null.
		var missionRewardData = GetArraylist(resultData, "mission_reward");
		List<IRewardInfo> missionRewards = new List<IRewardInfo>();
		for (int i = 0; i < missionRewardData.Count; ++i)
		{
			var rewardData = missionRewardData[i] as System.Collections.Hashtable;

			Models.RewardInfo info = new Models.RewardInfo();
			info.LoadData(rewardData);

			missionRewards.Add(info);
		}

		var luckRewardData = GetArraylist(resultData, "luck_reward");
		List<Models.LuckRewardInfo> luckRewards = new List<Models.LuckRewardInfo>();
		for (int i = 0; i < luckRewardData.Count; ++i)
		{
			var rewardData = luckRewardData[i] as System.Collections.Hashtable;

			Models.LuckRewardInfo info = new Models.LuckRewardInfo();
			info.LoadData(rewardData);

			luckRewards.Add(info);
		}

		var achievements = GetArraylist(resultData, "achievement");

		// Cleared after the load waits so a tap made during them does not skip the drop animation.
		TappedNext = false;
		// DoAnim starts the coroutine on the drop controller and returns its Coroutine, so this
		// waits for the whole drop stage, which merges and reorders QuestDrops in place.
		yield return dropController.DoAnim(questRewardInfo, MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.QuestDrops);
		if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.QuestDrops.Count == 0)
		{
			NoDropIcon.SetActive(true);
		}
		isTapOK = false;
		// Only the first achievement ID is announced; its name comes from master data and fills
		// the localized title template.
		if (achievements.Count != 0)
		{
			var achievementID = System.Convert.ToInt32(achievements[0]);
			var achievementName = MonoSingleton<WebModelData>.GetInstance.MasterData.Achievements.GetAchievementFromID(achievementID).achievement;
			DialogManager.OpenDialog_OK(string.Format(Localization.Get("BattleResult_Degree"), achievementName), TapCheck, true);
			while (!isTapOK)
			{
				yield return null;
			}
		}
		// The reset inside WaitForNextTap_IE discards any tap used to skip the drop animation, so
		// a fresh tap is needed here.
		yield return StartCoroutine(WaitForNextTap_IE());
		dropController.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.2f);
		subMissionController.Initialize(missionRewards, luckRewards);
		subMissionController.gameObject.SetActive(true);
		TappedNext = false;
		yield return subMissionController.DoAnim(missionRewards, luckRewards);
		yield return new WaitForSeconds(0.2f);

		yield return StartCoroutine(WaitForNextTap_IE());


		subMissionController.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.2f);
		// The server's reward point count is what the hero point panel finally shows.
		var heroMedalCount = questRewardInfo.point;
		int addBasePointData = GetInt(resultData, "add_base_pt");
		heroPointController.Initialize(heroMedalCount, addBasePointData);
		heroPointController.gameObject.SetActive(true);
		TappedNext = false;
		yield return StartCoroutine(heroPointController.Play_Animation());

		// Merging before the event stage lets SetTotalEventPointCount and the totals shown include
		// this quest's rewards.
		MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeRewardData(resultData);

		if (event_id > 0)
		{
			if (MonoSingleton<EventManager>.GetInstance.CheckEventQuest() == true &&
				MonoSingleton<EventManager>.GetInstance.CheckSelectEventOpen(event_id) == true)
			{
				int eventPoint = 0;

				// Event points are summed from three sources whose object_id equals the event id:
				// quest drops, this player's own luck reward matched by view_id, and mission
				// rewards. For example drops of 10 and 5, a luck reward of 3 and a mission reward
				// of 20 give 38.
				List<MasterData_DropObject> dropEventPoints = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.QuestDrops.FindAll(x => x.object_id == event_id);
				if (dropEventPoints != null)
				{
					foreach (var dropEventPoint in dropEventPoints)
					{
						eventPoint += dropEventPoint.num;
					}
				}

				var luckdrop = luckRewards.Find(x => x.view_id == MonoSingleton<WebModelData>.GetInstance.UserInfos.view_id);
				if (luckdrop?.reward != null)
				{
					List<RewardInfo> luckdropevent = luckdrop.reward.FindAll(x => x.object_id == event_id);
					if (luckdropevent != null)
					{
						for (int i = 0; i < luckdropevent.Count; i++)
						{
							eventPoint += luckdropevent[i].num;
						}
					}
				}

				if (missionRewards != null)
				{
					List<Models.IRewardInfo> missionevents = missionRewards.FindAll(x => x.object_id == event_id);
					foreach (var missionevent in missionevents)
					{
						eventPoint += missionevent.num;
					}
				}
				// The hero point panel stays up until tapped before the event stage starts.
				yield return StartCoroutine(WaitForNextTap_IE());

				heroPointController.gameObject.SetActive(false);
				yield return new WaitForSeconds(0.2f);

				isTapOK = false;
				// Recorded before Initialize so the panel's total text reads the updated value.
				MonoSingleton<WebModelData>.GetInstance.UserInfos.SetTotalEventPointCount(event_id, eventPoint);
				// With no loaded prefab the total is still stored but no panel is shown.
				if (eventPointController != null)
				{
					eventPointController.Initialize(eventPoint);
					eventPointController.gameObject.SetActive(true);

					yield return new WaitForSeconds(1f);
					yield return eventPointController.PlayAnimation();
					yield return new WaitForSeconds(2f);
				}

			}
		}

		// Copies memberData so the loop works on its own list.
		var members = new List<PlayerInfoModel>(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.memberData);
		var ViewID = string.Empty;
		if (SimpleSingleton<TutorialManager>.GetInstance.IsFinished == true)
		{
			if (members.Count != 0)
			{
				// One follow prompt per unfollowed member, each waiting until one of the dialog's
				// callbacks calls TapCheck before the next opens.
				foreach (var player in members)
				{
					ViewID = player.view_id;
					if (!MonoSingleton<WebModelData>.GetInstance.UserInfos.IsFollowing(ViewID))
					{
						isTapOK = false;
						var friendModel = Models.UserFriendModel.GenerateFromPlayerInfo(player, MonoSingleton<WebModelData>.GetInstance.UserInfos.FollowingState(ViewID));
						FriendPopUp(friendModel);
						while (!isTapOK)
						{
							yield return null;
						}
					}
				}
			}
			else if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports.Count != 0)
			{
				// Without party members only the first selected support is offered, and the wait
				// follows the friend dialog's open state instead of isTapOK.
				ViewID = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports[0].view_id;
				if (!MonoSingleton<WebModelData>.GetInstance.UserInfos.IsFollowing(ViewID))
				{
					var friendModel = Models.UserFriendModel.GenerateFromPlayerInfo(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports[0], MonoSingleton<WebModelData>.GetInstance.UserInfos.FollowingState(ViewID));
					FriendPopUp(friendModel);
					while (MonoSingleton<DialogManager>.GetInstance.FriendDialog.IsOpen)
					{
						yield return null;
					}
				}
			}
		}
		// One more tap is needed after the prompts before leaving the screen.
		yield return StartCoroutine(WaitForNextTap_IE());


		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Clear();

		// A loaded event panel and a still-open event send the player to the event top, which
		// keeps the event info; otherwise End resets it.
		if (eventPointController != null && MonoSingleton<EventManager>.GetInstance.CheckSelectEventOpen(event_id))
		{
			EndToEventTop();
			yield break;
		}

		End();
	}

	/// <summary>
	/// Shared callback for every dialog button opened by this screen.
	/// </summary>
	void TapCheck()
	{
		isTapOK = true;
	}

	/// <summary>
	/// Clears the flag first so only taps after this call count.
	/// </summary>
	IEnumerator WaitForNextTap_IE()
	{
		TappedNext = false;
		while (!TappedNext)
		{
			yield return null;
		}
	}

	public void OnTap_Next()
	{
		TappedNext = true;
	}

	void End()
	{
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Clear();
		MonoSingleton<EventManager>.GetInstance.ResetEventInfo();
		StartCoroutine(End_IE());
	}

	/// <summary>
	/// Unlike End, leaves the event info in place.
	/// </summary>
	void EndToEventTop()
	{
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Clear();
		StartCoroutine(End_IE());
	}

	/// <summary>
	/// All three button callbacks call TapCheck, so any choice releases the wait in DoAnim_IE.
	/// </summary>
	void FriendPopUp(Models.UserFriendModel friendModel)
	{
		var content = string.Format(Localization.Get("Dialog_Follow_Description"), friendModel.user.nickname);
		DialogManager.OpenDialog_Friend(friendModel, content, TapCheck, TapCheck, DialogFriendController.RequestType.Follow, TapCheck);
	}

	/// <summary>
	/// When logged in, runs any pending tutorial step and reloads through RefreshAPIScene only if
	/// the world is ready; when logged out, opens the home menu instead.
	/// </summary>
	IEnumerator End_IE()
	{
		if (MonoSingleton<WebModelData>.GetInstance.UserAccount.IsLoggedIn)
		{
			MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Clear();
			// チュートリアルは進んでいるが、シーンが切り替わっていない場合の処理
			if (!SimpleSingleton<TutorialManager>.GetInstance.IsFinished)
			{
				yield return SimpleSingleton<TutorialManager>.GetInstance.TryLaunchNextTutorial();
			}
			if (MonoSingleton<WorldManager>.GetInstance.IsReady == true)
			{
				WorldManager.LoadLevel("RefreshAPIScene");
			}
		}
		else
		{
			MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.Home);
		}
	}

	/// <summary>
	/// Loads the event result prefab and instantiates it under eventPointHolder with its local
	/// transform kept relative to that parent.
	/// </summary>
	public IEnumerator GetAssets()
	{

		// The prefab name uses CheckEventID rather than NowSelectEventID.
		var eventID = MonoSingleton<EventManager>.GetInstance.CheckEventID;

		// m_prefab_name is filled with CheckEventID. This coroutine waits until the callback has run.
		bool loaded = false;
		MonoSingleton<EventManager>.GetInstance.LoadEventAssetBundle(string.Format(m_prefab_name, eventID), prefab =>
		{
			if (prefab != null)
			{
				// A prefab without an EventPointController gives null here, which later skips the
				// event panel.
				eventPointController = Instantiate<GameObject>(prefab.gameObject, eventPointHolder, false).GetComponent<EventPointController>();
			}
			loaded = true;
			return;
		});

		while (!loaded)
			yield return null;
	}
}
