using UnityEngine;
using System.Collections;

/// <summary>
/// Finishes the running quest on the server (won or lost); its result and drops come back in the quest data, and
/// the challenge list a win moved replaces the player's.
/// </summary>
public class QuestFinishAPIController : APIMonoBehaviour
{
    public Coroutine LaunchAPI(bool isWin)
    {
        var quest = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel;
        Hashtable post = new Hashtable();
        post.Add("quest_id", quest.SelectedQuest != null ? quest.SelectedQuest.quest_id : 0);
        post.Add("win", isWin ? 1 : 0);
        return DoAPI("quest/finish", post);
    }

    protected override void OnApiSuccess(Hashtable data)
    {
        base.OnApiSuccess(data);
        var run = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data;
        run.QuestResultData = data["result"] as Hashtable;
        run.QuestDrops = (System.Collections.Generic.List<Models.MasterData_DropObject>)Models.WebModelBase.ConvertValue(data["drops"], typeof(System.Collections.Generic.List<Models.MasterData_DropObject>));
        MonoSingleton<WebModelData>.GetInstance.UserInfos.ReplaceChallengesFromHashtable(data);
        MonoSingleton<WebModelData>.GetInstance.UserInfos.AddQuestCompletedCount(System.Convert.ToInt32(run.QuestResultData["quest_id"]), System.Convert.ToInt32(run.QuestResultData["win"]) == 1);
    }
}
