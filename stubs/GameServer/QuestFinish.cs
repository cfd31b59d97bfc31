// Stand-in for the game's server (its quest finish): a won quest's coins, exp, hero medals, drops, mission and luck rewards.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class QuestFinish
    {
        const int Coin = 100, Exp = 150, CoinItem = 1, DropItem = 2, HeroPointItem = 4;

        // quest/finish {quest_id, win}: the result the battle result shows (and UserInfos.MergeRewardData reads), and the
        // drops; a lost quest gives nothing.
        public static JsonObject Finish(User u, JsonObject req)
        {
            int questID = req["quest_id"]?.GetValue<int>() ?? 0;
            int win = req["win"]?.GetValue<int>() ?? 0;
            JsonObject result = new JsonObject { ["quest_id"] = questID, ["win"] = win };
            if (win == 0)
            {
                return new JsonObject { ["result"] = result, ["drops"] = new JsonArray() };
            }
            int point = State.Rows("Quests").Where(r => r.GetProperty("quest_id").GetInt32() == questID).Select(r => r.GetProperty("base_hero_point").GetInt32()).FirstOrDefault();
            Dictionary<int, int> gained = new Dictionary<int, int> { { CoinItem, Coin + 10 }, { DropItem, 3 }, { HeroPointItem, point } };
            foreach (KeyValuePair<int, int> g in gained)
            {
                Item item = u.data.item.Find(i => i.id == g.Key) ?? new Item { id = g.Key };
                u.data.item.Remove(item);
                u.data.item.Add(item);
                item.num += g.Value;
                item.total += g.Value;
            }
            u.data.exp += Exp;
            int need;
            while ((need = State.Rows("UserLevels").First(r => r.GetProperty("level").GetInt32() == u.data.level).GetProperty("required_exp").GetInt32()) > 0 && u.data.exp >= need)
            {
                u.data.exp -= need;
                u.data.level++;
            }
            result["quest_reward"] = new JsonObject { ["coin"] = Coin, ["exp"] = Exp, ["point"] = point };
            result["mission_reward"] = new JsonArray(Reward(DropItem, 1));
            result["luck_reward"] = new JsonArray(new JsonObject { ["view_id"] = u.data.view_id, ["reward"] = new JsonArray(Reward(CoinItem, 10)) });
            result["achievement"] = new JsonArray();
            result["add_base_pt"] = 0;
            result["reward"] = new JsonObject { ["item"] = JsonSerializer.SerializeToNode(u.data.item.FindAll(i => gained.ContainsKey(i.id)), State.Json) };
            result["user"] = new JsonObject { ["level"] = u.data.level, ["exp"] = u.data.exp };
            return new JsonObject { ["result"] = result, ["drops"] = new JsonArray(Reward(DropItem, 1), Reward(DropItem, 1)) };
        }

        static JsonObject Reward(int id, int num)
        {
            return new JsonObject { ["object_type"] = 3, ["object_id"] = id, ["num"] = num };
        }
    }
}
