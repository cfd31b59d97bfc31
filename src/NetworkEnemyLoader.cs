/*
 * Mirrors enemy preloading and activation from the master client to the other clients through
 * Photon RPCs. The master calls BroadcastEntityPreload or BroadcastEntityActivation; each sends a
 * buffered RPC via the server to every client, and the handler skips the client that sent it, so
 * only remote clients act. A remote preload runs EnemyLoader's preload in a coroutine. A remote
 * activation takes a free container from EnemyLoader, gives it the master's view ID, places it at
 * the sent pose and registers it with EnemyManager. Neither broadcast sends anything while
 * disconnected or on a non-master client.
 */
using Mechanics.Abilities;
using Models;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NetworkEnemyLoader : SimpleSingleton<NetworkEnemyLoader> {
    #region Private Properties

    /// <summary>
    /// Filled on first use by the PhotonView property below.
    /// </summary>
    private PhotonView _photonView;

    #endregion Private Properties

    #region Private Methods

    /// <summary>
    /// Runs EnemyLoader's preload as a coroutine on this object; the yield waits on whatever
    /// PreloadEnemy returns.
    /// </summary>
    private IEnumerator PreloadNetworkEnemy_IE(int modelID, int level) {
        yield return EnemyLoader.GetInstance.PreloadEnemy (modelID, level);
    }

    private void PreloadNetworkEnemy(int modelID, int level) {
        StartCoroutine (PreloadNetworkEnemy_IE (modelID, level));
    }

    //Bundles up the data required to spawned a thing thats activated
    private struct ActivatingEnemyData {
        public Vector3 Position;
        public Vector3 Forward;
    }

    /// <summary>
    /// The view ID is set on the early result before waiting on the loader, and set again once the
    /// container is known to be non-null.
    /// </summary>
    private IEnumerator ActivateNetworkEnemy_IE(int viewID, ActivatingEnemyData activatingEnemyData, int modelID, bool isEssential) {
        AEntityContainer entityContainer = null;
        {
            var entityContainerLoader = EnemyLoader.GetInstance.GetFreeEnemyContainer (modelID);

            entityContainer = entityContainerLoader.GetResult ();
            if (!entityContainerLoader.IsDone()) {
                entityContainer.SetOwner (null, viewID);

                yield return entityContainerLoader;
            }
        }

        if (entityContainer != null)
        {
            entityContainer.SetOwner(null, viewID);

            entityContainer.Input.SetAsNetwork();
            // Warps to the pose sent by the master and resets the network transform view after
            // that warp, then wakes the container and registers it with EnemyManager.
            entityContainer.Entity.WarpToPosition(activatingEnemyData.Position, activatingEnemyData.Forward);

            entityContainer.Input.NetworkInput.ResetTransformView();

            entityContainer.Loader.WakeUp();
            EnemyManager.GetInstance.ActivateEnemy(entityContainer, isEssential);

            // When this client controls the entity locally, the network input set above is
            // replaced by AI input.
            if (entityContainer.Entity.NetworkController.IsLocallyControlled)
            {
                entityContainer.Input.SetAsAI();
            }
        }
    }

    private Coroutine ActivateNetworkEnemy(int viewID, ActivatingEnemyData activatingEnemyData, int modelID, bool isEssential) {
        return StartCoroutine (ActivateNetworkEnemy_IE (viewID, activatingEnemyData, modelID, isEssential));
    }

    #endregion Private Methods

    #region Public Methods

    public void BroadcastEntityPreload( BattleCharacterModel battleModel ) {
        if (!NetworkManager.IsConnected) {
            return;
        }

        if (!NetworkManager.IsMasterClient) {
            return;
        }

        int dataID = battleModel.data_id;
        int level = battleModel.level;

        // AllBufferedViaServer also delivers the call back to the sender and keeps it for clients
        // that join later, which is why PreloadEntityOnNetwork checks from.isLocal.
        PhotonView.RPC ("PreloadEntityOnNetwork", PhotonTargets.AllBufferedViaServer, PhotonNetwork.player, dataID, level);
    }

    [PunRPC]
    private void PreloadEntityOnNetwork(PhotonPlayer from, int dataID, int level) {
        if (!from.isLocal) {
            PreloadNetworkEnemy (dataID, level);
        }
    }

    public void BroadcastEntityActivation(AEntityContainer entityContainer) {
        if (!NetworkManager.IsConnected) {
            return;
        }

        if (!NetworkManager.IsMasterClient) {
            return;
        }

        // The view ID is allocated and applied on the master before sending, so the remote copies
        // built in ActivateNetworkEnemy_IE share it.
        int viewID = PhotonNetwork.AllocateViewID();
        entityContainer.SetOwner( PhotonNetwork.player, viewID );

        int modelID = entityContainer.Loader.ModelCharacter.data_id;

        var entityContainerEnemy = entityContainer.GetComponent<EntityContainer_Enemy>();
        bool isEssential = entityContainerEnemy.IsEssential;

        var position = entityContainer.Entity.LocalTransform.position;
        var forward = entityContainer.Entity.LocalTransform.forward;

        // Arguments are matched to ActivateEnemyOnNetwork by position, and the handler is found by
        // its name string.
        PhotonView.RPC("ActivateEnemyOnNetwork", PhotonTargets.AllBufferedViaServer, viewID, PhotonNetwork.player, position, forward, modelID, isEssential);
    }

    [PunRPC]
    private void ActivateEnemyOnNetwork(int viewID, PhotonPlayer from, Vector3 position, Vector3 forward, int modelID, bool isEssential) {
        if (!from.isLocal) {
            ActivatingEnemyData activatingEnemyData;

            activatingEnemyData = new ActivatingEnemyData ();

            activatingEnemyData.Position = position;
            activatingEnemyData.Forward = forward;

            ActivateNetworkEnemy (viewID, activatingEnemyData, modelID, isEssential); 
        }
    }

    #endregion Public Methods

    #region Properties

    private PhotonView PhotonView {
        get {
            if (_photonView == null) {
                _photonView = GetComponent<PhotonView>();
            }
            return _photonView;
        }
    }

    #endregion Properties
}
