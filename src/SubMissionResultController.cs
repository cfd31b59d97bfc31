/*
 * Fills in and animates the sub-mission and luck-reward parts of the battle result screen.
 * Initialize binds mission rewards to sub-mission entries by index, and participating players to
 * luck entries by index. DoAnim plays the sub-mission entries one after another, then the luck
 * entries. A tap on next, read through BattleResultSceneController.TappedNext, skips sub-mission
 * animations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Models;

public class SubMissionResultController : MonoBehaviour {
    public List<SubMissionResultEntry> SubMissionsEntries = new List<SubMissionResultEntry>();
    public List<PlayerLuckRewardEntry> PlayerLuckEntries = new List<PlayerLuckRewardEntry>();

    public void Initialize(List<Models.IRewardInfo> missionReward, List<LuckRewardInfo> luckRewards) {
        int i;
        // Stops at the shorter list; 3 rewards and 5 entries fill the first 3 entries and leave
        // the rest unchanged.
        for (i = 0; i < missionReward.Count && i < SubMissionsEntries.Count; i++) {
            SubMissionsEntries[i].Initialize(missionReward[i] );
        }

        LuckRewardInfo luckInfo = null;

		for (var j = 0; j < PlayerLuckEntries.Count; j++)
		{
			// Luck entries beyond the player count, or for a null player, are hidden.
			if (j < WebModelData.GetInstance.CurrentQuestModel.Data.ParticipatingPlayers.Count)
			{
				var playerModel = WebModelData.GetInstance.CurrentQuestModel.Data.ParticipatingPlayers[j];
				if (playerModel != null)
				{
					// Rewards are matched by view_id. A player with no match gets null and shows
					// no reward rows.
					luckInfo = luckRewards.Find(x => x.view_id == playerModel.view_id);
					PlayerLuckEntries[j].Initialize(playerModel, luckInfo);
					PlayerLuckEntries[j].gameObject.SetActive(true);
				}else{
					PlayerLuckEntries[j].gameObject.SetActive(false);
				}
			}else{
				PlayerLuckEntries[j].gameObject.SetActive(false);
			}
        }
    }

    bool ShouldSkip {
        get {
            return BattleResultSceneController.TappedNext;
        }
    }

    public Coroutine DoAnim(List<Models.IRewardInfo> missionReward,  List<LuckRewardInfo> luckRewards) {
        return StartCoroutine(DoAnim_IE(missionReward, luckRewards));
    }

    IEnumerator DoAnim_IE(List<Models.IRewardInfo> missionReward,  List<LuckRewardInfo> luckRewards) {
        for (var i = 0; i < missionReward.Count && i < SubMissionsEntries.Count; i++) {
            SubMissionsEntries[i].PlayAnim();
            while (SubMissionsEntries[i].IsPlaying) {
                // The skip flag is checked every frame, so once next is tapped, the current entry
                // and each later one are asked to skip.
                if (ShouldSkip) {
                    SubMissionsEntries[i].SkipAnimation();
                }
                yield return null;
            }
        }


		// With member data, each active luck entry plays in order. Without it, only the first luck
		// entry plays, and only if it is active.
		if (WebModelData.GetInstance.CurrentQuestModel.Data.memberData.Count != 0)
		{
			for (var i = 0; i <= WebModelData.GetInstance.CurrentQuestModel.Data.memberData.Count; i++)
			{
				if(PlayerLuckEntries[i].gameObject.activeSelf)
					yield return PlayerLuckEntries[i].DoAnim();
				else 
					PlayerLuckEntries[i].gameObject.SetActive(false);
			}
		}else if(PlayerLuckEntries[0].gameObject.activeSelf)
			yield return PlayerLuckEntries[0].DoAnim();
    }
}
