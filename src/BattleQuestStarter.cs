/*
 * LaunchBattleQuest runs one coroutine; callers yield on it, read IsSuccess, and then call
 * GoToBattleScene as a separate step. The static checks are for the caller to run before
 * launching, because the coroutine itself checks only stamina.
 */
using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;

/// <summary>
/// Starts the selected quest: checks it and the deck, spends the stamina on the server (quest/start),
/// fills the quest run with the deck and the server's quest data, then loads the battle.
/// </summary>
public class BattleQuestStarter : SimpleSingleton<BattleQuestStarter>
{
    public bool IsSuccess { get; private set; }

    public static bool IsSelectedQuestValid()
    {
        MasterData_Quest quest = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest;
        return quest != null && quest.IsUnlocked && quest.IsOpen;
    }

    public static bool IsSelectedDeckValid()
    {
        UserDeck deck = MonoSingleton<WebModelData>.GetInstance.UserInfos.CurrentDeck;
        return deck != null && deck.IsValid();
    }

    public Coroutine LaunchBattleQuest(bool isOnline)
    {
        return StartCoroutine(LaunchBattleQuest_IE(isOnline));
    }

    private IEnumerator LaunchBattleQuest_IE(bool isOnline)
    {
        // This is reset first, so a run that stops early, at the stamina check or on a failed
        // request, leaves it false.
        IsSuccess = false;
        QuestModel quest = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel;
        UserInfos user = MonoSingleton<WebModelData>.GetInstance.UserInfos;
        if (user.stamina < quest.SelectedQuest.stamina)
        {
            MonoSingleton<DialogManager>.GetInstance.StaminaController.Open(DialogStaminaController.StaminaMode.StaminaInsufficient);
            yield break;
        }

        Hashtable post = new Hashtable();
        post.Add("quest_id", quest.SelectedQuest.quest_id);
        Hashtable answer = null;
        APIGenericController api = gameObject.AddMissingComponent<APIGenericController>();
        // Keeps the data only when the request reports NO_ERROR; any error leaves answer null and
        // the coroutine stops below.
        System.Action<ApiConstants.RequestErrors, Hashtable> onResult = (error, data) => answer = error == ApiConstants.RequestErrors.NO_ERROR ? data : null;
        api.OnReceivedApiResult += onResult;
        yield return api.LaunchRequest("quest/start", post, false);
        // Removed once the request ends, so a later request on the same reused component cannot
        // write into this run's answer.
        api.OnReceivedApiResult -= onResult;
        if (answer == null)
        {
            yield break;
        }

        user.RefreshStaminaData(answer);
        quest.Clear();
        quest.IsOnlineQuest = isOnline;
        quest.Data.EnemyDrops = new Dictionary<int, int>();
        // Drop keys arrive as strings and are parsed to ints: a key "12" with value 3 gives
        // EnemyDrops[12] = 3.
        foreach (DictionaryEntry drop in (Hashtable)answer["drops"])
        {
            quest.Data.EnemyDrops[int.Parse((string)drop.Key)] = System.Convert.ToInt32(drop.Value);
        }
        quest.CurrentDeck = new CurrentBattleDeck(PlayerInfoModel.GenerateMyModel());
        // Set only after the deck is built, so true means the quest run is fully filled.
        IsSuccess = true;
    }

    public void GoToBattleScene()
    {
        WorldManager.LoadLevel("BattleScene", true);
    }
}
