/*
 * Extension methods read and write per-player custom properties on a PhotonPlayer under the string
 * keys declared below. The readers share two private GetProperty overloads. Each returns the
 * stored value cast to bool or string, or the caller's default when the key is absent.
 * SetMatchmakingReady edits the player's property table in place and pushes it with
 * SetCustomProperties. GetPlayerInfoModel decodes a JSON string property into a PlayerInfoModel.
 */
using System.Collections;

using Models;

public static class PhotonPlayerExtension
{
    public const string KEY_NickName = "KEY_NICKNAME";
    public const string KEY_API_ViewID = "KEY_VIEW_ID";
    public const string KEY_PlayerInfo = "KEY_PLAYERINFO";
    public const string KEY_MatchMakingReady = "KEY_MATCHMAKING_READY";

    /// <summary>
    /// The cast assumes the stored value is a bool. A value of another type under the key throws
    /// InvalidCastException instead of falling back to the default.
    /// </summary>
    static bool GetProperty(this PhotonPlayer player, string key, bool defaultValue)
    {
        bool propertyValue = defaultValue;
        if (player.customProperties.ContainsKey(key))
        {
            propertyValue = (bool)player.customProperties[key];
        }
        else
        {
            propertyValue = defaultValue;
        }

        return propertyValue;
    }

    static string GetProperty(this PhotonPlayer player, string key, string defaultValue)
    {
        string propertyValue = string.Empty;
        if (player.customProperties.ContainsKey(key))
        {
            propertyValue = (string)player.customProperties[key];
        }
        else
        {
            propertyValue = defaultValue;
        }

        return propertyValue;
    }

    public static bool IsMatchmakingReady(this PhotonPlayer player)
    {
        return GetProperty(player, KEY_MatchMakingReady, false);
    }

    public static void SetMatchmakingReady(this PhotonPlayer player, bool value)
    {
        // The whole existing table, unrelated keys included, is handed back to
        // SetCustomProperties, not just the ready flag.
        ExitGames.Client.Photon.Hashtable properties = player.customProperties;
        if (properties.ContainsKey(KEY_MatchMakingReady))
        {
            properties[KEY_MatchMakingReady] = value;
        }
        else
        {
            properties.Add(KEY_MatchMakingReady, value);
        }

        player.SetCustomProperties(properties);
    }

    public static string GetNickName(this PhotonPlayer player)
    {
        // A missing nickname falls back to whatever Localization.Get returns for that key.
        return GetProperty(player, KEY_NickName, Localization.Get("PHOTON_NICKNAME_UNDEFINED"));
    }

    public static string GetAPIViewID(this PhotonPlayer player)
    {
        return GetProperty(player, KEY_API_ViewID, "0");
    }

    public static PlayerInfoModel GetPlayerInfoModel(this PhotonPlayer player)
    {
        PlayerInfoModel playerInfo = null;
        // An absent or empty property yields null, so callers must handle a missing model.
        string playerInfoString = GetProperty(player, KEY_PlayerInfo, string.Empty);
        if (!string.IsNullOrEmpty(playerInfoString))
        {
            playerInfo = new PlayerInfoModel();
            System.Collections.Hashtable returnedJson = HTTP.JsonSerializer.Decode<Hashtable>(playerInfoString);
            playerInfo.LoadData(returnedJson);
        }

        return playerInfo;
    }
}
