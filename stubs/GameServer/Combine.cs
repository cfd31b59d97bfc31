// Stand-in for the game's server (its combine): card/combine and gadget/combine spend coins, materials and stones and raise the base's exp and level (and a card's luck).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class Combine
    {
        // As the client's ApiConstants: 100 exp a material level, 500 a stone, 100 coins (item 1) a material or stone.
        private const int ExpPerLevel = 100, ExpPerStone = 500, Price = 100, Coin = 1;

        // card/combine {base_id, material_ids, stone: [{id, num}]}: error 3 when the coins or stones do not cover it or a
        // material is named twice.
        public static JsonObject Card(User u, JsonObject req)
        {
            Card card = u.data.card.Find(c => c.id == (int)req["base_id"]);
            List<Card> materials = Ids(req).Select(id => u.data.card.Find(c => c.id == id)).ToList();
            JsonElement master = Row("Cards", "card_id", card.card_id);
            int exp = materials.Sum(m => m.level * ExpPerLevel);
            if (materials.Distinct().Count() < materials.Count || !Spend(u, req, materials.Count, ref exp))
            {
                return new JsonObject { ["error"] = 3 };
            }
            int character = master.GetProperty("character_id").GetInt32();
            card.luck = Math.Min(master.GetProperty("max_luck").GetInt32(), card.luck + materials.Count(m => Row("Cards", "card_id", m.card_id).GetProperty("character_id").GetInt32() == character));
            Raise(master, ref card.level, ref card.exp, exp);
            materials.ForEach(m => u.data.card.Remove(m));
            return Answer(u, "card", card);
        }

        public static JsonObject Gadget(User u, JsonObject req)
        {
            Gadget gadget = u.data.gadget.Find(g => g.id == (int)req["base_id"]);
            List<Gadget> materials = Ids(req).Select(id => u.data.gadget.Find(g => g.id == id)).ToList();
            int exp = materials.Sum(m => m.level * ExpPerLevel);
            if (materials.Distinct().Count() < materials.Count || !Spend(u, req, materials.Count, ref exp))
            {
                return new JsonObject { ["error"] = 3 };
            }
            Raise(Row("Gadgets", "gadget_id", gadget.gadget_id), ref gadget.level, ref gadget.exp, exp);
            materials.ForEach(m => u.data.gadget.Remove(m));
            return Answer(u, "gadget", gadget);
        }

        // The ids of material_ids, also those of an evolution.
        internal static IEnumerable<int> Ids(JsonObject req)
        {
            return req["material_ids"].AsArray().Select(n => (int)n);
        }

        private static JsonElement Row(string table, string key, int id)
        {
            return State.Rows(table).First(r => r.GetProperty(key).GetInt32() == id);
        }

        // Takes the price and the stones; adds the stones' exp.
        private static bool Spend(User u, JsonObject req, int count, ref int exp)
        {
            List<(Stone stone, int num)> stones = req["stone"].AsArray().Select(s => (u.data.stone.Find(x => x.id == (int)s["id"]), (int)s["num"])).ToList();
            Item coin = u.data.item.Find(i => i.id == Coin);
            int price = (count + stones.Sum(s => s.num)) * Price;
            if (coin.num < price || stones.Any(s => s.stone == null || s.stone.num < s.num))
            {
                return false;
            }
            coin.num -= price;
            stones.ForEach(s => s.stone.num -= s.num);
            exp += stones.Sum(s => s.num) * ExpPerStone;
            return true;
        }

        // Exp gathers toward the next level (CardLevels of the master's level_type) up to max_level.
        private static void Raise(JsonElement master, ref int level, ref int exp, int gain)
        {
            int type = master.GetProperty("level_type").GetInt32(), max = master.GetProperty("max_level").GetInt32();
            exp += gain;
            while (level < max)
            {
                int at = level;
                JsonElement row = State.Rows("CardLevels").FirstOrDefault(r => r.GetProperty("level_type").GetInt32() == type && r.GetProperty("level").GetInt32() == at);
                int need = row.ValueKind == JsonValueKind.Undefined ? 0 : row.GetProperty("exp").GetInt32();
                if (need <= 0 || exp < need)
                {
                    break;
                }
                exp -= need;
                level++;
            }
        }

        private static JsonObject Answer(User u, string kind, object changed)
        {
            return new JsonObject
            {
                [kind] = new JsonArray(JsonSerializer.SerializeToNode(changed, State.Json)),
                ["item"] = JsonSerializer.SerializeToNode(u.data.item.Where(i => i.id == Coin).ToList(), State.Json),
                ["stone"] = JsonSerializer.SerializeToNode(u.data.stone, State.Json)
            };
        }
    }
}
