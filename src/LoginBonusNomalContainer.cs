using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A sheet of the login bonus dialog: the player's login day count, and today's stamp once the
/// sheet is activated.
/// </summary>
public class LoginBonusNomalContainer : MonoBehaviour
{
    public Text Days;
    public GameObject TodayStamp;

    public void Initialize()
    {
        Days.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.login.bonus.ToString();
        TodayStamp.SetActive(false);
    }

    /// <summary>
    /// Stamps today, then calls onStamped when given.
    /// </summary>
    public void ActivateContainer(System.Action onStamped)
    {
        TodayStamp.SetActive(true);
        if (onStamped != null)
        {
            onStamped();
        }
    }
}
