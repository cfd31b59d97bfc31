// Stand-in for the game's server (its quest finish): a won quest's coins, exp, hero medals, drops, mission and luck rewards, event points.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class QuestFinish
    {
        const int QuestCleared = 1, Coin = 100, Exp = 150, CoinItem = 1, DropItem = 2, HeroPointItem = 4, EventPoints = 10;

        // quest/finish {quest_id, win}: the result the battle result shows (and UserInfos.MergeRewardData reads), and the
        // drops; a lost quest gives nothing. A quest of an open event drops its points (the event's id is their item's).
        // Each finish is counted in the player's quest plays and wins (UserInfos.quest on the next login).
        public static JsonObject Finish(User u, JsonObject req)
        {
            int questID = req["quest_id"]?.GetValue<int>() ?? 0;
            int win = req["win"]?.GetValue<int>() ?? 0;
            JsonObject result = new JsonObject { ["quest_id"] = questID, ["win"] = win };
            QuestCount count = u.data.quest.Find(q => q.quest_id == questID);
            if (count == null)
            {
                u.data.quest.Add(count = new QuestCount { quest_id = questID });
            }
            count.total_cnt++;
            count.win_cnt += win;
            if (win == 0)
            {
                return new JsonObject { ["result"] = result, ["drops"] = new JsonArray() };
            }
            int point = State.Rows("Quests").Where(r => r.GetProperty("quest_id").GetInt32() == questID).Select(r => r.GetProperty("base_hero_point").GetInt32()).FirstOrDefault();
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds(); // open QuestRareDrop campaigns multiply the medals (val in percent)
            double rate = State.Rows("QuestCampaigns").Where(r => r.GetProperty("quest_id").GetInt32() == questID && r.GetProperty("type").GetInt32() == 1 && r.GetProperty("opened_at").GetInt64() <= now && now <= r.GetProperty("closed_at").GetInt64()).Sum(r => r.GetProperty("val").GetDouble());
            point = rate > 0 ? (int)(point * rate / 100) : point;
            // The luck reward (10 coins) goes to a player whose cards have luck.
            bool lucky = u.data.card.Any(c => c.luck > 0);
            Dictionary<int, int> gained = new Dictionary<int, int> { { CoinItem, Coin + (lucky ? 10 : 0) }, { DropItem, 3 }, { HeroPointItem, point } };
            int eventID = OpenEventOf(questID);
            Challenges.Add(u, QuestCleared, 0);
            if (eventID > 0)
            {
                Challenges.Add(u, QuestCleared, eventID);
            }
            JsonArray drops = new JsonArray(Reward(DropItem, 1), Reward(DropItem, 1));
            if (eventID > 0)
            {
                gained[eventID] = EventPoints;
                drops.Add(Reward(eventID, EventPoints));
            }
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
            result["luck_reward"] = lucky ? new JsonArray(new JsonObject { ["view_id"] = u.data.view_id, ["reward"] = new JsonArray(Reward(CoinItem, 10)) }) : new JsonArray();
            result["achievement"] = new JsonArray();
            result["add_base_pt"] = 0;
            result["reward"] = new JsonObject { ["item"] = JsonSerializer.SerializeToNode(u.data.item.FindAll(i => gained.ContainsKey(i.id)), State.Json) };
            result["user"] = new JsonObject { ["level"] = u.data.level, ["exp"] = u.data.exp };
            return new JsonObject { ["result"] = result, ["drops"] = drops };
        }

        // The event of the quest's area (chapter -> area -> event_id) while it is open, else 0.
        static int OpenEventOf(int questID)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            int Find(string table, string key, int id, string field) => State.Rows(table).Where(r => r.GetProperty(key).GetInt32() == id).Select(r => r.GetProperty(field).GetInt32()).FirstOrDefault();
            int eventID = Find("Areas", "area_id", Find("Chapters", "chapter_id", Find("Quests", "quest_id", questID, "chapter_id"), "area_id"), "event_id");
            return State.Rows("Events").Any(r => r.GetProperty("event_id").GetInt32() == eventID && r.GetProperty("opened_at").GetInt64() <= now && now < r.GetProperty("closed_at").GetInt64()) ? eventID : 0;
        }

        static JsonObject Reward(int id, int num)
        {
            return new JsonObject { ["object_type"] = 3, ["object_id"] = id, ["num"] = num };
        }
    }
}
