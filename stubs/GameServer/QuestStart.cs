// Stand-in for the game's server (its quest start and support list): stamina spent, the enemies' drops, the players offered as support.
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class QuestStart
    {
        // quest/start {quest_id}: the quest's stamina spent (error 3 when too little), the enemies of the quest's QuestDrops rows
        // carrying their drop (1 coin, 2 common, 3 rare).
        public static JsonObject Start(User u, JsonObject req)
        {
            int cost = State.Rows("Quests").Where(r => r.GetProperty("quest_id").GetInt32() == (int)req["quest_id"]).Select(r => r.GetProperty("stamina").GetInt32()).FirstOrDefault();
            if (u.data.stamina < cost)
            {
                return new JsonObject { ["error"] = 3 };
            }
            u.data.stamina -= cost;
            u.data.stamina_ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            JsonObject drops = new JsonObject();
            foreach (JsonElement row in State.Rows("QuestDrops").Where(r => r.GetProperty("quest_id").GetInt32() == (int)req["quest_id"]))
            {
                drops[row.GetProperty("enemy_id").GetInt32().ToString()] = row.GetProperty("drop").GetInt32();
            }
            return new JsonObject { ["stamina"] = u.data.stamina, ["stamina_ts"] = u.data.stamina_ts, ["drops"] = drops };
        }

        // quest/support_list: up to 10 other players, each with the first card of their support deck.
        public static JsonObject Supports(State state, User u)
        {
            JsonArray list = new JsonArray();
            if (state.Users.Count == 1)
            {
                // A server of one player still offers a support: a guide player is made the first time.
                state.CreateUser("Guide", "guide", "");
            }
            foreach (User o in state.Users.Where(o => o != u).Take(10))
            {
                Deck deck = o.data.deck.Find(d => d.deck_id == o.data.support) ?? o.data.deck[0];
                Card card = o.data.card.Find(c => c.id == deck.characters[0].user_card_id);
                JsonObject character = new JsonObject { ["card_id"] = card.card_id, ["level"] = card.level, ["luck"] = card.luck };
                list.Add(new JsonObject { ["view_id"] = o.data.view_id, ["nickname"] = o.data.nickname, ["characters"] = new JsonArray(character) });
            }
            return new JsonObject { ["support"] = list };
        }
    }
}
