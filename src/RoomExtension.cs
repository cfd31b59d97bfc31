/*
 * Extension methods store and read quest and matchmaking state as custom properties of a Photon
 * room, under the four keys declared below. Each setter does nothing for a null room. Otherwise it
 * updates one key in PhotonNetwork.room's property table and pushes the table with
 * SetCustomProperties. Each getter returns a fixed fallback (empty string, null, zero or false)
 * when the room is null or the key is absent. Otherwise it casts the stored value to the expected
 * type.
 */
using System.Collections;

public static class RoomExtension
{
    public const string KEY_QUEST_UUID = "quest_uuid";
    public const string KEY_PLAYER_IDS = "quest_player_ids";
    public const string KEY_QUEST_ID = "quest_id";
    public const string KEY_IS_IN_MATCHMAKING = "is_matching";

    public static void SetQuestUUID(this Room room, string questUUID)
    {
        // The room argument only gates the call. The write goes to PhotonNetwork.room, so calling
        // this on any other non-null room still changes the currently joined room.
        if (room != null)
        {
            ExitGames.Client.Photon.Hashtable properties = PhotonNetwork.room.customProperties;
            if (properties.ContainsKey(KEY_QUEST_UUID))
            {
                properties[KEY_QUEST_UUID] = questUUID;
            }
            else
            {
                properties.Add(KEY_QUEST_UUID, questUUID);
            }

            PhotonNetwork.room.SetCustomProperties(properties);
        }
    }


    /// <summary>
    /// Readers get the array back through GetParticipatingPlayers, which returns null rather than
    /// an empty array when nothing has been set.
    /// </summary>
    public static void SetParticipatingPlayers(this Room room, string[] playerViewIDs)
    {
        if(room != null)
        {
            ExitGames.Client.Photon.Hashtable properties = PhotonNetwork.room.customProperties;
            if (properties.ContainsKey(KEY_PLAYER_IDS))
            {
                properties[KEY_PLAYER_IDS] = playerViewIDs;
            }
            else
            {
                properties.Add(KEY_PLAYER_IDS, playerViewIDs);
            }

            PhotonNetwork.room.SetCustomProperties(properties);
        }
    }

    public static string[] GetParticipatingPlayers(this Room room)
    {
        string[] players = null;
        if (room != null && room.customProperties.ContainsKey(KEY_PLAYER_IDS))
        {
            players = (string[])room.customProperties[KEY_PLAYER_IDS];
        }

        return players;
    }

    public static void SetQuestID(this Room room, int questID)
    {
        if (room != null)
        {
            ExitGames.Client.Photon.Hashtable properties = PhotonNetwork.room.customProperties;
            if (properties.ContainsKey(KEY_QUEST_ID))
            {
                properties[KEY_QUEST_ID] = questID;
            }
            else
            {
                properties.Add(KEY_QUEST_ID, questID);
            }

            PhotonNetwork.room.SetCustomProperties(properties);
        }
    }

    public static void SetIsInMatchmaking(this Room room, bool isInMatchmaking)
    {
        if (room != null)
        {
            ExitGames.Client.Photon.Hashtable properties = PhotonNetwork.room.customProperties;
            if (properties.ContainsKey(KEY_IS_IN_MATCHMAKING))
            {
                properties[KEY_IS_IN_MATCHMAKING] = isInMatchmaking;
            }
            else
            {
                properties.Add(KEY_IS_IN_MATCHMAKING, isInMatchmaking);
            }

            PhotonNetwork.room.SetCustomProperties(properties);
        }
    }

    public static string GetQuestUUID(this Room room)
    {
        // An absent UUID reads as an empty string, not null.
        string questUUID = string.Empty;
        if (room != null && room.customProperties.ContainsKey(KEY_QUEST_UUID))
        {
            questUUID = (string)room.customProperties[KEY_QUEST_UUID];
        }

        return questUUID;
    }
	
	public static int GetQuestID(this Room room)
	{
		int questID = 0;
		if (room != null && room.customProperties.ContainsKey(KEY_QUEST_ID))
		{
			// The stored value must be a boxed int, as SetQuestID writes it. Another numeric type
			// under this key fails the unboxing cast.
			questID = (int)room.customProperties[KEY_QUEST_ID];
		}
		
		return questID;
	}
    /// <summary>
    /// Defaults to false, so a room with no flag reads as not matchmaking.
    /// </summary>
    public static bool GetIsInMatchmaking(this Room room)
    {
        bool isInMatchmaking = false;
        if (room != null && room.customProperties.ContainsKey(KEY_IS_IN_MATCHMAKING))
        {
            isInMatchmaking = (bool)room.customProperties[KEY_IS_IN_MATCHMAKING];
        }

        return isInMatchmaking;
    }
}
