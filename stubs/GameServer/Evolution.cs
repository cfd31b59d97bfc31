// Stand-in for the game's server (its evolution): card/evolution and gadget/evolution turn a base at max level into its next form at level 1, taking the evolution's materials.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class Evolution
    {
        // card/evolution {base_id, evolution_id, material_ids}: error 3 below max level, for another card's evolution or
        // without its materials.
        public static JsonObject Card(User u, JsonObject req)
        {
            Card card = u.data.card.Find(c => c.id == (int)req["base_id"]);
            JsonElement row = Row("CardEvolutions", "card_id", card.card_id, (int)req["evolution_id"]);
            List<Card> materials = Combine.Ids(req).Select(id => u.data.card.Find(c => c.id == id && c != card)).ToList();
            if (row.ValueKind == JsonValueKind.Undefined || card.level < Max("Cards", "card_id", card.card_id)
                || !Take(u, row, 1, materials, m => m.card_id))
            {
                return new JsonObject { ["error"] = 3 };
            }
            materials.ForEach(m => u.data.card.Remove(m));
            card.card_id = row.GetProperty("after_card_id").GetInt32();
            card.level = 1;
            card.exp = 0;
            return Answer(u, "card", card);
        }

        public static JsonObject Gadget(User u, JsonObject req)
        {
            Gadget gadget = u.data.gadget.Find(g => g.id == (int)req["base_id"]);
            JsonElement row = Row("GadgetEvolutions", "gadget_id", gadget.gadget_id, (int)req["evolution_id"]);
            List<Gadget> materials = Combine.Ids(req).Select(id => u.data.gadget.Find(g => g.id == id && g != gadget)).ToList();
            if (row.ValueKind == JsonValueKind.Undefined || gadget.level < Max("Gadgets", "gadget_id", gadget.gadget_id)
                || !Take(u, row, 2, materials, m => m.gadget_id))
            {
                return new JsonObject { ["error"] = 3 };
            }
            materials.ForEach(m => u.data.gadget.Remove(m));
            gadget.gadget_id = row.GetProperty("after_gadget_id").GetInt32();
            gadget.level = 1;
            gadget.exp = 0;
            return Answer(u, "gadget", gadget);
        }

        private static JsonElement Row(string table, string key, int id, int evolutionID)
        {
            return State.Rows(table).FirstOrDefault(r => r.GetProperty(key).GetInt32() == id && r.GetProperty("evolution_id").GetInt32() == evolutionID);
        }

        // The materials given are the player's, each named once, and of exactly the master ids of the evolution's materials
        // of object_type `type` (1 card, 2 gadget); its stones (4) are held and taken.
        private static bool Take<T>(User u, JsonElement row, int type, List<T> materials, Func<T, int> masterID) where T : class
        {
            if (materials.Contains(null) || materials.Distinct().Count() < materials.Count)
            {
                return false;
            }
            List<JsonElement> needs = row.GetProperty("materials").EnumerateArray().ToList();
            IEnumerable<int> wanted = needs.Where(m => m.GetProperty("object_type").GetInt32() == type)
                .SelectMany(m => Enumerable.Repeat(m.GetProperty("object_id").GetInt32(), m.GetProperty("num").GetInt32()));
            List<(Stone stone, int num)> stones = needs.Where(m => m.GetProperty("object_type").GetInt32() == 4)
                .Select(m => (u.data.stone.Find(s => s.id == m.GetProperty("object_id").GetInt32()), m.GetProperty("num").GetInt32())).ToList();
            if (!materials.Select(masterID).OrderBy(id => id).SequenceEqual(wanted.OrderBy(id => id)) || stones.Any(s => s.stone == null || s.stone.num < s.num))
            {
                return false;
            }
            stones.ForEach(s => s.stone.num -= s.num);
            return true;
        }

        private static int Max(string table, string key, int id)
        {
            return State.Rows(table).First(r => r.GetProperty(key).GetInt32() == id).GetProperty("max_level").GetInt32();
        }

        private static JsonObject Answer(User u, string kind, object changed)
        {
            return new JsonObject
            {
                [kind] = new JsonArray(JsonSerializer.SerializeToNode(changed, State.Json)),
                ["stone"] = JsonSerializer.SerializeToNode(u.data.stone, State.Json)
            };
        }
    }
}
