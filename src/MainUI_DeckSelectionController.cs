/*
 * Deck screen shown before a quest starts. On activation it sets the quest header and, for offline
 * quests that have supports, shows the first support's first character. Launching checks the
 * quest, then the deck, and shows an error dialog if either fails. Online quests go on to creating
 * a matchmaking room. Solo quests run a coroutine that checks the event period, launches the
 * battle, plays the leader's ready voice and changes scene.
 */
using UnityEngine;
using System.Collections;

public class MainUI_DeckSelectionController : MainUI_DeckController
{
    #region Exposed Attributes
    public GameObject SupportContainer;
    public UICardEntry SupportCardEntry;
    public GameObject StartButton;

    #endregion
    #region Functions

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();
        RefreshMenu();
    }

    //閉じる前に
    public override void OnPrepareDeactivate(){

        base.OnPrepareDeactivate();
        // Clears the header set by RefreshMenu before the menu closes.
        SimpleSingleton<MainSceneBGController>.GetInstance.ClearQuestHeader();
    }

    private void RefreshMenu()
    {
        SimpleSingleton<MainSceneBGController>.GetInstance.SetQuestHeader(WebModelData.GetInstance.CurrentQuestModel.SelectedQuest);

        // The support panel shows only for offline quests with at least one support; online quests
        // always hide it.
        if (WebModelData.GetInstance.CurrentQuestModel.SelectedSupports.Count > 0 && !WebModelData.GetInstance.CurrentQuestModel.IsOnlineQuest)
        {
            SupportContainer.gameObject.SetActive(true);

            // Only the first character of the first selected support is shown.
            Models.PlayerCharacterModel support = new Models.PlayerCharacterModel(WebModelData.GetInstance.CurrentQuestModel.SelectedSupports[0].characters[0]);
            SupportCardEntry.Initialize(support);
        }
        else
        {
            SupportContainer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// バトルシーンに移行できるか
    /// </summary>
    public bool CheckBattleQuest()
    {
        bool isQuestValid = BattleQuestStarter.IsSelectedQuestValid();
        if(!isQuestValid) {
            DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_QUEST_CHECK_FAILED"));
        }
        return isQuestValid;
    }

    public void OnTap_LaunchQuest()
    {
        // The deck is checked only after the quest passes, so at most one error dialog opens.
        if (CheckBattleQuest())
        {
            if (BattleQuestStarter.IsSelectedDeckValid())
            {
                if (WebModelData.GetInstance.CurrentQuestModel.IsOnlineQuest)
                {
                    MainUI_MatchmakingController.ReplaceMenu(MainUI_MatchmakingController.InitializeModes.CreateRoomForSelectedQuest);
                }
                else
                {
                    StartCoroutine(StartSoloQuest_IE());
                }
            }
            else
            {
                DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_DECK_CHECK_FAILED"));
            }
        }
    }

    private IEnumerator StartSoloQuest_IE()
    {
        //イベント開けてない場合、バトル入れない
        if(WebModelData.GetInstance.CurrentQuestModel.SelectedArea.event_id > 0) {
            //現在開催期間中じゃなければ開けない
            if(!MonoSingleton<EventManager>.GetInstance.CheckSelectEventOpen( WebModelData.GetInstance.CurrentQuestModel.SelectedArea.event_id) || MonoSingleton<EventManager>.GetInstance.CheckEventOffsetOpen( WebModelData.GetInstance.CurrentQuestModel.SelectedArea.event_id)){
                MonoSingleton<EventManager>.GetInstance.OpenEventCloseDialog();
                yield break;
            }
        }
        // Waits for the launch to finish; IsSuccess is read only after that.
        yield return BattleQuestStarter.GetInstance.LaunchBattleQuest(false);
        if (BattleQuestStarter.GetInstance.IsSuccess)
        {           
			// The ready voice plays only when the first deck slot has a main card; the scene
			// change happens either way.
			if (WebModelData.GetInstance.UserInfos.CurrentDeck.DeckCharacters[0].MainCard != null )
			{
				int charaId = WebModelData.GetInstance.UserInfos.CurrentDeck.DeckCharacters[0].MainCard.Card.character_id;
				UISoundHelper.VoicePlay(charaId,ApiConstants.VoiceType.BATTLE_READY);
			}
            BattleQuestStarter.GetInstance.GoToBattleScene();
        }
    }
    #endregion
}
