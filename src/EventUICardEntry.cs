/*
 * Card entry that applies the event text font to itself on Awake.
 */
using UnityEngine;


public class EventUICardEntry : UICardEntry
{
    void Awake()
    {
        EventManager.GetInstance.SetTextFont(gameObject);
    }
}
