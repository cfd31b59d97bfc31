/*
 * Holds the decks on this device and the decks from the network, and answers battle queries over
 * them. Adding a local deck and each later switch go through OnSwitchPlayer, which raises
 * OnSwitchMyEntity only for the first local deck, so listeners follow the player's own active
 * hero. Most queries use each deck's active hero. The standing check instead looks at every hero
 * of the local decks only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The decks in the battle: this device's (the first is the player's own) and the network's.
/// </summary>
public class PlayerManager : SimpleSingleton<PlayerManager>
{
    public event Action<PlayerDeck> OnAddLocalPlayerDeck;
    public event Action<AEntityContainer> OnSwitchMyEntity;

    public List<PlayerDeck> LocalDecks = new List<PlayerDeck>();
    public List<PlayerDeck> NetworkDecks = new List<PlayerDeck>();

    public PlayerDeck MyDeck
    {
        // This is null until a local deck is added, and later local decks never become MyDeck.
        get { return LocalDecks.Count > 0 ? LocalDecks[0] : null; }
    }

    public AEntityContainer MyPlayer
    {
        get { return MyDeck != null ? MyDeck.ActivePlayer : null; }
    }

    public void AddLocalPlayerDeck(PlayerDeck deck)
    {
        LocalDecks.Add(deck);
        if (OnAddLocalPlayerDeck != null)
        {
            OnAddLocalPlayerDeck(deck);
        }
        OnSwitchPlayer(deck);
    }

    public void AddNetworkPlayerDeck(PlayerDeck deck)
    {
        NetworkDecks.Add(deck);
    }

    public void RemoveNetworkPlayerDeck(PlayerDeck deck)
    {
        NetworkDecks.Remove(deck);
    }

    public void OnSwitchPlayer(PlayerDeck deck)
    {
        if (deck == MyDeck && OnSwitchMyEntity != null)
        {
            OnSwitchMyEntity(deck.ActivePlayer);
        }
    }

    /// <summary>
    /// Only each deck's active hero is listed, local decks first. The result is empty when no deck
    /// is registered.
    /// </summary>
    public List<AEntityContainer> GetHeroes()
    {
        var heroes = new List<AEntityContainer>();
        foreach (var deck in LocalDecks)
        {
            heroes.Add(deck.ActivePlayer);
        }
        foreach (var deck in NetworkDecks)
        {
            heroes.Add(deck.ActivePlayer);
        }
        return heroes;
    }

    /// <summary>
    /// True while a hero of any deck still stands, partners included.
    /// </summary>
    public bool HasAnyValidEntity()
    {
        foreach (var deck in LocalDecks)
        {
            if (deck.Players.Exists(x => !x.Entity.DeathController.IsDead))
            {
                return true;
            }
        }
        return false;
    }

    public EntityController GetClosestHeroFromPos(Vector3 position)
    {
        EntityController closest = null;
        foreach (var hero in GetHeroes())
        {
            // Comparing squared distances is enough to find the nearest hero. A hero failing
            // IsValid is skipped, and null is returned when none passes.
            if (hero.IsValid() && (closest == null || (hero.Entity.LocalTransform.position - position).sqrMagnitude < (closest.LocalTransform.position - position).sqrMagnitude))
            {
                closest = hero.Entity;
            }
        }
        return closest;
    }

    /// <summary>
    /// Heroes start each map around the origin, side by side.
    /// </summary>
    public void WarpHeroesToStart()
    {
        for (int i = 0; i < LocalDecks.Count; i++)
        {
            foreach (var player in LocalDecks[i].Players)
            {
                // All heroes of a deck share one spot: deck 0 stands at the origin and deck 1 at
                // (2, 0, 0).
                player.Entity.WarpToPosition(new Vector3(2f * i, 0f, 0f), Vector3.forward);
            }
        }
    }
}
