// Stand-in for Photon PUN (classic) and its server: the plain types (Hashtable, enums, error codes, auth values, peer, callbacks interface).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    // Photon's Hashtable: a missing key reads as null.
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out object value) ? value : null; }
            set { base[key] = value; }
        }
    }

    public enum DebugLevel { OFF, ERROR, WARNING, INFO, ALL }

    public class OperationResponse
    {
    }
}

public enum ClientState
{
    PeerCreated,
    ConnectingToMasterserver,
    ConnectedToMaster,
    JoinedLobby,
    Joining,
    Joined,
    Leaving,
    Disconnecting
}

public enum ServerConnection { MasterServer, GameServer, NameServer }

public enum DisconnectCause { DisconnectByClientTimeout }

public enum PhotonLogLevel { ErrorsOnly, Informational, Full }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum LobbyType { Default, SqlLobby, AsyncRandomLobby }

public enum MatchmakingMode { FillRoom, SerialMatching, RandomMatching }

public enum CustomAuthenticationType { Custom, None }

// The server's answer codes, passed as (short) codeAndMsg[0] to the failure callbacks.
public static class ErrorCode
{
    public const short GameDoesNotExist = 32758;
    public const short NoRandomMatchFound = 32760;
    public const short GameClosed = 32764;
    public const short GameFull = 32765;
    public const short GameIdAlreadyExists = 32766;
}

public class AuthenticationValues
{
    public CustomAuthenticationType AuthType = CustomAuthenticationType.None;
    public object AuthPostData { get; private set; }

    public void SetAuthPostData(string stringData)
    {
        AuthPostData = stringData;
    }
}

// The connection peer: settings kept, nothing to stop or count.
public class NetworkingPeer
{
    public ExitGames.Client.Photon.DebugLevel DebugOut = ExitGames.Client.Photon.DebugLevel.ERROR;
    public bool IsInitialConnect;

    public void StopThread()
    {
    }

    public void TrafficStatsReset()
    {
    }
}

// The messages the stand-in sends; like PUN they reach every MonoBehaviour having the method, by name.
public interface IPunCallbacks
{
    void OnConnectedToPhoton();
    void OnConnectedToMaster();
    void OnJoinedLobby();
    void OnDisconnectedFromPhoton();
    void OnFailedToConnectToPhoton(DisconnectCause cause);
    void OnConnectionFail(DisconnectCause cause);
    void OnCreatedRoom();
    void OnJoinedRoom();
    void OnLeftRoom();
    void OnPhotonCreateRoomFailed(object[] codeAndMsg);
    void OnPhotonJoinRoomFailed(object[] codeAndMsg);
    void OnPhotonRandomJoinFailed(object[] codeAndMsg);
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer);
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer);
    void OnMasterClientSwitched(PhotonPlayer newMasterClient);
    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps);
    void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged);
    void OnPhotonInstantiate(PhotonMessageInfo info);
}
