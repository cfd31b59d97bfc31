/*
 * Debug panel for picking an event from loaded master data and setting the user's point count for
 * it. It draws nothing until the user is logged in and master data is loaded. A button then fills
 * m_EventRecode, after which m_State switches between a normal view (open event top, edit points)
 * and a list of event names. Picking a name updates both this panel's selection and
 * EventManager's, then reloads the shown point count. Setting points writes to UserInfos, pushes a
 * debug/item request with a loading icon, and closes the icon when ApiManager reports that
 * request's result.
 */
using UnityEngine;

public class EventWatcher : ADebugWatcher
{
    /// <summary>
    /// Which view the GUI pass draws: Normal shows the edit controls, SelectEvent the list of event
    /// names.
    /// </summary>
    enum eState
    {
        Normal = 0,
        SelectEvent,
        Num,
    }

    public override string Title
    {
        get { return "Event Watcher"; }
    }


    /// <summary>
    /// Draft point count shown and changed by the +/- buttons. It is sent only by Set, and it is
    /// reloaded from UserInfos after a pick or a send.
    /// </summary>
    int m_currentPoint;
    string m_send_point_txt = string.Empty;

    string m_set_event_id = string.Empty;
    string m_prev_event_id = string.Empty;

    /// <summary>
    /// IDs of requests pushed by this panel. OnApiResultEvent acts only on these, so results of
    /// other requests leave the loading icon alone.
    /// </summary>
    System.Collections.Generic.List<int> CurrentRequestIDs = new System.Collections.Generic.List<int>();

    /// <summary>
    /// Event name to master record, filled by GetEventRecode. Because it is keyed by name, a later
    /// event sharing an earlier one's name is dropped.
    /// </summary>
    System.Collections.Generic.Dictionary<string, Models.MasterData_Event> m_EventRecode;
    bool m_GetEventRecode;
    eState m_State;
    /// <summary>
    /// Pads event IDs to six digits, for example 42 becomes "000042".
    /// </summary>
    readonly string m_event_id_format = "{0:D6}";

    /// <summary>
    /// Resets selection state and subscribes to ApiManager's result event. An existing dictionary
    /// is reused and cleared rather than replaced.
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();

        m_prev_event_id = string.Empty;
        m_send_point_txt = string.Empty;
        m_GetEventRecode = false;
        m_State = eState.Normal;
        m_currentPoint = 0;

        MonoSingleton<ApiManager>.GetInstance.OnApiResultEvent += OnApiResultEvent;

