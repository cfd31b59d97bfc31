/*
 * Hub menu for card-related actions. Deck edit, collection, stone evolution and character taps
 * replace this menu directly. Combine, evolution, sell and inventory taps instead store the chosen
 * action in CurrentMenuType and open ObjectTypeMenu as a popup. The popup's card or gadget tap
 * then calls OpenCustomObjectMenu, which closes the popup, hands the object type to
 * MainUI_InventoryController and replaces this menu with the action's menu. Activation attaches
 * the shared scene header and fudda to this menu's holders, and deactivation returns the scene
 * parts only if activation ran.
 */
using UnityEngine;


using Models;

internal class MainUI_CardMenuController : AUIMenuEventListener
{
    public GameObject DeckEditButton;

    public UIMenu ObjectTypeMenu;

    public GameObject bg_holder;
    public GameObject header_holder;
    public GameObject fudda_holder;
    public Sprite scene_title;

    /// <summary>
    /// Set by showTypePopUp and read by the type taps; until one of the four action taps has run it
    /// holds the enum default, Combine.
    /// </summary>
    private CustomObjectMenuTypes CurrentMenuType;

    public enum CustomObjectMenuTypes
    {
        Combine,
        Evolution,
        Sell,
        Inventory
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();
        // Marks that this activation borrowed the shared scene parts, so OnMenuDeactivate knows to
        // give them back.
        m_UseBG = true;
        SimpleSingleton<MainSceneBGController>.GetInstance.SetHeaderParents(header_holder.transform, true, scene_title);
        SimpleSingleton<MainSceneBGController>.GetInstance.SetFuddaParents(fudda_holder.transform);
    }

    public override void OnLoseFocus()
    {
        base.OnLoseFocus();
        SimpleSingleton<MainSceneBGController>.GetInstance.SceneUIPartsLock = false;
    }

    public override void OnMenuDeactivate()
    {
        base.OnMenuDeactivate();
        
        // Returns the parts once per activation; clearing the flag afterwards makes a repeated
        // deactivate do nothing.
        if(m_UseBG){
            SimpleSingleton<MainSceneBGController>.GetInstance.BackAllSceneParts();
        }
        m_UseBG = false;
    }

    public void OnTap_DeckEdit()
    {
        MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.DeckEdition);
    }
    public void OnTap_Combine()
    {
        showTypePopUp(CustomObjectMenuTypes.Combine);
    }

    public void OnTap_Evolution()
    {
        showTypePopUp(CustomObjectMenuTypes.Evolution);
    }

    public void OnTap_Inventory()
    {
        showTypePopUp(CustomObjectMenuTypes.Inventory);
    }

    public void OnTap_Sell()
    {
        showTypePopUp(CustomObjectMenuTypes.Sell);
    }

    public void OnTap_Collection()
    {
        MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.CardCollection);
    }

    public void OnTap_StoneEvolution()
    {
        MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.StoneEvolution);
    }

    public void OnTap_Characters()
    {
        MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.CharacterStatus);
    }

    private void showTypePopUp(CustomObjectMenuTypes menuType)
    {
        CurrentMenuType = menuType;
        MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(ObjectTypeMenu);
    }

    /// <summary>
    /// Closes the current menu first, which is the type popup when reached through OnTap_TypeCard
    /// or OnTap_TypeGadget. Each case then stores objectType before replacing; for example, Sell
    /// with Gadget sets Gadget and opens the Sell menu. A value outside the four cases only closes
    /// the menu.
    /// </summary>
    private void OpenCustomObjectMenu(CustomObjectMenuTypes menuType, MainUI_InventoryController.MenuTypes objectType)
    {
        MonoSingleton<UIMenuManager>.GetInstance.CloseCurrentMenu();

        switch (menuType)
        {
            case CustomObjectMenuTypes.Combine:
				MainUI_InventoryController.SetMenuTypeToOpen(objectType);
                MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Combine_BaseSelection);
                break;

            case CustomObjectMenuTypes.Evolution:
				MainUI_InventoryController.SetMenuTypeToOpen(objectType);
                MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Evolution_BaseSelection);
                break;

            case CustomObjectMenuTypes.Inventory:
                MainUI_InventoryController.SetMenuTypeToOpen(objectType);
                MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Inventory);
                break;

            case CustomObjectMenuTypes.Sell:
                MainUI_InventoryController.SetMenuTypeToOpen(objectType);
                MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Sell);
                break;
        }
    }

    public void OnTap_TypeCard()
    {
        OpenCustomObjectMenu(CurrentMenuType, MainUI_InventoryController.MenuTypes.Card);
    }

    public void OnTap_TypeGadget()
    {
        OpenCustomObjectMenu(CurrentMenuType, MainUI_InventoryController.MenuTypes.Gadget);
    }
}
