// Stand-in for the game's REST server: the state it keeps in memory (users and their documents, tokens,
// service links, friendships, requests waiting for /status, messages, promo codes from the --promo-codes file).
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStub;

/// <summary>The client's ErrorCode numbers, answered as 200 {"error": n}.</summary>
public enum ErrorCode { SERVER_ERROR = 2, INVALID_JSON_DATA = 4, UNAUTHORIZED_ACCESS = 5, USER_NOT_FOUND = 7, USERNAME_ALREDY_REGISTERED = 8 }

public sealed class ApiError(ErrorCode code) : Exception(code.ToString()) { public ErrorCode Code { get; } = code; }

public sealed class UserRecord
{
    public required string Id;
    /// <summary>The document GET /user/data answers: the client's User fields and economy, cards, gear, achievements, analytics.</summary>
    public required JsonObject Doc;
    public Dictionary<string, string> Clients = new();   // clientId -> clientSecret
    public DateTime LastSeen = DateTime.MinValue;
    public List<JsonObject> Requests = new();             // delivered once by GET /status
    public HashSet<string> PromosUsed = new(StringComparer.OrdinalIgnoreCase);
    public string Username => Doc["username"]!.GetValue<string>();
    public int Int(string key) => Doc[key] is JsonValue v && v.TryGetValue<int>(out int n) ? n : 0;
    public string Str(string key) => Doc[key] is JsonValue v && v.TryGetValue<string>(out var s) ? s : "";
    public bool Online => DateTime.UtcNow - LastSeen < TimeSpan.FromSeconds(60);
}

public sealed class Friendship { public required string From, To; public bool Accepted; }

public sealed class ServerState
{
    internal readonly object Gate = new();
    internal readonly Dictionary<string, UserRecord> Users = new();
    internal readonly Dictionary<string, string> Tokens = new();   // token -> user id
    internal readonly Dictionary<string, string> Links = new();    // "service:serviceUserId" -> user id
    internal readonly List<Friendship> Friendships = new();
    internal readonly List<JsonObject> Messages = new();

    public string ClientVersion { get; set; }
    /// <summary>Promo codes and their rewards, [{resource, value}]; resources are the client's item ids ("coins", "diamonds").</summary>
    public Dictionary<string, JsonArray> PromoCodes { get; } = new(StringComparer.OrdinalIgnoreCase);

    public ServerState(string clientVersion, string? promoFile)
    {
        ClientVersion = clientVersion;
        if (promoFile != null)
            foreach (var (code, rewards) in JsonNode.Parse(File.ReadAllText(promoFile))!.AsObject()) PromoCodes[code] = rewards!.AsArray();
    }

    // --- read access for tests (copies, taken under the lock) ---
    public JsonObject? UserDocument(string idOrName) { lock (Gate) return Find(idOrName)?.Doc.DeepClone().AsObject(); }
    public List<JsonObject> MessagesTo(string recipient) { lock (Gate) return Messages.Where(m => Str(m, "to") == recipient).Select(m => m.DeepClone().AsObject()).ToList(); }
    public string? FriendState(string a, string b) { lock (Gate) { var f = Friendship(a, b); return f == null ? null : f.Accepted ? "friends" : $"requested by {f.From}"; } }

