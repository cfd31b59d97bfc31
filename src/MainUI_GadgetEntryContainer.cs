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

    public static void RemoveUserGadget(UserGadget userGadget)
    {
        userGadgets.Remove(userGadget);
    }
}
