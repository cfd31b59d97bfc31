// Stand-in for Photon PUN (classic) and its server: PhotonNetwork, the connection state machine and the client of the room service (RoomService) on loopback.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Text.RegularExpressions;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// Every request is answered on the next frame by PhotonHandler; the callbacks go by name to every active MonoBehaviour.
// The rooms live in the room service that every client on this machine shares; what other clients do arrives on the frame after.
// A room's master is its first player. Tests may add remote players and inspect the RPCs sent to others.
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
    public static bool isMessageQueueRunning; // while false, what other clients did is held back
    public static int sendRate;
    public static int sendRateOnSerialize;
    public static AuthenticationValues AuthValues;
    public static NetworkingPeer networkingPeer;

    // Test hook: every RPC whose targets include other clients.
    public static readonly List<SentRPC> SentRPCs = new List<SentRPC>();

    // The setting that points the room service elsewhere ("host:port"); null: the address and port the game connects to.
    public static string ServiceAddress;

    static TcpClient link;
    static string lastAddress;
    static int lastPort;
    static readonly BlockingCollection<object[]> replies = new BlockingCollection<object[]>();
    static readonly ConcurrentQueue<object[]> incoming = new ConcurrentQueue<object[]>();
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
        CloseLink();
        RoomService.Reset();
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

    // This client is the master when not connected, and in a room when it is the room's first player.
    public static bool isMasterClient { get { return !connected || inRoom && room.players[0] == player; } }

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
        // As PUN does: a client that connects must dispatch what arrives.
        isMessageQueueRunning = true;
        lastAddress = masterServerAddress ?? lastAddress;
        lastPort = masterServerAddress != null ? port : lastPort;
        Post(() =>
        {
            if (connectionStateDetailed != ClientState.ConnectingToMasterserver) return;
            networkingPeer.IsInitialConnect = false;
            if (!OpenLink())
            {
                connectionStateDetailed = ClientState.PeerCreated;
                SendToAll("OnFailedToConnectToPhoton", DisconnectCause.DisconnectByClientTimeout);
                return;
            }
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
            CloseLink();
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
            RoomOptions options = roomOptions ?? new RoomOptions();
            TypedLobby lobby = typedLobby ?? TypedLobby.Default;
            Enter("OnPhotonCreateRoomFailed", "create", roomName, lobby.Name ?? string.Empty, (int)lobby.Type, options.IsOpen, options.IsVisible, (int)options.MaxPlayers,
                Merge(new Hashtable(), options.CustomRoomProperties));
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!ReadyOnMaster("JoinRoom")) return false;
        Post(() =>
        {
            if (connectionStateDetailed != ClientState.Joining) return;
            Enter("OnPhotonJoinRoomFailed", "join", roomName);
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
            TypedLobby lobby = typedLobby ?? TypedLobby.Default;
            Enter("OnPhotonRandomJoinFailed", "random", expectedCustomRoomProperties, (int)expectedMaxPlayers, lobby.Name ?? string.Empty, (int)lobby.Type, sqlLobbyFilter ?? string.Empty);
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
            Request("leave");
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
        var remote = new PhotonPlayer(false, (int)Request("add", nickName, Merge(new Hashtable(), props))[1], nickName);
        Merge(remote.customProperties, props);
        room.players.Add(remote);
        Post(() => SendToAll("OnPhotonPlayerConnected", remote));
        return remote;
    }

    // A remote player leaves this client's room (next frame: OnPhotonPlayerDisconnected); a client of its own is told to leave.
    public static void RemoveRemotePlayer(PhotonPlayer remote)
    {
        if (room == null || remote.isLocal || !room.players.Contains(remote)) return;
        Request("remove", remote.ID);
        Gone(remote);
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

    // Asks the service to create or join a room with this player; the answer is the room, this player's actor number and the buffered RPCs.
    static void Enter(string failure, params object[] request)
    {
        object[] answer = Request(new List<object>(request) { player.name, Merge(new Hashtable(), player.customProperties) }.ToArray());
        if ((int)answer[1] != 0)
        {
            Fail(failure, (short)(int)answer[1], (string)answer[2]);
            return;
        }
        var r = new Room((object[])answer[2]);
        player.ID = (int)answer[3];
        r.players.Add(player);
        room = r;
        Server = ServerConnection.GameServer;
        connectionStateDetailed = ClientState.Joined;
        if (request[0] as string == "create")
        {
            SendToAll("OnCreatedRoom");
        }
        SendToAll("OnJoinedRoom");
        foreach (object rpc in (object[])answer[4])
        {
            incoming.Enqueue((object[])rpc);
        }
    }

    // The service closes an empty room.
    static void LeaveLocal()
    {
        if (room == null) return;
        room = null;
        player.ID = -1;
        SendToAll("OnLeftRoom");
    }

    // Another player has left this client's room: when it was the master, the next one is.
    static void Gone(PhotonPlayer remote)
    {
        bool wasMaster = room.players[0] == remote;
        room.players.Remove(remote);
        Post(() =>
        {
            SendToAll("OnPhotonPlayerDisconnected", remote);
            if (wasMaster && room != null)
            {
                SendToAll("OnMasterClientSwitched", room.players[0]);
            }
        });
    }

    // ---- the link to the room service ----

    // Connects to the service; when nothing answers there, this client opens it and connects again.
    static bool OpenLink()
    {
        string at = ServiceAddress ?? lastAddress + ":" + lastPort;
        int colon = at.LastIndexOf(':');
        string host = at.Substring(0, colon);
        int port = int.Parse(at.Substring(colon + 1), CultureInfo.InvariantCulture);
        for (int attempt = 0; attempt < 2; attempt++)
        {
            try
            {
                var client = new TcpClient { NoDelay = true };
                client.Connect(host, port);
                link = client;
                Stream stream = client.GetStream();
                new Thread(() => Listen(client, stream)) { IsBackground = true, Name = "Photon link" }.Start();
                return true;
            }
            catch (SocketException)
            {
                RoomService.Open(host, port);
            }
        }
        return false;
    }

    // Replies go to the waiting request, the rest to the next frames; a closed link is a lost connection.
    static void Listen(TcpClient client, Stream stream)
    {
        object[] message;
        try
        {
            while ((message = PhotonWire.Read(stream)) != null)
            {
                if ((string)message[0] == "reply")
                    replies.Add(message);
                else
                    incoming.Enqueue(message);
            }
        }
        catch (IOException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        if (link == client)
        {
            incoming.Enqueue(new object[] { "lost" });
            replies.Add(new object[] { "reply", (int)ErrorCode.GameDoesNotExist, "Connection lost" });
        }
    }

    static void CloseLink()
    {
        TcpClient old = link;
        link = null;
        old?.Close();
        while (replies.TryTake(out _) || incoming.TryDequeue(out _))
        {
        }
    }

    internal static void SendToService(params object[] message)
    {
        if (link == null) return;
        try
        {
            PhotonWire.Write(link.GetStream(), message);
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
        {
        }
    }

    static object[] Request(params object[] message)
    {
        SendToService(message);
        if (link != null && replies.TryTake(out object[] answer, 10000))
        {
            return answer;
        }
        return new object[] { "reply", (int)ErrorCode.GameDoesNotExist, "Connection lost" };
    }

    // What another client did, in the order the service told it.
    static void Receive(object[] m)
    {
        switch ((string)m[0])
        {
            case "lost":
                if (connectionStateDetailed == ClientState.PeerCreated) return;
                CloseLink();
                room = null;
                player.ID = -1;
                connectionStateDetailed = ClientState.PeerCreated;
                Server = ServerConnection.MasterServer;
                SendToAll("OnConnectionFail", DisconnectCause.DisconnectByClientTimeout);
                SendToAll("OnDisconnectedFromPhoton");
                return;
            case "kick":
                if (inRoom) LeaveRoom();
                return;
        }
        if (room == null) return;
        switch ((string)m[0])
        {
            case "joined":
                object[] actor = (object[])m[1];
                var joined = new PhotonPlayer(false, (int)actor[0], (string)actor[1]);
                Merge(joined.customProperties, (Hashtable)actor[2]);
                room.players.Add(joined);
                SendToAll("OnPhotonPlayerConnected", joined);
                break;
            case "left":
                PhotonPlayer left = FindPlayer((int)m[1]);
                if (left != null && !left.isLocal) Gone(left);
                break;
            case "props":
                Hashtable changed = (Hashtable)m[2];
                if ((int)m[1] == 0)
                {
                    Merge(room.customProperties, changed);
                    SendToAll("OnPhotonCustomRoomPropertiesChanged", changed);
                }
                else if (FindPlayer((int)m[1]) is PhotonPlayer target)
                {
                    Merge(target.customProperties, changed);
                    SendToAll("OnPhotonPlayerPropertiesChanged", target, changed);
                }
                break;
            case "flags":
                room.SetFlags((bool)m[1], (bool)m[2]);
                break;
            case "rpc":
                Run(m);
                break;
        }
    }

    // ["rpc", viewID, method, sender, parameters] runs on the view of that ID.
    static void Run(object[] m)
    {
        object[] parameters = Array.ConvertAll((object[])m[4], p => p is PhotonWire.PlayerRef r ? FindPlayer(r.id) ?? new PhotonPlayer(false, r.id, string.Empty) : p);
        PhotonView view = PhotonView.Find((int)m[1]);
        if (view == null)
        {
            Debug.LogWarning("Received RPC \"" + m[2] + "\" for viewID " + m[1] + " but this PhotonView does not exist.");
            return;
        }
        view.Execute(FindPlayer((int)m[3]) ?? new PhotonPlayer(false, (int)m[3], string.Empty), (string)m[2], parameters);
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

    internal static bool Matches(Hashtable props, Hashtable expected)
    {
        if (expected == null) return true;
        foreach (KeyValuePair<object, object> kv in expected)
        {
            if (!props.ContainsKey(kv.Key) || !Equals(props[kv.Key], kv.Value)) return false;
        }
        return true;
    }

    // The SQL lobby filter the callers build: "key op value" terms joined by AND, compared as numbers when both are.
    internal static bool SqlMatches(Hashtable props, string filter)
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
        // One at a time: a message may pause the queue (a scene load starts) and hold the rest back.
        while (isMessageQueueRunning && incoming.TryDequeue(out object[] m))
        {
            try
            {
                Receive(m);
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
