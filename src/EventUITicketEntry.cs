/*
 * Ticket entry that applies the event text font when it wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventUITicketEntry : UITicketEntry {
    
    private void Awake() {
        MonoSingleton<EventManager>.GetInstance.SetTextFont(gameObject);
    }

}
