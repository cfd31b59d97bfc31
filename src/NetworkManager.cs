/*
 * Wraps Photon PUN for multiplayer sessions: it configures the client once, connects with the
 * player's custom properties and optional custom authentication, and matches players through SQL
 * lobbies named after an area type. Room property C0 holds the quest ID and C1 its minimum rank,
 * so the random-join filters find rooms created by CreateRoomForQuest. Static fields carry intent
 * between a request and its asynchronous PUN callback: a failed random join falls back to creating
 * a room, and a room-name clash retries creation with the remembered arguments. PUN callbacks are
 * re-raised as C# events, and game actions travel as one RPC carrying the sender's actor ID and a
 * GenericActionIDs value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public class NetworkManager : MonoSingleton<NetworkManager>, IPunCallbacks
{
	/// <summary>
	/// Sent as a plain int by SendRPCAction and cast back in RPC_ReceiveAction, so the numeric
	/// values must stay identical on every client.
	/// </summary>
	public enum GenericActionIDs
	{
		// SYSTEM
		FROMMASTER_QuestDataReady		= 10,
		FROMCLIENT_QuestDataReady		= 11,
		FROMMASTER_StartQuest			= 12,
		
		FROMMASTER_StartEnemyLoading	= 20,

		BattleMapReady					= 50,
		BattleMapStart					= 51,

		BattleMapSwitchStart			= 60,

		EndQuest_Win					= 100,
		EndQuest_Lose					= 101,

		Continue						= 110
	}

	/// <summary>
	/// Holds a single mapping; every other cause falls back to ERROR_PHOTON_DEFAULT in
	/// GetLocKeyForDisconnectCause.
	/// </summary>
	static readonly Dictionary<DisconnectCause, string> LocKeyForDisconnectCause = new Dictionary<DisconnectCause, string>() { { DisconnectCause.DisconnectByClientTimeout, "ERROR_PHOTON_CLIENT_TIMEOUT" }, };

	/// <summary>
	/// Set by the two JoinOrCreate methods and read and cleared by OnPhotonRandomJoinFailed to
	/// decide whether a failed random join creates a room.
	/// </summary>
	static bool CreateRoomForTypeOnFailure							= false;
	static bool CreateRoomForQuestOnFailure							= false;
	
	static Models.MasterData_Area.AreaTypes AreaType				= Models.MasterData_Area.AreaTypes.None;
	static Models.MasterData_Quest TargetQuest						= null;

	/// <summary>
	/// Arguments of the last CreateRoomForQuest call, kept so OnPhotonCreateRoomFailed can repeat
	/// the same request; the retry count is reset both on success and when giving up.
	/// </summary>
	static Models.MasterData_Quest createRoomData_Quest				= null;
	static bool createRoomData_OpenMatchmaking						= false;
	static int createRoomData_CurrentRetryCount						= 0;
	
	const string PhotonVersion										= "1.0";
	const string AuthKey											= "auth_key";
	
	/// <summary>
	/// Retries happen while the count is below 5, so after a first name clash up to five more
	/// attempts are made; a sixth failure reports the error.
	/// </summary>
	const int CreateRoomMaxRetry									= 5;
	const int DefaultPort											= 5055;

	public const int TimeOut_Matchmaking							= 30;
	public const int TimeOut_Battle									= 5;
	
	public event Action<PhotonPlayer>	OnPhotonPlayerConnectedAction;
	public event Action<PhotonPlayer>	OnPhotonPlayerDisconnectedAction;
	public event Action<PhotonPlayer>	OnPhotonPlayerPropertyUpdate;
	public event Action					OnJoinedRoomAction;
	public event Action					OnLeftRoomAction;
	public event Action<PhotonPlayer>	OnMasterClientSwitchedAction;
	public event Action<string>			OnErrorAction;
	public event Action					OnPhotonRoomPropertyUpdate;
	public event Action<PhotonPlayer, GenericActionIDs> OnReceiveRPCAction;

	public RPCMessagingQueueController QueueController { get; private set; }
	public PhotonView PhotonView { get; private set; }

	
	public static bool IsConnected
	{
		get
		{
			return PhotonNetwork.connectedAndReady;
		}
	}
	
	public static bool IsMasterClient
	{
		// Also true while not connected, so code running offline behaves as the master client.
		get { return PhotonNetwork.isMasterClient || !IsConnected; }
	}
	
	public static bool IsConnectedToMasterServer
	{
		// False while connected to a game server inside a room, even though IsConnected is true.
		get { return PhotonNetwork.Server == ServerConnection.MasterServer && IsConnected; }
	}

	public static string GetLocKeyForDisconnectCause(DisconnectCause cause)
	{
		string locKey = string.Empty;
		// A missing or empty key both give the default key, so the caller always gets a usable
		// localization key.
		if (!LocKeyForDisconnectCause.TryGetValue(cause, out locKey) || string.IsNullOrEmpty(locKey))
			locKey = "ERROR_PHOTON_DEFAULT";

		return locKey;
	}

	#region Unity Event
	protected override void Awake()
	{
		base.Awake();
		
		// Settings are applied only when the peer has just been created and is not connected, so a
		// later Awake does not change settings on a live connection.
		if (!PhotonNetwork.connected && PhotonNetwork.connectionStateDetailed == ClientState.PeerCreated)
		{
			PhotonNetwork.BackgroundTimeout = TimeOut_Matchmaking;
			PhotonNetwork.logLevel = PhotonLogLevel.ErrorsOnly;
			PhotonNetwork.autoJoinLobby = false;
			PhotonNetwork.automaticallySyncScene = false;
			PhotonNetwork.autoCleanUpPlayerObjects = false;
			
			PhotonNetwork.networkingPeer.DebugOut = ExitGames.Client.Photon.DebugLevel.ERROR;
			
			NetworkLog("send rate : " + PhotonNetwork.sendRate);
			NetworkLog("send rate on serialize : " + PhotonNetwork.sendRateOnSerialize);
		}
		
		// Both components are looked up on this GameObject; SendRPCAction needs the PhotonView to
		// be present.
		this.QueueController = this.GetComponent<RPCMessagingQueueController>();
		this.PhotonView = this.GetComponent<PhotonView>();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Destroying the manager leaves any room and closes the connection.
		LeaveRoomAndDisconnect();
	}
	#endregion
	
	#region Network Manipulation
	static void SetDefaultProperties()
	{
		var newTable = new ExitGames.Client.Photon.Hashtable();
		
		newTable.Add("KEY_NICKNAME",			MonoSingleton<WebModelData>.GetInstance.UserInfos.nickname);
		newTable.Add("KEY_VIEW_ID",				MonoSingleton<WebModelData>.GetInstance.UserInfos.view_id);
		newTable.Add("KEY_MATCHMAKING_READY",	false);

		Models.PlayerInfoModel myModel = null;
		
		// A deck built from the player's own model is created when none exists, so PlayerOwner can
		// always be read and sent.
		if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.CurrentDeck == null)
		{
			MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.CurrentDeck = new Models.CurrentBattleDeck(Models.PlayerInfoModel.GenerateMyModel());
		}
		
		myModel = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.CurrentDeck.PlayerOwner;
		
		string encodedString = HTTP.JsonSerializer.Encode(myModel);
		
		// The player model goes out as a JSON string so other clients can decode it from the
		// player's properties.
		newTable.Add("KEY_PLAYERINFO",   encodedString);

		PhotonNetwork.SetPlayerCustomProperties(newTable);
	}

	public static void Connect()
	{
		// Already connected: only the player properties are republished and no new connection is
		// made.
		if (!PhotonNetwork.connected)
		{
			PhotonNetwork.playerName = MonoSingleton<WebModelData>.GetInstance.UserInfos.view_id;

			SetDefaultProperties();
			
			string authKey = MonoSingleton<WebModelData>.GetInstance.UserInfos.auth_key;
			
			System.Collections.Hashtable requestAuthData = new System.Collections.Hashtable();
			
			requestAuthData.Add(AuthKey, authKey);
			
			string encodedString = HTTP.JsonSerializer.Encode(requestAuthData);
			
			bool enableAuth = false;
			
			// Custom authentication posting the JSON auth key is only set for Staging, Review and
			// Production; any other environment connects without setting AuthValues here.
			switch (VersionHolder.EnvType)
			{
				case GameConfig.EnvTypes.Staging:
				case GameConfig.EnvTypes.Review:
				case GameConfig.EnvTypes.Production:
					enableAuth = true;
					break;
				default:
					enableAuth = false;
					break;
			}
			
			if (enableAuth)
			{
				PhotonNetwork.AuthValues = new AuthenticationValues();
				
				PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;
				PhotonNetwork.AuthValues.SetAuthPostData(encodedString);
			}
			
			string serverURL = GameConfig.PhotonURL;

			bool couldConnect = PhotonNetwork.ConnectToMaster(serverURL, DefaultPort, "0", PhotonVersion);

			// When ConnectToMaster refuses to start a connection, a reconnect is tried instead.
			if (!couldConnect)
			{
				PhotonNetwork.Reconnect();
			}
		}
		else
		{
			SetDefaultProperties();
		}
	}

	public static void Disconnect()
	{
		if (PhotonNetwork.connected)
		{
			// Message dispatching is turned back on in case it was paused, so callbacks that
			// follow the disconnect still get processed.
			PhotonNetwork.isMessageQueueRunning = true;
			PhotonNetwork.Disconnect();
		}
	}

	/// <summary>
	/// Runs on the singleton instance so static callers get a Coroutine they can yield on until the
	/// client is fully reset.
	/// </summary>
	public static Coroutine FullDisconnect()
	{
		return MonoSingleton<NetworkManager>.GetInstance.StartCoroutine(MonoSingleton<NetworkManager>.GetInstance.FullDisconnect_IE());
	}

	IEnumerator FullDisconnect_IE()
	{
		PhotonNetwork.isMessageQueueRunning = true;
		LeaveRoomAndDisconnect();

		// Finished only when PUN reports the PeerCreated state again, which is the same state
		// Awake checks before configuring.
		while (PhotonNetwork.connectionStateDetailed != ClientState.PeerCreated)
		{
			yield return null;
		}
	}

	/// <summary>
	/// In a room, PUN instantiates the prefab by name in group 0 for every client, so the prefab
	/// must be loadable by that name; outside a room, a local copy is made.
	/// </summary>
	public static GameObject NetInstantiate(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		GameObject newObj = null;
		
		if (PhotonNetwork.inRoom)
		{
			newObj = PhotonNetwork.Instantiate(prefab.name, position, rotation, 0);
		}
		else
		{
			newObj = GameObject.Instantiate(prefab, position, rotation) as GameObject;
		}
		
		return newObj;
	}

	/// <summary>
	/// Does nothing when already in a room. The lobby is named after the area type and the filter
	/// keeps rooms whose minimum rank is at most the player's level, e.g. level 12 gives "C1 &lt;=
	/// 12"; max players 0 accepts any room size.
	/// </summary>
	public static void JoinOrCreateRandomRoomForType(Models.MasterData_Area.AreaTypes areaType)
	{
		if (!PhotonNetwork.inRoom)
		{
			CreateRoomForTypeOnFailure = true;
			AreaType = areaType;
			
			var searchTable = new ExitGames.Client.Photon.Hashtable();
			
			var areaLobby = new TypedLobby(areaType.ToString(), LobbyType.SqlLobby);
			
			string sqlFilter = string.Empty;
			
			sqlFilter = string.Format("C1 <= {0}", MonoSingleton<WebModelData>.GetInstance.UserInfos.level);
			
			NetworkLog("Join random room for type : " + areaType);
			PhotonNetwork.JoinRandomRoom(searchTable, 0, MatchmakingMode.FillRoom, areaLobby, sqlFilter, null);
		}
	}

	/// <summary>
	/// Joins a room for this exact quest in the lobby of the quest area's network type, e.g.
	/// quest_id 301 gives "C0 = 301"; a failure creates a matchmaking room for the quest.
	/// </summary>
	public static void JoinOrCreateRandomRoomForQuest(Models.MasterData_Quest quest)
	{
		if (!PhotonNetwork.inRoom)
		{
			CreateRoomForQuestOnFailure = true;
			TargetQuest = quest;
			
			var areaLobby = new TypedLobby(quest.Area.NetworkAreaType.ToString(), LobbyType.SqlLobby);
			
			string sqlFilter = string.Empty;
			
			sqlFilter = string.Format("C0 = {0}", quest.quest_id);
			
			NetworkLog("Join random room for quest ID : " + quest.quest_id);
			PhotonNetwork.JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, areaLobby, sqlFilter, null);
		}
	}

	/// <summary>
	/// Does nothing when already in a room or when quest is null. The room is visible to random
	/// joins only when openMatchmaking is true; otherwise it can only be joined by name.
	/// </summary>
	public static void CreateRoomForQuest(Models.MasterData_Quest quest, bool openMatchmaking = false)
	{
		if (!PhotonNetwork.inRoom && quest != null)
		{
			createRoomData_Quest = quest;
			createRoomData_OpenMatchmaking = openMatchmaking;

			var roomOptions = new RoomOptions()
			{
				IsOpen = true,
				IsVisible = openMatchmaking,
				CustomRoomPropertiesForLobby = new string[] {"C0", "C1"}, // Don't remove it, this is the only way to build SQL filter for matchmaking and seems to crash if you have ANY empty props. Also "C" seems required ...
				CustomRoomProperties = new ExitGames.Client.Photon.Hashtable()
				{
					{"C0", quest.quest_id},
					{"C1", quest.multi_min_rank},
					{"is_matching", openMatchmaking},
					{"quest_id", quest.quest_id},
				}
			};
			
			var areaLobby = new TypedLobby(quest.Area.NetworkAreaType.ToString(), LobbyType.SqlLobby);
			
			roomOptions.MaxPlayers = (byte)quest.MaxPlayerCount;
			// PlayerTtl 0 means a player who drops out is removed from the room at once.
			roomOptions.PlayerTtl = 0;

			// Range is exclusive at the top, so names run from 10000 to 99999; a clash with an
			// existing room is retried in OnPhotonCreateRoomFailed.
			int roomName = UnityEngine.Random.Range(10000, 100000);
			
			NetworkLog(string.Format("create room with name : {0}  for quest ID : {1} ", roomName.ToString(), quest.quest_id));
			PhotonNetwork.CreateRoom(roomName.ToString(), roomOptions, areaLobby);
		}
	}
	
	public static void OpenRoomToMatchmaking()
	{
		if (PhotonNetwork.inRoom)
		{
			NetworkLog("Open room to matchmaking !");
			
			PhotonNetwork.room.open = true;
			PhotonNetwork.room.visible = true;

			PhotonNetwork.room.SetIsInMatchmaking(true);
		}
	}
	
	/// <summary>
	/// Hides the room from random joins but leaves open unchanged, so it can still be joined by
	/// name.
	/// </summary>
	public static void CloseRoomToMatchmaking()
	{
		if (PhotonNetwork.inRoom)
		{
			NetworkLog("Close room to matchmaking !");
			
			PhotonNetwork.room.visible = false;
			
			PhotonNetwork.room.SetIsInMatchmaking(false);
		}
	}
	
	public static void OpenRoom()
	{
		if (PhotonNetwork.inRoom)
		{
			NetworkLog("Open room");
			
			PhotonNetwork.room.open = true;
		}
	}
	
	/// <summary>
	/// Sets open to false and hides the room, so no player can join it by any route.
	/// </summary>
	public static void CloseRoom()
	{
		if (PhotonNetwork.inRoom)
		{
			NetworkLog("Close room");
			
			PhotonNetwork.room.open = false;

			CloseRoomToMatchmaking();
		}
	}

	/// <summary>
	/// Only the Story type collects candidates; every other type leaves the list empty and reports
	/// that no random quest is available. Candidates must be unlocked, open, allowed in
	/// multiplayer, belong to the requested area type and have a minimum rank the player has
	/// reached.
	/// </summary>
	public static void CreateRandomRoomForType(Models.MasterData_Area.AreaTypes areaType)
	{
		NetworkLog("Try get random quest from type : " + areaType);
		
		var questList = new List<Models.MasterData_Quest>();
		
		if (areaType == Models.MasterData_Area.AreaTypes.Story)
		{
			for (int i = 0; i < MonoSingleton<WebModelData>.GetInstance.MasterData.Quests.Quests.Count; i++)
			{
				var quest = MonoSingleton<WebModelData>.GetInstance.MasterData.Quests.Quests[i];
				
				if (quest != null && quest.IsUnlocked && quest.IsOpen && MonoSingleton<WebModelData>.GetInstance.UserInfos.level >= quest.multi_min_rank)
				{
					if ((quest.MultiType == Models.MasterData_Quest.MultiTypes.Normal || quest.MultiType == Models.MasterData_Quest.MultiTypes.MultiOnly))
					{
						if (!(quest.Area == null || quest.Area.NetworkAreaType != areaType))
						{
							questList.Add(quest);
						}
					}
				}
			}
		}
		
		if (questList.Count > 0)
		{
			// Range is exclusive at the top, so each candidate has the same chance of being
			// picked.
			int index = UnityEngine.Random.Range(0, questList.Count);
			Models.MasterData_Quest foundQuest = questList[index];
			
			if (foundQuest != null)
			{
				CreateRoomForQuest(foundQuest, true);
			}
			else
			{
				MonoSingleton<NetworkManager>.GetInstance.FireErrorEvent(Localization.Get("ERROR_PHOTON_QUEST_INVALID"));
			}
		}
		else
		{
			MonoSingleton<NetworkManager>.GetInstance.FireErrorEvent(Localization.Get("ERROR_PHOTON_NO_RANDOM_QUEST_AVAILABLE"));
		}
	}

	public static void JoinRoom(string roomName)
	{
		if (!PhotonNetwork.inRoom)
		{
			NetworkLog("Join room named " + roomName);
			PhotonNetwork.JoinRoom(roomName);
		}
	}

	public static void LeaveRoom()
	{
		if (PhotonNetwork.inRoom)
		{
			NetworkLog("leave current room");
			PhotonNetwork.LeaveRoom();
		}
	}

	public static void LeaveRoomAndDisconnect()
	{
		LeaveRoom();
		Disconnect();
	}
	#endregion
	
	#region ServerCallback
	public void OnConnectedToMaster()
	{
		NetworkLog("OnConnectedToMaster");
	}

	public void OnConnectedToPhoton()
	{
		NetworkLog("OnConnectedToPhoton");
	}

	public void OnConnectionFail(DisconnectCause cause)
	{
		NetworkLog("OnConnect failed : " + cause.ToString());
		
		FireErrorEvent(Localization.Get(GetLocKeyForDisconnectCause(cause)));
	}

	/// <summary>
	/// A successful creation ends any retry series, so the next series starts from zero.
	/// </summary>
	public void OnCreatedRoom()
	{
		createRoomData_CurrentRetryCount = 0;
		NetworkLog("OnCreatedRoom");
	}

	public void OnCustomAuthenticationFailed(string debugMessage)
	{
		NetworkLog("OnCustomAuthenticationFailed : " + debugMessage);
	}

	public void OnCustomAuthenticationResponse(Dictionary<string, object> data)
	{
		NetworkLog("OnCustomAuthenticationResponse : " + data.ToString());
	}

	public void OnDisconnectedFromPhoton()
	{
		NetworkLog("OnDisconnectedFromPhoton");
	}

	public void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		NetworkLog("OnFailedToConnectToPhoton : " + cause.ToString());
		
		FireErrorEvent(Localization.Get(GetLocKeyForDisconnectCause(cause)));
	}

	public void OnJoinedLobby()
	{
		NetworkLog("OnJoinedLobby");
	}

	public void OnJoinedRoom()
	{
		NetworkLog("OnJoinedRoom");
		
		if (OnJoinedRoomAction != null)
			OnJoinedRoomAction();
	}

	public void OnLeftLobby()
	{
		NetworkLog("OnLeftLobby");
	}

	public void OnLeftRoom()
	{
		NetworkLog("OnLeftRoom");
		
		if (OnLeftRoomAction != null)
			OnLeftRoomAction();
	}

	public void OnLobbyStatisticsUpdate()
	{
		NetworkLog("OnLobbyStatisticsUpdate");
	}

	public void OnMasterClientSwitched(PhotonPlayer newMasterClient)
	{
		NetworkLog("OnMasterClientSwitched to : " + newMasterClient.name);
		
		if (OnMasterClientSwitchedAction != null)
			OnMasterClientSwitchedAction(newMasterClient);
	}

	public void OnOwnershipRequest(object[] viewAndPlayer)
	{
		NetworkLog("OnOwnershipRequest with : " + viewAndPlayer.ToString());
	}

	/// <summary>
	/// codeAndMsg holds the error code as a short at index 0 and the message at index 1. Only a
	/// name clash is retried, and only while retries remain; any other error, or running out of
	/// retries, resets the count and reports the failure.
	/// </summary>
	public void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		NetworkLogError("OnPhotonCreateRoomFailed", codeAndMsg);

		if ((short)codeAndMsg[0] == ErrorCode.GameIdAlreadyExists && createRoomData_CurrentRetryCount < CreateRoomMaxRetry)
		{
			createRoomData_CurrentRetryCount++;
			CreateRoomForQuest(createRoomData_Quest, createRoomData_OpenMatchmaking);
		}
		else
		{
			createRoomData_CurrentRetryCount = 0;

			FireErrorEvent(Localization.Get("ERROR_PHOTON_FAILED_CREATE_ROOM"));
		}
	}

	public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
	{
		NetworkLog("OnPhotonCustomRoomPropertiesChanged : " + propertiesThatChanged.ToString());
		
		if (this.OnPhotonRoomPropertyUpdate != null)
			this.OnPhotonRoomPropertyUpdate();
	}

	public void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		NetworkLog("OnPhotonInstantiate : " + info.photonView.name);
	}

	public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		NetworkLog("OnPhotonJoinRoomFailed : " + codeAndMsg.ToString());
		FireErrorEvent(Localization.Get("ERROR_PHOTON_FAILED_JOIN_ROOM"));
	}
	
	public void OnPhotonMaxCccuReached()
	{
		NetworkLog("OnPhotonMaxCccuReached");
		
		FireErrorEvent(Localization.Get("ERROR_PHOTON_MAX_CCU"));
	}

	public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		NetworkLog("OnPhotonPlayerConnected : " + newPlayer.name);
		
		if (this.OnPhotonPlayerConnectedAction != null)
			this.OnPhotonPlayerConnectedAction(newPlayer);
	}

	public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		NetworkLog("OnPhotonPlayerDisconnected : " + otherPlayer.name);
		
		if (this.OnPhotonPlayerDisconnectedAction != null)
		this.OnPhotonPlayerDisconnectedAction(otherPlayer);
	}

	public void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
	{
		if (playerAndUpdatedProps.Length > 0)
		{
			var player = playerAndUpdatedProps[0] as PhotonPlayer;
			
			if (player != null)
			{
				NetworkLog("OnPhotonPlayerPropertiesChanged : " + player.name);
				
				if (this.OnPhotonPlayerPropertyUpdate != null)
					this.OnPhotonPlayerPropertyUpdate(player);
			}
		}
	}

	public void OnPhotonRandomJoinFailed(object[] codeAndMsg)
	{
		NetworkLog("OnPhotonRandomJoinFailed : " + codeAndMsg.ToString());
		// No open room matched: create one as the join asked.
		bool forType = CreateRoomForTypeOnFailure, forQuest = CreateRoomForQuestOnFailure;
		CreateRoomForTypeOnFailure = CreateRoomForQuestOnFailure = false;
		if (forType)
			CreateRandomRoomForType(AreaType);
		else if (forQuest)
			CreateRoomForQuest(TargetQuest, true);
		else
			FireErrorEvent(Localization.Get("ERROR_PHOTON_FAILED_JOIN_ROOM"));
	}

	public void OnReceivedRoomListUpdate()
	{
		NetworkLog("OnReceivedRoomListUpdate");
	}

	public void OnUpdatedFriendList()
	{
		NetworkLog("OnUpdatedFriendList");
	}

	public void OnWebRpcResponse(OperationResponse response)
	{
		NetworkLog("OnWebRpcResponse : " + response);
	}

	/// <summary>
	/// Public so the static room methods can raise errors through the singleton instance.
	/// </summary>
	public void FireErrorEvent(string error)
	{
		if (OnErrorAction != null)
			OnErrorAction(error);
	}
	#endregion
	
	#region Debug
	/// <summary>
	/// Expects codeAndMsg in PUN's failure format, with a short code at index 0 and a string
	/// message at index 1.
	/// </summary>
	public static void NetworkLogError(string log, object[] codeAndMsg)
	{
		Debug.LogError(string.Format("NETWORK : {0} : {1} - {2}", log, ((short)codeAndMsg[0]).ToString(), (string)codeAndMsg[1]));
	}
	
	public static void NetworkLog(string log)
	{
	}
	#endregion
	
	#region Events
	/// <summary>
	/// Does nothing unless connected and in a room. Only the sender's actor ID and the action ID as
	/// an int are sent.
	/// </summary>
	public void SendRPCAction(GenericActionIDs actionID, PhotonTargets target, object[] args)
	{
		if (IsConnected && PhotonNetwork.inRoom)
		{
			this.PhotonView.RPC("RPC_ReceiveAction", target, PhotonNetwork.player.ID, (int)actionID);
		
			PhotonNetwork.SendOutgoingCommands(); // Some commands might have to be sent very quickly, don't wait the queue to flush !
		}
	}

	/// <summary>
	/// PUN finds this method by the name passed in SendRPCAction, so renaming it breaks delivery.
	/// </summary>
	[PunRPC]
	public void RPC_ReceiveAction(int senderActorID, int actionID)
	{
		// Get player from player list, no player reference directly sent in RPC
		PhotonPlayer player = null;

		// Player stays null when no player in the current list has the sender's ID, e.g. a sender
		// who left before the RPC arrived, so handlers of OnReceiveRPCAction must accept a null
		// player.
		for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
		{
			if (PhotonNetwork.playerList[i].ID == senderActorID)
			{
				player = PhotonNetwork.playerList[i];
				break;
			}
		}

		if (OnReceiveRPCAction != null)
			OnReceiveRPCAction(player, (GenericActionIDs)actionID);
	}
	#endregion
}
