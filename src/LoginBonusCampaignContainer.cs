using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The login bonus screen of a campaign: the name of the event the bonus belongs to.
/// </summary>
public class LoginBonusCampaignContainer : MonoBehaviour
{
    public Models.UserEventBonusInfo bonusInfo;
    public Text EventName;

    public void Initialize()
    {
        Models.MasterData masterData = MonoSingleton<WebModelData>.GetInstance.MasterData;
        int eventID = masterData.LoginBonuses.GetEventIDFromBonusID(bonusInfo.id);
        Models.MasterData_Event campaign = masterData.Events.Find(x => x.event_id == eventID);
        EventName.text = campaign != null ? campaign.name : string.Empty;
    }

    /// <summary>
    /// Clears the campaign just shown before the next one.
    /// </summary>
    public void Refresh()
    {
        EventName.text = string.Empty;
    }
}
