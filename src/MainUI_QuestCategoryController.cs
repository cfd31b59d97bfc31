using UnityEngine.UI;

/// <summary>
/// The quest categories: the story areas or the event areas.
/// </summary>
public class MainUI_QuestCategoryController : AUIMenuEventListener
{
    public Button MainQuestButton;

    public void OnTap_MainQuest()
    {
        OpenAreas(Models.MasterData_Area.AreaTypes.Story);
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
