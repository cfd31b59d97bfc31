// Stand-in for the game's server (its shop): shop/buy charges the price in orbs and gives what the shop sells; the store's orb packs and their grant.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class Shop
    {
        // Orb item ids (the client's MasterData_Item.Items FreePurchaseItem, PaidPurchaseItem): free orbs are spent first.
        internal static readonly int[] Orbs = { 2, 3 };

        // The orb packs sold through the store (purchase/list); purchase/grant adds a paid pack's orbs.
        private static readonly (string id, string name, int num, int price)[] Packs = { ("orb_5", "5 Orbs", 5, 120), ("orb_60", "60 Orbs", 60, 1200) };

        public static JsonObject Products(User u, JsonObject req)
        {
            return new JsonObject { ["products"] = new JsonArray(Packs.Select(p => (JsonNode)new JsonObject { ["product_id"] = p.id, ["name"] = p.name, ["num"] = p.num, ["price"] = p.price }).ToArray()) };
        }

        public static JsonObject Grant(User u, JsonObject req)
        {
            var pack = Packs.First(p => p.id == (string)req["product_id"]);
            Item paid = u.data.item.Find(i => i.id == Orbs[1]);
            paid.num += pack.num;
            paid.total += pack.num;
            return new JsonObject { ["num"] = pack.num };
        }

        // shop/buy {shop_id, num}: error 3 when the orbs do not cover the price. Shop type 0 (shop 1, DialogStaminaController)
        // refills stamina to the level's maximum; other shops give their shop objects (a card or gadget at its offer's least
        // level and luck). The answer holds the new counts of the items changed and the stamina, as Shop_BuyItemResponseModel
        // reads them, and what was given, as EventType01_ExchangeManager.UpdateUserInfo reads it.
        public static JsonObject Buy(User u, JsonObject req)
        {
            Profile p = u.data;
            int shopID = (int)req["shop_id"], num = (int)req["num"];
            JsonElement shop = State.Rows("Shops").First(r => r.GetProperty("shop_id").GetInt32() == shopID);
            int price = shop.GetProperty("consume_num").GetInt32() * num, eventID = shop.GetProperty("event_id").GetInt32(), max = shop.GetProperty("max_cnt").GetInt32();
            // An event offer costs that event's points (the item of the event's id), at most max_cnt times.
            u.bought.TryGetValue(shopID, out int bought);
            if (eventID != 0 && max != 0 && bought + num > max)
            {
                return new JsonObject { ["error"] = 10 };
            }
            List<Item> orbs = eventID != 0 ? p.item.FindAll(i => i.id == eventID) : Orbs.Select(id => p.item.Find(i => i.id == id)).ToList();
            if (orbs.Sum(i => i.num) < price)
            {
                return new JsonObject { ["error"] = 3 };
            }
            u.bought[shopID] = bought + num;
            foreach (Item orb in orbs)
            {
                int spent = Math.Min(orb.num, price);
                orb.num -= spent;
                price -= spent;
            }
            JsonObject answer = new JsonObject { ["item"] = JsonSerializer.SerializeToNode(orbs, State.Json) };
            foreach (JsonElement obj in State.Rows("ShopObjects").Where(r => r.GetProperty("shop_id").GetInt32() == shopID))
            {
                Grants.Give(u, obj.GetProperty("object_type").GetInt32(), obj.GetProperty("object_id").GetInt32(), obj.GetProperty("num").GetInt32() * num, answer,
                    Math.Max(1, obj.GetProperty("min_level").GetInt32()), obj.GetProperty("min_luck").GetInt32());
            }
            if (shop.GetProperty("shop_type").GetInt32() == 0)
            {
                p.stamina = State.Rows("UserLevels").First(r => r.GetProperty("level").GetInt32() == p.level).GetProperty("max_stamina").GetInt32();
                p.stamina_ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            }
            answer["stamina"] = p.stamina;
            answer["stamina_ts"] = p.stamina_ts;
            return answer;
        }
    }
}
