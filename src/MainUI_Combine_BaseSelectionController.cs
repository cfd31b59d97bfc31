using Models;

/// <summary>
/// Picks the combine base (WebModelData.CurrentCombineBase) from the card or gadget inventory and opens the combine menu.
/// </summary>
public class MainUI_Combine_BaseSelectionController : MainUI_InventoryController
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
            MonoSingleton<WebModelData>.GetInstance.CurrentCombineBase = baseObject;
            MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Combine_Combine);
        }
    }
}
