using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's counters in the main screen's header: level, stamina and orbs.
/// </summary>
public class MainUI_UserInfoController : MonoBehaviour
{
    public Text Level;
    public Text Stamina;
    public Text Orb;
    public Button UserInfoButton;

    /// <summary>
    /// Refreshes every shown header, after anything that changed the counters.
    /// </summary>
    public static void Refresh()
    {
        foreach (MainUI_UserInfoController header in FindObjectsOfType<MainUI_UserInfoController>())
        {
            header.RefreshValues();
        }
        // The orb counter reads the orbs when it is enabled.
        foreach (UIOrbCounterController counter in FindObjectsOfType<UIOrbCounterController>())
        {
            counter.enabled = false;
            counter.enabled = true;
        }
    }

    public void SetUserInfoButtonInteractable(bool interactable)
    {
        UserInfoButton.interactable = interactable;
    }

    private void OnEnable()
    {
        RefreshValues();
    }

    private void RefreshValues()
    {
        UserInfos user = MonoSingleton<WebModelData>.GetInstance.UserInfos;
        Level.text = user.level.ToString();
        Stamina.text = string.Format("{0}/{1}", user.stamina, user.max_stamina);
        Orb.text = user.GetTotalPurchaseItemCount().ToString();
    }
}
