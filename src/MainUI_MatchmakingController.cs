/*
 * Runs the matchmaking menu as a state machine built from coroutines on top of Photon rooms. One
 * of the static ReplaceMenu overloads records how the menu should start. OnMenuActivate then picks
 * the first state, StartProcess maps each state to a coroutine factory, and MatchmakingPhases runs
 * one state coroutine at a time; each state coroutine sets NextState before it ends.
 * NetworkManager events subscribed in OnEnable keep a per-player model cache and redraw the player
 * slots through SyncMatchmakingEntries, and failures go through OnNetworkError, which stops every
 * coroutine, leaves the room and goes back. To launch, the master closes the room, publishes the
 * participating players, prepares the quest, asks guests to prepare, and sends the start RPC once
 * each remaining guest has replied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Models;

public class MainUI_MatchmakingController : AUIMenuEventListener
{
	/// <summary>
	/// Seconds allowed for connecting; Connect_IE adds Time.deltaTime each frame and gives up once
	/// the sum reaches this value.
	/// </summary>
	private const float ConnectTimeOut = 30f;
	public Button LaunchQuestButton;
	public Button MatchmakingReadyButton;
	public GameObject LaunchQuestContainer;
	public GameObject MatchmakingReadyContainer;
	public GameObject MatchmakingReadyValidatedContainer;
	public CustomToggle MatchmakingToggle;
	public GameObject MatchmakingButtonMask;
	public GameObject LaunchQuestMask;
	public Text RoomNameText;
	public FXController_Particle NetworkFX;
	public UITweener NetworkEffect;
	public RectTransform four_Match;
	public RectTransform three_Match;
	public RectTransform two_Match;
	/// <summary>
	/// True while the master is launching. It pauses Update's container toggling and the redraws on
	/// property updates, and it keeps OnMenuDeactivate from disconnecting.
	/// </summary>
	public bool IsLaunchingQuest;
	/// <summary>
	/// Set on deactivation or after an error. It suppresses the kicked-from-room error and causes
	/// incoming RPCs to be ignored.
	/// </summary>
	public bool IsClosingMenu;
	public bool IsInProcess;
	/// <summary>
	/// Slot views for the four-player layout. This list also serves the default case when the
	/// quest's max player count is not 2 or 3.
	/// </summary>
	public List<MatchmakingEntryController> MatchmakingEntries = new List<MatchmakingEntryController>();
	public List<MatchmakingEntryController> MatchmakingEntries_Three = new List<MatchmakingEntryController>();
	public List<MatchmakingEntryController> MatchmakingEntries_Two = new List<MatchmakingEntryController>();
	/// <summary>
	/// Keyed by the int value of states and refilled by StartProcess; MatchmakingPhases looks up
	/// the current state here to get the coroutine to run.
	/// </summary>
	private Dictionary<int, Coroutine> StateCoroutines = new Dictionary<int, Coroutine>();
	/// <summary>
	/// Guests that have sent FROMCLIENT_QuestDataReady. LaunchQuest_IE waits until this count
	/// reaches the number of other players, and disconnects remove entries.
	/// </summary>
	private List<PhotonPlayer> ReadyClients = new List<PhotonPlayer>();
	/// <summary>
	/// Cached PlayerInfoModel for each player, written on connect and removed on disconnect. A slot
	/// whose player has no cached model is shown cleared.
	/// </summary>
	private Dictionary<PhotonPlayer, PlayerInfoModel> PlayerInfoModelForPhotonPlayers = new Dictionary<PhotonPlayer, PlayerInfoModel>();
	/// <summary>
	/// Set when the quest-ready RPC arrives before the local view id appears in the room's
	/// participating list. The next room property update then retries CLIENT_PrepareQuest.
	/// </summary>
	private bool isClientWaitingForRoomProperty;
	/// <summary>
	/// Keeps the WaitForFriends_IE and WaitForPlayers_IE loops running. Tap handlers clear it after
	/// choosing NextState so that MatchmakingPhases moves on next frame.
	/// </summary>
	private bool waitForInput;
	/// <summary>
	/// Lets displayQuestHeader set the background and header once, and lets OnPrepareDeactivate
	/// clear them only if they were set.
	/// </summary>
	private bool IsQuestHeaderDisplayed;
	private MainUI_PortalController PortalController;
	private MainUI_UserInfoController UserInfoController;

	public bool IsInMatchmaking
	{
		get
		{
			// Requires being in a room whose matchmaking flag, read through the room extension, is
			// set.
			return PhotonNetwork.inRoom && PhotonNetwork.room.GetIsInMatchmaking();
		}
	}

	public MainUI_MatchmakingController.states CurrentState
	{
		get;
		private set;
	}

	public MainUI_MatchmakingController.states NextState
	{
		get;
		private set;
	}

	/// <summary>
	/// Written by ReplaceMenu just before the menu is shown and read by OnMenuActivate to choose
	/// the first state.
	/// </summary>
	public static MainUI_MatchmakingController.InitializeModes InitializeMode = MainUI_MatchmakingController.InitializeModes.CreateRoomForSelectedQuest;

	public static MasterData_Area.AreaTypes AreaType = MasterData_Area.AreaTypes.None;

	/// <summary>
	/// Room name used only by JoinSpecificRoom_IE; only the string overload of ReplaceMenu writes
	/// it.
	/// </summary>
	private static string RoomCode = string.Empty;

	/// <summary>
	/// Inside this class the name Coroutine refers to this nested delegate, not
	/// UnityEngine.Coroutine. It is a parameterless factory that returns a fresh IEnumerator for
	/// each state run.
	/// </summary>
	private delegate IEnumerator Coroutine();

	public enum InitializeModes
	{
		CreateRoomForSelectedQuest,
		MatchmakingQuestType,
		JoinRoomCode
	}

	public enum states
	{
		Idle,
		InitializeMatchmakingType,
		CreateSpecificRoom,
		JoinSpecificRoom,
		WaitForFriends,
		OpenMatchmaking,
		WaitForPlayers,
		CloseMatchmaking,
		LaunchQuest,
		WaitWorldLoading,
		End
	}

	/// <summary>
	/// Buttons stay disabled until a state coroutine decides who may use them; the sync hides or
	/// fills slots from the current room.
	/// </summary>
	private void Awake()
	{
		this.LaunchQuestButton.interactable = false;
		this.MatchmakingReadyButton.interactable = false;
		this.MatchmakingToggle.Interactable = false;
		this.SyncMatchmakingEntries();
	}

	/// <summary>
	/// Passes focus changes on to each entry in the four-slot list.
	/// </summary>
	public override void OnLoseFocus()
	{
		base.OnLoseFocus();
		for (int i = 0; i < this.MatchmakingEntries.Count; i++)
		{
			this.MatchmakingEntries[i].OnLoseFocus();
		}
	}

	public override void OnGainFocus()
	{
		base.OnGainFocus();
		for (int i = 0; i < this.MatchmakingEntries.Count; i++)
		{
			this.MatchmakingEntries[i].OnGainFocus();
		}
	}

	/// <summary>
	/// Only records the target state. The switch happens when the running state coroutine finishes
	/// and MatchmakingPhases loops again.
	/// </summary>
	private void SetNextState(MainUI_MatchmakingController.states state)
	{
		this.NextState = state;
	}

	private void StartProcess(MainUI_MatchmakingController.states initState)
	{
		// Cleared first because Dictionary.Add throws on a duplicate key, and this method runs on
		// every menu activation.
		this.StateCoroutines.Clear();
		this.StateCoroutines.Add((int)MainUI_MatchmakingController.states.InitializeMatchmakingType, new Coroutine(this.CreateOrJoinRoomFromType_IE));
		this.StateCoroutines.Add((int)MainUI_MatchmakingController.states.CreateSpecificRoom, new Coroutine(this.CreateRoomForSpecificQuest_IE));
		this.StateCoroutines.Add((int)MainUI_MatchmakingController.states.JoinSpecificRoom, new Coroutine(this.JoinSpecificRoom_IE));
		this.StateCoroutines.Add((int)MainUI_MatchmakingController.states.WaitForFriends, new Coroutine(this.WaitForFriends_IE));
		this.StateCoroutines.Add((int)MainUI_MatchmakingController.states.WaitForPlayers, new Coroutine(this.WaitForPlayers_IE));
		this.StateCoroutines.Add((int)MainUI_MatchmakingController.states.OpenMatchmaking, new Coroutine(this.OpenMatchmaking_IE));
		this.StateCoroutines.Add((int)MainUI_MatchmakingController.states.CloseMatchmaking, new Coroutine(this.CloseMatchmaking_IE));
		this.StateCoroutines.Add((int)MainUI_MatchmakingController.states.LaunchQuest, new Coroutine(this.LaunchQuest_IE));
		this.StateCoroutines.Add((int)MainUI_MatchmakingController.states.WaitWorldLoading, new Coroutine(this.WaitWorldLoading_IE));
		// CurrentState and NextState both start as initState, so the first loop of
		// MatchmakingPhases runs initState's coroutine.
		this.CurrentState = initState;
		this.SetNextState(initState);
		base.StartCoroutine(this.MatchmakingPhases());
	}

	/// <summary>
	/// Starts random matchmaking for an area type; the menu then begins in
	/// InitializeMatchmakingType.
	/// </summary>
	public static void ReplaceMenu(MasterData_Area.AreaTypes matchmakingQuestType)
	{
		MainUI_MatchmakingController.InitializeMode = MainUI_MatchmakingController.InitializeModes.MatchmakingQuestType;
		MainUI_MatchmakingController.AreaType = matchmakingQuestType;
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Matchmaking);
	}

	public static void ReplaceMenu(MainUI_MatchmakingController.InitializeModes initializeMode)
	{
		MainUI_MatchmakingController.InitializeMode = initializeMode;
		MainUI_MatchmakingController.AreaType = MasterData_Area.AreaTypes.None;
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Matchmaking);
	}

	/// <summary>
	/// Joins a room by name; the menu then begins in JoinSpecificRoom.
	/// </summary>
	public static void ReplaceMenu(string roomCode)
	{
		MainUI_MatchmakingController.InitializeMode = MainUI_MatchmakingController.InitializeModes.JoinRoomCode;
		MainUI_MatchmakingController.AreaType = MasterData_Area.AreaTypes.None;
		MainUI_MatchmakingController.RoomCode = roomCode;
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Matchmaking);
	}

	private void OnEnable()
	{
		// Each subscription here has a matching removal in OnDisable. Removing a new delegate
		// instance works because delegate equality compares target and method.
		MonoSingleton<NetworkManager>.GetInstance.OnPhotonPlayerConnectedAction += new Action<PhotonPlayer>(this.On_PhotonPlayerConnected);
		MonoSingleton<NetworkManager>.GetInstance.OnPhotonPlayerDisconnectedAction += new Action<PhotonPlayer>(this.On_PhotonPlayerDisconnected);
		MonoSingleton<NetworkManager>.GetInstance.OnErrorAction += new Action<string>(this.OnNetworkError);
		MonoSingleton<NetworkManager>.GetInstance.OnReceiveRPCAction += new Action<PhotonPlayer, NetworkManager.GenericActionIDs>(this.OnReceiveRPCAction);
		MonoSingleton<NetworkManager>.GetInstance.OnJoinedRoomAction += new Action(this.OnJoinRoom);
		MonoSingleton<NetworkManager>.GetInstance.OnLeftRoomAction += new Action(this.GetInstance_OnLeftRoomAction);
		MonoSingleton<NetworkManager>.GetInstance.OnMasterClientSwitchedAction += new Action<PhotonPlayer>(this.OnMasterClientChanged);
		MonoSingleton<NetworkManager>.GetInstance.OnPhotonPlayerPropertyUpdate += new Action<PhotonPlayer>(this.OnPhotonPlayerPropertyUpdate);
		MonoSingleton<NetworkManager>.GetInstance.OnPhotonRoomPropertyUpdate += new Action(this.GetInstance_OnPhotonRoomPropertyUpdate);
	}

	private void GetInstance_OnPhotonRoomPropertyUpdate()
	{
		// Room property updates matter only while a guest is waiting for its view id to appear
		// among the participants.
		if (this.isClientWaitingForRoomProperty)
		{
			this.CLIENT_PrepareQuest();
		}
	}

	private void GetInstance_OnLeftRoomAction()
	{
		// Leaving the room is an error unless the menu itself is closing, for example through
		// OnMenuDeactivate or OnNetworkError.
		if (!this.IsClosingMenu)
		{
			this.OnNetworkError(Localization.Get("ERROR_PHOTON_KICKED_FROM_ROOM"));
		}
	}

	private void OnDisable()
	{
		// The NetworkManager instance is touched only if one exists.
		if (ASingleton<NetworkManager>.HasInstance())
		{
			MonoSingleton<NetworkManager>.GetInstance.OnPhotonPlayerConnectedAction -= new Action<PhotonPlayer>(this.On_PhotonPlayerConnected);
			MonoSingleton<NetworkManager>.GetInstance.OnPhotonPlayerDisconnectedAction -= new Action<PhotonPlayer>(this.On_PhotonPlayerDisconnected);
			MonoSingleton<NetworkManager>.GetInstance.OnErrorAction -= new Action<string>(this.OnNetworkError);
			MonoSingleton<NetworkManager>.GetInstance.OnReceiveRPCAction -= new Action<PhotonPlayer, NetworkManager.GenericActionIDs>(this.OnReceiveRPCAction);
			MonoSingleton<NetworkManager>.GetInstance.OnJoinedRoomAction -= new Action(this.OnJoinRoom);
			MonoSingleton<NetworkManager>.GetInstance.OnLeftRoomAction -= new Action(this.GetInstance_OnLeftRoomAction);
			MonoSingleton<NetworkManager>.GetInstance.OnMasterClientSwitchedAction -= new Action<PhotonPlayer>(this.OnMasterClientChanged);
			MonoSingleton<NetworkManager>.GetInstance.OnPhotonPlayerPropertyUpdate -= new Action<PhotonPlayer>(this.OnPhotonPlayerPropertyUpdate);
			MonoSingleton<NetworkManager>.GetInstance.OnPhotonRoomPropertyUpdate -= new Action(this.GetInstance_OnPhotonRoomPropertyUpdate);
		}
	}

	/// <summary>
	/// Resets launch and close flags, blocks portal input, locks the user info button and UI
	/// controls, and applies the matchmaking background timeout before choosing the first state
	/// from InitializeMode.
	/// </summary>
	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		this.IsLaunchingQuest = this.IsClosingMenu = false;
		this.isClientWaitingForRoomProperty = false;
		this.NetworkEffect.ResetToBeginning();
		this.NetworkFX.Stop();
		if (this.PortalController == null)
		{
			this.PortalController = UnityEngine.Object.FindObjectOfType<MainUI_PortalController>();
		}
		if (this.PortalController != null)
		{
			this.PortalController.SetInputBlockActive(true);
		}
		if (this.UserInfoController == null)
		{
			this.UserInfoController = UnityEngine.Object.FindObjectOfType<MainUI_UserInfoController>();
		}
		if (this.UserInfoController != null)
		{
			this.UserInfoController.SetUserInfoButtonInteractable(false);
		}
		this.SyncMatchmakingEntries();
		this.MatchmakingToggle.Interactable = false;
		this.MatchmakingToggle.IsOn = this.IsInMatchmaking;
		this.LaunchQuestButton.interactable = false;
		this.MatchmakingReadyButton.interactable = false;
		PhotonNetwork.BackgroundTimeout = NetworkManager.TimeOut_Matchmaking;
		this.MatchmakingReadyValidatedContainer.SetActiveSafe(false);
		if (MainUI_MatchmakingController.InitializeMode == MainUI_MatchmakingController.InitializeModes.CreateRoomForSelectedQuest)
		{
			// Only this mode already has a selected quest. The other modes clear SelectedQuest and
			// show the header from OnJoinRoom once the room's quest id is known.
			this.displayQuestHeader();
			this.StartProcess(MainUI_MatchmakingController.states.CreateSpecificRoom);
		}
		else if (MainUI_MatchmakingController.InitializeMode == MainUI_MatchmakingController.InitializeModes.MatchmakingQuestType)
		{
			this.StartProcess(MainUI_MatchmakingController.states.InitializeMatchmakingType);
		}
		else if (MainUI_MatchmakingController.InitializeMode == MainUI_MatchmakingController.InitializeModes.JoinRoomCode)
		{
			this.StartProcess(MainUI_MatchmakingController.states.JoinSpecificRoom);
		}
	}

	public override void OnMenuDeactivate()
	{
		base.OnMenuDeactivate();
		this.IsClosingMenu = true;
		if (this.PortalController != null)
		{
			this.PortalController.SetInputBlockActive(false);
		}
		if (this.UserInfoController != null)
		{
			this.UserInfoController.SetUserInfoButtonInteractable(true);
		}
		// Stops MatchmakingPhases and any state coroutine, so no state keeps running after
		// deactivation.
		base.StopAllCoroutines();
		// When a quest is launching, the connection is kept for the battle scene; otherwise the
		// player leaves the room and disconnects.
		if (!this.IsLaunchingQuest)
		{
			NetworkManager.LeaveRoomAndDisconnect();
		}
	}

	public override void OnPrepareDeactivate()
	{
		base.OnPrepareDeactivate();
		if (this.IsQuestHeaderDisplayed)
		{
			SimpleSingleton<MainSceneBGController>.GetInstance.ClearQuestHeader();
			SimpleSingleton<MainSceneBGController>.GetInstance.ClearBG();
			this.IsQuestHeaderDisplayed = false;
		}
	}

	/// <summary>
	/// Any change of master is treated as the host leaving and ends matchmaking.
	/// </summary>
	private void OnMasterClientChanged(PhotonPlayer newMaster)
	{
		this.OnNetworkError(Localization.Get("ERROR_PHOTON_MATCHMAKING_HOST_LEFT"));
	}

	private void OnJoinRoom()
	{
		// A room that is already closed when joined is reported as the host having left.
		if (!PhotonNetwork.room.open)
		{
			this.OnNetworkError(Localization.Get("ERROR_PHOTON_MATCHMAKING_HOST_LEFT"));
			return;
		}
		// The quest comes from the room's quest id resolved through master data, and becomes the
		// locally selected quest.
		int questID = PhotonNetwork.room.GetQuestID();
		MasterData_Quest questForID = MonoSingleton<WebModelData>.GetInstance.MasterData.Quests.GetQuestForID(questID);
		if (questForID == null)
		{
			Debug.LogError("invalid quest when joining room : " + questID);
			this.OnNetworkError(Localization.Get("ERROR_PHOTON_QUEST_INVALID"));
			return;
		}
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest = questForID;
		this.displayQuestHeader();
		// Runs the connect handler for every player already in the room, so the model cache and
		// slots include them.
		for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
		{
			this.On_PhotonPlayerConnected(PhotonNetwork.playerList[i]);
		}
	}

	private void displayQuestHeader()
	{
		// Shows the header only the first time and only if a quest is selected; otherwise it logs
		// an error unless a header is already shown.
		if (!this.IsQuestHeaderDisplayed && MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel != null && MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest != null)
		{
			this.IsQuestHeaderDisplayed = true;
			SimpleSingleton<MainSceneBGController>.GetInstance.SetBG(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.Area);
			SimpleSingleton<MainSceneBGController>.GetInstance.SetQuestHeader(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest);
		}
		else if (!this.IsQuestHeaderDisplayed)
		{
			Debug.LogError("Trying to display quest header with invalid quest");
		}
	}

	/// <summary>
	/// Orders players as shown in the slots: drops null or inactive players, sorts by ID and moves
	/// the master first. For example, IDs 1, 2, 3 with master 3 become 3, 1, 2. It then fills the
	/// slot list matching the quest's max player count.
	/// </summary>
	private void SyncMatchmakingEntries()
	{
		// Stays 0 when no quest is selected, as right after JoinSpecificRoom_IE or
		// CreateOrJoinRoomFromType_IE clear it. In that case the default branch locks every
		// four-slot entry after those holding players.
		int maxPlayerCount = 0;
		if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel != null && MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest != null)
		{
			maxPlayerCount = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.MaxPlayerCount;
		}
		List<PhotonPlayer> list = new List<PhotonPlayer>();
		list.AddRange(PhotonNetwork.playerList);
		list.RemoveAll((PhotonPlayer x) => x == null || x.isInactive);
		list.Sort((PhotonPlayer x, PhotonPlayer y) => x.ID.CompareTo(y.ID));
		PhotonPlayer masterClient = list.Find((PhotonPlayer x) => x.isMasterClient);
		if (masterClient != null)
		{
			list.Remove(masterClient);
			list.Insert(0, masterClient);
		}
		if (PhotonNetwork.inRoom)
		{
			// Declared outside the loops so that after filling, i equals the number of players,
			// and the switch below continues from that slot.
			int i;
			if (maxPlayerCount == 2)
			{
				for (i = 0; i < list.Count; i++)
				{
					if (i < this.MatchmakingEntries_Two.Count)
					{
						PlayerInfoModel playerInfoModel = null;
						if (this.PlayerInfoModelForPhotonPlayers.TryGetValue(list[i], out playerInfoModel) && playerInfoModel != null)
						{
							this.MatchmakingEntries_Two[i].Initialize(list[i], playerInfoModel);
							this.MatchmakingEntries_Two[i].gameObject.SetActive(true);
						}
						else
						{
							this.MatchmakingEntries_Two[i].Clear(this.IsInMatchmaking);
						}
					}
				}
			}
			else if (maxPlayerCount == 3)
			{
				for (i = 0; i < list.Count; i++)
				{
					if (i < this.MatchmakingEntries_Three.Count)
					{
						PlayerInfoModel playerInfoModel2 = null;
						if (this.PlayerInfoModelForPhotonPlayers.TryGetValue(list[i], out playerInfoModel2) && playerInfoModel2 != null)
						{
							this.MatchmakingEntries_Three[i].Initialize(list[i], playerInfoModel2);
							this.MatchmakingEntries_Three[i].gameObject.SetActive(true);
						}
						else
						{
							this.MatchmakingEntries_Three[i].Clear(this.IsInMatchmaking);
						}
					}
				}
			}
			else
			{
				for (i = 0; i < list.Count; i++)
				{
					if (i < this.MatchmakingEntries.Count)
					{
						PlayerInfoModel playerInfoModel3 = null;
						if (this.PlayerInfoModelForPhotonPlayers.TryGetValue(list[i], out playerInfoModel3) && playerInfoModel3 != null)
						{
							this.MatchmakingEntries[i].Initialize(list[i], playerInfoModel3);
							this.MatchmakingEntries[i].gameObject.SetActive(true);
						}
						else
						{
							this.MatchmakingEntries[i].Clear(this.IsInMatchmaking);
						}
					}
				}
			}
			// The remaining slots below maxPlayerCount are cleared as open, and those at or above
			// it are locked. For example, with max 2, one player and a four-slot layout, slot 1 is
			// cleared and slots 2 and 3 are locked; with max 3 and one player, slots 1 and 2 are
			// cleared.
			switch (maxPlayerCount)
			{
			case 2:
				this.two_Match.gameObject.SetActive(true);
				this.three_Match.gameObject.SetActive(false);
				this.four_Match.gameObject.SetActive(false);
				for (; i < this.MatchmakingEntries_Two.Count; i++)
				{
					if (i >= maxPlayerCount)
					{
						this.MatchmakingEntries_Two[i].SetLocked();
					}
					else
					{
						this.MatchmakingEntries_Two[i].Clear(this.IsInMatchmaking);
					}
					this.MatchmakingEntries_Two[i].gameObject.SetActive(true);
				}
				break;
			case 3:
				this.three_Match.gameObject.SetActive(true);
				this.two_Match.gameObject.SetActive(false);
				this.four_Match.gameObject.SetActive(false);
				for (; i < this.MatchmakingEntries_Three.Count; i++)
				{
					if (i >= maxPlayerCount)
					{
						this.MatchmakingEntries_Three[i].SetLocked();
					}
					else
					{
						this.MatchmakingEntries_Three[i].Clear(this.IsInMatchmaking);
					}
					this.MatchmakingEntries_Three[i].gameObject.SetActive(true);
				}
				break;
			case 4:
				this.four_Match.gameObject.SetActive(true);
				this.three_Match.gameObject.SetActive(false);
				this.two_Match.gameObject.SetActive(false);
				for (; i < this.MatchmakingEntries.Count; i++)
				{
					if (i >= maxPlayerCount)
					{
						this.MatchmakingEntries[i].SetLocked();
					}
					else
					{
						this.MatchmakingEntries[i].Clear(this.IsInMatchmaking);
					}
					this.MatchmakingEntries[i].gameObject.SetActive(true);
				}
				break;
			default:
				this.four_Match.gameObject.SetActive(true);
				this.three_Match.gameObject.SetActive(false);
				this.two_Match.gameObject.SetActive(false);
				for (; i < this.MatchmakingEntries.Count; i++)
				{
					if (i >= maxPlayerCount)
					{
						this.MatchmakingEntries[i].SetLocked();
					}
					else
					{
						this.MatchmakingEntries[i].Clear(this.IsInMatchmaking);
					}
					this.MatchmakingEntries[i].gameObject.SetActive(true);
				}
				break;
			}
		}
		else
		{
			// Outside a room, only the four-slot list is hidden.
			for (int j = 0; j < this.MatchmakingEntries.Count; j++)
			{
				this.MatchmakingEntries[j].gameObject.SetActive(false);
			}
		}
	}

	private void OnPhotonPlayerPropertyUpdate(PhotonPlayer photonPlayer)
	{
		// Redraws are skipped while the master is launching.
		if (!this.IsLaunchingQuest)
		{
			this.SyncMatchmakingEntries();
		}
	}

	private void On_PhotonPlayerConnected(PhotonPlayer photonPlayer)
	{
		// During a launch the master disconnects anyone who joins, though the player is still
		// recorded and drawn below.
		if (NetworkManager.IsMasterClient && this.IsLaunchingQuest)
		{
			PhotonNetwork.CloseConnection(photonPlayer);
		}
		PlayerInfoModel playerInfoModel = photonPlayer.GetPlayerInfoModel();
		// Overwrites an existing entry so the model read from the player's current properties
		// replaces the cached one.
		if (this.PlayerInfoModelForPhotonPlayers.ContainsKey(photonPlayer))
		{
			this.PlayerInfoModelForPhotonPlayers[photonPlayer] = playerInfoModel;
		}
		else
		{
			this.PlayerInfoModelForPhotonPlayers.Add(photonPlayer, playerInfoModel);
		}
		this.SyncMatchmakingEntries();
	}

	private void On_PhotonPlayerDisconnected(PhotonPlayer photonPlayer)
	{
		this.PlayerInfoModelForPhotonPlayers.Remove(photonPlayer);
		this.SyncMatchmakingEntries();
		// Dropping a disconnected guest from ReadyClients keeps the stored replies in step with
		// the players still present.
		if (this.ReadyClients.Contains(photonPlayer))
		{
			this.ReadyClients.Remove(photonPlayer);
		}
	}

	private IEnumerator Connect_IE()
	{
		// Polled every frame. On timeout, OnNetworkError's StopAllCoroutines also stops the
		// coroutine that is waiting on this one, so that caller never goes on to create or join a
		// room.
		NetworkManager.Connect();
		float connectTimer = 0f;
		while (!NetworkManager.IsConnected)
		{
			connectTimer += Time.deltaTime;
			if (connectTimer >= ConnectTimeOut)
			{
				this.OnNetworkError(Localization.Get("ERROR_PHOTON_FAILED_TO_CONNECT"));
				// These peer resets still run after OnNetworkError, because stopping takes effect
				// at the next yield.
				PhotonNetwork.networkingPeer.StopThread();
				PhotonNetwork.networkingPeer.IsInitialConnect = false;
				PhotonNetwork.networkingPeer.TrafficStatsReset();
				yield break;
			}
			yield return null;
		}
		yield break;
	}

	private IEnumerator LeaveRoom_IE()
	{
		if (PhotonNetwork.inRoom)
		{
			NetworkManager.LeaveRoom();
			// Waits until the room is left and the client is back on the master server, where
			// Photon handles room joining and creation.
			while (PhotonNetwork.inRoom || !NetworkManager.IsConnectedToMasterServer)
			{
				yield return null;
			}
		}
		yield break;
	}

	/// <summary>
	/// Creates a private room for the already selected quest, with a loading dialog whose cancel
	/// leads to OnTap_NetworkCancel. It waits with no limit until the room is entered, then goes to
	/// WaitForFriends.
	/// </summary>
	private IEnumerator CreateRoomForSpecificQuest_IE()
	{
		this.IsInProcess = true;
		this.SyncMatchmakingEntries();
		DialogManager.OpenDialog_LoadingNetworkConnect(new Action(this.OnTap_NetworkCancel));
		yield return base.StartCoroutine(this.Connect_IE());
		NetworkManager.CreateRoomForQuest(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest, false);
		while (!PhotonNetwork.inRoom)
		{
			yield return null;
		}
		// Adds the local player's model to the cache and redraws the slots.
		this.On_PhotonPlayerConnected(PhotonNetwork.player);
		bool isMatchmakingReady = PhotonNetwork.player.IsMatchmakingReady();
		// Shows the ready mark if the local player's properties already carry the ready flag.
		this.MatchmakingReadyValidatedContainer.SetActiveSafe(isMatchmakingReady);
		DialogManager.CloseDialog_LoadingNetworkConnect();
		this.IsInProcess = false;
		this.SetNextState(MainUI_MatchmakingController.states.WaitForFriends);
		yield break;
	}

	private IEnumerator JoinSpecificRoom_IE()
	{
		this.IsInProcess = true;
		DialogManager.OpenDialog_LoadingNetworkConnect(new Action(this.OnTap_NetworkCancel));
		// Clearing the quest lets OnJoinRoom take the quest from the joined room's quest id.
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest = null;
		this.SyncMatchmakingEntries();
		yield return base.StartCoroutine(this.Connect_IE());
		NetworkManager.JoinRoom(MainUI_MatchmakingController.RoomCode);
		while (!PhotonNetwork.inRoom)
		{
			yield return null;
		}
		this.On_PhotonPlayerConnected(PhotonNetwork.player);
		bool isMatchmakingReady = PhotonNetwork.player.IsMatchmakingReady();
		this.MatchmakingReadyValidatedContainer.SetActiveSafe(isMatchmakingReady);
		DialogManager.CloseDialog_LoadingNetworkConnect();
		this.IsInProcess = false;
		// The next state follows the joined room's matchmaking flag: a public room waits for
		// players, a private one waits for friends.
		if (this.IsInMatchmaking)
		{
			this.SetNextState(MainUI_MatchmakingController.states.WaitForPlayers);
		}
		else
		{
			this.SetNextState(MainUI_MatchmakingController.states.WaitForFriends);
		}
		yield break;
	}

	/// <summary>
	/// Random matchmaking by area type: it connects, leaves any current room, then joins or creates
	/// a random room of that type and waits for players.
	/// </summary>
	private IEnumerator CreateOrJoinRoomFromType_IE()
	{
		this.IsInProcess = true;
		DialogManager.OpenDialog_LoadingNetworkConnect(new Action(this.OnTap_NetworkCancel));
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest = null;
		this.SyncMatchmakingEntries();
		PhotonNetwork.room.SetIsInMatchmaking(true);
		yield return base.StartCoroutine(this.Connect_IE());
		yield return base.StartCoroutine(this.LeaveRoom_IE());
		NetworkManager.JoinOrCreateRandomRoomForType(MainUI_MatchmakingController.AreaType);
		while (!PhotonNetwork.inRoom)
		{
			yield return null;
		}
		this.On_PhotonPlayerConnected(PhotonNetwork.player);
		bool isMatchmakingReady = PhotonNetwork.player.IsMatchmakingReady();
		this.MatchmakingReadyValidatedContainer.SetActiveSafe(isMatchmakingReady);
		DialogManager.CloseDialog_LoadingNetworkConnect();
		this.IsInProcess = false;
		this.SetNextState(MainUI_MatchmakingController.states.WaitForPlayers);
		yield break;
	}

	private IEnumerator WaitForFriends_IE()
	{
		this.waitForInput = true;
		// Only the master may switch between a private room and public matchmaking; the ready
		// button stays enabled only until the local player is ready.
		this.MatchmakingToggle.Interactable = NetworkManager.IsMasterClient;
		this.MatchmakingToggle.IsOn = this.IsInMatchmaking;
		bool isMatchmakingReady = PhotonNetwork.player.IsMatchmakingReady();
		this.MatchmakingReadyButton.interactable = !isMatchmakingReady;
		this.MatchmakingReadyValidatedContainer.SetActiveSafe(isMatchmakingReady);
		this.SyncMatchmakingEntries();
		// Each frame refreshes whether launching is allowed and reports a timeout once the client
		// is no longer in a room.
		while (this.waitForInput)
		{
			this.LaunchQuestButton.interactable = this.CanLaunchQuest();
			if (!PhotonNetwork.inRoom)
			{
				this.OnNetworkError(Localization.Get("ERROR_PHOTON_CLIENT_TIMEOUT"));
			}
			yield return null;
		}
		this.LaunchQuestButton.interactable = false;
		this.MatchmakingToggle.Interactable = false;
		this.MatchmakingReadyButton.interactable = false;
		yield break;
	}

	/// <summary>
	/// True only for the master with at least one other player flagged ready. For example, a master
	/// with guests A (ready) and B (not ready) gives true, and a master alone gives false.
	/// </summary>
	private bool CanLaunchQuest()
	{
		if (NetworkManager.IsMasterClient)
		{
			for (int i = 0; i < PhotonNetwork.otherPlayers.Length; i++)
			{
				if (PhotonNetwork.otherPlayers[i].IsMatchmakingReady())
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Same wait as WaitForFriends_IE, but it also plays the network effects while the room is
	/// public and reverses them on exit.
	/// </summary>
	private IEnumerator WaitForPlayers_IE()
	{
		this.waitForInput = true;
		this.MatchmakingToggle.Interactable = NetworkManager.IsMasterClient;
		this.MatchmakingToggle.IsOn = this.IsInMatchmaking;
		bool isMatchmakingReady = PhotonNetwork.player.IsMatchmakingReady();
		this.MatchmakingReadyButton.interactable = !isMatchmakingReady;
		this.MatchmakingReadyValidatedContainer.SetActiveSafe(isMatchmakingReady);
		this.NetworkFX.Play();
		this.NetworkEffect.PlayForward();
		this.SyncMatchmakingEntries();
		while (this.waitForInput)
		{
			this.LaunchQuestButton.interactable = this.CanLaunchQuest();
			if (!PhotonNetwork.inRoom)
			{
				this.OnNetworkError(Localization.Get("ERROR_PHOTON_CLIENT_TIMEOUT"));
			}
			yield return null;
		}
		this.LaunchQuestButton.interactable = false;
		this.MatchmakingToggle.Interactable = false;
		this.MatchmakingReadyButton.interactable = false;
		this.NetworkFX.Stop();
		this.NetworkEffect.PlayReverse();
		yield break;
	}

	private IEnumerator OpenMatchmaking_IE()
	{
		// In a room, the current room is opened to matchmaking. Otherwise the client leaves and
		// joins a random room for the selected quest, and the state moves on without waiting for
		// that join.
		if (PhotonNetwork.inRoom)
		{
			NetworkManager.OpenRoomToMatchmaking();
		}
		else
		{
			yield return base.StartCoroutine(this.LeaveRoom_IE());
			NetworkManager.JoinOrCreateRandomRoomForQuest(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest);
		}
		this.SetNextState(MainUI_MatchmakingController.states.WaitForPlayers);
		yield break;
	}

	private IEnumerator CloseMatchmaking_IE()
	{
		NetworkManager.CloseRoomToMatchmaking();
		this.SetNextState(MainUI_MatchmakingController.states.WaitForFriends);
		yield break;
	}

	/// <summary>
	/// Reopens the room that LaunchQuest_IE closed and returns to waiting for friends.
	/// </summary>
	private void cancelLaunchQuest()
	{
		this.IsLaunchingQuest = false;
		NetworkManager.OpenRoom();
		this.SetNextState(MainUI_MatchmakingController.states.WaitForFriends);
	}

	private IEnumerator LaunchQuest_IE()
	{
		if (NetworkManager.IsMasterClient && PhotonNetwork.inRoom)
		{
			DialogManager.OpenDialog_LoadingIcon();
			this.IsLaunchingQuest = true;
			// Closing the room stops new joins. Players who are neither local nor ready are then
			// disconnected, and the view ids of those kept become the participant list.
			NetworkManager.CloseRoom();
			int guestCount = 0;
			List<string> playerViewIDs = new List<string>();
			// For example, with the master, ready guest A and unready guest B, B is disconnected
			// and the participants are the master's and A's view ids.
			for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
			{
				if (PhotonNetwork.playerList[i].isLocal || PhotonNetwork.playerList[i].IsMatchmakingReady())
				{
					if (!PhotonNetwork.playerList[i].isLocal)
					{
						guestCount++;
					}
					playerViewIDs.Add(PhotonNetwork.playerList[i].GetAPIViewID());
				}
				else
				{
					PhotonNetwork.CloseConnection(PhotonNetwork.playerList[i]);
				}
			}
			PhotonNetwork.room.SetParticipatingPlayers(playerViewIDs.ToArray());
			// Sends the participant property right away, before the long quest preparation, so
			// guests can check it when the ready RPC arrives.
			PhotonNetwork.SendOutgoingCommands();
			yield return SimpleSingleton<BattleQuestStarter>.GetInstance.LaunchBattleQuest(true);
			if (SimpleSingleton<BattleQuestStarter>.GetInstance.IsSuccess)
			{
				this.ReadyClients.Clear();
				MonoSingleton<NetworkManager>.GetInstance.SendRPCAction(NetworkManager.GenericActionIDs.FROMMASTER_QuestDataReady, PhotonTargets.Others, new object[0]);
				// Waits until the number of replies reaches the number of other players still
				// present; disconnected guests lower both counts.
				while (this.ReadyClients.Count < PhotonNetwork.otherPlayers.Length)
				{
					yield return null;
				}
				// AllViaServer sends the RPC to the master too, so the master also reaches the
				// battle scene through OnReceiveRPCAction.
				MonoSingleton<NetworkManager>.GetInstance.SendRPCAction(NetworkManager.GenericActionIDs.FROMMASTER_StartQuest, PhotonTargets.AllViaServer, new object[0]);
				this.SetNextState(MainUI_MatchmakingController.states.WaitWorldLoading);
			}
			else
			{
				this.cancelLaunchQuest();
			}
			DialogManager.CloseDialog_LoadingIcon();
		}
		else
		{
			this.cancelLaunchQuest();
		}
		yield break;
	}

	/// <summary>
	/// Switches to the battle background timeout, then yields forever so MatchmakingPhases never
	/// moves past this state; it ends when the coroutines are stopped on deactivation.
	/// </summary>
	private IEnumerator WaitWorldLoading_IE()
	{
		PhotonNetwork.BackgroundTimeout = NetworkManager.TimeOut_Battle;
		for (;;)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Copies NextState into CurrentState and runs that state's coroutine to completion. A state
	/// that ends without setting NextState runs again. For example, CreateSpecificRoom sets
	/// WaitForFriends, which runs next.
	/// </summary>
	private IEnumerator MatchmakingPhases()
	{
		while (this.CurrentState != MainUI_MatchmakingController.states.End)
		{
			this.CurrentState = this.NextState;
			yield return base.StartCoroutine(this.StateCoroutines[(int)this.CurrentState]());
		}
		yield break;
	}

	/// <summary>
	/// The guest prepares its own quest data, then confirms to the master only on success; a
	/// failure ends matchmaking with an error.
	/// </summary>
	private IEnumerator CLIENT_PrepareQuest_IE()
	{
		DialogManager.OpenDialog_LoadingIcon();
		yield return SimpleSingleton<BattleQuestStarter>.GetInstance.LaunchBattleQuest(true);
		DialogManager.CloseDialog_LoadingIcon();
		if (SimpleSingleton<BattleQuestStarter>.GetInstance.IsSuccess)
		{
			MonoSingleton<NetworkManager>.GetInstance.SendRPCAction(NetworkManager.GenericActionIDs.FROMCLIENT_QuestDataReady, PhotonTargets.MasterClient, new object[0]);
		}
		else
		{
			this.OnNetworkError(Localization.Get("ERROR_PHOTON_CLIENT_FAILED_QUEST_PREPARATION"));
		}
		yield break;
	}

	/// <summary>
	/// The participant list and the ready RPC can arrive in either order. If the local view id is
	/// missing, preparation is deferred until a room property update.
	/// </summary>
	private void CLIENT_PrepareQuest()
	{
		if (this.IsValidPlayerForQuest())
		{
			this.isClientWaitingForRoomProperty = false;
			base.StartCoroutine(this.CLIENT_PrepareQuest_IE());
		}
		else
		{
			this.isClientWaitingForRoomProperty = true;
		}
	}

	private void OnTap_NetworkCancel()
	{
		// Called from the loading dialog's cancel hook: it stops every state, leaves the room and
		// disconnects, then goes back.
		base.StopAllCoroutines();
		NetworkManager.LeaveRoomAndDisconnect();
		this.SyncMatchmakingEntries();
		MonoSingleton<UIMenuManager>.GetInstance.Back(true);
	}

	public void OnTap_LaunchQuest()
	{
		// Ends the current wait loop; the next state is recorded in the same frame, before the
		// loop checks the flag again.
		this.waitForInput = false;
		this.SetNextState(MainUI_MatchmakingController.states.LaunchQuest);
	}

	/// <summary>
	/// True if the local user's view id appears in the room's participating players property.
	/// </summary>
	private bool IsValidPlayerForQuest()
	{
		string[] participatingPlayers = PhotonNetwork.room.GetParticipatingPlayers();
		bool result = false;
		for (int i = 0; i < participatingPlayers.Length; i++)
		{
			if (participatingPlayers[i] == MonoSingleton<WebModelData>.GetInstance.UserInfos.view_id)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	private void OnReceiveRPCAction(PhotonPlayer from, NetworkManager.GenericActionIDs action)
	{
		if (this.IsClosingMenu)
		{
			return;
		}
		if (action == NetworkManager.GenericActionIDs.FROMMASTER_QuestDataReady)
		{
			this.CLIENT_PrepareQuest();
		}
		// Duplicate replies from the same guest are counted once.
		if (action == NetworkManager.GenericActionIDs.FROMCLIENT_QuestDataReady)
		{
			if (!this.ReadyClients.Contains(from))
			{
				this.ReadyClients.Add(from);
			}
		}
		if (action == NetworkManager.GenericActionIDs.FROMMASTER_StartQuest)
		{
			// Open card detail and yes/no dialogs are closed before the scene change.
			if (MonoSingleton<DialogManager>.GetInstance.CardDetailController.IsOpen)
			{
				DialogManager.CloseDialog_CardDetails();
			}
			if (MonoSingleton<DialogManager>.GetInstance.YESNOController.IsOpen)
			{
				MonoSingleton<DialogManager>.GetInstance.YESNOController.Close();
			}
			// A guest missing from the participant list was left out at launch and gets the
			// host-left error instead of the battle scene.
			if (this.IsValidPlayerForQuest())
			{
				SimpleSingleton<BattleQuestStarter>.GetInstance.GoToBattleScene();
				this.SetNextState(MainUI_MatchmakingController.states.WaitWorldLoading);
			}
			else
			{
				this.OnNetworkError(Localization.Get("ERROR_PHOTON_MATCHMAKING_HOST_LEFT"));
			}
		}
	}

	private void Update()
	{
		// Once a launch starts, the containers and room name stop updating.
		if (!this.IsLaunchingQuest)
		{
			// The launch controls are shown only to the master and the ready controls only to
			// guests, both only while in a room.
			this.LaunchQuestContainer.SetActiveSafe(PhotonNetwork.inRoom && NetworkManager.IsMasterClient);
			this.MatchmakingReadyContainer.SetActiveSafe(PhotonNetwork.inRoom && !NetworkManager.IsMasterClient);
			if (this.MatchmakingButtonMask != null)
			{
				this.MatchmakingButtonMask.SetActive(PhotonNetwork.inRoom && !NetworkManager.IsMasterClient);
			}
			if (this.LaunchQuestMask != null)
			{
				this.LaunchQuestMask.SetActive(PhotonNetwork.inRoom && !NetworkManager.IsMasterClient);
			}
			// Guests cannot use the toggle, so it mirrors the room's matchmaking flag each frame.
			if (this.MatchmakingToggle != null && !NetworkManager.IsMasterClient)
			{
				this.MatchmakingToggle.IsOn = this.IsInMatchmaking;
			}
			string roomName = (!PhotonNetwork.inRoom || PhotonNetwork.room == null) ? string.Empty : PhotonNetwork.room.name;
			// The label is assigned only when the room name differs from the text already shown.
			if (roomName != this.RoomNameText.text)
			{
				this.RoomNameText.text = roomName;
			}
		}
	}

	/// <summary>
	/// The toggle value is ignored: the master's tap flips the room's current matchmaking flag, and
	/// taps from guests do nothing.
	/// </summary>
	public void OnTap_Matchmaking(bool toggle)
	{
		if (PhotonNetwork.isMasterClient)
		{
			this.waitForInput = false;
			if (!this.IsInMatchmaking)
			{
				this.SetNextState(MainUI_MatchmakingController.states.OpenMatchmaking);
			}
			else
			{
				this.SetNextState(MainUI_MatchmakingController.states.CloseMatchmaking);
			}
		}
	}

	public void OnTap_SetReady()
	{
		// The ready flag is set on the local player's properties, which the master reads through
		// IsMatchmakingReady in CanLaunchQuest and LaunchQuest_IE.
		PhotonNetwork.player.SetMatchmakingReady(true);
		this.MatchmakingReadyButton.interactable = false;
		this.MatchmakingReadyValidatedContainer.SetActiveSafe(true);
	}

	private void OnNetworkError(string errorMsg)
	{
		// Stops MatchmakingPhases and every state coroutine before anything else.
		base.StopAllCoroutines();
		// Setting this before leaving keeps the left-room event raised by the disconnect from
		// calling this method again.
		this.IsClosingMenu = true;
		this.isClientWaitingForRoomProperty = false;
		if (MonoSingleton<DialogManager>.GetInstance.CardDetailController.IsOpen)
		{
			DialogManager.CloseDialog_CardDetails();
		}
		NetworkManager.LeaveRoomAndDisconnect();
		DialogManager.CloseDialog_LoadingNetworkConnect();
		DialogManager.CloseDialog_YESNO();
		// The error is shown in an OK dialog before the menu goes back.
		DialogManager.OpenDialog_OK(errorMsg, null);
		this.SyncMatchmakingEntries();
		MonoSingleton<UIMenuManager>.GetInstance.Back(true);
	}
}
