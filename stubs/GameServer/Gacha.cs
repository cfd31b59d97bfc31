// Stand-in for the game's server (its gacha): gacha/draw charges the price item and draws from the gacha's pool in the master data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class Gacha
    {
        // gacha/draw {gacha_id, draw_count}: the price row of that count (another count, as a free gacha's extra row, at the
        // first row's per-draw price); error 3 when the item does not cover it. Each draw picks a GachaPools row by weight with
        // a random seeded by the user and the draws so far, so runs repeat. The answer holds the new cards and gadgets and
        // the new counts of the items charged and of the price's bonus items.
        public static JsonObject Draw(User u, JsonObject req)
        {
            Profile p = u.data;
            int gachaID = (int)req["gacha_id"], count = (int)req["draw_count"];
            List<JsonElement> prices = State.Rows("GachaPrices").Where(r => r.GetProperty("gacha_id").GetInt32() == gachaID).ToList();
            JsonElement price = prices.FirstOrDefault(r => r.GetProperty("draw_count").GetInt32() == count);
            int cost;
            if (price.ValueKind != JsonValueKind.Undefined)
            {
                cost = price.GetProperty("consume_num").GetInt32();
            }
            else
            {
                price = prices[0];
                cost = price.GetProperty("consume_num").GetInt32() / price.GetProperty("draw_count").GetInt32() * count;
            }
            int itemID = price.GetProperty("consume_item_id").GetInt32();
            List<Item> charged = (Shop.Orbs.Contains(itemID) ? Shop.Orbs : new[] { itemID }).Select(id => p.item.Find(i => i.id == id)).ToList();
            if (charged.Sum(i => i.num) < cost)
            {
                return new JsonObject { ["error"] = 3 };
            }
            foreach (Item item in charged)
            {
                int spent = Math.Min(item.num, cost);
                item.num -= spent;
                cost -= spent;
            }
            int bonusID = price.GetProperty("bonus_id").GetInt32();
            foreach (JsonElement bonus in State.Rows("GachaBonuses").Where(r => r.GetProperty("bonus_id").GetInt32() == bonusID && r.GetProperty("object_type").GetInt32() == 3))
            {
                Item item = p.item.Find(i => i.id == bonus.GetProperty("object_id").GetInt32());
                item.num += bonus.GetProperty("num").GetInt32();
                item.total += bonus.GetProperty("num").GetInt32();
                charged.Add(item);
            }
            List<JsonElement> pool = State.Rows("GachaPools").Where(r => r.GetProperty("gacha_id").GetInt32() == gachaID).ToList();
            Random random = new Random(int.Parse(p.view_id) * 1000 + u.draws);
            List<Card> cards = new List<Card>();
            List<Gadget> gadgets = new List<Gadget>();
            for (int i = 0; i < count; i++, u.draws++)
            {
                int lot = random.Next(pool.Sum(r => r.GetProperty("weight").GetInt32()));
                JsonElement row = pool.First(r => (lot -= r.GetProperty("weight").GetInt32()) < 0);
                int objectID = row.GetProperty("object_id").GetInt32();
                if (row.GetProperty("object_type").GetInt32() == 1)
                {
                    cards.Add(new Card { id = p.card.Max(c => c.id) + 1, card_id = objectID });
                    p.card.Add(cards[cards.Count - 1]);
                }
                else
                {
                    gadgets.Add(new Gadget { id = p.gadget.Max(g => g.id) + 1, gadget_id = objectID });
                    p.gadget.Add(gadgets[gadgets.Count - 1]);
                }
            }
            return new JsonObject
            {
                ["card"] = JsonSerializer.SerializeToNode(cards, State.Json),
                ["gadget"] = JsonSerializer.SerializeToNode(gadgets, State.Json),
                ["item"] = JsonSerializer.SerializeToNode(charged, State.Json)
            };
        }
    }
}
