// Stand-in for Photon PUN (classic) and its server: the room service on loopback that every start on this machine shares (the first start to connect opens it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// Keeps the rooms, their players (actors) and properties and the buffered RPCs; answers each request and tells the other
// players of a room what changed. A room's master is its first player. A connection that closes leaves its room.
internal sealed class RoomService
{
    sealed class Peer
    {
        public Stream stream;
        public ServiceRoom room;
        public Actor actor;
    }

    sealed class Actor
    {
        public int id;
        public string name;
        public Hashtable props;
        public Peer peer; // null for a remote player a test added

        public object[] Snapshot() { return new object[] { id, name, props }; }
    }

    sealed class ServiceRoom
    {
        public string name, lobby;
        public int lobbyType, maxPlayers, nextActor = 1;
        public bool open, visible;
        public Hashtable props;
        public readonly List<Actor> actors = new List<Actor>();
        public readonly List<object[]> buffered = new List<object[]>();

        public bool IsFull { get { return maxPlayers > 0 && actors.Count >= maxPlayers; } }

        public object[] Snapshot() { return new object[] { name, lobby, lobbyType, open, visible, maxPlayers, props, actors.ConvertAll(a => (object)a.Snapshot()).ToArray() }; }
    }

    // The service this process opened, if any.
    static RoomService opened;

    readonly TcpListener listener;
    readonly List<ServiceRoom> rooms = new List<ServiceRoom>();
    readonly List<Peer> peers = new List<Peer>();

    RoomService(TcpListener listener)
    {
        this.listener = listener;
    }

    // Opens the service at that address unless something already listens there.
    internal static void Open(string host, int port)
    {
        if (opened != null) return;
        var listener = new TcpListener(Dns.GetHostAddresses(host)[0], port);
        try
        {
            listener.Start();
        }
        catch (SocketException)
        {
            return;
        }
        opened = new RoomService(listener);
        new Thread(opened.Accept) { IsBackground = true, Name = "RoomService" }.Start();
    }

    // A fresh client in this process (tests) finds an empty service.
    internal static void Reset()
    {
        RoomService s = opened;
        if (s == null) return;
        lock (s.rooms)
        {
            s.peers.ForEach(p => p.stream.Close());
            s.peers.Clear();
            s.rooms.Clear();
        }
    }

