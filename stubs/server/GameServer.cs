// Stand-in for the game's REST server: an HttpListener on 127.0.0.1 answering every endpoint RestAPI calls
// with plain JSON derived from ServerState. Errors are 200 {"error": n} (the client retries on non-2xx).
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using static GameServerStub.ServerState;

namespace GameServerStub;

public sealed class GameServer
{
    readonly HttpListener listener = new();
    public ServerState State { get; }
    /// <summary>Base URL without a trailing slash, e.g. "http://127.0.0.1:8000": what RestAPI.PRODUCTION_URLS takes.</summary>
    public string Url { get; }
    public int Port { get; }

    GameServer(int port, ServerState state) { Port = port; State = state; Url = $"http://127.0.0.1:{port}"; }

    /// <summary>Starts listening on the port (0 picks a free loopback port) and answers requests on the thread pool.</summary>
    public static GameServer Start(int port = 0, string clientVersion = "1.0.0", string? promoCodesFile = null)
    {
        if (port == 0) { var probe = new TcpListener(IPAddress.Loopback, 0); probe.Start(); port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop(); }
        var server = new GameServer(port, new ServerState(clientVersion, promoCodesFile));
        server.listener.Prefixes.Add(server.Url + "/");
        server.listener.Start();
        Task.Run(server.Loop);
        return server;
    }

    public void Stop() { if (listener.IsListening) listener.Stop(); listener.Close(); }

