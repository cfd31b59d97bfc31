// Stand-in for the game's server (its present box): the box sent on login and present/receive, which takes one present.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    // A present waiting in a user's box, named as the client's UserPresentModel members.
    public class Present
    {
        public int id, object_type, object_id, num;
        public string title, message;
        public long create_at;
    }

    public class Ticket
    {
        public int id, ticket_id;
        public bool used;
    }

    internal static class Presents
    {
        // The box as the client's UserPresentContainer reads it.
        public static JsonObject Box(User u)
        {
            return new JsonObject { ["total"] = u.present.Count, ["list"] = JsonSerializer.SerializeToNode(u.present, State.Json) };
        }

        // present/receive {id}: gives the present (object type 5 a ticket, else an item) under "result", as
        // UserInfos.MergePresentData reads it, with the box left; error 4 for a present not in the box.
        public static JsonObject Receive(User u, JsonObject req)
        {
            Present present = u.present.Find(x => x.id == (int)req["id"]);
            if (present == null)
            {
                return new JsonObject { ["error"] = 4 };
            }
            u.present.Remove(present);
            JsonObject result = new JsonObject();
            if (present.object_type == 5)
            {
                Ticket ticket = new Ticket { id = u.data.ticket.Count + 1, ticket_id = present.object_id };
                u.data.ticket.Add(ticket);
                result["ticket"] = JsonSerializer.SerializeToNode(new List<Ticket> { ticket }, State.Json);
            }
            else
            {
                Item item = u.data.item.Find(i => i.id == present.object_id);
                item.num += present.num;
                item.total += present.num;
                result["item"] = JsonSerializer.SerializeToNode(new List<Item> { item }, State.Json);
            }
            return new JsonObject { ["result"] = result, ["present"] = Box(u) };
        }
    }
}