    void Accept()
    {
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            client.NoDelay = true;
            var peer = new Peer { stream = client.GetStream() };
            lock (rooms)
            {
                peers.Add(peer);
            }
            new Thread(() => Serve(peer)) { IsBackground = true, Name = "RoomService peer" }.Start();
        }
    }

    void Serve(Peer peer)
    {
        try
        {
            for (object[] message; (message = PhotonWire.Read(peer.stream)) != null;)
            {
                lock (rooms)
                {
                    Handle(peer, message);
                }
            }
        }
        catch (IOException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        lock (rooms)
        {
            Leave(peer);
            peers.Remove(peer);
        }
        peer.stream.Close();
    }

    void Handle(Peer peer, object[] m)
    {
        switch ((string)m[0])
        {
            case "create":
                if (rooms.Exists(r => r.name == (string)m[1]))
                {
                    Reply(peer, ErrorCode.GameIdAlreadyExists, "A game with the specified id already exist.");
                    return;
                }
                var created = new ServiceRoom
                {
                    name = (string)m[1], lobby = (string)m[2], lobbyType = (int)m[3], open = (bool)m[4], visible = (bool)m[5], maxPlayers = (int)m[6],
                    props = (Hashtable)m[7]
                };
                rooms.Add(created);
                Enter(peer, created, (string)m[8], (Hashtable)m[9]);
                return;
            case "join":
                ServiceRoom found = rooms.Find(r => r.name == (string)m[1]);
                if (found == null)
                    Reply(peer, ErrorCode.GameDoesNotExist, "Game does not exist");
                else if (!found.open)
                    Reply(peer, ErrorCode.GameClosed, "Game closed");
                else if (found.IsFull)
                    Reply(peer, ErrorCode.GameFull, "Game full");
                else
                    Enter(peer, found, (string)m[2], (Hashtable)m[3]);
                return;
            case "random":
                // The oldest open, visible, not full room of that lobby whose properties match and pass the SQL filter.
                ServiceRoom match = rooms.Find(r => r.open && r.visible && !r.IsFull && r.lobby == (string)m[3] && r.lobbyType == (int)m[4]
                    && ((int)m[2] == 0 || r.maxPlayers == (int)m[2]) && PhotonNetwork.Matches(r.props, (Hashtable)m[1]) && PhotonNetwork.SqlMatches(r.props, (string)m[5]));
                if (match == null)
                    Reply(peer, ErrorCode.NoRandomMatchFound, "No match found");
                else
                    Enter(peer, match, (string)m[6], (Hashtable)m[7]);
                return;
            case "leave":
                Leave(peer);
                Send(peer, "reply");
                return;
            case "add":
                // A test's remote player: only the other clients hear of it, the asking one adds it itself.
                var added = new Actor { id = peer.room.nextActor++, name = (string)m[1], props = (Hashtable)m[2] };
                peer.room.actors.Add(added);
                Others(peer, "joined", added.Snapshot());
                Send(peer, "reply", added.id);
                return;
            case "remove":
                Actor removed = peer.room == null ? null : peer.room.actors.Find(a => a.id == (int)m[1]);
                if (removed != null && removed.peer != null)
                    Send(removed.peer, "kick");
                else if (removed != null)
                    Drop(peer.room, removed, peer);
                Send(peer, "reply");
                return;
            case "props":
                if (peer.room == null) return;
                Hashtable target = (int)m[1] == 0 ? peer.room.props : peer.room.actors.Find(a => a.id == (int)m[1])?.props;
                if (target != null)
                    PhotonNetwork.Merge(target, (Hashtable)m[2]);
                Others(peer, m);
                return;
            case "flags":
                if (peer.room == null) return;
                peer.room.open = (bool)m[1];
                peer.room.visible = (bool)m[2];
                Others(peer, m);
                return;
            case "rpc":
                if (peer.room == null) return;
                // ["rpc", viewID, method, target, sender, parameters] goes on as ["rpc", viewID, method, sender, parameters].
                var receivers = (PhotonTargets)(int)m[3];
                var rpc = new object[] { "rpc", m[1], m[2], m[4], m[5] };
                if (receivers == PhotonTargets.AllBuffered || receivers == PhotonTargets.OthersBuffered || receivers == PhotonTargets.AllBufferedViaServer)
                    peer.room.buffered.Add(rpc);
                if (receivers == PhotonTargets.MasterClient)
                {
                    Actor master = peer.room.actors[0];
                    if (master.peer != null && master.peer != peer) Send(master.peer, rpc);
                }
                else
                {
                    Others(peer, rpc);
                }
                return;
        }
    }

    void Reply(Peer peer, short code, string message)
    {
        Send(peer, "reply", (int)code, message);
    }

    // The reply holds the room as it was before, this player's actor number and the buffered RPCs.
    void Enter(Peer peer, ServiceRoom room, string name, Hashtable props)
    {
        object[] before = room.Snapshot();
        var actor = new Actor { id = room.nextActor++, name = name, props = props, peer = peer };
        room.actors.Add(actor);
        peer.room = room;
        peer.actor = actor;
        Others(peer, "joined", actor.Snapshot());
        Send(peer, "reply", 0, before, actor.id, room.buffered.ToArray());
    }

    void Leave(Peer peer)
    {
        if (peer.room != null)
        {
            Drop(peer.room, peer.actor, peer);
        }
    }

    // The actor leaves; the others hear of it (the asking peer too, unless it is the one leaving); an empty room is closed.
    void Drop(ServiceRoom room, Actor actor, Peer asking)
    {
        room.actors.Remove(actor);
        if (actor.peer != null)
        {
            actor.peer.room = null;
            actor.peer.actor = null;
        }
        foreach (Actor a in room.actors)
        {
            if (a.peer != null && (a.peer != asking || actor.peer != null)) Send(a.peer, "left", actor.id);
        }
        if (room.actors.Count == 0)
        {
            rooms.Remove(room);
        }
    }

    void Others(Peer peer, params object[] message)
    {
        foreach (Actor a in peer.room.actors)
        {
            if (a.peer != null && a.peer != peer) Send(a.peer, message);
        }
    }

    // A peer whose connection has closed is left to its own thread, which drops it.
    static void Send(Peer peer, params object[] message)
    {
        try
        {
            PhotonWire.Write(peer.stream, message);
        }
        catch (IOException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
    }
}
