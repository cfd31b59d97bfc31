// Stand-in for the game's server (its challenges): the challenge list sent on login and challenge/reward, which gives a cleared challenge's rewards once.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class Challenges
    {
        // The list as the client's UserChallengeContainer reads it: the cleared ones waiting for their reward, the progress of the others.
        public static JsonObject List(User u)
        {
            return new JsonObject
            {
                ["cleared"] = new JsonArray(u.cleared.Select(id => (JsonNode)new JsonObject { ["challenge_id"] = id, ["period"] = 0 }).ToArray()),
                ["doing"] = new JsonArray(u.doing.Select(d => (JsonNode)new JsonObject { ["challenge_id"] = d.Key, ["count"] = d.Value }).ToArray())
            };
        }

        // A new count for the user's challenges of a type (not event ones) still going: one that reaches its target is cleared.
        public static void Count(User u, int type, int count)
        {
            foreach (JsonElement c in State.Rows("Challenges").Where(r => r.GetProperty("type_id").GetInt32() == type && r.GetProperty("event_id").GetInt32() == 0))
            {
                int id = c.GetProperty("challenge_id").GetInt32();
                if (!u.finished.Contains(id) && !u.cleared.Contains(id))
                {
                    Count(u, id, c, count);
                }
            }
        }

        static void Count(User u, int id, JsonElement challenge, int count)
        {
            u.doing[id] = count;
            if (count >= challenge.GetProperty("count").GetInt32())
            {
                u.doing.Remove(id);
                u.cleared.Add(id);
            }
        }

        // One more towards the user's challenges of a type (of that event, or 0: not event ones) still going.
        public static void Add(User u, int type, int eventID)
        {
            foreach (JsonElement c in State.Rows("Challenges").Where(r => r.GetProperty("type_id").GetInt32() == type && r.GetProperty("event_id").GetInt32() == eventID))
            {
                int id = c.GetProperty("challenge_id").GetInt32();
                if (!u.finished.Contains(id) && !u.cleared.Contains(id))
                {
                    Count(u, id, c, u.doing.GetValueOrDefault(id) + 1);
                }
            }
        }

        // challenge/reward {challenge_id}: the rewards under "reward", as
        // UserInfos.MergeRewardData reads them; error 5 for a challenge not cleared or already rewarded.
        public static JsonObject Reward(User u, JsonObject req)
        {
            int id = (int)req["challenge_id"];
            if (!u.cleared.Remove(id))
            {
                return new JsonObject { ["error"] = 5 };
            }
            u.finished.Add(id);
            JsonObject reward = new JsonObject();
            foreach (JsonElement r in State.Rows("ChallengeRewards").Where(r => r.GetProperty("challenge_id").GetInt32() == id))
            {
                Grants.Give(u, r.GetProperty("object_type").GetInt32(), r.GetProperty("object_id").GetInt32(), r.GetProperty("num").GetInt32(), reward);
            }
            return new JsonObject { ["reward"] = reward };
        }
    }
}
