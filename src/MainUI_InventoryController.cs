using UnityEngine;

/// <summary>
/// The card or gadget inventory menu, and the base of the pickers built on it (deck, combine, evolution). The type
/// shown is set before the menu opens (SetMenuTypeToOpen); the sort button opens the sort menu of that type.
/// </summary>
public class MainUI_InventoryController : AUIMenuEventListener
{
    public enum MenuTypes
    {
        Card,
        Gadget
    }

    public CardInventory CardInventory;

    public GadgetInventory GadgetInventory;

    public GameObject bg_holder;

    private static MenuTypes menuTypeToOpen;

    protected MenuTypes _menuType;

    public static void SetMenuTypeToOpen(MenuTypes menuType)
    {
        menuTypeToOpen = menuType;
    }

    protected virtual void Awake()
    {
    }

    /// <summary>
    /// Shows the empty entry first in the lists, which picks nothing (clears a slot).
    /// </summary>
    public void SetRemoveEntryVisible(bool visible)
    {
        CardInventory.RemoveEntry.gameObject.SetActive(visible);
        GadgetInventory.RemoveEntry.gameObject.SetActive(visible);
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();
        _menuType = menuTypeToOpen;
        CardInventory.gameObject.SetActive(_menuType == MenuTypes.Card);
        GadgetInventory.gameObject.SetActive(_menuType == MenuTypes.Gadget);
        if (_menuType == MenuTypes.Card)
        {
            CardInventory.Refresh();
        }
        else
        {
            GadgetInventory.Refresh();
        }
    }

    public void OnTap_Sort()
    {
        StartCoroutine(OpenSort_IE());
    }

    private System.Collections.IEnumerator OpenSort_IE()
    {
        UIMenuDefinitions.Menu menu = _menuType == MenuTypes.Card ? UIMenuDefinitions.Menu.SortCard : UIMenuDefinitions.Menu.SortGadget;
        yield return MonoSingleton<UIMenuManager>.GetInstance.LoadUIMenu(menu);
        MainUI_CardSortController sortController = MonoSingleton<UIMenuManager>.GetInstance.GetLoadedUIMenu(menu).MenuEventListener as MainUI_CardSortController;
        sortController.SetCache(_menuType == MenuTypes.Card ? CardInventory.SortCache : GadgetInventory.SortCache);
        yield return MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(menu);
    }
}
