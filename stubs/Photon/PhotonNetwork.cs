// Stand-in for Photon PUN (classic) and its server: PhotonNetwork, the connection state machine and the room "server", in-process, no network.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// Every request is answered on the next frame by PhotonHandler; the callbacks go by name to every active MonoBehaviour.
// This client is the master of every room it is in. Tests may add remote players and inspect the RPCs sent to others.
public static class PhotonNetwork
{
    public sealed class SentRPC
    {
        public int viewID;
        public string methodName;
        public PhotonTargets target;
        public object[] parameters;
    }

    public static float BackgroundTimeout;
    public static PhotonLogLevel logLevel;
    public static bool autoJoinLobby;
    public static bool automaticallySyncScene;
    public static bool autoCleanUpPlayerObjects;
    public static bool isMessageQueueRunning; // kept only: incoming messages are never held back
    public static int sendRate;
    public static int sendRateOnSerialize;
    public static AuthenticationValues AuthValues;
    public static NetworkingPeer networkingPeer;

    // Test hook: every RPC whose targets include other clients.
    public static readonly List<SentRPC> SentRPCs = new List<SentRPC>();

    static readonly List<Room> rooms = new List<Room>();
    static readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();
    static readonly Dictionary<string, MethodInfo> callbacks = new Dictionary<string, MethodInfo>();
    static PhotonHandler handler;
    static int lastViewID;

    static PhotonNetwork()
    {
        ResetStandIn();
    }

    // Back to a fresh client and an empty server; the start calls it after Host.Reset.
    public static void ResetStandIn()
    {
        BackgroundTimeout = 60f;
        logLevel = PhotonLogLevel.ErrorsOnly;
        autoJoinLobby = true;
        automaticallySyncScene = false;
        autoCleanUpPlayerObjects = true;
        isMessageQueueRunning = true;
        sendRate = 20;
        sendRateOnSerialize = 10;
        AuthValues = null;
        networkingPeer = new NetworkingPeer();
        SentRPCs.Clear();
        rooms.Clear();
        queue.Clear();
        handler = null;
        lastViewID = 0;
        room = null;
        player = new PhotonPlayer(true, -1, string.Empty);
        connectionStateDetailed = ClientState.PeerCreated;
        Server = ServerConnection.MasterServer;
    }

    public static ClientState connectionStateDetailed { get; private set; }
    public static ServerConnection Server { get; private set; }
    public static PhotonPlayer player { get; private set; }
    public static Room room { get; private set; }

    public static bool connected
    {
        get
        {
            ClientState s = connectionStateDetailed;
            return s != ClientState.PeerCreated && s != ClientState.ConnectingToMasterserver && s != ClientState.Disconnecting;
        }
    }

    public static bool connectedAndReady
    {
        get { return connected && connectionStateDetailed != ClientState.Joining && connectionStateDetailed != ClientState.Leaving; }
    }

    public static bool inRoom { get { return connectionStateDetailed == ClientState.Joined; } }

    // This client is the master when not connected and in any room it is in.
    public static bool isMasterClient { get { return !connected || inRoom; } }

    public static string playerName
    {
        get { return player.name; }
        set { player.name = value; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return room != null ? room.players.ToArray() : new[] { player }; }
    }

    public static PhotonPlayer[] otherPlayers
    {
        get { return room != null ? room.players.FindAll(p => !p.isLocal).ToArray() : new PhotonPlayer[0]; }
    }

    // ---- connection ----

