// Stand-in for the game's server (its grants): gives a card, gadget, item, stone or ticket and lists what changed in an answer.
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class Grants
    {
        // Gives num of an object (the client's ApiConstants.ObjectTypes: 1 card, 2 gadget, 3 item, 4 stone, 5 ticket) and
        // lists it in the answer under card (with a character the player had not), gadget, item, stone or ticket, as
        // UserInfos.MergeData and EventType01_ExchangeManager.UpdateUserInfo read them: new cards, gadgets and tickets, the
        // new counts of items and stones.
        public static void Give(User u, int type, int id, int num, JsonObject answer, int level = 1, int luck = 0)
        {
            Profile p = u.data;
            for (int i = 0; i < (type == 3 || type == 4 ? 1 : num); i++)
            {
                if (type == 1)
                {
                    int character = State.Rows("Cards").First(r => r.GetProperty("card_id").GetInt32() == id).GetProperty("character_id").GetInt32();
                    if (!p.character.Exists(c => c.character_id == character))
                    {
                        p.character.Add(new Character { id = p.character.Select(c => c.id).DefaultIfEmpty().Max() + 1, character_id = character });
                        List(answer, "character", p.character[p.character.Count - 1], 0);
                    }
                    p.card.Add(new Card { id = p.card.Select(c => c.id).DefaultIfEmpty().Max() + 1, card_id = id, level = level, luck = luck });
                    List(answer, "card", p.card[p.card.Count - 1], 0);
                }
                else if (type == 2)
                {
                    p.gadget.Add(new Gadget { id = p.gadget.Select(g => g.id).DefaultIfEmpty().Max() + 1, gadget_id = id, level = level });
                    List(answer, "gadget", p.gadget[p.gadget.Count - 1], 0);
                }
                else if (type == 3)
                {
                    Item item = p.item.Find(x => x.id == id) ?? new Item { id = id };
                    p.item.Remove(item);
                    p.item.Add(item);
                    item.num += num;
                    item.total += num;
                    List(answer, "item", item, id);
                }
                else if (type == 4)
                {
                    Stone stone = p.stone.Find(x => x.id == id);
                    if (stone == null)
                    {
                        p.stone.Add(stone = new Stone { id = id });
                    }
                    stone.num += num;
                    List(answer, "stone", stone, id);
                }
                else
                {
                    p.ticket.Add(new Ticket { id = p.ticket.Select(t => t.id).DefaultIfEmpty().Max() + 1, ticket_id = id });
                    List(answer, "ticket", p.ticket[p.ticket.Count - 1], 0);
                }
            }
        }

        // Adds the object to the answer's list of that name, in place of an earlier count of the same item or stone id.
        static void List(JsonObject answer, string name, object given, int id)
        {
            JsonArray list = (answer[name] ??= new JsonArray()).AsArray();
            JsonNode earlier = list.FirstOrDefault(n => id != 0 && (int)n["id"] == id);
            if (earlier != null)
            {
                list.Remove(earlier);
            }
            list.Add(JsonSerializer.SerializeToNode(given, State.Json));
        }
    }
}