    async Task Loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); } catch { return; }
            _ = Task.Run(() => Answer(ctx));
        }
    }

    void Answer(HttpListenerContext ctx)
    {
        string reply;
        try
        {
            var rq = ctx.Request;
            string method = (rq.Headers["X-HTTP-Method-Override"] ?? rq.HttpMethod).ToUpperInvariant();
            string text = new StreamReader(rq.InputStream, Encoding.UTF8).ReadToEnd();
            JsonObject body;
            try { body = text.Trim().Length == 0 ? new JsonObject() : JsonNode.Parse(text) as JsonObject ?? throw new ApiError(ErrorCode.INVALID_JSON_DATA); }
            catch (System.Text.Json.JsonException) { throw new ApiError(ErrorCode.INVALID_JSON_DATA); }
            foreach (string? k in rq.QueryString.AllKeys) if (k != null) body[k] = rq.QueryString[k];
            string auth = rq.Headers["Authorization"] ?? "";
            string? token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth[7..].Trim() : null;
            lock (State.Gate)
            {
                UserRecord? caller = token != null && State.Tokens.TryGetValue(token, out var uid) ? State.Users[uid] : null;
                if (caller != null) caller.LastSeen = DateTime.UtcNow;
                var segments = rq.Url!.AbsolutePath.Trim('/').Split('/', StringSplitOptions.RemoveEmptyEntries);
                reply = Route(method, segments, body, caller)?.ToJsonString() ?? "";
            }
        }
        catch (ApiError e) { reply = $"{{\"error\":{(int)e.Code}}}"; }
        catch (Exception e) { Console.Error.WriteLine(e); reply = $"{{\"error\":{(int)ErrorCode.SERVER_ERROR}}}"; }
        try
        {
            var bytes = Encoding.UTF8.GetBytes(reply);
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes);
            ctx.Response.Close();
        }
        catch (Exception) { }
    }

    static JsonObject Ok() => new();

    JsonNode? Route(string method, string[] p, JsonObject b, UserRecord? caller)
    {
        UserRecord Me() => caller ?? throw new ApiError(ErrorCode.UNAUTHORIZED_ACCESS);
        string route = method + " /" + string.Join('/', p);
        string first = p.Length > 0 ? p[0] : "";
        switch (route)
        {
            case "GET /": return null;
            case "GET /servertime": return new JsonObject { ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
            case "POST /deployment":
                return new JsonObject { ["platform"] = Str(b, "platform") ?? "ANDROID", ["version"] = State.ClientVersion, ["changes"] = "none", ["updateURL"] = "" };
            case "POST /user": return CreateUser(b);
            case "POST /oauth/token": return Login(b);
            case "GET /user/data": return Me().Doc.DeepClone();
            case "PUT /user": return UpdateUser(Me(), b);
            case "POST /search": return Search(Me(), b);
            case "POST /leaderboards/top10": return Top10(Me(), b);
            case "POST /leaderboards/place": return Place(Me(), b);
            case "GET /leaderboards/friends":
                return new JsonArray(State.FriendsOf(Me()).Append(Me()).OrderByDescending(u => u.Int("league_points")).ThenBy(u => u.Username)
                    .Select(u => (JsonNode)new JsonObject { ["username"] = u.Username, ["league_points"] = u.Int("league_points"), ["level"] = u.Int("level") }).ToArray());
            case "GET /status": return Status(Me());
            case "GET /friends": return FriendList(Me());
            case "POST /friends": return RequestFriend(Me(), State.Get(Str(b, "friendUserId")));
            case "PUT /friends": return AcceptFriend(Me(), State.Get(Str(b, "friendUserId")));
            case "POST /friend-decline" or "DELETE /friends":
            {
                var other = State.Get(Str(b, "friendUserId"));
                State.Friendships.RemoveAll(f => (f.From == Me().Id && f.To == other.Id) || (f.From == other.Id && f.To == Me().Id));
                Me().Requests.RemoveAll(r => Str(r, "userId") == other.Id && Str(r, "type") == "friend");
                return Ok();
            }
            case "POST /gameinvite": return Invite(Me(), State.Get(Str(b, "friendUserId")), "gameinvite", Str(b, "racePassword"));
            case "POST /gamedecline":
            {
                var inviter = State.Get(Str(b, "friendUserId"));
                Me().Requests.RemoveAll(r => Str(r, "userId") == inviter.Id && Str(r, "type") == "gameinvite" && Str(r, "racePassword") == Str(b, "racePassword"));
                return Invite(Me(), inviter, "gamedecline", Str(b, "racePassword"));
            }
            case "GET /message":
                return new JsonArray(State.Messages.Where(m => Str(m, "to") == Me().Id).Select(m => m.DeepClone()).ToArray());
            case "POST /message": return SendMessage(Me(), b);
            case "PUT /message":
            {
                var ids = (b["messages"] as JsonArray ?? new JsonArray()).Select(n => n?.ToString()).ToHashSet();
                int n = 0;
                foreach (var m in State.Messages.Where(m => Str(m, "to") == Me().Id && ids.Contains(Str(m, "_id")))) { m["read"] = true; n++; }
                return new JsonObject { ["updated"] = n };
            }
            case "POST /promo": return Promo(Me(), b);
            case "POST /verify-receipt": throw new ApiError(ErrorCode.SERVER_ERROR); // a real-money purchase is never paid
            case "POST /gear/item": return GearAdd(Me(), b);
            case "PUT /gear/item": return GearUpdate(Me(), b);
            case "DELETE /gear/item": return GearSell(Me(), b);
            case "PUT /gear/slot": return GearSlot(Me(), b);
            case "PUT /admin/heatmap" or "POST /error_report": return Ok();
        }
        if (method == "GET" && p.Length == 3 && first == "user" && p[1] == "data") { Me(); return Public(State.Get(p[2])); }
        if (method == "PUT" && p.Length == 3 && first == "user" && p[2] == "fblink") return FacebookLink(Me(), p[1], b);
        if (method == "POST" && p.Length == 3 && first == "socialhub")
        {
            string svc = p[2];
            switch (p[1])
            {
                case "user": return Public(State.Linked(svc, Str(b, "service_userid")) ?? throw new ApiError(ErrorCode.USER_NOT_FOUND));
                case "link":
                    State.Link(Me(), svc, Str(b, "service_userid") ?? throw new ApiError(ErrorCode.SERVER_ERROR));
                    return Me().Doc.DeepClone();
                case "authorizeclient":
                    var u = State.Linked(svc, Str(b, "service_userid")) ?? throw new ApiError(ErrorCode.USER_NOT_FOUND);
                    State.NewClient(u);
                    return u.Doc.DeepClone();
            }
        }
        throw new ApiError(ErrorCode.SERVER_ERROR);
    }

    // --- accounts ---

    JsonNode CreateUser(JsonObject b)
    {
        string id;
        do id = Hex(24); while (State.Users.ContainsKey(id));
        var u = new UserRecord { Id = id, Doc = NewDoc(id, State.NewUsername(), Hex(16)) };
        State.NewClient(u);
        var device = new JsonObject();
        foreach (var k in new[] { "model", "type", "id", "graphics", "os", "name" }) if (b[k] != null) device[k] = b[k]!.DeepClone();
        u.Doc["device"] = device;
        var fields = new JsonObject();
        foreach (var k in new[] { "inventory", "pet_id", "country", "achievements" }) if (b[k] != null) fields[k] = b[k]!.DeepClone();
        Merge(u.Doc, fields);
        State.Users[id] = u;
        if (Str(b, "googlePlayId") is { Length: > 0 } gp) State.Link(u, "googleplay", gp);
        if (Str(b, "gameCenterId") is { Length: > 0 } gc) State.Link(u, "gamecenter", gc);
        return u.Doc.DeepClone();
    }

    JsonNode Login(JsonObject b)
    {
        UserRecord u;
        string? clientId = Str(b, "client_id");
        switch (Str(b, "grant_type"))
        {
            case "password":
                u = State.Find(Str(b, "userId")) ?? State.Get(Str(b, "username"));
                if (Str(b, "password") != u.Str("password")) throw new ApiError(ErrorCode.UNAUTHORIZED_ACCESS);
                if (!string.IsNullOrEmpty(clientId) && (!u.Clients.TryGetValue(clientId, out var s1) || s1 != Str(b, "client_secret")))
                    throw new ApiError(ErrorCode.UNAUTHORIZED_ACCESS);
                break;
            case "socialhub":
                u = State.Linked(Str(b, "service") ?? "", Str(b, "service_userid")) ?? throw new ApiError(ErrorCode.USER_NOT_FOUND);
                if (clientId == null || !u.Clients.TryGetValue(clientId, out var s2) || s2 != Str(b, "client_secret"))
                    throw new ApiError(ErrorCode.UNAUTHORIZED_ACCESS);
                break;
            default: throw new ApiError(ErrorCode.UNAUTHORIZED_ACCESS);
        }
        if (Str(b, "last_client_version") is string v) u.Doc["last_client_version"] = v;
        u.LastSeen = DateTime.UtcNow;
        string token = Hex(32);
        State.Tokens[token] = u.Id;
        return new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["userId"] = u.Id };
    }

    JsonNode UpdateUser(UserRecord me, JsonObject b)
    {
        if (Str(b, "username") is string name)
        {
            var other = State.Users.Values.FirstOrDefault(x => string.Equals(x.Username, name, StringComparison.OrdinalIgnoreCase));
            if (name.Length == 0 || (other != null && other != me)) throw new ApiError(ErrorCode.USERNAME_ALREDY_REGISTERED);
        }
        Merge(me.Doc, b);
        return Ok();
    }

    JsonNode FacebookLink(UserRecord me, string id, JsonObject b)
    {
        if (id != me.Id) throw new ApiError(ErrorCode.UNAUTHORIZED_ACCESS);
        State.Link(me, "facebook", Str(b, "fbId") ?? throw new ApiError(ErrorCode.SERVER_ERROR));
        me.Doc["registered"] = true;
        return Ok();
    }

    JsonNode Search(UserRecord me, JsonObject b)
    {
        string data = Str(b, "searchData") ?? "";
        IEnumerable<UserRecord> found;
        if (Str(b, "query") == "fbfriends")
        {
            var ids = data.Split(new[] { ',', '[', ']', '"', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToHashSet();
            found = State.Users.Values.Where(u => ids.Contains(u.Str("fbId")));
        }
        else found = data.Length == 0 ? [] : State.Users.Values.Where(u => u.Username.Contains(data, StringComparison.OrdinalIgnoreCase));
        return new JsonArray(found.Where(u => u != me).OrderBy(u => u.Username).Take(50).Select(u => (JsonNode)new JsonObject
            { ["username"] = u.Username, ["level"] = u.Int("level"), ["inventory"] = u.Str("inventory"), ["_id"] = u.Id, ["fake"] = false }).ToArray());
    }

    // --- leaderboards ---

    IEnumerable<UserRecord> InLeague(JsonObject b)
    {
        int min = Int(b, "league_points_min") ?? 0, max = Int(b, "league_points_max") ?? int.MaxValue;
        return State.Users.Values.Where(u => u.Int("league_points") >= min && u.Int("league_points") <= max)
            .OrderByDescending(u => u.Int("league_points")).ThenByDescending(u => u.Int("level")).ThenBy(u => u.Username);
    }

    // No league_id in the boards' rows: with it the client shows a league icon, from a cache that nothing fills, in place
    // of the place number.
    JsonNode Top10(UserRecord me, JsonObject b) => new JsonArray(InLeague(b).Take(10).Select(u => (JsonNode)new JsonObject
        { ["username"] = u.Username, ["league_points"] = u.Int("league_points"), ["level"] = u.Int("level") }).ToArray());

    JsonNode Place(UserRecord me, JsonObject b)
    {
        var who = State.Find(Str(b, "id")) ?? me;
        return new JsonObject { ["place"] = 1 + InLeague(b).TakeWhile(u => u != who).Count() };
    }

    // --- friends, statuses, requests ---

    static int StatusOf(UserRecord u) => u.Online ? 1 : 0;   // UserStatus: OFFLINE 0, ONLINE 1

    JsonNode FriendList(UserRecord me) => new JsonObject
    {
        ["friends"] = new JsonArray(State.Friendships.Where(f => f.From == me.Id || f.To == me.Id).Select(f =>
        {
            var o = State.Users[f.From == me.Id ? f.To : f.From];
            // UserFriendState: WAITING_ANSWER 0 (the caller must answer), WAITING_APPROVE 1 (the caller asked), FRIENDS 2
            int state = f.Accepted ? 2 : f.From == me.Id ? 1 : 0;
            return (JsonNode)new JsonObject { ["userId"] = o.Id, ["username"] = o.Username, ["state"] = state, ["status"] = StatusOf(o),
                ["online"] = o.Online, ["inventory"] = o.Str("inventory"), ["last_client_version"] = o.Str("last_client_version"), ["level"] = o.Int("level") };
        }).ToArray())
    };

    JsonNode RequestFriend(UserRecord me, UserRecord other)
    {
        if (other == me) throw new ApiError(ErrorCode.SERVER_ERROR);
        var f = State.Friendship(me.Id, other.Id);
        if (f == null)
        {
            State.Friendships.Add(new Friendship { From = me.Id, To = other.Id });
            Push(other, "friend", me);
        }
        else if (!f.Accepted && f.To == me.Id) return AcceptFriend(me, other);   // both asked: they are friends
        return Ok();
    }

    JsonNode AcceptFriend(UserRecord me, UserRecord other)
    {
        var f = State.Friendship(me.Id, other.Id);
        if (f == null || (!f.Accepted && f.To != me.Id)) throw new ApiError(ErrorCode.USER_NOT_FOUND);
        if (!f.Accepted) { f.Accepted = true; Push(other, "friendaccept", me); }
        me.Requests.RemoveAll(r => Str(r, "userId") == other.Id && Str(r, "type") == "friend");
        return Ok();
    }

    JsonNode Invite(UserRecord me, UserRecord to, string type, string? racePassword)
    {
        Push(to, type, me, racePassword);
        return Ok();
    }

    /// <summary>A request kept for a user until its next GET /status: type "friend", "friendaccept", "gameinvite" or "gamedecline".</summary>
    static void Push(UserRecord to, string type, UserRecord from, string? racePassword = null)
    {
        var r = new JsonObject { ["type"] = type, ["userId"] = from.Id, ["username"] = from.Username, ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
        if (racePassword != null) r["racePassword"] = racePassword;
        to.Requests.Add(r);
    }

    JsonNode Status(UserRecord me)
    {
        var requests = new JsonArray(me.Requests.Select(r => (JsonNode)r).ToArray());
        me.Requests = new List<JsonObject>();
        return new JsonObject
        {
            ["status"] = StatusOf(me),
            ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            ["friends"] = new JsonArray(State.FriendsOf(me).Select(o => (JsonNode)new JsonObject
                { ["userId"] = o.Id, ["username"] = o.Username, ["status"] = StatusOf(o), ["online"] = o.Online }).ToArray()),
            ["requests"] = requests,
        };
    }

    // --- messages, promo codes ---

    JsonNode SendMessage(UserRecord me, JsonObject b)
    {
        string to = Str(b, "to") ?? "";
        if (to != "support_agent") State.Get(to);
        var m = new JsonObject { ["_id"] = Hex(24), ["message"] = Str(b, "message") ?? "", ["from"] = me.Id,
            ["fromName"] = Str(b, "fromName") ?? me.Username, ["read"] = false, ["to"] = to, ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
        State.Messages.Add(m);
        return m.DeepClone();
    }

    JsonNode Promo(UserRecord me, JsonObject b)
    {
        string code = (Str(b, "code") ?? "").Trim();
        if (!State.PromoCodes.TryGetValue(code, out var rewards) || !me.PromosUsed.Add(code)) throw new ApiError(ErrorCode.SERVER_ERROR);
        return new JsonObject { ["result"] = rewards.DeepClone() };
    }

    // --- gear ---

    static T Gear<T>(UserRecord u, string part, T empty) where T : JsonNode
    {
        var gear = u.Doc["gear"] as JsonObject ?? (JsonObject)(u.Doc["gear"] = new JsonObject());
        return gear[part] as T ?? (T)(gear[part] = empty);
    }
    static IEnumerable<JsonObject> Sent(JsonObject b) => (b["gear"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();

    JsonNode GearAdd(UserRecord me, JsonObject b)
    {
        var made = new JsonArray();
        foreach (var g in Sent(b).Where(g => !string.IsNullOrEmpty(Str(g, "id"))))
        {
            var item = new JsonObject { ["id"] = Str(g, "id"), ["hash"] = Hex(24), ["equiped"] = Str(g, "equiped") ?? "",
                                        ["bypassTierGate"] = Str(g, "bypassTierGate") == "true" };
            Gear(me, "inventory", new JsonArray()).Add(item);
            made.Add(item.DeepClone());
        }
        return new JsonObject { ["gear"] = made };
    }

    JsonNode GearUpdate(UserRecord me, JsonObject b)
    {
        var changed = new JsonArray();
        var inv = Gear(me, "inventory", new JsonArray()).OfType<JsonObject>().ToList();
        foreach (var g in Sent(b))
        {
            var item = inv.FirstOrDefault(i => Str(i, "hash") == Str(g, "hash"));
            if (item == null) continue;
            if (g.ContainsKey("equiped")) item["equiped"] = Str(g, "equiped") ?? "";
            if (g.ContainsKey("bypassTierGate")) item["bypassTierGate"] = Str(g, "bypassTierGate") == "true";
            changed.Add(item.DeepClone());
        }
        return new JsonObject { ["gear"] = changed };
    }

    JsonNode GearSell(UserRecord me, JsonObject b)
    {
        var hashes = Sent(b).Select(g => Str(g, "hash")).ToHashSet();
        var inv = Gear(me, "inventory", new JsonArray());
        var sold = inv.OfType<JsonObject>().Where(i => hashes.Contains(Str(i, "hash"))).ToList();
        foreach (var i in sold) inv.Remove(i);
        return new JsonObject { ["gear"] = new JsonArray(sold.ToArray<JsonNode>()) };
    }

    JsonNode GearSlot(UserRecord me, JsonObject b)
    {
        string character = Str(b, "character") ?? throw new ApiError(ErrorCode.SERVER_ERROR);
        var slots = Gear(me, "availableSlots", new JsonObject());
        slots[character] = Int(b, "slots") ?? (Int(slots, character) ?? 0) + 1;
        return new JsonObject { ["availableSlots"] = slots.DeepClone() };
    }
}
