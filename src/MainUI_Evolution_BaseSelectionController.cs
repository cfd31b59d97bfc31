using Models;

/// <summary>
/// Picks the evolution base (WebModelData.CurrentEvolutionBase) from the card or gadget inventory and opens the evolution menu.
/// </summary>
public class MainUI_Evolution_BaseSelectionController : MainUI_InventoryController
{
    protected override void Awake()
    {
        base.Awake();
        CardInventory.OnTap_CardEntry += entry => select(entry.Card);
        GadgetInventory.OnTap_GadgetEntry += entry => select(entry.Gadget);
    }

    private void select(IUserObject baseObject)
    {
        if (baseObject != null)
        {
            MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase = baseObject;
            MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Evolution);
        }
    }
}