    public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion)
    {
        if (connectionStateDetailed != ClientState.PeerCreated)
        {
            Debug.LogWarning("ConnectToMaster() failed. Can only connect while in state 'PeerCreated'. Current state: " + connectionStateDetailed);
            return false;
        }
        connectionStateDetailed = ClientState.ConnectingToMasterserver;
        Server = ServerConnection.MasterServer;
        networkingPeer.IsInitialConnect = true;
        Post(() =>
        {
            if (connectionStateDetailed != ClientState.ConnectingToMasterserver) return;
            networkingPeer.IsInitialConnect = false;
            connectionStateDetailed = ClientState.ConnectedToMaster;
            SendToAll("OnConnectedToPhoton");
            ArriveOnMaster();
        });
        return true;
    }

    public static bool Reconnect()
    {
        return ConnectToMaster(null, 0, null, null);
    }

    public static void Disconnect()
    {
        if (connectionStateDetailed == ClientState.PeerCreated || connectionStateDetailed == ClientState.Disconnecting) return;
        connectionStateDetailed = ClientState.Disconnecting;
        Post(() =>
        {
            LeaveLocal();
            connectionStateDetailed = ClientState.PeerCreated;
            Server = ServerConnection.MasterServer;
            SendToAll("OnDisconnectedFromPhoton");
        });
    }

    public static void SendOutgoingCommands()
    {
    }

    // ---- rooms ----

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!ReadyOnMaster("CreateRoom")) return false;
        Post(() =>
        {
            if (connectionStateDetailed != ClientState.Joining) return;
            if (rooms.Exists(r => r.name == roomName))
            {
                Fail("OnPhotonCreateRoomFailed", ErrorCode.GameIdAlreadyExists, "A game with the specified id already exist.");
                return;
            }
            var created = new Room(roomName, roomOptions ?? new RoomOptions(), typedLobby);
            rooms.Add(created);
            Enter(created, true);
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!ReadyOnMaster("JoinRoom")) return false;
        Post(() =>
        {
            if (connectionStateDetailed != ClientState.Joining) return;
            Room found = rooms.Find(r => r.name == roomName);
            if (found == null)
            {
                Fail("OnPhotonJoinRoomFailed", ErrorCode.GameDoesNotExist, "Game does not exist");
            }
            else if (!found.open)
            {
                Fail("OnPhotonJoinRoomFailed", ErrorCode.GameClosed, "Game closed");
            }
            else if (IsFull(found))
            {
                Fail("OnPhotonJoinRoomFailed", ErrorCode.GameFull, "Game full");
            }
            else
            {
                Enter(found, false);
            }
        });
        return true;
    }

    // Joins the oldest open, visible, not full room of that lobby whose properties match and pass the SQL filter.
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers)
    {
        if (!ReadyOnMaster("JoinRandomRoom")) return false;
        Post(() =>
        {
            if (connectionStateDetailed != ClientState.Joining) return;
            Room found = rooms.Find(r => r.open && r.visible && !IsFull(r) && r.lobby.SameAs(typedLobby)
                && (expectedMaxPlayers == 0 || r.maxPlayers == expectedMaxPlayers)
                && Matches(r.customProperties, expectedCustomRoomProperties) && SqlMatches(r.customProperties, sqlLobbyFilter));
            if (found == null)
            {
                Fail("OnPhotonRandomJoinFailed", ErrorCode.NoRandomMatchFound, "No match found");
            }
            else
            {
                Enter(found, false);
            }
        });
        return true;
    }

    public static bool LeaveRoom()
    {
        if (!inRoom)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() failed: not in a room.");
            return false;
        }
        connectionStateDetailed = ClientState.Leaving;
        Post(() =>
        {
            LeaveLocal();
            if (connectionStateDetailed == ClientState.Leaving)
            {
                ArriveOnMaster();
            }
        });
        return true;
    }

    public static void SetPlayerCustomProperties(Hashtable customProperties)
    {
        player.SetCustomProperties(customProperties ?? new Hashtable());
    }

    // The master removes another player from the room (next frame: OnPhotonPlayerDisconnected).
    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        if (!isMasterClient || kickPlayer == null || kickPlayer.isLocal || room == null) return false;
        RemoveRemotePlayer(kickPlayer);
        return true;
    }

    // ---- views and instances ----

    public static int AllocateViewID()
    {
        return Math.Max(player.ID, 0) * 1000 + ++lastViewID;
    }

    // Clones the Resources prefab of that name; its views get new IDs owned by this client, then OnPhotonInstantiate.
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
            return null;
        }
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
        {
            view.viewID = AllocateViewID();
            view.ownerId = player.ID;
        }
        var info = new PhotonMessageInfo(player, go.GetComponent<PhotonView>());
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            Send(mb, "OnPhotonInstantiate", new object[] { info });
        }
        return go;
    }

    // ---- test hooks ----

    // A remote player joins this client's room (next frame: OnPhotonPlayerConnected). Its properties may be set later.
    public static PhotonPlayer AddRemotePlayer(string nickName, Hashtable props)
    {
        if (room == null) throw new InvalidOperationException("AddRemotePlayer: this client is not in a room.");
        var remote = new PhotonPlayer(false, room.nextActorID++, nickName);
        Merge(remote.customProperties, props);
        room.players.Add(remote);
        Post(() => SendToAll("OnPhotonPlayerConnected", remote));
        return remote;
    }

    // A remote player leaves its room (next frame: OnPhotonPlayerDisconnected when it is this client's room).
    public static void RemoveRemotePlayer(PhotonPlayer remote)
    {
        Room r = rooms.Find(x => x.players.Contains(remote));
        if (r == null || remote.isLocal) return;
        r.players.Remove(remote);
        if (r.players.Count == 0)
        {
            rooms.Remove(r);
        }
        if (r == room)
        {
            Post(() => SendToAll("OnPhotonPlayerDisconnected", remote));
        }
    }

    // A remote player's RPC on that view arrives (next frame).
    public static void ReceiveRPC(PhotonView view, PhotonPlayer sender, string methodName, params object[] parameters)
    {
        Post(() => view.Execute(sender, methodName, parameters));
    }

    // ---- the stand-in's machinery ----

    internal static PhotonPlayer FindPlayer(int id)
    {
        return room == null ? (id == player.ID ? player : null) : room.players.Find(p => p.ID == id);
    }

    static bool IsFull(Room r)
    {
        return r.maxPlayers > 0 && r.players.Count >= r.maxPlayers;
    }

    static bool ReadyOnMaster(string operation)
    {
        if (Server == ServerConnection.MasterServer && connectedAndReady && !inRoom)
        {
            connectionStateDetailed = ClientState.Joining;
            return true;
        }
        Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
        return false;
    }

    static void ArriveOnMaster()
    {
        Server = ServerConnection.MasterServer;
        connectionStateDetailed = autoJoinLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
        SendToAll(autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster");
    }

    static void Fail(string callback, short code, string message)
    {
        connectionStateDetailed = autoJoinLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
        SendToAll(callback, code, message);
    }

    static void Enter(Room r, bool created)
    {
        player.ID = r.nextActorID++;
        r.players.Add(player);
        room = r;
        Server = ServerConnection.GameServer;
        connectionStateDetailed = ClientState.Joined;
        if (created)
        {
            SendToAll("OnCreatedRoom");
        }
        SendToAll("OnJoinedRoom");
    }

    // An empty room is closed by the server.
    static void LeaveLocal()
    {
        Room r = room;
        if (r == null) return;
        room = null;
        r.players.Remove(player);
        if (r.players.Count == 0)
        {
            rooms.Remove(r);
        }
        player.ID = -1;
        SendToAll("OnLeftRoom");
    }

    // Copies the changes in (a null value removes the key) and returns them.
    internal static Hashtable Merge(Hashtable target, Hashtable changes)
    {
        var changed = new Hashtable();
        foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(changes ?? changed))
        {
            changed[kv.Key] = kv.Value;
            if (kv.Value == null)
            {
                target.Remove(kv.Key);
            }
            else
            {
                target[kv.Key] = kv.Value;
            }
        }
        return changed;
    }

    static bool Matches(Hashtable props, Hashtable expected)
    {
        if (expected == null) return true;
        foreach (KeyValuePair<object, object> kv in expected)
        {
            if (!props.ContainsKey(kv.Key) || !Equals(props[kv.Key], kv.Value)) return false;
        }
        return true;
    }

    // The SQL lobby filter the callers build: "key op value" terms joined by AND, compared as numbers when both are.
    static bool SqlMatches(Hashtable props, string filter)
    {
        if (string.IsNullOrEmpty(filter)) return true;
        foreach (string term in Regex.Split(filter, @"\s+AND\s+", RegexOptions.IgnoreCase))
        {
            Match m = Regex.Match(term.Trim(), @"^(\w+)\s*(<=|>=|<>|!=|=|<|>)\s*'?([^']*)'?$");
            if (!m.Success || !props.ContainsKey(m.Groups[1].Value)) return false;
            string left = Convert.ToString(props[m.Groups[1].Value], CultureInfo.InvariantCulture);
            string right = m.Groups[3].Value.Trim();
            int cmp = double.TryParse(left, NumberStyles.Float, CultureInfo.InvariantCulture, out double a)
                && double.TryParse(right, NumberStyles.Float, CultureInfo.InvariantCulture, out double b) ? a.CompareTo(b) : string.CompareOrdinal(left, right);
            bool ok;
            switch (m.Groups[2].Value)
            {
                case "=": ok = cmp == 0; break;
                case "<": ok = cmp < 0; break;
                case ">": ok = cmp > 0; break;
                case "<=": ok = cmp <= 0; break;
                case ">=": ok = cmp >= 0; break;
                default: ok = cmp != 0; break;
            }
            if (!ok) return false;
        }
        return true;
    }

    // Queues an answer for the next frame; the pump object is made (and kept across loads) when missing.
    internal static void Post(Action action)
    {
        queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        if (handler == null)
        {
            var go = new GameObject("PhotonMono");
            handler = go.AddComponent<PhotonHandler>();
            UnityEngine.Object.DontDestroyOnLoad(go);
        }
    }

    internal static void Dispatch()
    {
        while (queue.Count > 0 && queue[0].Key < Time.frameCount)
        {
            Action action = queue[0].Value;
            queue.RemoveAt(0);
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    // As PUN does: the message goes by name to every MonoBehaviour on an active object.
    internal static void SendToAll(string method, params object[] args)
    {
        foreach (GameObject go in new List<GameObject>(Host.AllObjects()))
        {
            if (go == null || !go.activeInHierarchy) continue;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                Send(mb, method, args);
            }
        }
    }

    // A method taking nothing is called bare; one taking a single parameter for several values gets them as object[].
    static void Send(MonoBehaviour mb, string method, object[] args)
    {
        if (mb == null) return;
        Type type = mb.GetType();
        string key = type.FullName + ":" + method;
        if (!callbacks.TryGetValue(key, out MethodInfo m))
        {
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), x => x.Name == method);
            }
            callbacks[key] = m;
        }
        if (m == null) return;
        int count = m.GetParameters().Length;
        object[] call = count == 0 ? null : count == args.Length ? args : count == 1 ? new object[] { args } : null;
        if (count > 0 && call == null) return;
        try
        {
            m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, call, null);
        }
        catch (Exception e)
        {
            Debug.LogException(e, mb);
        }
    }
}
