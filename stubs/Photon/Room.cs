// Stand-in for Photon PUN (classic) and its server: players, rooms and their options, in-process, no network.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    public readonly bool isLocal;

    internal PhotonPlayer(bool isLocal, int id, string name)
    {
        this.isLocal = isLocal;
        ID = id;
        this.name = name;
    }

    // The actor number in the room; -1 for this client outside a room.
    public int ID { get; internal set; }
    public string name { get; set; }
    public Hashtable customProperties { get; } = new Hashtable();

    // Players leave at once here (no player time to live), so none is ever inactive.
    public bool isInactive { get { return false; } }

    // This client is the master of every room it is in.
    public bool isMasterClient { get { return isLocal && PhotonNetwork.isMasterClient; } }

    // Merged in (a null value removes the key); the room hears of it next frame.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        Hashtable changed = PhotonNetwork.Merge(customProperties, propertiesToSet);
        if (PhotonNetwork.room != null && PhotonNetwork.room.players.Contains(this))
        {
            PhotonNetwork.Post(() => PhotonNetwork.SendToAll("OnPhotonPlayerPropertiesChanged", this, changed));
        }
    }
}

public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal readonly TypedLobby lobby;
    internal int nextActorID = 1;

    internal Room(string name, RoomOptions options, TypedLobby lobby)
    {
        this.name = name;
        this.lobby = lobby ?? TypedLobby.Default;
        open = options.IsOpen;
        visible = options.IsVisible;
        maxPlayers = options.MaxPlayers;
        PhotonNetwork.Merge(customProperties, options.CustomRoomProperties);
    }

    public string name { get; private set; }
    public bool open { get; set; }
    public bool visible { get; set; }
    public int maxPlayers { get; private set; }
    public int playerCount { get { return players.Count; } }
    public Hashtable customProperties { get; } = new Hashtable();

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        Hashtable changed = PhotonNetwork.Merge(customProperties, propertiesToSet);
        PhotonNetwork.Post(() => PhotonNetwork.SendToAll("OnPhotonCustomRoomPropertiesChanged", changed));
    }
}

public class RoomOptions
{
    public bool IsOpen = true;
    public bool IsVisible = true;
    public byte MaxPlayers;
    public int PlayerTtl;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby(string.Empty, LobbyType.Default);

    public string Name;
    public LobbyType Type;

    public TypedLobby(string name, LobbyType type)
    {
        Name = name;
        Type = type;
    }

    internal bool SameAs(TypedLobby other)
    {
        other = other ?? Default;
        return (Name ?? string.Empty) == (other.Name ?? string.Empty) && Type == other.Type;
    }
}
