using System.Collections;
using System.Collections.Generic;
using Models;

/// <summary>
/// Runs the time-limited events: which event is selected and whether its menus may stay open.
/// </summary>
public class EventManager : MonoSingleton<EventManager>
{
    private static readonly List<UIMenuDefinitions.Menu> EventMenus = new List<UIMenuDefinitions.Menu>
    {
        UIMenuDefinitions.Menu.EventTopScene,
        UIMenuDefinitions.Menu.EventType01_Exchange,
        UIMenuDefinitions.Menu.EventType01_Reward,
    };

    /// <summary>
    /// While set, the screen's reveal fade waits.
    /// </summary>
    public bool FadeLock { get; set; }

    public int NowSelectEventID { get; private set; }

    public int NowSelectEventType { get; private set; }

    /// <summary>
    /// The selected event's id as six digits (its assets' path), or empty while none is selected.
    /// </summary>
    public string CheckEventID
    {
        get { return NowSelectEventID == 0 ? string.Empty : string.Format("{0:D6}", NowSelectEventID); }
    }

    public void SetSelectEventID(int event_type, int event_id)
    {
        NowSelectEventType = event_type;
        NowSelectEventID = event_id;
    }

    /// <summary>
    /// Whether the player left for a quest from the event's menus, so the main screen reopens the
    /// event top on return. Set by the event's quest route.
    /// </summary>
    public bool CheckQuest()
    {
        return isEventQuest;
    }

    private bool isEventQuest;

    public MasterData_Event GetNowSelectEventData()
    {
        return MonoSingleton<WebModelData>.GetInstance.MasterData.Events.Find(x => x.event_id == NowSelectEventID);
    }

    /// <summary>
    /// An event menu shown after its event has ended (rewards included) gives the close dialog.
    /// </summary>
    public void CheckNowEventScene()
    {
        UIMenu menu = MonoSingleton<UIMenuManager>.GetInstance.CurrentMenu;
        if (menu != null && EventMenus.Contains(menu.MenuType))
        {
            MasterData_Event eventData = GetNowSelectEventData();
            if (eventData == null || (!eventData.IsValid && !eventData.IsOffsetDate))
            {
                OpenEventCloseDialog();
            }
        }
    }

    /// <summary>
    /// Selects the area of the selected event for the quest menus.
    /// </summary>
    public void SettingEventQuest()
    {
        WebModelData webModelData = MonoSingleton<WebModelData>.GetInstance;
        webModelData.CurrentQuestModel.SelectedArea = webModelData.MasterData.Areas.Find(x => x.event_id == NowSelectEventID);
    }

    /// <summary>
    /// Tells the player the event has ended, then goes back to Home.
    /// </summary>
    public void OpenEventCloseDialog()
    {
        DialogManager.OpenDialog_OK(Localization.Get("Event_Closed"), () => StartCoroutine(BackToHome_IE()));
    }

    private IEnumerator BackToHome_IE()
    {
        yield return MonoSingleton<UIMenuManager>.GetInstance.CloseAllMenus();
        MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.Home);
    }
}
