using UnityEngine.UI;

/// <summary>
/// The quest categories: the story areas or the event areas.
/// </summary>
public class MainUI_QuestCategoryController : AUIMenuEventListener
{
    public Button MainQuestButton;

    // In the tutorial's quest step the main quest opens straight on the quests of the first area (area 1, the prologue).
    public void OnTap_MainQuest()
    {
        if (SimpleSingleton<TutorialManager>.GetInstance.CurrentStep != TutorialManager.TutorialSteps.QuestSelection)
        {
            OpenAreas(Models.MasterData_Area.AreaTypes.Story);
            return;
        }
        Models.QuestModel quest = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel;
        quest.SelectedAreaType = Models.MasterData_Area.AreaTypes.Story;
        quest.SelectedArea = MonoSingleton<WebModelData>.GetInstance.MasterData.Areas.Find(x => x.area_id == 1);
        quest.SelectedChapter = quest.SelectedArea.Chapters[0];
        MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.QuestSelection);
    }

    public void OnTap_EventQuest()
    {
        OpenAreas(Models.MasterData_Area.AreaTypes.Event);
    }

    private void OpenAreas(Models.MasterData_Area.AreaTypes type)
    {
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedAreaType = type;
        MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.AreaSelection);
    }
}
