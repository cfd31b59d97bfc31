using System.Collections;
using UnityEngine;

/// <summary>
/// The portal buttons of the main screen: each closes the open menus and opens its own menu.
/// </summary>
public class MainUI_PortalController : MonoBehaviour
{
    public bool IsSwitchingMenu { get; private set; }

    public void Tap_Character()
    {
        SwitchMenu(UIMenuDefinitions.Menu.CardMenu);
    }

    private void SwitchMenu(UIMenuDefinitions.Menu menu)
    {
        if (!IsSwitchingMenu)
        {
            StartCoroutine(SwitchMenu_IE(menu));
        }
    }

    private IEnumerator SwitchMenu_IE(UIMenuDefinitions.Menu menu)
    {
        IsSwitchingMenu = true;
        yield return MonoSingleton<UIMenuManager>.GetInstance.CloseAllMenus();
        yield return MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(menu);
        IsSwitchingMenu = false;
    }
}
