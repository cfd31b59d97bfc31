/*
 * Creates, and later hands back to AI, copies of the decks that other players send. BroadcastDeck
 * allocates view IDs for a deck and up to two of its players, applies them to the local deck and
 * sends them to the other clients in a buffered RPC. A receiver builds the deck through
 * PlayerLoader when no deck exists yet for that PhotonPlayer, or reactivates the one it finds.
 * While this object is enabled, a player's disconnect moves that player's deck from the network
 * list to the local list, marks it offline and switches it to AI input.
 */
using Mechanics.Abilities;
using Models;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NetworkPlayerLoader : SimpleSingleton<NetworkPlayerLoader> {

    /// <summary>
    /// Marks the player online, adds the deck to the quest's online decks, waits for the deck load
    /// at that player's spawn index, then applies the sent view IDs, appends the nickname to the
    /// object name, sets network input and registers the deck.
    /// </summary>
    private IEnumerator SpawnNetworkPlayer(PhotonPlayer player, int deckViewID, int[] playerViewIDs) {

        PlayerInfoModel infoModel = player.GetPlayerInfoModel();
        infoModel.IsOnline = true;

        CurrentBattleDeck userDeck = new CurrentBattleDeck (infoModel);
        WebModelData.GetInstance.CurrentQuestModel.OnlineDecks.Add( userDeck );

        int spawnIndex = PlayerLoader.GetInstance.GetSpawnPointIndex (player);

        PlayerDeckLoadOperation networkDeckOp = PlayerLoader.GetInstance.SpawnDeck (userDeck, spawnIndex);
        yield return networkDeckOp;

        PlayerDeck networkDeck = networkDeckOp.GetResult ();
        networkDeck.SetOwner (player, deckViewID, playerViewIDs);

        networkDeck.gameObject.name += string.Format("_{0}", player.GetNickName());
        networkDeck.SetAsInputType (EntityContainer_Input.InputTypes.Network);

        PlayerManager.GetInstance.AddNetworkPlayerDeck (networkDeck);
    }

    /// <summary>
    /// Returns null when PlayerManager has no instance or when no network deck belongs to the
    /// player.
    /// </summary>
    public static PlayerDeck GetNetworkPlayerDeck(PhotonPlayer player) {
        if (PlayerManager.HasInstance()) {
            return PlayerManager.GetInstance.NetworkDecks.Find(x => x.PhotonPlayer == player);
        }

        return null;
    }

    /// <summary>
    /// Only IDs of at least zero are collected: IDs 12 and -1 give the array {12}. When neither ID
    /// is valid, no deck is spawned.
    /// </summary>
    private void SpawnNetworkPlayerDeck(PhotonPlayer player, int deckViewID, PairModelIDViewID player1Data, PairModelIDViewID player2Data) {
        PlayerDeck networkDeck = GetNetworkPlayerDeck(player);

        if (!networkDeck) {
            List<int> playerViewIDs = new List<int>();

            if (player1Data.IsValid()) {
                playerViewIDs.Add(player1Data.ViewID);
            }
            if (player2Data.IsValid()) {
                playerViewIDs.Add(player2Data.ViewID);
            }

            if (playerViewIDs.Count > 0) {
                StartCoroutine(SpawnNetworkPlayer(player, deckViewID, playerViewIDs.ToArray()));
            }
        }
        else {
            networkDeck.gameObject.SetActive(true);
        }
    }

    public void UnspawnAllNetworkDecks() {
        while (PlayerManager.GetInstance.NetworkDecks.Count > 0)
        {
            //Repeedly destroy from the first index since destroying it, will also initiate it's removal from PlayerManager's list
            PlayerDeck deck = PlayerManager.GetInstance.NetworkDecks[0];

            if (deck != null)
            {
                UnspawnNetworkPlayer(deck);
            }
            else
            {
                // Null entries are removed here, since UnspawnNetworkPlayer does nothing for null
                // and the loop would otherwise never shrink the list.
                PlayerManager.GetInstance.NetworkDecks.RemoveAt(0);
            }
        }
    }

    private void OnEnable() {
        MonoSingleton<NetworkManager>.GetInstance.OnPhotonPlayerDisconnectedAction += UnspawnNetworkPlayer;
    }

    private void OnDisable() {
        if (NetworkManager.HasInstance()) {
            MonoSingleton<NetworkManager>.GetInstance.OnPhotonPlayerDisconnectedAction -= UnspawnNetworkPlayer;
        }
    }

    /// <summary>
    /// The deck is kept as an AI-controlled local deck and is not destroyed.
    /// </summary>
    private void UnspawnNetworkPlayer(PlayerDeck deck) {
        if (deck != null) {
            PlayerManager.GetInstance.RemoveNetworkPlayerDeck (deck);

            PlayerManager.GetInstance.AddLocalPlayerDeck (deck);
            deck.PlayerInfoModel.IsOnline = false;

            deck.SetAsInputType (EntityContainer_Input.InputTypes.AI);
        }
    }


    private void UnspawnNetworkPlayer(PhotonPlayer player) {
        PlayerDeck networkDeck = GetNetworkPlayerDeck(player);

        if (networkDeck != null) {
            UnspawnNetworkPlayer (networkDeck);
        }
    }

    public void BroadcastDeck(PlayerDeck deck) {
        if (!NetworkManager.IsConnected) {
            return;
        }

        int deckViewID = PhotonNetwork.AllocateViewID ();
        PairModelIDViewID player1Data = new PairModelIDViewID();
        PairModelIDViewID player2Data = new PairModelIDViewID ();

        // A missing player keeps the default -1: a deck with one player gives {id, -1}.
        int[] playerIDs = new int[2];

        if (deck.Players.Count > 0) {
            player1Data.ViewID = PhotonNetwork.AllocateViewID();
        }
        if (deck.Players.Count > 1) {
            player2Data.ViewID = PhotonNetwork.AllocateViewID();
        }

        playerIDs [0] = player1Data.ViewID;
        playerIDs [1] = player2Data.ViewID;

        deck.SetOwner (PhotonNetwork.player, deckViewID, playerIDs);

        var view = GetComponent<PhotonView> ();
        // OthersBuffered leaves out the sender and keeps the call for clients that join later.
        view.RPC ("SpawnPlayerDeckOnNetwork", PhotonTargets.OthersBuffered, PhotonNetwork.player, deckViewID, player1Data.ViewID, player2Data.ViewID);
    }

    [PunRPC]
    private void SpawnPlayerDeckOnNetwork(PhotonPlayer player, int deckViewID, int player1ViewID, int player2ViewID) {
        if (!player.isLocal) {
            PairModelIDViewID player1Data = new PairModelIDViewID (player1ViewID);
            PairModelIDViewID player2Data = new PairModelIDViewID (player2ViewID);

            SpawnNetworkPlayerDeck (player, deckViewID, player1Data, player2Data);           
        }
    }

    /// <summary>
    /// A ViewID of -1 marks no player; IsValid accepts zero and above.
    /// </summary>
    private class PairModelIDViewID {
        public int ViewID = -1;

        public PairModelIDViewID() {
        }

        public PairModelIDViewID(int viewID) : this() {
            this.ViewID = viewID;
        }

        public bool IsValid() {
            return ViewID >= 0;
        }
    }
}
