// Stand-in for Photon PUN (classic) and its server: players, rooms and their options, as this client sees them; changes go to the room service.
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

    // The room's first player is its master.
    public bool isMasterClient { get { return PhotonNetwork.room != null ? PhotonNetwork.room.players[0] == this : isLocal && PhotonNetwork.isMasterClient; } }

    // Merged in (a null value removes the key); the room hears of it next frame.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        Hashtable changed = PhotonNetwork.Merge(customProperties, propertiesToSet);
        if (PhotonNetwork.room != null && PhotonNetwork.room.players.Contains(this))
        {
            PhotonNetwork.SendToService("props", ID, changed);
            PhotonNetwork.Post(() => PhotonNetwork.SendToAll("OnPhotonPlayerPropertiesChanged", this, changed));
        }
    }
}

public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    bool isOpen, isVisible;

    // From the service's answer: name, lobby name and type, open, visible, max players, properties, the players already in it.
    internal Room(object[] snapshot)
    {
        name = (string)snapshot[0];
        isOpen = (bool)snapshot[3];
        isVisible = (bool)snapshot[4];
        maxPlayers = (int)snapshot[5];
        PhotonNetwork.Merge(customProperties, (Hashtable)snapshot[6]);
        foreach (object[] actor in (object[])snapshot[7])
        {
            var other = new PhotonPlayer(false, (int)actor[0], (string)actor[1]);
            PhotonNetwork.Merge(other.customProperties, (Hashtable)actor[2]);
            players.Add(other);
        }
    }

    public string name { get; private set; }
    public bool open { get { return isOpen; } set { SetFlags(value, isVisible); PhotonNetwork.SendToService("flags", isOpen, isVisible); } }
    public bool visible { get { return isVisible; } set { SetFlags(isOpen, value); PhotonNetwork.SendToService("flags", isOpen, isVisible); } }
    public int maxPlayers { get; private set; }
    public int playerCount { get { return players.Count; } }
    public Hashtable customProperties { get; } = new Hashtable();

    internal void SetFlags(bool open, bool visible)
    {
        isOpen = open;
        isVisible = visible;
    }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        Hashtable changed = PhotonNetwork.Merge(customProperties, propertiesToSet);
        PhotonNetwork.SendToService("props", 0, changed);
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
}
