/*
 * Turns network events into battle outcomes while the component is enabled. It subscribes to
 * NetworkManager actions in OnEnable and unsubscribes in OnDisable. A network error, a master
 * client switch, or leaving the room as a non-master during the battle leads to
 * DoNetworkDisconnectMessage, which disconnects, freezes time and shows a dialog whose OK exits
 * the battle. A player who disconnects only has their network deck marked offline.
 */
using UnityEngine;

public class BattleNetworkManager : SimpleSingleton<BattleNetworkManager>
{
    private void OnEnable()
    {
        MonoSingleton<NetworkManager>.GetInstance.OnMasterClientSwitchedAction += OnMasterClientSwitchedAction;
        MonoSingleton<NetworkManager>.GetInstance.OnPhotonPlayerDisconnectedAction += OnPhotonPlayerDisconnected;
        MonoSingleton<NetworkManager>.GetInstance.OnLeftRoomAction += OnLeftRoom;
        MonoSingleton<NetworkManager>.GetInstance.OnErrorAction += OnNetworkError;
    }

    private void OnDisable()
    {
        // Unsubscribing is skipped when NetworkManager no longer has an instance.
        if (ASingleton<NetworkManager>.HasInstance())
        {
            MonoSingleton<NetworkManager>.GetInstance.OnMasterClientSwitchedAction -= OnMasterClientSwitchedAction;
            MonoSingleton<NetworkManager>.GetInstance.OnPhotonPlayerDisconnectedAction -= OnPhotonPlayerDisconnected;
            MonoSingleton<NetworkManager>.GetInstance.OnLeftRoomAction -= OnLeftRoom;
            MonoSingleton<NetworkManager>.GetInstance.OnErrorAction -= OnNetworkError;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Sets Photon's background timeout to the battle-specific value.
        PhotonNetwork.BackgroundTimeout = NetworkManager.TimeOut_Battle;
    }

    private void OnNetworkError(string error)
    {
        DoNetworkDisconnectMessage(error);
    }

    private void OnMasterClientSwitchedAction(PhotonPlayer newPlayer)
    {
        DoNetworkDisconnectMessage(Localization.Get("ERROR_PHOTON_MASTERCLIENT_LEFT"));
        ChangedMasterClient = true;
    }

    private void OnLeftRoom()
    {
        // A non-master that leaves the room treats it as losing the master. The quest master
        // itself only removes the network decks.
        if (!MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.IsQuestMaster)
        {
            DoNetworkDisconnectMessage(Localization.Get("ERROR_PHOTON_MASTERCLIENT_LEFT"));
            ChangedMasterClient = true;
        }
        else
        {
            if (ASingleton<NetworkPlayerLoader>.HasInstance())
            {
                SimpleSingleton<NetworkPlayerLoader>.GetInstance.UnspawnAllNetworkDecks();
            }
        }
    }

    private void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        // Only before the Result state; the deck stays spawned and is just flagged offline.
        if (SimpleSingleton<BattlePhaseManager>.GetInstance.CurrentState < BattlePhaseManager.States.Result)
        {
            var networkDeck = NetworkPlayerLoader.GetNetworkPlayerDeck(player);
            if (networkDeck != null)
            {
                networkDeck.PlayerInfoModel.IsOnline = false;
            }
        }
    }

    public bool ChangedMasterClient { get; private set; }

    ///////////////////////////////////////////////////////
    // Message and Dialog
    ///////////////////////////////////////////////////////
    private void DoNetworkDisconnectMessage(string error)
    {
        // Does nothing without a BattlePhaseManager or once the Result state is reached. Otherwise
        // it leaves the room, sets the time scale to zero and waits for the dialog's OK.
        if (ASingleton<BattlePhaseManager>.HasInstance() && SimpleSingleton<BattlePhaseManager>.GetInstance.CurrentState < BattlePhaseManager.States.Result)
        {
            NetworkManager.LeaveRoomAndDisconnect();
            MonoSingleton<TimeManager>.GetInstance.SetTimeScale(0.0f, 0.0f);
            DialogManager.OpenDialog_OK(error, OnConfirm_MasterSwitch, true);
        }
    }

    private void OnConfirm_MasterSwitch()
    {
        if (ASingleton<BattleGameManager>.HasInstance())
        {
            // CancelBattleFromMasterSwitch is not a win, so ExitGame ends in RefreshAPIScene.
            SimpleSingleton<BattleGameManager>.GetInstance.ExitGame(BattlePhaseManager.Results.CancelBattleFromMasterSwitch);
        }
        else
        {
            // The scene load is requested right away, without waiting on the disconnect as
            // ExitGame_IE does.
            NetworkManager.FullDisconnect();
            WorldManager.ForceLoadLevel("RefreshAPIScene", true);
        }
    }
}
