using UnityEngine;

/// <summary>
/// The back button of the main screen, as the hardware back (UIMenuManager.Update): back in the menu history or out of
/// a menu opened over another, or to Home from a lone root menu.
/// </summary>
public class UIBackButtonController : MonoBehaviour
{
    public void OnTap_Back()
    {
        UIMenuManager menus = MonoSingleton<UIMenuManager>.GetInstance;
        // NextDepth counts 10 per open history: from 20 on, a menu is open over another.
        if (menus.CanGoBack() || menus.NextDepth >= 20)
        {
            menus.BackFromTap();
        }
        else if (menus.CurrentMenu != null && menus.CurrentMenu.MenuType != UIMenuDefinitions.Menu.Home)
        {
            FindObjectOfType<MainUI_PortalController>().Tap_Home();
        }
    }
}
