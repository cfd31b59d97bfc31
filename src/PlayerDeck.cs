using System.Collections.Generic;
using Models;
using UnityEngine;

/// <summary>
/// A player's heroes in battle: one active at a time, the others waiting as partners.
/// </summary>
public class PlayerDeck : MonoBehaviour
{
    public List<AEntityContainer> Players = new List<AEntityContainer>();

    public AEntityContainer ActivePlayer { get; private set; }

    public PlayerInfoModel PlayerInfoModel { get; set; }

    public PhotonPlayer PhotonPlayer { get; private set; }

    public void AddPlayer(AEntityContainer player)
    {
        Players.Add(player);
        player.transform.SetParent(transform, false);
        player.gameObject.SetActive(ActivePlayer == null);
        if (ActivePlayer == null)
        {
            ActivePlayer = player;
        }
    }

    public AEntityContainer GetInactivePlayer()
    {
        return Players.Find(x => x != ActivePlayer && !x.Entity.DeathController.IsDead);
    }

    /// <summary>
    /// The next living partner takes the active one's place; a forced switch ignores the switch lock.
    /// </summary>
    public void SwitchToNextPlayer(bool force)
    {
        AEntityContainer next = GetInactivePlayer();
        if (next == null)
        {
            return;
        }
        AEntityContainer previous = ActivePlayer;
        next.Entity.WarpToPosition(previous.Entity.LocalTransform.position, previous.Entity.LocalTransform.forward);
        previous.gameObject.SetActive(false);
        next.gameObject.SetActive(true);
        ActivePlayer = next;
        PlayerManager.GetInstance.OnSwitchPlayer(this);
    }

    /// <summary>
    /// The partner comes in and chains with its first skill.
    /// </summary>
    public void DoChainChange()
    {
        SwitchToNextPlayer(false);
        ActivePlayer.Input.DoSkill(0, 0, true);
    }

    /// <summary>
    /// A waiting partner charges its SP, as the active one does (an inactive entity runs no update of its own).
    /// </summary>
    private void Update()
    {
        if (!SimpleSingleton<BattlePhaseManager>.GetInstance.IsInBattle)
        {
            return;
        }
        foreach (var player in Players)
        {
            if (player != ActivePlayer && !player.Entity.DeathController.IsDead)
            {
                player.Entity.CharacteristicsController.Update(Time.deltaTime);
            }
        }
    }

    public void SetOwner(PhotonPlayer owner, int deckViewID, int[] playerViewIDs)
    {
        PhotonPlayer = owner;
        for (int i = 0; i < Players.Count && i < playerViewIDs.Length; i++)
        {
            Players[i].SetOwner(owner, playerViewIDs[i]);
        }
    }

    public void SetAsInputType(EntityContainer_Input.InputTypes inputType)
    {
        foreach (var player in Players)
        {
            if (inputType == EntityContainer_Input.InputTypes.Network)
            {
                player.Input.SetAsNetwork();
            }
            else if (inputType == EntityContainer_Input.InputTypes.AI)
            {
                player.Input.SetAsAI();
            }
            else
            {
                player.Input.SetAsPlayer();
            }
        }
    }
}