        if (m_EventRecode == null)
        {
            m_EventRecode = new System.Collections.Generic.Dictionary<string, Models.MasterData_Event>();
        }
        else
        {
            m_EventRecode.Clear();
        }
    }

    protected override void OnUpdate()
    {
    }



    Vector2 ScrollViewPos = Vector2.zero;
    protected override void OnDisplayGUI()
    {
        if(MonoSingleton<WebModelData>.GetInstance.UserAccount.IsLoggedIn && MonoSingleton<WebModelData>.GetInstance.MasterData.IsLoaded)
        {
            ScrollViewPos = GUILayout.BeginScrollView(ScrollViewPos);

            if (m_GetEventRecode)
            {
                if (GUILayout.Button("Refresh Event Recode"))
                {
                    GetEventRecode();
                }
                GUILayout.Label("Now Select Event ID : " + m_set_event_id);
                if (m_State == eState.Normal)
                {

                    if (GUILayout.Button(" Select Event Title "))
                    {
                        // The list replaces the normal view from the next pass on; MoveEventTop
                        // and SetEventPoint still draw during this one.
                        m_State = eState.SelectEvent;
                    }

                    /// EventTopの開く

                    MoveEventTop();
                    SetEventPoint();


                }
                else if (m_State == eState.SelectEvent)
                {
                    SelectEventIDButton();
                }
            }
            else
            {
                if (GUILayout.Button("Get Event Recode "))
                {
                    GetEventRecode();
                }
            }


            GUILayout.EndScrollView();

            // Clears the typed point text whenever the selection changed during this pass, so text
            // entered for one event is not sent for another.
            if (m_set_event_id != m_prev_event_id)
            {
                m_send_point_txt = string.Empty;
            }
            m_prev_event_id = m_set_event_id;
        }
    }



    /// <summary>
    /// Draws one button per event name. A press sets the selection here and in EventManager, then
    /// reloads m_currentPoint for EventManager's NowSelectEventID. Any press returns to the normal
    /// view, even when the record is null.
    /// </summary>
    void SelectEventIDButton()
    {
        foreach (string key in m_EventRecode.Keys)
        {
            if (GUILayout.Button(key.ToString()))
            {
                Models.MasterData_Event data = m_EventRecode[key];
                if (data != null)
                {
                    int type = data.type;
                    int event_id = data.event_id;
                    SetSelectEventID(type, event_id);
                    MonoSingleton<EventManager>.GetInstance.SetSelectEventID(type, event_id);
                    m_currentPoint = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetEventPointCount(MonoSingleton<EventManager>.GetInstance.NowSelectEventID);
                }

                m_State = eState.Normal;
            }
        }
    }

    /// <summary>
    /// Opens the event top screen only when EventManager's CheckEventID is not empty; otherwise the
    /// press does nothing.
    /// </summary>
    void MoveEventTop()
    {
        if (GUILayout.Button("Move Event Top"))
        {
            if (MonoSingleton<EventManager>.GetInstance.CheckEventID != string.Empty)
            {
                MonoSingleton<UIMenuManager>.GetInstance.OpenEventTop(true);
            }
        }
    }

    /// <summary>
    /// Stores the padded ID that the label shows and that OnDisplayGUI compares with
    /// m_prev_event_id.
    /// </summary>
    public void SetSelectEventID(int event_type, int event_id)
    {
        m_set_event_id = string.Format(m_event_id_format, event_id);
    }

    /// <summary>
    /// The + and - buttons change only the draft by 100, and - stops at 0, so 50 becomes 0. Nothing
    /// is sent until Set is pressed.
    /// </summary>
    void SetEventPoint()
    {
        GUILayout.Label("Send Event Point");

        GUILayout.Label("Now Event Point : " +  m_currentPoint.ToString());
        m_send_point_txt = GUILayout.TextField(m_send_point_txt);
        int current_txt_value = 0;
        int.TryParse(m_send_point_txt, out current_txt_value);

        if (GUILayout.Button(" + ", GUILayout.MinWidth(80), GUILayout.MaxWidth(80), GUILayout.MinHeight(40), GUILayout.MaxHeight(40)))
        { 
                m_currentPoint += 100;
        }

        if (GUILayout.Button(" - ", GUILayout.MinWidth(80), GUILayout.MaxWidth(80), GUILayout.MinHeight(40), GUILayout.MaxHeight(40)))
        {
            m_currentPoint -= 100;
            if (m_currentPoint < 0)
            {
                m_currentPoint = 0;
            }
        }

        // A positive number in the field wins and clears the field. A typed 0 sends 0. Anything
        // else, including empty, negative or non-numeric text, sends the draft. Example: "250"
        // sends 250, "0" sends 0, and "abc" with a draft of 300 sends 300.
        if (GUILayout.Button("Set"))
        {
            if (current_txt_value > 0)
            {
                m_send_point_txt = string.Empty;
                m_currentPoint = current_txt_value;
                // 現在の値を代入するだけ
                SetItem(m_currentPoint);
            }
            else if( int.TryParse(m_send_point_txt, out current_txt_value) && current_txt_value >= 0)
            {
                SetItem(current_txt_value); 
            }
            else
            {
                SetItem(m_currentPoint);
            }
        }
    }

    /// <summary>
    /// Writes count to UserInfos, pushes the request with id, num and total, then reads the count
    /// back from UserInfos. The reply handler never touches m_currentPoint.
    /// </summary>
    void SetItem(int count)
    {
        System.Collections.Hashtable data = new System.Collections.Hashtable();
        data.Add("id", MonoSingleton<EventManager>.GetInstance.NowSelectEventID);
        data.Add("num", count);
        data.Add("total", count);

        MonoSingleton<WebModelData>.GetInstance.UserInfos.SetEventPointCount(MonoSingleton<EventManager>.GetInstance.NowSelectEventID, count);

        DoAPICall("debug/item", data);
        m_currentPoint = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetEventPointCount(MonoSingleton<EventManager>.GetInstance.NowSelectEventID);
    }


    /// <summary>
    /// Each call opens the loading icon and records the returned ID. OnApiResultEvent closes the
    /// icon when that ID's result arrives.
    /// </summary>
    int DoAPICall(string URL, System.Collections.Hashtable data = null)
    {
        DialogManager.OpenDialog_LoadingIcon();
        int requestID = MonoSingleton<ApiManager>.GetInstance.PushAPI(URL, data);
        CurrentRequestIDs.Add(requestID);
        return requestID;
    }

    /// <summary>
    /// Acts the same way whatever the error code. Removing the ID means a repeated result for it
    /// does nothing.
    /// </summary>
    void OnApiResultEvent(int requestID, ApiConstants.RequestErrors code, System.Collections.Hashtable data)
    {
        if (CurrentRequestIDs.Contains(requestID))
        {
            CurrentRequestIDs.Remove(requestID);
            DialogManager.CloseDialog_LoadingIcon();

            MainUI_UserInfoController.Refresh();
        }
    }

    /// <summary>
    /// Rebuilds the list from master data, keeping events that are valid or have IsOffsetDate set.
    /// Setting m_GetEventRecode swaps the fetch button for the normal view.
    /// </summary>
    void GetEventRecode()
    {
        m_EventRecode.Clear();
        var data = MonoSingleton<WebModelData>.GetInstance.MasterData.Events.Events;

        for (int i = 0; i < data.Count; ++i)
        {
            if (data[i].IsValid || data[i].IsOffsetDate)
            {
                AddEventRecode(data[i].name, data[i]);
            }
        }
        m_GetEventRecode = true;
    }

    void AddEventRecode(string name, Models.MasterData_Event data)
    {
        if (!m_EventRecode.ContainsKey(name))
        {
            m_EventRecode.Add(name, data);
        }
    }

    bool CheckEventOpen(Models.MasterData_Event data)
    {
        return true;
    }
}
