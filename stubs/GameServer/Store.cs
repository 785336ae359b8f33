// Stand-in for the game server's database: accounts, scores and component sales kept in memory,
// the catalogue (themes.json) read from Data/; leaderboards and hit charts are ranked from what clients sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Triangle.GameServer
{
    public class User
    {
        public string Id, Token, DeviceId, DeviceType, DeviceOS, Username = "GUEST", AccountNo, Password;
        public int NumOfTriangles, TrianglePoint, Crystal, Prestige;
        public bool Disabled;
        public Dictionary<int, int> Traits = new Dictionary<int, int>(), Scores = new Dictionary<int, int>();
        public Dictionary<string, string> Equipped = new Dictionary<string, string> {
            ["Illustration"] = "ILL000001", ["Dot"] = "DOT000001", ["UserInterface"] = "USR000001", ["BGM"] = "BGM000001", ["SFX"] = "SFX000001" };
        public List<string> Owned = new List<string>();
        public List<(int Value, DateTime At)> Records = new List<(int, DateTime)>();

        public User Copy()
        {
            User u = (User)MemberwiseClone();
            u.Traits = new Dictionary<int, int>(Traits);
            u.Scores = new Dictionary<int, int>(Scores);
            u.Equipped = new Dictionary<string, string>(Equipped);
            u.Owned = new List<string>(Owned);
            u.Records = new List<(int, DateTime)>(Records);
            return u;
        }
    }

    public class Store
    {
        static readonly string[] TraitNames = { "ExtraTime", "BonusDuration", "BonusChance", "KillerChance", "WildChance", "TriangleScaleUp", "TrianglePointMultiplier" };
        public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        public readonly JsonObject Themes;
        public readonly Dictionary<string, JsonObject> Components = new Dictionary<string, JsonObject>();
        readonly List<(string Id, DateTime At)> sales = new List<(string, DateTime)>();
        int accounts = 10000000;

        public Store(string data)
        {
            Themes = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "themes.json"))).AsObject();
            foreach (JsonNode theme in Themes["_array"].AsArray())
                foreach (JsonNode c in theme["components"].AsArray())
                    Components[(string)c["_id"]] = c.AsObject();
        }

        static string NewId(int length) { return Guid.NewGuid().ToString("N").Substring(0, length); }

        public User Register(Dictionary<string, string> form)
        {
            User u = new User { Id = NewId(24), Token = NewId(32), AccountNo = (++accounts).ToString() };
            form.TryGetValue("deviceId", out u.DeviceId);
            form.TryGetValue("deviceType", out u.DeviceType);
            form.TryGetValue("deviceOS", out u.DeviceOS);
            if (form.TryGetValue("username", out string name) && name != "") u.Username = name;
            for (int i = 0; i < TraitNames.Length; i++) u.Traits[i] = 0;   // a new account has each trait at level 0
            Users[u.Id] = u;
            return u;
        }

        // Data transfer: the account moves to a new device record (new id and token); the old record is disabled.
        public User Transfer(string accountNo, string password)
        {
            User old = Users.Values.FirstOrDefault(u => !u.Disabled && u.AccountNo == accountNo && u.Password != null && u.Password == password);
            if (old == null) return null;
            User u = old.Copy();
            u.Id = NewId(24);
            u.Token = NewId(32);
            u.Password = null;
            old.Disabled = true;
            Users[u.Id] = u;
            return u;
        }

        public static int? Int(JsonNode n)
        {
            return n != null && double.TryParse(n.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : null;
        }

        // A partial profile (PUT): only the keys present change; a posted point is one more score record.
        public void Update(User u, JsonObject b)
        {
            string name = b["username"]?.ToString().Trim();
            if (!string.IsNullOrEmpty(name)) u.Username = name;
            if (Int(b["point"]) is int p && p > 0) u.Records.Add((p, DateTime.UtcNow));
            u.NumOfTriangles = Int(b["numOfTriangles"]) ?? u.NumOfTriangles;
            u.TrianglePoint = Int(b["trianglePoint"]) ?? u.TrianglePoint;
            u.Crystal = Int(b["crystal"]) ?? u.Crystal;
            u.Prestige = Int(b["prestige"]) ?? u.Prestige;
            if (b["traits"] is JsonArray ta)
                foreach (JsonNode t in ta) u.Traits[Int(t["_type"]) ?? -1] = Int(t["level"]) ?? 0;
            if (b["equipped"] is JsonObject eq)
                foreach (KeyValuePair<string, JsonNode> e in eq) u.Equipped[e.Key] = e.Value?.ToString();
            SetScores(u, b["scores"]);
        }

        public void SetScores(User u, JsonNode scores)
        {
            if (scores is JsonArray a)
                foreach (JsonNode s in a) u.Scores[Int(s["_type"]) ?? -1] = Int(s["value"]) ?? 0;
        }

        // Buying components: refused when one is owned already or the balance (trianglePoint or crystal) is too low.
        public string Buy(User u, List<string> ids, int cost, int currency)
        {
            if (ids.Count == 0 || ids.Any(u.Owned.Contains)) return "Already owned.";
            if ((currency == 1 ? u.Crystal : u.TrianglePoint) < cost) return currency == 1 ? "Not enough crystal." : "Not enough trianglePoint.";
            if (currency == 1) u.Crystal -= cost; else u.TrianglePoint -= cost;
            u.Owned.AddRange(ids);
            sales.AddRange(ids.Select(id => (id, DateTime.UtcNow)));
            return null;
        }

        static DateTime Since(string period)
        {
            DateTime d = DateTime.UtcNow.Date;
            switch (period)
            {
                case "daily": return d;
                case "weekly": return d.AddDays(-(((int)d.DayOfWeek + 6) % 7));
                case "monthly": return new DateTime(d.Year, d.Month, 1, 0, 0, 0, DateTimeKind.Utc);
                default: return DateTime.MinValue;
            }
        }

        static (int Value, DateTime At) Best(User u, DateTime since)
        {
            return u.Records.Where(r => r.At >= since).OrderByDescending(r => r.Value).ThenBy(r => r.At).FirstOrDefault();
        }

        // Players with a score in the period, best first (ties: who reached it first).
        public List<(User U, int Point)> Board(string period)
        {
            DateTime since = Since(period);
            return Users.Values.Where(u => !u.Disabled).Select(u => (U: u, B: Best(u, since))).Where(x => x.B.At != default)
                .OrderByDescending(x => x.B.Value).ThenBy(x => x.B.At).Select(x => (x.U, x.B.Value)).ToList();
        }

        public static JsonObject Row(List<(User U, int Point)> board, int i)
        {
            return new JsonObject { ["uniqueId"] = board[i].U.Id, ["username"] = board[i].U.Username, ["point"] = board[i].Point,
                ["rank"] = board.FindIndex(x => x.Point == board[i].Point) + 1 };
        }

        public JsonArray Top(string period, int n)
        {
            List<(User U, int Point)> board = Board(period);
            return new JsonArray(Enumerable.Range(0, Math.Min(n, board.Count)).Select(i => (JsonNode)Row(board, i)).ToArray());
        }

        // The player's neighbourhood: n places above and below (an unranked player sees the bottom n).
        public JsonArray Nearby(string id, string period, int n)
        {
            List<(User U, int Point)> board = Board(period);
            int me = board.FindIndex(x => x.U.Id == id);
            if (me < 0) me = board.Count;
            int from = Math.Max(0, me - n), to = Math.Min(board.Count, me + n + 1);
            return new JsonArray(Enumerable.Range(from, to - from).Select(i => (JsonNode)Row(board, i)).ToArray());
        }

        public JsonObject Self(User u, string period)
        {
            List<(User U, int Point)> board = Board(period);
            int me = board.FindIndex(x => x.U == u);
            return me >= 0 ? Row(board, me) : new JsonObject { ["uniqueId"] = u.Id, ["username"] = u.Username, ["point"] = 0, ["rank"] = 0 };
        }

        // Hit chart: the 10 components of the given types sold most in the period.
        public JsonObject Chart(int[] types, string period)
        {
            DateTime since = Since(period);
            IEnumerable<JsonNode> top = sales.Where(s => s.At >= since && types.Contains((int)Components[s.Id]["type"])).GroupBy(s => s.Id)
                .OrderByDescending(g => g.Count()).ThenBy(g => (int)Components[g.Key]["order"]).Take(10).Select(g => Components[g.Key].DeepClone());
            return new JsonObject { ["_array"] = new JsonArray(top.ToArray()) };
        }

        public JsonObject Profile(User u)
        {
            JsonObject equipped = new JsonObject();
            foreach (KeyValuePair<string, string> e in u.Equipped) equipped[e.Key] = e.Value;
            return new JsonObject {
                ["uniqueId"] = u.Id, ["token"] = u.Token, ["username"] = u.Username, ["disabled"] = u.Disabled,
                ["point"] = Best(u, DateTime.MinValue).Value, ["rank"] = (int)Self(u, "all")["rank"], ["numOfTriangles"] = u.NumOfTriangles,
                ["trianglePoint"] = u.TrianglePoint, ["crystal"] = u.Crystal, ["prestige"] = u.Prestige,
                ["traits"] = new JsonArray(u.Traits.OrderBy(t => t.Key).Select(t => (JsonNode)new JsonObject { ["_type"] = t.Key, ["level"] = t.Value }).ToArray()),
                ["ownedComponents"] = new JsonArray(u.Owned.Select(id => Components[id].DeepClone()).ToArray()),
                ["equipped"] = equipped,
                ["scores"] = new JsonArray(u.Scores.OrderBy(s => s.Key).Select(s => (JsonNode)new JsonObject { ["_type"] = s.Key, ["value"] = s.Value }).ToArray()),
                ["deviceId"] = u.DeviceId, ["deviceType"] = u.DeviceType, ["deviceOS"] = u.DeviceOS };
        }
    }
}
