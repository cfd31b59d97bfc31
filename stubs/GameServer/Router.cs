// Stand-in for the game's server (its routes): the init JSON, the bundle URL text, the asset bundles, the master data file and the API paths.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class Router
    {
        // API paths for a logged-in user (found by the session header): request -> answer data.
        private static readonly Dictionary<string, Func<User, JsonObject, JsonObject>> UserRoutes = new Dictionary<string, Func<User, JsonObject, JsonObject>>
        {
            { "card/list", (u, req) => new JsonObject { ["card"] = Array(u.data.card.Select(c => c.card_id).Distinct()) } },
            { "challenge/info", (u, req) => new JsonObject { ["finished"] = Array(u.finished) } },
            { "quest/adv_history", (u, req) => new JsonObject { ["adv"] = Array(u.adv) } },
            { "quest/finish", QuestFinish.Finish },
            { "quest/start", QuestStart.Start },
            { "shop/buy", Shop.Buy },
            { "gacha/draw", Gacha.Draw },
            { "purchase/list", Shop.Products },
            { "purchase/grant", Shop.Grant },
            { "challenge/reward", Challenges.Reward },
            { "debug/item", (u, req) => { Item i = u.data.item.Find(x => x.id == (int)req["id"]) ?? new Item { id = (int)req["id"] }; u.data.item.Remove(i); u.data.item.Add(i); i.num = (int)req["num"]; i.total = (int)req["total"]; return new JsonObject(); } },
            { "present/receive", Presents.Receive },
            { "card/combine", Combine.Card },
            { "gadget/combine", Combine.Gadget },
            { "card/evolution", Evolution.Card },
            { "gadget/evolution", Evolution.Gadget },
            { "deck/set", (u, req) => { Deck d = req.Deserialize<Deck>(State.Json); u.data.deck.RemoveAll(x => x.deck_id == d.deck_id); u.data.deck.Add(d); u.data.deck.Sort((a, b) => a.deck_id - b.deck_id); return new JsonObject(); } },
            { "deck/support", (u, req) => { u.data.support = (int)req["deck_id"]; return new JsonObject(); } },
            { "user/tutorial", (u, req) => { u.data.tutorial = (int)req["tutorial"]; return new JsonObject(); } },
            { "user/name", (u, req) => { u.data.nickname = (string)req["name"]; return new JsonObject(); } },
            { "user/bonus", (u, req) => new JsonObject { ["login"] = LoginBonus.Give(u), ["present"] = Presents.Box(u) } },
        };

        // The body to answer with, or null for an unknown path.
        public static string Answer(Server server, string path, string session, string body)
        {
            string site = server.BaseUri.ToString();
            if (path.EndsWith(".init.json"))
            {
                JsonObject entry = new JsonObject
                {
                    ["maintenance"] = server.Maintenance,
                    ["master_version"] = State.Master.GetProperty("version").ToString(),
                    ["api_url"] = site + "api/",
                    ["master_url"] = site + "masterdata.json",
                    ["image_url"] = site + "img/",
                    ["web_url"] = site + "web/",
                    ["photon_url"] = "127.0.0.1"
                };
                return new JsonObject { [server.InitVersionPattern] = entry }.ToJsonString();
            }
            if (path.EndsWith(".txt") && path.LastIndexOf('/') == 0)
            {
                return site + "bundles/" + path.Substring(1).Split('.')[0] + "/";
            }
            if (path.StartsWith("/bundles/"))
            {
                string[] parts = Uri.UnescapeDataString(path.Substring(9)).Split('/');
                server.BundlesServed += parts.Length == 2 && Bundles.IsBundleFile(parts[1]) ? 1 : 0;
                return parts.Length == 2 ? Bundles.File(parts[0], parts[1], server.MissingBundles) : null;
            }
            if (path == "/web/top_banner.json")
            {
                return "[{\"image\":\"banner_old.png\",\"url\":\"" + site + "web/old\"},{\"image\":\"banner_new.png\",\"url\":\"" + site + "web/new\"}]";
            }
            if (path.StartsWith("/img/"))
            {
                return "image"; // a banner image: blank art
            }
            if (path == "/masterdata.json")
            {
                return State.MasterText;
            }
            if (path.StartsWith("/api/"))
            {
                JsonObject req = body.Length > 0 ? JsonNode.Parse(body).AsObject() : new JsonObject();
                JsonObject answer = Api(server, path.Substring(5), session, req);
                if (answer != null)
                {
                    answer["server_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    return answer.ToJsonString();
                }
            }
            return null;
        }

        private static JsonObject Api(Server server, string name, string session, JsonObject req)
        {
            State state = server.State;
            User user;
            switch (name)
            {
                case "service/device":
                    return Ok(new JsonObject { ["result"] = state.Users.Exists(u => u.uuid == (string)req["uuid"]) ? 1 : 0 });
                case "user/create":
                    user = state.CreateUser((string)req["name"], (string)req["uuid"], (string)req["ad_id"]);
                    server.Save();
                    return Ok(new JsonObject { ["auth_id"] = user.auth_id, ["password"] = user.password });
                case "user/login":
                    user = state.Users.Find(u => u.auth_id == (string)req["id"] && u.password == (string)req["pass"]);
                    if (user == null)
                    {
                        return Error(1);
                    }
                    user.session = Guid.NewGuid().ToString("N");
                    user.ad_id = (string)req["ad_id"];
                    JsonObject login = JsonSerializer.SerializeToNode(user.data, State.Json).AsObject();
                    login["session"] = user.session;
                    login["login"] = LoginBonus.Give(user);
                    server.Save();
                    login["present"] = Presents.Box(user);
                    login["news"] = new JsonObject { ["force"] = Array(server.ForceNews) };
                    login["achievement"] = new JsonArray();
                    login["title"] = new JsonArray();
                    login["challenge_list"] = Challenges.List(user);
                    login["friend"] = Friends.List(state, user);
                    user.login_ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    return Ok(login);
            }
            if (name.StartsWith("friend/") || name == "quest/support_list")
            {
                // The friend paths and the support list read the other users too (Friends, QuestStart).
                user = state.Users.Find(u => session != null && u.session == session);
                JsonObject reply = user == null ? Error(2) : Ok(name == "quest/support_list" ? QuestStart.Supports(state, user) : Friends.Answer(state, user, name.Substring(7), req));
                server.Save();
                return reply;
            }
            Func<User, JsonObject, JsonObject> route;
            if (!UserRoutes.TryGetValue(name, out route))
            {
                return null;
            }
            user = session == null ? null : state.Users.Find(u => u.session == session);
            if (user == null)
            {
                return Error(2);
            }
            JsonObject answer = Ok(route(user, req));
            server.Save();
            return answer;
        }

        // A route's own error code stays.
        private static JsonObject Ok(JsonObject data)
        {
            data["error"] ??= 0;
            return data;
        }

        // 1: wrong account or password, 2: no valid session, 3: not enough orbs (shop/buy) or price items (gacha/draw), 4: no such present.
        private static JsonObject Error(int code)
        {
            return new JsonObject { ["error"] = code };
        }

        private static JsonArray Array(IEnumerable<int> values)
        {
            return new JsonArray(values.Select(v => (JsonNode)v).ToArray());
        }
    }
}
