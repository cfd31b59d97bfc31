// Stand-in for the game's server (its friends): who follows whom, the friend list sent on login and the follow, unfollow and search paths.
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class Friends
    {
        // Another player as the client's UserFriendModel reads it: the profile with the leader card, and both directions.
        static JsonObject Model(User u, User other)
        {
            Card leader = other.data.card.FirstOrDefault();
            JsonObject user = new JsonObject { ["view_id"] = other.data.view_id, ["nickname"] = other.data.nickname, ["login_ts"] = other.login_ts, ["card"] = leader == null ? null : JsonSerializer.SerializeToNode(leader, State.Json) };
            return new JsonObject { ["user"] = user, ["follow"] = u.follows.Contains(other.data.view_id), ["follower"] = other.follows.Contains(u.data.view_id) };
        }

        // Everyone the user follows or is followed by.
        public static JsonArray List(State state, User u)
        {
            return new JsonArray(state.Users.Where(o => o != u && (u.follows.Contains(o.data.view_id) || o.follows.Contains(u.data.view_id))).Select(o => (JsonNode)Model(u, o)).ToArray());
        }

        public static JsonObject Answer(State state, User u, string name, JsonObject req)
        {
            return name == "search" ? Search(state, u, req) : Follow(state, u, req, name == "follow");
        }

        // friend/follow, friend/unfollow {view_id}: the new friend list and challenge list; error 6 for an unknown player.
        public static JsonObject Follow(State state, User u, JsonObject req, bool follow)
        {
            string viewID = (string)req["view_id"];
            if (!state.Users.Exists(o => o.data.view_id == viewID && o != u))
            {
                return new JsonObject { ["error"] = 6 };
            }
            u.follows.Remove(viewID);
            if (follow)
            {
                u.follows.Add(viewID);
            }
            Challenges.Count(u, 9, u.follows.Count); // challenge type 9: players followed
            return new JsonObject { ["friend"] = List(state, u), ["challenge_list"] = Challenges.List(u) };
        }

        // friend/search {view_id}: the player with that id, if any, under "friend".
        public static JsonObject Search(State state, User u, JsonObject req)
        {
            return new JsonObject { ["friend"] = new JsonArray(state.Users.Where(o => o != u && o.data.view_id == (string)req["view_id"]).Select(o => (JsonNode)Model(u, o)).ToArray()) };
        }
    }
}
