using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The portal buttons of the main screen: each closes the open menus and opens its own menu. Home
/// opens when the main screen starts.
/// </summary>
public class MainUI_PortalController : MonoBehaviour
{
    // The buttons the tutorial highlights.
    public Button QuestButton, CharacterButton, GachaButton;

    public bool IsSwitchingMenu { get; private set; }

    // Blocks the portal buttons while a menu (matchmaking) must not be left by them.
    public bool IsInputBlocked { get; private set; }

    private void Start()
    {
        QuestButton.onClick.AddListener(Tap_Quest);
        CharacterButton.onClick.AddListener(Tap_Character);
        GachaButton.onClick.AddListener(Tap_Gacha);
        Tap_Home();
    }

    public void Tap_Home()
    {
        SwitchMenu(UIMenuDefinitions.Menu.Home);
    }

    public void Tap_Quest()
    {
        SwitchMenu(UIMenuDefinitions.Menu.QuestCategory);
    }

    public void Tap_Character()
    {
        SwitchMenu(UIMenuDefinitions.Menu.CardMenu);
    }

    public void Tap_Gacha()
    {
        SwitchMenu(UIMenuDefinitions.Menu.Gasha);
    }

    private void SwitchMenu(UIMenuDefinitions.Menu menu)
    {
        if (!IsSwitchingMenu && !IsInputBlocked)
        {
            StartCoroutine(SwitchMenu_IE(menu));
        }
    }

    public void SetInputBlockActive(bool active)
    {
        IsInputBlocked = active;
    }

    private IEnumerator SwitchMenu_IE(UIMenuDefinitions.Menu menu)
    {
        IsSwitchingMenu = true;
        yield return MonoSingleton<UIMenuManager>.GetInstance.CloseAllMenus();
        yield return MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(menu);
        IsSwitchingMenu = false;
    }
}
