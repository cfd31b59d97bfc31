// Stand-in for the game's server (its login bonus): the first login of a day past the tutorial gives the day's bonus into the present box.
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal static class LoginBonus
    {
        // Days away after which a login is a comeback.
        private const int ComebackDays = 14;

        // The login infos as the client's UserLoginInfos reads them. On the first login of a day: bonus is the count of
        // days logged in, comeback_rank 1 after a long absence, event_bonus the bonuses of the campaigns (events) open now;
        // other logins get bonus 0.
        public static JsonObject Give(User u)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            int today = (int)(now / 86400);
            JsonObject login = new JsonObject { ["bonus"] = 0, ["comeback_rank"] = 0 };
            // None while the tutorial runs (before step 7, finished): its last step asks for the bonus (user/bonus).
            if (u.login_day == today || u.data.tutorial < 7)
            {
                return login;
            }
            login["comeback_rank"] = u.login_days > 0 && today - u.login_day >= ComebackDays ? 1 : 0;
            u.login_day = today;
            login["bonus"] = ++u.login_days;
            int id = u.present.Select(p => p.id).DefaultIfEmpty().Max() + 1;
            u.present.Add(new Present { id = id, title = "Login Bonus", message = "Day " + u.login_days, object_type = 3, object_id = 2, num = 5, create_at = now });
            JsonNode[] campaigns = State.Rows("LoginBonuses").Where(b => IsOpen(b.GetProperty("event_id").GetInt32(), now))
                .Select(b => (JsonNode)new JsonObject { ["id"] = b.GetProperty("bonus_id").GetInt32() }).ToArray();
            if (campaigns.Length > 0)
            {
                login["event_bonus"] = new JsonArray(campaigns);
            }
            return login;
        }

        private static bool IsOpen(int eventID, long now)
        {
            JsonElement e = State.Rows("Events").First(r => r.GetProperty("event_id").GetInt32() == eventID);
            return e.GetProperty("opened_at").GetInt64() <= now && now < e.GetProperty("closed_at").GetInt64();
        }
    }
}
