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

        // challenge/reward {challenge_id}: the item rewards (object type 3) under "reward", as UserInfos.MergeRewardData
        // reads them; error 5 for a challenge not cleared or already rewarded.
        public static JsonObject Reward(User u, JsonObject req)
        {
            int id = (int)req["challenge_id"];
            if (!u.cleared.Remove(id))
            {
                return new JsonObject { ["error"] = 5 };
            }
            u.finished.Add(id);
            List<Item> items = new List<Item>();
            foreach (JsonElement r in State.Rows("ChallengeRewards").Where(r => r.GetProperty("challenge_id").GetInt32() == id && r.GetProperty("object_type").GetInt32() == 3))
            {
                Item item = u.data.item.Find(i => i.id == r.GetProperty("object_id").GetInt32());
                item.num += r.GetProperty("num").GetInt32();
                item.total += r.GetProperty("num").GetInt32();
                items.Add(item);
            }
            return new JsonObject { ["reward"] = new JsonObject { ["item"] = JsonSerializer.SerializeToNode(items, State.Json) } };
        }
    }
}
