using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;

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
    /// event top on return: the selected event is kept (End resets it) and the quest's area is its.
    /// </summary>
    public bool CheckQuest()
    {
        return NowSelectEventID != 0 && CheckEventQuest();
    }

    /// <summary>
    /// Whether the quest being played is one of the selected event's.
    /// </summary>
    public bool CheckEventQuest()
    {
        MasterData_Area area = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedArea;
        return area != null && area.event_id == NowSelectEventID;
    }

    public bool CheckSelectEventOpen(int event_id)
    {
        MasterData_Event eventData = MonoSingleton<WebModelData>.GetInstance.MasterData.Events.Find(x => x.event_id == event_id);
        return eventData != null && eventData.IsValid;
    }

    public void ResetEventInfo()
    {
        SetSelectEventID(0, 0);
    }


    public MasterData_Event GetNowSelectEventData()
    {
        return MonoSingleton<WebModelData>.GetInstance.MasterData.Events.Find(x => x.event_id == NowSelectEventID);
    }

    /// <summary>
    /// False while the event top preloads the event's menus.
    /// </summary>
    public bool IsEventLoadRedy { get; set; }

    /// <summary>
    /// The reward widget the event screens clone; set in the editor.
    /// </summary>
    public EventUIGenericEntry _event_generic_entry;

    private readonly Dictionary<string, string> sceneTexts = new Dictionary<string, string>();

    public bool CheckSelectEventOpen()
    {
        MasterData_Event eventData = GetNowSelectEventData();
        return eventData != null && eventData.IsValid;
    }

    public bool CheckEventOffsetOpen()
    {
        return CheckEventOffsetOpen(NowSelectEventID);
    }

    /// <summary>
    /// Whether the event is past its close date, only its rewards still open.
    /// </summary>
    public bool CheckEventOffsetOpen(int event_id)
    {
        MasterData_Event eventData = MonoSingleton<WebModelData>.GetInstance.MasterData.Events.Find(x => x.event_id == event_id);
        return eventData != null && eventData.IsOffsetDate;
    }

    /// <summary>
    /// Loads one of the selected event's prefabs from the event bundle; null when it is missing.
    /// </summary>
    public void LoadEventAssetBundle(string path, System.Action<GameObject> onLoaded)
    {
        StartCoroutine(LoadEventAsset_IE(path, onLoaded));
    }

    private IEnumerator LoadEventAsset_IE(string path, System.Action<GameObject> onLoaded)
    {
        AssetBundleLoadAssetOperation<GameObject> operation = AssetLoader.LoadAssetAsync<GameObject>(path);
        yield return operation;
        onLoaded(operation.GetAsset<GameObject>());
    }

    /// <summary>
    /// The home background shows the selected event's type.
    /// </summary>
    public void LoadEventHomeBGAssetBundle()
    {
        MasterData_Event eventData = GetNowSelectEventData();
        if (eventData != null)
        {
            SimpleSingleton<MainSceneBGController>.GetInstance.SetEventBG(eventData.type);
        }
    }

    public IEnumerator ChangeSceneHome()
    {
        return BackToHome_IE();
    }

    /// <summary>
    /// Gives the event's texts its own font; fonts are art, so the texts keep theirs here.
    /// </summary>
    public void SetTextFont(GameObject root)
    {
    }

    /// <summary>
    /// A scene text asset holds "KEY<TAB>text" lines; later lines override earlier keys.
    /// </summary>
    public void ReadSceneTextAsset(TextAsset asset)
    {
        if (asset == null)
        {
            return;
        }
        foreach (string line in asset.text.Split('\n'))
        {
            string[] parts = line.TrimEnd('\r').Split('\t');
            if (parts.Length >= 2)
            {
                sceneTexts[parts[0]] = parts[1].Replace("\\n", "\n");
            }
        }
    }

    public string GetSceneText(string key)
    {
        string text;
        return sceneTexts.TryGetValue(key, out text) ? text : Localization.Get(key);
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
    /// Selects the event of the selected area, for the event top that opens next.
    /// </summary>
    public void SaveEventQuest()
    {
        WebModelData webModelData = MonoSingleton<WebModelData>.GetInstance;
        int eventID = webModelData.CurrentQuestModel.SelectedArea.event_id;
        MasterData_Event eventData = webModelData.MasterData.Events.Events.Find(x => x.event_id == eventID);
        SetSelectEventID(eventData != null ? eventData.type : 0, eventID);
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

// Namespaces the event screens import; their types sit in the global namespace.
namespace Event.Top { }
namespace Event.Exchange { }
namespace Scenes.EventShop { }
