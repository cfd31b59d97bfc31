// Stand-in for the game's server (its state): users and their data, kept in a JSON file; new users start from the master data file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    public class State
    {
        internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };

        // The master data file served to the client, as text and parsed.
        public static readonly string MasterText = new StreamReader(typeof(State).Assembly.GetManifestResourceStream("GameServer.masterdata.json")).ReadToEnd();
        public static readonly JsonElement Master = JsonDocument.Parse(MasterText).RootElement;

        // Starting count of an item id; other master items start at 0.
        private static readonly Dictionary<int, int> StartItems = new Dictionary<int, int> { { 1, 1000 }, { 2, 50 }, { 5, 50 }, { 6, 50 }, { 7, 1 } };

        public List<User> Users = new List<User>();

        // Set in the state file by hand or by a test: the init JSON's entry says the server is in maintenance; news ids
        // that open by themselves after login (user/login's news.force).
        public bool Maintenance;
        public List<int> ForceNews = new List<int>();

        public static State Load(string path)
        {
            return path != null && File.Exists(path) ? JsonSerializer.Deserialize<State>(File.ReadAllText(path), Json) : new State();
        }

        public void Save(string path)
        {
            if (path != null)
            {
                File.WriteAllText(path, JsonSerializer.Serialize(this, Json));
            }
        }

        public static IEnumerable<JsonElement> Rows(string table)
        {
            return Master.GetProperty(table).EnumerateArray();
        }

        // A new account: one card of each master character (its first card) in deck 1, the first gadget, the starting items.
        public User CreateUser(string name, string uuid, string adId)
        {
            User user = new User { auth_id = Guid.NewGuid().ToString("N"), password = Guid.NewGuid().ToString("N"), uuid = uuid, ad_id = adId };
            Profile p = user.data;
            p.nickname = name;
            p.view_id = (100000001 + Users.Count).ToString();
            p.auth_key = Guid.NewGuid().ToString("N");
            p.support_code = p.view_id;
            p.stamina = Rows("UserLevels").First(r => r.GetProperty("level").GetInt32() == 1).GetProperty("max_stamina").GetInt32();
            p.stamina_ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            foreach (JsonElement row in Rows("Items"))
            {
                int id = row.GetProperty("item_id").GetInt32();
                int num;
                StartItems.TryGetValue(id, out num);
                p.item.Add(new Item { id = id, num = num, total = num });
            }
            foreach (JsonElement row in Rows("Characters"))
            {
                int characterID = row.GetProperty("character_id").GetInt32();
                p.character.Add(new Character { id = p.character.Count + 1, character_id = characterID });
                JsonElement card = Rows("Cards").First(c => c.GetProperty("character_id").GetInt32() == characterID);
                p.card.Add(new Card { id = p.card.Count + 1, card_id = card.GetProperty("card_id").GetInt32() });
            }
            p.gadget.Add(new Gadget { id = 1, gadget_id = Rows("Gadgets").First().GetProperty("gadget_id").GetInt32() });
            Deck deck = new Deck { deck_id = 1 };
            deck.characters.AddRange(p.card.Take(3).Select(c => new DeckCharacter { user_card_id = c.id }));
            p.deck.Add(deck);
            Users.Add(user);
            return user;
        }
    }

    // One account: what only the server keeps, and the player's data sent whole on login.
    public class User
    {
        public string auth_id, password, uuid, ad_id, session;
        public List<int> finished = new List<int>(); // challenge ids finished (challenge/info, challenge/reward)
        public List<int> cleared = new List<int>(); // challenge ids reached, reward not yet given (Challenges)
        public Dictionary<int, int> doing = new Dictionary<int, int>(); // challenge id -> count so far (Challenges)
        public List<string> follows = new List<string>(); // view ids of the players this one follows (Friends)
        public long login_ts; // the last login, unix seconds (Friends)
        public List<int> adv = new List<int>(); // story ids read (quest/adv_history)
        public int login_day, login_days; // the day (unix days) of the last login, the days logged in (LoginBonus)
        public List<Present> present = new List<Present>(); // the present box (Presents)
        public int draws; // gacha draws so far (Gacha)
        public Dictionary<int, int> bought = new Dictionary<int, int>(); // shop id -> exchanges of a limited event offer (Shop)
        public Profile data = new Profile();
    }

    // The player's data, named as the client's UserInfos members.
    public class Profile
    {
        public string nickname, view_id, auth_key, support_code;
        public int level = 1, exp, stamina, tutorial, role, support = 1;
        public long stamina_ts;
        public List<Item> item = new List<Item>();
        public List<Character> character = new List<Character>();
        public List<Card> card = new List<Card>();
        public List<Gadget> gadget = new List<Gadget>();
        public List<Deck> deck = new List<Deck>();
        public List<Ticket> ticket = new List<Ticket>();
        public List<Stone> stone = new List<Stone>();
        public List<QuestCount> quest = new List<QuestCount>(); // plays and wins a quest (QuestFinish)
    }

    public class QuestCount
    {
        public int quest_id, total_cnt, win_cnt;
    }

    public class Stone
    {
        public int id, num;
    }

    public class Item
    {
        public int id, num, total;
    }

    public class Character
    {
        public int id, character_id, level = 1;
    }

    public class Card
    {
        public int id, card_id, level = 1, exp, luck;
    }

    public class Gadget
    {
        public int id, gadget_id, level = 1, exp;
    }

    public class Deck
    {
        public int deck_id;
        public List<DeckCharacter> characters = new List<DeckCharacter>();
    }

    public class DeckCharacter
    {
        public int user_card_id;
        public List<int> gadget_id = new List<int>();
    }
}
