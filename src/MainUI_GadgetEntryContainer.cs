using System.Collections.Generic;
using Models;
using UnityEngine;

/// <summary>
/// Holds the inventory's gadget entries: one for each user gadget added and not removed since.
/// </summary>
public class MainUI_GadgetEntryContainer : MonoBehaviour
{
    private static readonly List<UserGadget> userGadgets = new List<UserGadget>();

    public static void AddUserGadget(UserGadget userGadget)
    {
        if (!userGadgets.Contains(userGadget))
        {
            userGadgets.Add(userGadget);
        }
    }

    // The icons showing this gadget show its favourite state again.
    public static void RefreshGadgetEntryForUserGadget(UserGadget userGadget)
    {
        foreach (UIGadgetEntry entry in FindObjectsOfType<UIGadgetEntry>())
        {
            if (entry.Gadget == userGadget)
            {
                entry.Refresh();
            }
        }
    }

    public static void RemoveUserGadget(UserGadget userGadget)
    {
        userGadgets.Remove(userGadget);
    }
}
