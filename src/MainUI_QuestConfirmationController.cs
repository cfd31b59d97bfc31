using UnityEngine.UI;

/// <summary>
/// The selected quest under the quest header, played solo (through the support list) or online
/// (straight to the deck); each button shows only when the quest allows that mode.
/// </summary>
public class MainUI_QuestConfirmationController : AUIMenuEventListener
{
    public Button SoloButton;
    public Button OnlineButton;

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();
        Models.MasterData_Quest quest = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest;
        SimpleSingleton<MainSceneBGController>.GetInstance.SetQuestHeader(quest);
        SoloButton.gameObject.SetActive(quest.MultiType != Models.MasterData_Quest.MultiTypes.MultiOnly);
        OnlineButton.gameObject.SetActive(quest.MultiType != Models.MasterData_Quest.MultiTypes.SoloOnly);
    }

    public override void OnPrepareDeactivate()
    {
        base.OnPrepareDeactivate();
        SimpleSingleton<MainSceneBGController>.GetInstance.ClearQuestHeader();
    }

    public void OnTap_Solo()
    {
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.IsOnlineQuest = false;
        MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.SupportSelection);
    }

    public void OnTap_Online()
    {
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.IsOnlineQuest = true;
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports.Clear();
        MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.DeckSelection);
    }
}
