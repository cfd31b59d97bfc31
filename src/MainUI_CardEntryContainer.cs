using System.Collections.Generic;
using Models;
using UnityEngine;

/// <summary>
/// Holds the inventory's card entries: one for each user card added and not removed since.
/// </summary>
public class MainUI_CardEntryContainer : MonoBehaviour
{
    private static readonly List<UserCard> userCards = new List<UserCard>();

    public static void AddUserCard(UserCard userCard)
    {
        if (!userCards.Contains(userCard))
        {
            userCards.Add(userCard);
        }
    }

    public static void RemoveUserCard(UserCard userCard)
    {
        userCards.Remove(userCard);
    }
}
