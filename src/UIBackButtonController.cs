using UnityEngine;

/// <summary>
/// The back button of the main screen: back in the menu history, or to Home from a menu the portal
/// opened.
/// </summary>
public class UIBackButtonController : MonoBehaviour
{
    public void OnTap_Back()
    {
        UIMenuManager menus = MonoSingleton<UIMenuManager>.GetInstance;
        if (menus.CanGoBack())
        {
            menus.BackFromTap();
        }
        else if (menus.CurrentMenu != null && menus.CurrentMenu.MenuType != UIMenuDefinitions.Menu.Home)
        {
            FindObjectOfType<MainUI_PortalController>().Tap_Home();
        }
    }
}
