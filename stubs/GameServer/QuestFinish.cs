// Stand-in for the game's server (its quest finish): a won quest's coins, exp and drops (its QuestRewards and QuestDrops rows), hero medals, mission and luck rewards, event points.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class QuestFinish
    {
        const int QuestCleared = 1, Item = 3, CoinItem = 1, DropItem = 2, HeroPointItem = 4, EventPoints = 10;

        // quest/finish {quest_id, win}: the result the battle result shows (and UserInfos.MergeRewardData reads), and the
        // drops, with the challenge list its win moved; a lost quest gives nothing. A quest of an open event drops its points
        // (the event's id is their item's).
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
            int Of(string field) => State.Rows("QuestRewards").Where(r => r.GetProperty("quest_id").GetInt32() == questID).Select(r => r.GetProperty(field).GetInt32()).FirstOrDefault();
            int coin = Of("coin"), exp = Of("exp");
            int eventID = OpenEventOf(questID);
            Challenges.Add(u, QuestCleared, 0);
            if (eventID > 0)
            {
                Challenges.Add(u, QuestCleared, eventID);
            }
            JsonObject given = new JsonObject();
            Grants.Give(u, Item, CoinItem, coin + (lucky ? 10 : 0), given);
            Grants.Give(u, Item, DropItem, 1, given);
            Grants.Give(u, Item, HeroPointItem, point, given);
            JsonArray drops = new JsonArray();
            foreach (JsonElement row in State.Rows("QuestDrops").Where(r => r.GetProperty("quest_id").GetInt32() == questID))
            {
                int type = row.GetProperty("object_type").GetInt32(), id = row.GetProperty("object_id").GetInt32(), num = row.GetProperty("num").GetInt32();
                Grants.Give(u, type, id, num, given);
                drops.Add(Reward(type, id, num));
            }
            if (eventID > 0)
            {
                Grants.Give(u, Item, eventID, EventPoints, given);
                drops.Add(Reward(Item, eventID, EventPoints));
            }
            u.data.exp += exp;
            int need;
            while ((need = State.Rows("UserLevels").First(r => r.GetProperty("level").GetInt32() == u.data.level).GetProperty("required_exp").GetInt32()) > 0 && u.data.exp >= need)
            {
                u.data.exp -= need;
                u.data.level++;
            }
            result["quest_reward"] = new JsonObject { ["coin"] = coin, ["exp"] = exp, ["point"] = point };
            result["mission_reward"] = new JsonArray(Reward(Item, DropItem, 1));
            result["luck_reward"] = lucky ? new JsonArray(new JsonObject { ["view_id"] = u.data.view_id, ["reward"] = new JsonArray(Reward(Item, CoinItem, 10)) }) : new JsonArray();
            result["achievement"] = new JsonArray();
            result["add_base_pt"] = 0;
            result["reward"] = given;
            result["user"] = new JsonObject { ["level"] = u.data.level, ["exp"] = u.data.exp };
            return new JsonObject { ["result"] = result, ["drops"] = drops, ["challenge_list"] = Challenges.List(u) };
        }

        // The event of the quest's area (chapter -> area -> event_id) while it is open, else 0.
        static int OpenEventOf(int questID)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            int Find(string table, string key, int id, string field) => State.Rows(table).Where(r => r.GetProperty(key).GetInt32() == id).Select(r => r.GetProperty(field).GetInt32()).FirstOrDefault();
            int eventID = Find("Areas", "area_id", Find("Chapters", "chapter_id", Find("Quests", "quest_id", questID, "chapter_id"), "area_id"), "event_id");
            return State.Rows("Events").Any(r => r.GetProperty("event_id").GetInt32() == eventID && r.GetProperty("opened_at").GetInt64() <= now && now < r.GetProperty("closed_at").GetInt64()) ? eventID : 0;
        }

        static JsonObject Reward(int type, int id, int num)
        {
            return new JsonObject { ["object_type"] = type, ["object_id"] = id, ["num"] = num };
        }
    }
}
