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

        // present/receive {id}: gives the present (a card, gadget, item, stone or ticket) under "result", as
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
            Grants.Give(u, present.object_type, present.object_id, present.num, result);
            return new JsonObject { ["result"] = result, ["present"] = Box(u) };
        }
    }
}