    /// <summary>The support desk's answer to a player (its staff work outside the game): a message from "support_agent".</summary>
    public JsonObject SupportReply(string userId, string message)
    {
        lock (Gate)
        {
            var m = new JsonObject { ["_id"] = Hex(24), ["message"] = message, ["from"] = "support_agent", ["fromName"] = "Support",
                ["read"] = false, ["to"] = Get(userId).Id, ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
            Messages.Add(m);
            return m.DeepClone().AsObject();
        }
    }

    // --- lookups ---
    internal UserRecord? Find(string? idOrName)
    {
        if (string.IsNullOrEmpty(idOrName)) return null;
        return Users.TryGetValue(idOrName, out var u) ? u
            : Users.Values.FirstOrDefault(x => string.Equals(x.Username, idOrName, StringComparison.OrdinalIgnoreCase));
    }
    internal UserRecord Get(string? idOrName) => Find(idOrName) ?? throw new ApiError(ErrorCode.USER_NOT_FOUND);
    internal Friendship? Friendship(string a, string b) =>
        Friendships.FirstOrDefault(f => (f.From == a && f.To == b) || (f.From == b && f.To == a));
    internal IEnumerable<UserRecord> FriendsOf(UserRecord u) => Friendships.Where(f => f.Accepted && (f.From == u.Id || f.To == u.Id))
        .Select(f => Users[f.From == u.Id ? f.To : f.From]);

    // --- helpers ---
    internal static string Hex(int chars) => Convert.ToHexString(RandomNumberGenerator.GetBytes(chars / 2)).ToLowerInvariant();
    internal static string? Str(JsonObject? o, string key) => o?[key] switch
    {
        JsonValue v when v.GetValueKind() == JsonValueKind.String => v.GetValue<string>(),
        JsonValue v when v.GetValueKind() is JsonValueKind.Number or JsonValueKind.True or JsonValueKind.False => v.ToJsonString(),
        _ => null
    };
    internal static int? Int(JsonObject? o, string key) => int.TryParse(Str(o, key), System.Globalization.NumberStyles.Float,
        System.Globalization.CultureInfo.InvariantCulture, out int n) ? n : double.TryParse(Str(o, key), System.Globalization.NumberStyles.Float,
        System.Globalization.CultureInfo.InvariantCulture, out double d) ? (int)d : null;

    internal string NewUsername()
    {
        for (int digits = 5; ; digits++)
            for (int i = 0; i < 20; i++)
            {
                string name = "Player" + RandomNumberGenerator.GetInt32((int)Math.Pow(10, digits - 1), (int)Math.Pow(10, digits));
                if (Find(name) == null) return name;
            }
    }

    /// <summary>A new user's document: the User fields with their defaults, then economy, cards, gear, achievements, analytics.</summary>
    internal static JsonObject NewDoc(string id, string username, string password) => new()
    {
        ["id"] = id, ["username"] = username, ["password"] = password, ["fullname"] = "", ["email"] = "", ["country"] = "",
        ["gender"] = "", ["registered"] = false,
        ["fbIsLinked"] = false, ["fbId"] = "", ["googlePlayIsLinked"] = false, ["googlePlayId"] = "",
        ["gameCenterIsLinked"] = false, ["gameCenterId"] = "",
        ["inventory"] = "", ["pet_id"] = "", ["xp"] = 0, ["level"] = 1, ["league_id"] = 0, ["league_place"] = -1, ["league_points"] = 0,
        ["hacked"] = false, ["verified"] = false, ["referer"] = "", ["paid"] = false, ["rated"] = false, ["last_client_version"] = "",
        ["economy"] = new JsonObject { ["items"] = new JsonObject(), ["rewards"] = new JsonObject() },
        ["cards"] = new JsonObject(),
        // No slot counts until one is bought: the client's LitJson reads an empty object back as null.
        ["gear"] = new JsonObject { ["inventory"] = new JsonArray() },
        ["achievements"] = new JsonArray(),
        ["analytics"] = new JsonObject(),
    };

    static readonly string[] IntFields = { "xp", "level", "league_id", "league_points", "league_place" };
    static readonly string[] BoolFields = { "registered", "fbIsLinked", "googlePlayIsLinked", "gameCenterIsLinked", "hacked", "verified", "paid", "rated", "HasLoggedIn" };
    static readonly string[] StringFields = { "username", "fullname", "email", "country", "gender", "fbId", "fbAccessToken", "googlePlayId", "gameCenterId", "inventory", "pet_id", "referer", "last_client_version" };
    /// <summary>Fields a client never writes through PUT /user: credentials, and what has its own endpoint.</summary>
    static readonly string[] Protected = { "id", "_id", "password", "clientId", "clientSecret", "gear", "fake", "device", "error" };

    /// <summary>Merges sent fields into a document, each in the type the client reads it as; achievements merge by id.</summary>
    internal static void Merge(JsonObject doc, JsonObject fields)
    {
        foreach (var (key, node) in fields)
        {
            if (Protected.Contains(key)) continue;
            if (key == "achievements") { MergeAchievements(doc, node as JsonArray); continue; }
            if (IntFields.Contains(key)) { if (Int(fields, key) is int n) doc[key] = n; continue; }
            if (BoolFields.Contains(key))
            {
                string? s = Str(fields, key);
                if (s == "true" || s == "1") doc[key] = true; else if (s == "false" || s == "0") doc[key] = false;
                continue;
            }
            if (StringFields.Contains(key)) { doc[key] = Str(fields, key) ?? ""; continue; }
            doc[key] = node?.DeepClone();
        }
    }

    /// <summary>The client sends achievements as {i, v, l} and reads them back as {id, progress, last_claimed_level}.</summary>
    static void MergeAchievements(JsonObject doc, JsonArray? sent)
    {
        if (sent == null) return;
        var list = doc["achievements"] as JsonArray ?? new JsonArray();
        doc["achievements"] = list;
        foreach (var a in sent.OfType<JsonObject>())
        {
            string? id = Str(a, "i") ?? Str(a, "id");
            if (id == null) continue;
            var entry = new JsonObject { ["id"] = id, ["progress"] = Int(a, "v") ?? Int(a, "progress") ?? 0,
                                         ["last_claimed_level"] = Int(a, "l") ?? Int(a, "last_claimed_level") ?? 0 };
            var old = list.OfType<JsonObject>().FirstOrDefault(x => Str(x, "id") == id);
            if (old != null) list[list.IndexOf(old)] = entry; else list.Add(entry);
        }
    }

    static readonly string[] Secret = { "password", "clientId", "clientSecret", "fbAccessToken", "email", "device" };

    /// <summary>Another user's document as the client reads it: no credentials, "fake": false.</summary>
    internal static JsonObject Public(UserRecord u)
    {
        var doc = u.Doc.DeepClone().AsObject();
        foreach (var k in Secret) doc.Remove(k);
        doc["fake"] = false;
        return doc;
    }

    /// <summary>Service names the client uses in /socialhub/*/{svc}, and the document fields each one sets.</summary>
    internal static (string id, string linked) ServiceFields(string svc) => svc switch
    {
        "googleplay" => ("googlePlayId", "googlePlayIsLinked"),
        "gamecenter" => ("gameCenterId", "gameCenterIsLinked"),
        "facebook" => ("fbId", "fbIsLinked"),
        _ => throw new ApiError(ErrorCode.SERVER_ERROR)
    };

    internal void Link(UserRecord u, string svc, string serviceUserId)
    {
        var (idField, linkedField) = ServiceFields(svc);
        if (Links.TryGetValue(svc + ":" + serviceUserId, out var owner) && owner != u.Id) throw new ApiError(ErrorCode.SERVER_ERROR);
        string old = u.Str(idField);
        if (old.Length > 0) Links.Remove(svc + ":" + old);
        Links[svc + ":" + serviceUserId] = u.Id;
        u.Doc[idField] = serviceUserId;
        u.Doc[linkedField] = true;
    }

    internal UserRecord? Linked(string svc, string? serviceUserId)
    {
        ServiceFields(svc);
        return serviceUserId != null && Links.TryGetValue(svc + ":" + serviceUserId, out var id) ? Users[id] : null;
    }

    internal (string id, string secret) NewClient(UserRecord u)
    {
        var c = (Hex(24), Hex(32));
        u.Clients[c.Item1] = c.Item2;
        u.Doc["clientId"] = c.Item1;
        u.Doc["clientSecret"] = c.Item2;
        return c;
    }
}
