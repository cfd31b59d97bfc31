/*
 * Item entry that applies the event text font when it wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventUIItemEntry : UIItemEntry {

    private void Awake() {
        MonoSingleton<EventManager>.GetInstance.SetTextFont(gameObject);
    }

}
