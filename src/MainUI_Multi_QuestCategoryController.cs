using Models;

/// <summary>
/// The online quest categories: a category joins a random room of its type, or creates one.
/// </summary>
public class MainUI_Multi_QuestCategoryController : AUIMenuEventListener
{
	public void OnTap_Category(MasterData_Area.AreaTypes areaType)
	{
		MainUI_MatchmakingController.ReplaceMenu(areaType);
	}
}
