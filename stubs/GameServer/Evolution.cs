// Stand-in for the game's server (its evolution): card/evolution and gadget/evolution turn a base at max level into its next form at level 1.
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class Evolution
    {
        // card/evolution {base_id, evolution_id, material_ids}: error 3 below max level or for another card's evolution.
        public static JsonObject Card(User u, JsonObject req)
        {
            Card card = u.data.card.Find(c => c.id == (int)req["base_id"]);
            int after = After("CardEvolutions", "card_id", card.card_id, (int)req["evolution_id"], "after_card_id");
            if (after == 0 || card.level < Max("Cards", "card_id", card.card_id))
            {
                return new JsonObject { ["error"] = 3 };
            }
            card.card_id = after;
            card.level = 1;
            card.exp = 0;
            return new JsonObject { ["card"] = new JsonArray(JsonSerializer.SerializeToNode(card, State.Json)) };
        }

        public static JsonObject Gadget(User u, JsonObject req)
        {
            Gadget gadget = u.data.gadget.Find(g => g.id == (int)req["base_id"]);
            int after = After("GadgetEvolutions", "gadget_id", gadget.gadget_id, (int)req["evolution_id"], "after_gadget_id");
            if (after == 0 || gadget.level < Max("Gadgets", "gadget_id", gadget.gadget_id))
            {
                return new JsonObject { ["error"] = 3 };
            }
            gadget.gadget_id = after;
            gadget.level = 1;
            gadget.exp = 0;
            return new JsonObject { ["gadget"] = new JsonArray(JsonSerializer.SerializeToNode(gadget, State.Json)) };
        }

        private static int After(string table, string key, int id, int evolutionID, string afterKey)
        {
            return State.Rows(table).Where(r => r.GetProperty(key).GetInt32() == id && r.GetProperty("evolution_id").GetInt32() == evolutionID)
                .Select(r => r.GetProperty(afterKey).GetInt32()).FirstOrDefault();
        }

        private static int Max(string table, string key, int id)
        {
            return State.Rows(table).First(r => r.GetProperty(key).GetInt32() == id).GetProperty("max_level").GetInt32();
        }
    }
}
