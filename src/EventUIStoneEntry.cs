/*
 * Stone entry that applies the event text font when it wakes.
 */
using UnityEngine;

public class EventUIStoneEntry : UIStoneEntry {

    private void Awake() {
        MonoSingleton<EventManager>.GetInstance.SetTextFont(gameObject);
    }

}
