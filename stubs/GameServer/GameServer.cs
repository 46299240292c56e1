// Stand-in for the game's REST server (contract: the game's Cloud.cs and URLs.cs). A small HTTP
// server on 127.0.0.1 that keeps players, coins, campaigns, challenges, products, events,
// registrations, invites and push tokens in memory and computes every answer from the requests it
// got. Bodies are the game's own DTO classes, written and read with JsonUtility's rules, so every
// reply carries every field. Its only data is a small catalogue of store products and one event.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

public class GameServer : IDisposable
{
    public class Player
    {
        public int id, status, balance, wins, losses, campaignId, lastPosition;
        public string email, password, name = "", lastName = "", facebookId = "", userToken, pushToken, imgSrc;
        public List<int> items = new List<int>();
    }
    public class Challenge
    {
        public int id, challenger, challenged, bet, eventId, teamId, winner;
        public int? challengerScore, challengedScore;
        public string type, state = "open", at;
        public bool secret;
        public List<int> distractors, powerUps;
    }
    public class Campaign { public int id, player, endurance; public string created, updated; }
    public class Product { public int id, item, amount, costCoins, costMoney; public string storeId, kind, prefab; public bool consumable; }

    readonly HttpListener listener = new HttpListener();
    readonly object gate = new object();
    public string Url { get; }
    public readonly List<Player> Players = new List<Player>();
    public readonly List<Challenge> Challenges = new List<Challenge>();
    public readonly List<Campaign> Campaigns = new List<Campaign>();
    public readonly List<ViewCoins> CoinReports = new List<ViewCoins>();
    public readonly List<ViewTransaction> Transactions = new List<ViewTransaction>();
    public readonly List<ViewFacebook> Invites = new List<ViewFacebook>();
    public readonly List<ViewEventRegistration> Registrations = new List<ViewEventRegistration>();
    public readonly List<TokenFirebase> Devices = new List<TokenFirebase>();
    public readonly Dictionary<string, byte[]> Images = new Dictionary<string, byte[]>();
    /// <summary>Each player's Facebook friends (id to name) by Facebook id, which the real server reads with the access token; the caller sets them.</summary>
    public readonly Dictionary<string, Dictionary<string, string>> FacebookFriends = new Dictionary<string, Dictionary<string, string>>();
    public readonly List<Product> Products;
    public readonly ViewEventDetail Event;
    /// <summary>Every request served, as "METHOD path status".</summary>
    public readonly List<string> Log = new List<string>();

    GameServer(int port)
    {
        Url = "http://127.0.0.1:" + port;
        Products = new List<Product>
        {
            new Product { id = 1, item = 0, amount = 100, storeId = "coins_100", kind = "coins", consumable = true, costMoney = 1 },
            new Product { id = 2, item = 0, amount = 500, storeId = "coins_500", kind = "coins", consumable = true, costMoney = 4 },
            new Product { id = 3, item = 11, storeId = "", kind = "rare", prefab = "Jimenez", costCoins = 50 },
            new Product { id = 4, item = 12, storeId = "rare_marcelo", kind = "rare", prefab = "Marcelo", costMoney = 2 },
            new Product { id = 5, item = 13, storeId = "legend_cris", kind = "legendary", prefab = "Cris", costMoney = 5 },
            new Product { id = 6, item = 14, storeId = "offer_zombie", kind = "rare_offer", prefab = "Zombie", costMoney = 1 },
        };
        Event = new ViewEventDetail
        {
            event_id = 1, name = "World Cup", fee = 10, type = "cup", background = Url + "/images/event.png", started_background = Url + "/images/event.png",
            teams = Enumerable.Range(1, 4).Select(t => new Team
            {
                team_id = t, team_name = "Team " + t, team_logo = Url + "/images/team" + t + ".png",
                items = new List<ItemEvent> { new ItemEvent { id = 20 + t, prefab_name = "Fan" + t, texture_name = "fan" + t, description = "Team " + t + " kit", type = "character", android_url = Url + "/bundles/fan" + t, ios_url = Url + "/bundles/fan" + t, thumbnail = Url + "/images/fan" + t + ".png" } }
            }).ToList()
        };
        Images["default.png"] = new Texture2D(128, 128).EncodeToPNG();
        listener.Prefixes.Add(Url + "/");
    }

    /// <summary>Starts a server on the port, or on a free one when port is 0.</summary>
    public static GameServer Start(int port = 0)
    {
        if (port == 0) { var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop(); }
        var server = new GameServer(port);
        server.listener.Start();
        Task.Run(server.Loop);
        return server;
    }

    public void Dispose() { try { listener.Stop(); } catch (ObjectDisposedException) { } }

    async Task Loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); } catch { return; }
            _ = Task.Run(() => Serve(ctx));
        }
    }

    void Serve(HttpListenerContext ctx)
    {
        var body = new MemoryStream();
        ctx.Request.InputStream.CopyTo(body);
        int status; byte[] reply; string type = "application/json";
        lock (gate)
        {
            try { (status, reply) = Route(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, ctx.Request.QueryString, ctx.Request.ContentType, body.ToArray()); }
            catch (Exception ex) { (status, reply) = (500, Encoding.UTF8.GetBytes(JsonUtility.ToJson(new ViewError { code = 500, message = ex.Message }))); }
            if (ctx.Request.Url.AbsolutePath.StartsWith("/images/")) type = "image/png";
            var line = ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " " + status;
            Log.Add(line);
            Console.WriteLine("[server] " + line);
        }
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = type;
        ctx.Response.OutputStream.Write(reply, 0, reply.Length);
        ctx.Response.Close();
    }

    static (int, byte[]) Json(object dto, int status = 200) => (status, Encoding.UTF8.GetBytes(JsonUtility.ToJson(dto)));
    static (int, byte[]) Error(int status, string message) => Json(new ViewError { code = status, message = message }, status);
    static readonly (int, byte[]) NotFound = (404, new byte[0]);
    static readonly ViewRegistro Ok = new ViewRegistro { msg = "ok" };
    static T Read<T>(byte[] body) => JsonUtility.FromJson<T>(Encoding.UTF8.GetString(body));
    Player Find(int id) => Players.FirstOrDefault(p => p.id == id);
    static string Now => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

    (int, byte[]) Route(string method, string path, System.Collections.Specialized.NameValueCollection query, string contentType, byte[] body)
    {
        var s = path.Trim('/').Split('/');
        int Id(int i) => s.Length > i && int.TryParse(s[i], out var v) ? v : 0;
        // Art that was not uploaded (event backgrounds, team logos, thumbnails) is the blank placeholder.
        if (method == "GET" && s[0] == "images") return (200, Images.TryGetValue(s[1], out var img) ? img : Images["default.png"]);
        if (method == "GET" && s[0] == "bundles") return (200, Encoding.UTF8.GetBytes("bundle " + s[1]));
        if (s[0] != "api" || s.Length < 2) return NotFound;
        var key = method + " " + s[1] + (s.Length > 3 && s[1] == "player" ? "/" + string.Join("/", s.Skip(3)) : s.Length > 3 && s[1] == "players-list" ? "/" + s[3] : s.Length > 2 && !char.IsDigit(s[2][0]) ? "/" + s[2] : "");
        switch (key)
        {
            case "POST login-ixronix": return LogIn(Read<CreateUserProfile>(body));
            case "POST register-ixronix": return Register(Read<CreateUserProfile>(body));
            case "POST login-facebook": return FacebookLogIn(Read<CreateUserProfile>(body));
            case "POST player/status": { var p = Find(Id(2)); if (p == null) return NotFound; p.status = Read<ViewStatus>(body).status; return Json(Ok); }
            case "GET player/balance": { var p = Find(Id(2)); return p == null ? NotFound : Json(new Balance { id = p.id, player_id = p.id, current_coins = p.balance }); }
            case "GET player/ranking/worldwide": return Json(new ViewRanking { info = Ranking(Id(2), Players), data = new List<InfoRanking>() });
            case "GET player/ranking/friends": return Json(new ViewRanking { info = Ranking(Id(2), Players.Where(p => p.id == Id(2) || Friends(Id(2)).Contains(p))), data = new List<InfoRanking>() });
            case "GET player/ranking/arcade": return Json(new ViewRanking { info = Arcade(Id(2)), data = new List<InfoRanking>() });
            case "GET player/friends": return Json(new Friends { reward_coins = 10, friends_info = Ranking(Id(2), Friends(Id(2))), non_invited_friends_info = NonInvitedFriends(Id(2)), invited_friends_info = Invites.Where(i => i.player_referrer_id == Id(2)).Select(i => i.friend_facebook_id).Distinct().Select(f => new InfoRanking { name = f, facebook_id = f, img_src = Url + "/images/default.png" }).ToList() });
            case "GET player/events": return Json(new ViewEvents { events = Registrations.Where(r => r.player_id == Id(2)).Select(r => new MyEvent { event_id = r.event_id, name = Event.name, time = "48:00:00", registered_at = Now, expires_at = Event.expires_at, team = Event.teams.First(t => t.team_id == r.team_id) }).ToList() });
            case "GET players-list/worldwide": return Json(new ViewRanking { info = Ranking(Id(2), Players.Where(p => p.id != Id(2))), data = new List<InfoRanking>() });
            case "GET players-list/online": return Json(new ViewRanking { info = Ranking(Id(2), Players.Where(p => p.id != Id(2) && p.status == (int)STATUS.ONLINE)), data = new List<InfoRanking>() });
            case "POST push-notification/registerdevice": return RegisterDevice(Read<TokenFirebase>(body));
            case "POST upload-image": return Upload(contentType, body);
            case "GET feeds": return Json(Feed(Id(2)));
            case "GET product/store": return Json(Store());
            case "GET profile": { var p = Find(Id(2)); return p == null ? NotFound : Json(Profile(p)); }
            case "GET events": return Id(2) == Event.event_id ? Json(EventDetail(query["sortBy"] == "coins")) : NotFound;
            case "POST event-registrations": return JoinEvent(Read<ViewEventRegistration>(body));
            case "POST challenge/init": return CreateChallenge(Read<ViewChallenge>(body));
            case "POST challenge/set-score": return SetScore(Read<ViewChallengePlayed>(body));
            case "POST challenge/refuse": return Refuse(Read<ViewCancelChallenge>(body));
            case "POST campaign": return NoticeCampaign(Read<ViewCampaign>(body), Id(2));
            case "POST coin": return NoticeCoins(Read<ViewCoins>(body));
            case "POST transaction": return NoticeTransaction(Read<ViewTransaction>(body));
            case "POST friend/invite": Invites.Add(Read<ViewFacebook>(body)); return Json(Ok);
            case "POST logout": { var p = Find(Read<ViewLogOut>(body).player_id); if (p != null) p.status = (int)STATUS.OFFLINE; return Json(Ok); }
        }
        return NotFound;
    }

    (int, byte[]) Answer(Player p) => Json(new ViewRegistro { msg = "ok", id = p.id, challenge_id = 0, user_token = p.userToken });

    Player NewPlayer(CreateUserProfile cup)
    {
        var p = new Player { id = Players.Count + 1, email = cup.email, password = cup.password, name = cup.first_name ?? "", lastName = cup.last_name ?? "", userToken = Guid.NewGuid().ToString("N") };
        p.imgSrc = Url + "/images/default.png";
        Players.Add(p);
        return p;
    }

    (int, byte[]) LogIn(CreateUserProfile cup)
    {
        var p = Players.FirstOrDefault(x => !string.IsNullOrEmpty(cup.email) && x.email == cup.email && x.password == cup.password);
        return p == null ? Error(401, "Wrong email or password") : Answer(p);
    }

    (int, byte[]) Register(CreateUserProfile cup)
    {
        if (string.IsNullOrEmpty(cup.email) || string.IsNullOrEmpty(cup.password)) return Error(422, "Email and password are required");
        if (Players.Any(x => x.email == cup.email)) return Error(409, "The email is already registered");
        return Answer(NewPlayer(cup));
    }

    (int, byte[]) FacebookLogIn(CreateUserProfile cup)
    {
        if (string.IsNullOrEmpty(cup.facebook_id)) return Error(422, "facebook_id is required");
        var p = Players.FirstOrDefault(x => x.facebookId == cup.facebook_id) ?? NewPlayer(cup);
        p.facebookId = cup.facebook_id;
        p.name = cup.first_name ?? p.name;
        p.lastName = cup.last_name ?? p.lastName;
        if (!string.IsNullOrEmpty(cup.email)) p.email = cup.email;
        return Answer(p);
    }

    (int, byte[]) RegisterDevice(TokenFirebase t)
    {
        var p = Find(t.player_id);
        if (p == null || string.IsNullOrEmpty(t.token)) return Error(422, "Unknown player or empty token");
        Devices.RemoveAll(d => d.player_id == p.id);
        t.id = Devices.Count + 1;
        Devices.Add(t);
        p.pushToken = t.token;
        return Json(t);
    }

    /// <summary>The multipart form of the avatar upload: user_id and file_upload; each upload gets a new URL.</summary>
    (int, byte[]) Upload(string contentType, byte[] body)
    {
        var boundary = "--" + contentType.Split("boundary=")[1].Trim('"');
        var text = Encoding.Latin1.GetString(body);
        int user = 0; byte[] file = null;
        foreach (var part in text.Split(boundary).Where(x => x.Contains("\r\n\r\n")))
        {
            var head = part.Substring(0, part.IndexOf("\r\n\r\n"));
            var data = part.Substring(head.Length + 4);
            data = data.EndsWith("\r\n") ? data.Substring(0, data.Length - 2) : data;
            if (head.Contains("name=user_id") || head.Contains("name=\"user_id\"")) int.TryParse(data, out user);
            else if (head.Contains("file_upload")) file = Encoding.Latin1.GetBytes(data);
        }
        var p = Find(user);
        if (p == null || file == null || file.Length == 0) return Error(422, "user_id and file_upload are required");
        var name = "avatar-" + p.id + "-" + (Images.Count + 1) + ".png";
        Images[name] = file;
        p.imgSrc = Url + "/images/" + name;
        return Json(new ViewRegistro { msg = p.imgSrc, id = p.id });
    }

    int Transit(int id) => Challenges.Where(c => c.state == "open" && (c.challenger == id || c.challenged == id)).Sum(c => c.bet);
    int Position(Player p) => Players.OrderByDescending(x => x.balance).ThenBy(x => x.id).ToList().IndexOf(p) + 1;

    /// <summary>The player's Facebook friends who have not joined and were not invited by the player.</summary>
    List<InfoRanking> NonInvitedFriends(int id) =>
        (FacebookFriends.TryGetValue(Find(id)?.facebookId ?? "", out var friends) ? friends : new Dictionary<string, string>())
            .Where(f => !Players.Any(p => p.facebookId == f.Key) && !Invites.Any(i => i.player_referrer_id == id && i.friend_facebook_id == f.Key))
            .Select(f => new InfoRanking { name = f.Value, facebook_id = f.Key, img_src = Url + "/images/default.png" }).ToList();

    List<Player> Friends(int id)
    {
        var me = Find(id);
        var ids = new HashSet<int>(Challenges.Where(c => c.challenger == id || c.challenged == id).SelectMany(c => new[] { c.challenger, c.challenged }));
        foreach (var i in Invites)
        {
            if (i.player_referrer_id == id) ids.UnionWith(Players.Where(p => p.facebookId == i.friend_facebook_id).Select(p => p.id));
            if (me != null && me.facebookId != "" && i.friend_facebook_id == me.facebookId) ids.Add(i.player_referrer_id);
        }
        ids.Remove(id);
        return Players.Where(p => ids.Contains(p.id)).ToList();
    }

    InfoRanking Row(Player p, int me) => new InfoRanking
    {
        img_src = p.imgSrc, name = (p.name + " " + p.lastName).Trim(), coins = p.balance, transit_coins = Transit(p.id), position = Position(p),
        badge_id = 0, last_position_dif = p.lastPosition == 0 ? 0 : p.lastPosition - Position(p), is_me = p.id == me, hours = "",
        isFBLogin = p.facebookId != "" ? 1 : 0, user_id = p.id, type = p.status, facebook_id = p.facebookId
    };

    List<InfoRanking> Ranking(int me, IEnumerable<Player> players)
    {
        var rows = players.OrderByDescending(p => p.balance).ThenBy(p => p.id).Select(p => Row(p, me)).ToList();
        foreach (var p in players) p.lastPosition = Position(p);
        return rows;
    }

    List<InfoRanking> Arcade(int me)
    {
        int n = 0;
        return Campaigns.OrderByDescending(c => c.endurance).Select(c =>
        {
            var row = Row(Find(c.player), me);
            row.position = ++n;
            row.hours = TimeSpan.FromSeconds(c.endurance).ToString(@"hh\:mm\:ss");
            return row;
        }).ToList();
    }

    (int, byte[]) CreateChallenge(ViewChallenge vc)
    {
        var challenger = Find(vc.challenger_id);
        bool isEvent = vc.challenged_id == 0 && vc.event_id > 0;
        if (challenger == null) return Error(404, "Unknown challenger");
        if (!isEvent && (Find(vc.challenged_id) == null || vc.challenged_id == vc.challenger_id)) return Error(404, "Unknown rival");
        if (vc.bet <= 0) return Error(422, "The bet must be positive");
        if (vc.bet > challenger.balance - Transit(challenger.id)) return Error(422, "You do not have enough coins for this bet");
        var c = new Challenge
        {
            id = Challenges.Count + 1, challenger = vc.challenger_id, challenged = vc.challenged_id, bet = vc.bet, type = vc.challenge_type, secret = vc.isSecretChallenge,
            eventId = vc.event_id, teamId = vc.team_id, distractors = vc.distractores ?? new List<int>(), powerUps = vc.powerUps ?? new List<int>(), at = vc.challenged_at
        };
        Challenges.Add(c);
        return Json(new ViewRegistro { msg = "Challenge created", id = c.id, challenge_id = c.id, user_token = "" });
    }

    (int, byte[]) SetScore(ViewChallengePlayed vp)
    {
        var c = Challenges.FirstOrDefault(x => x.id == vp.challenge_id);
        var me = Find(vp.challenger_id);
        if (c == null || me == null || (me.id != c.challenger && me.id != c.challenged)) return Error(404, "Unknown challenge or player");
        bool asChallenger = me.id == c.challenger;
        if (asChallenger) c.challengerScore = vp.score; else c.challengedScore = vp.score;
        var rival = Find(asChallenger ? c.challenged : c.challenger);
        var r = new ViewChallengeResult { msg = "Score saved", result = "pendiente", balance = me.balance, isRemachAvailable = true, challenger_head_img = me.imgSrc, challenged_name = rival?.name ?? "", challenged_img = rival?.imgSrc ?? "", challenged_head_img = rival?.imgSrc ?? "" };
        if (c.challenged == 0)
        {
            var team = Event.teams.FirstOrDefault(t => t.team_id == c.teamId);
            if (team != null && c.state == "open") team.coins += c.bet;
            c.state = "done";
            return Json(r);
        }
        if (c.challengerScore == null || c.challengedScore == null) return Json(r);
        if (c.state == "open")
        {
            c.state = "done";
            if (c.challengerScore != c.challengedScore)
            {
                var winner = Find(c.challengerScore > c.challengedScore ? c.challenger : c.challenged);
                var loser = winner.id == c.challenger ? Find(c.challenged) : Find(c.challenger);
                c.winner = winner.id;
                winner.balance += c.bet; winner.wins++;
                loser.balance -= c.bet; loser.losses++;
            }
        }
        r.result = c.winner == 0 ? "empate" : c.winner == me.id ? "ganado" : "perdido";
        r.msg = "Challenge resolved";
        r.coins = c.winner == 0 ? 0 : c.bet;
        r.balance = me.balance;
        return Json(r);
    }

    (int, byte[]) Refuse(ViewCancelChallenge v)
    {
        var c = Challenges.FirstOrDefault(x => x.id == v.challenge_id && x.challenged == v.challenged_id && x.state == "open");
        if (c == null) return Error(404, "No open challenge to refuse");
        c.state = "refused";
        return Json(Ok);
    }

    (int, byte[]) NoticeCampaign(ViewCampaign vc, int id)
    {
        var p = Find(vc.player_id);
        if (p == null) return Error(404, "Unknown player");
        var c = Campaigns.FirstOrDefault(x => x.player == p.id && (id == 0 || x.id == id));
        if (c == null)
        {
            if (id != 0) return Error(404, "Unknown campaign");
            Campaigns.Add(c = new Campaign { id = Campaigns.Count + 1, player = p.id, created = Now });
        }
        c.endurance = Math.Max(c.endurance, vc.endurance_time);
        c.updated = Now;
        p.campaignId = c.id;
        return Json(new ViewCampaignCreated { id = c.id, player_id = p.id, endurance_time = c.endurance, created_at = c.created, updated_at = c.updated });
    }

    void Grant(Player p, int item) { if (item > 0 && !p.items.Contains(item)) p.items.Add(item); }

    (int, byte[]) NoticeCoins(ViewCoins vc)
    {
        var p = Find(vc.player_id);
        if (p == null) return Error(404, "Unknown player");
        var same = CoinReports.FirstOrDefault(x => x.player_id == vc.player_id && x.entity == vc.entity && x.coins == vc.coins && x.registered_at == vc.registered_at);
        if (same == null)
        {
            CoinReports.Add(same = vc);
            p.balance += vc.coins;
            if (vc.entity == "Store") Grant(p, Products.FirstOrDefault(x => x.id == vc.entity_id)?.item ?? 0);
        }
        return Json(new ViewCoinsCreated { id = CoinReports.IndexOf(same) + 1, idCampaign = p.campaignId, player_id = p.id, coins = vc.coins, entity = vc.entity, entity_id = vc.entity_id, balance = new Balance { id = p.id, player_id = p.id, current_coins = p.balance } });
    }

    (int, byte[]) NoticeTransaction(ViewTransaction vt)
    {
        var p = Find(vt.player_id);
        var product = Products.FirstOrDefault(x => x.id == vt.product_id);
        if (p == null || product == null) return Error(404, "Unknown player or product");
        if (!Transactions.Any(x => x.player_id == vt.player_id && x.product_id == vt.product_id && x.date == vt.date))
        {
            Transactions.Add(vt);
            if (product.consumable) p.balance += product.amount; else Grant(p, product.item);
        }
        return Json(new ViewTransactionCreated { id = Transactions.Count, idCampaign = p.campaignId, player_id = p.id, coins = product.consumable ? product.amount : 0, entity = "Transaction", entity_id = product.id });
    }

    (int, byte[]) JoinEvent(ViewEventRegistration r)
    {
        var p = Find(r.player_id);
        var team = r.event_id == Event.event_id ? Event.teams.FirstOrDefault(t => t.team_id == r.team_id) : null;
        if (p == null || team == null) return Error(404, "Unknown player, event or team");
        if (Registrations.Any(x => x.player_id == p.id && x.event_id == r.event_id)) return Error(409, "Already registered in this event");
        if (p.balance < Event.fee) return Error(422, "Not enough coins for the fee");
        Registrations.Add(r);
        p.balance -= Event.fee;
        team.player_count++;
        Grant(p, team.items[0].id);
        return Json(Ok);
    }

    ViewEventDetail EventDetail(bool byCoins)
    {
        var d = JsonUtility.FromJson<ViewEventDetail>(JsonUtility.ToJson(Event));
        d.time = d.time_to_start = d.time_to_end_registration = "48:00:00";
        d.teams = (byCoins ? d.teams.OrderByDescending(t => t.coins) : d.teams.OrderBy(t => t.team_id)).ToList();
        for (int i = 0; i < d.teams.Count; i++) d.teams[i].position = i + 1;
        return d;
    }

    string Bundle(string name) => Url + "/bundles/" + name;

    ViewStore Store()
    {
        RareCharacter Character(Product x) => new RareCharacter { product_id = x.id, item_id = x.item, store_id = x.storeId, cost_money = x.costMoney, cost_coins = x.costCoins, background_url = Url + "/images/default.png", prefab_name = x.prefab, texture_name = x.prefab.ToLower(), android_url = Bundle(x.prefab), ios_url = Bundle(x.prefab), thumbnail = Url + "/images/default.png", shareimage_url = Url + "/images/default.png", consumable = 0 };
        return new ViewStore
        {
            ad_coins = 10,
            coins = Products.Where(x => x.kind == "coins").Select(x => new Coins { product_id = x.id, item_id = x.item, store_id = x.storeId, background_url = Url + "/images/default.png", amount = x.amount, consumable = 1 }).ToList(),
            rares = Products.Where(x => x.kind == "rare").Select(Character).ToList(),
            legendaries = Products.Where(x => x.kind == "legendary").Select(x => JsonUtility.FromJson<LegendaryCharacter>(JsonUtility.ToJson(Character(x)))).ToList(),
            rare_offer = Products.Where(x => x.kind == "rare_offer").Select(x => { var o = JsonUtility.FromJson<RareOffer>(JsonUtility.ToJson(Character(x))); o.remaining_time = "23:59:59"; return o; }).ToList(),
            legendary_offer = new List<LegendaryOffer>(),
        };
    }

    ViewProfile Profile(Player p) => new ViewProfile
    {
        msg = "ok", coins = p.balance, ranking_position = Position(p), badge_id = 0, wins = p.wins, losses = p.losses, player_name = (p.name + " " + p.lastName).Trim(), img_src = p.imgSrc,
        characters = p.items.Select(i => Products.FirstOrDefault(x => x.item == i) is Product x
            ? new Character { head_id = i, idType = x.kind == "legendary" ? 2 : 1, nameCharacter = x.prefab, description = x.prefab, prefab_name = x.prefab, texture_name = x.prefab.ToLower(), android_url = Bundle(x.prefab), ios_url = Bundle(x.prefab), img_src = Url + "/images/default.png", shareImageUrl = Url + "/images/default.png" }
            : Event.teams.SelectMany(t => t.items).First(e => e.id == i) is ItemEvent e ? new Character { head_id = i, idType = 1, nameCharacter = e.prefab_name, description = e.description, prefab_name = e.prefab_name, texture_name = e.texture_name, android_url = e.android_url, ios_url = e.ios_url, img_src = e.thumbnail, shareImageUrl = e.thumbnail } : null).ToList(),
        events = Registrations.Where(r => r.player_id == p.id).Select(r => new Copas { event_name = Event.name, team_name = Event.teams.First(t => t.team_id == r.team_id).team_name, team_logo = Event.teams.First(t => t.team_id == r.team_id).team_logo, share = "", cup_img = Url + "/images/default.png" }).ToList(),
    };

    static List<Actions> Acts(params (int id, string link)[] a) => a.Select(x => new Actions { id_action = x.id, link = x.link ?? "", img_src = x.link ?? "" }).ToList();
    static string LifeTime(string at) => DateTime.TryParse(at, out var t) ? (TimeSpan.FromHours(24) - (DateTime.Now - t)).ToString(@"hh\:mm\:ss") : "24:00:00";
    ChallengeInfo Info(Challenge c) => new ChallengeInfo { id = c.id, distractors = c.distractors.Select(d => new Disitractores { id = d }).ToList(), power_ups = c.powerUps.Select(d => new PowrUps { id = d }).ToList() };
    static Feed Card(string type, params Info[] info) => new Feed { type = type, info = info.ToList() };

    /// <summary>The cards of a player's feed, built from the stored challenges, players and event.</summary>
    ViewCards Feed(int id)
    {
        var feed = new List<Feed>();
        var me = Find(id);
        if (me != null)
        {
            Feed pending = null;
            foreach (var c in Challenges.Where(c => c.challenger == id || c.challenged == id).OrderByDescending(c => c.id))
            {
                var rival = Find(c.challenger == id ? c.challenged : c.challenger);
                var challenger = Find(c.challenger);
                var challenged = Find(c.challenged);
                if (rival == null) continue;
                var myScore = c.challenger == id ? c.challengerScore : c.challengedScore;
                var rivalScore = c.challenger == id ? c.challengedScore : c.challengerScore;
                if (c.state == "open" && c.challenged == id && myScore == null)
                {
                    var challenge = new Info { challenger_name = challenger.name, challenger_img = challenger.imgSrc, bet = c.bet, life_time = LifeTime(c.at), challenge_info = Info(c), user_id = challenger.id, current_coins = challenger.balance, transit_coins = Transit(challenger.id), action = Acts((7, null), (8, null)) };
                    // Every pending challenge goes in one entry, which the game shows in one horizontal list.
                    if (c.secret) feed.Add(Card("secret_challenge", challenge));
                    else if (pending == null) feed.Add(pending = Card("pending_challenge", challenge));
                    else pending.info.Add(challenge);
                }
                else if (c.state == "open" && myScore != null && rivalScore == null)
                    feed.Add(Card("wait_challenge_answer", new Info { title = "Waiting for " + rival.name, description = "Your score: " + myScore, challenged_name = rival.name, challenged_img = rival.imgSrc, life_time = LifeTime(c.at), action = Acts() }));
                else if (c.state == "refused" && c.challenger == id)
                    feed.Add(Card("rejected_challenge", new Info { title = "Challenge refused", description = rival.name + " refused your challenge", quitter_name = rival.name, quitter_img = rival.imgSrc, action = Acts() }));
                else if (c.state == "done" && c.winner == 0)
                    feed.Add(Card("draw", new Info { title = "Draw", description = "Draw against " + rival.name, challenged_name = rival.name, challenged_img = rival.imgSrc, coins = 0, action = Acts() }));
                else if (c.state == "done" && c.winner == id)
                    feed.Add(Card("won_challenge", new Info { title = "You won", description = "You beat " + rival.name, challenged_name = rival.name, challenged_img = rival.imgSrc, coins = c.bet, action = Acts((4, URLs.urlShareVictory)) }));
                else if (c.state == "done")
                    feed.Add(Card("rematch", new Info { title = "Rematch", description = rival.name + " beat you", user_id = rival.id, challenger_name = rival.name, challenger_img = rival.imgSrc, coins = c.bet, current_coins = rival.balance, transit_coins = Transit(rival.id), action = Acts((6, null)) }));
            }
            var known = Friends(id).Select(p => p.id).ToList();
            foreach (var c in Challenges.Where(c => c.state == "done" && known.Contains(c.challenger) && known.Contains(c.challenged)).OrderByDescending(c => c.id))
            {
                Player challenger = Find(c.challenger), challenged = Find(c.challenged);
                feed.Add(Card("recent_challenge", new Info { challenger_name = challenger.name, challenger_img = challenger.imgSrc, challenged_name = challenged.name, challenged_img = challenged.imgSrc, bet = c.bet, life_time = LifeTime(c.at), challenge_info = Info(c), action = Acts() }));
            }
            foreach (var other in Players.Where(p => p.id != id).OrderByDescending(p => p.balance).Take(3))
                feed.Add(Card("friend_suggestion", new Info { title = "Challenge " + other.name, description = other.balance + " coins", challenger_name = other.name, challenger_img = other.imgSrc, challenge_coins = other.balance, transit_coins = Transit(other.id), user_id = other.id, action = Acts((6, null)) }));
            var invited = Invites.Where(i => i.player_referrer_id == id && !Players.Any(p => p.facebookId == i.friend_facebook_id)).Select(i => i.friend_facebook_id).Distinct().ToList();
            if (invited.Count > 0)
            {
                feed.Add(Card("invite_all_friends", new Info { title = "Invite your friends", description = "Remind them to join", coins = 10, facebook_ids = invited.Select(f => new FacebookIDs { id_facebook = f }).ToList(), action = Acts((9, null)) }));
                feed.Add(Card("invite_friend", invited.Select(f => new Info { name = f, coins = 10, id_facebook = f, img_src = Url + "/images/default.png", action = Acts((10, null)) }).ToArray()));
            }
        }
        feed.Add(Card("ranking", Ranking(id, Players).Take(5).Select(r => new Info { name = r.name, coins = r.coins, transit_coins = r.transit_coins, position = r.position, last_position_dif = r.last_position_dif, badge_id = r.badge_id, user_id = r.user_id, img_src = r.img_src, is_me = r.is_me, action = Acts((6, null)) }).ToArray()));
        feed.Add(Card("event", new Info { title = Event.name, life_time = "48:00:00", event_id = Event.event_id, started = true, background = Event.background, action = Acts((11, null)) }));
        feed.Add(Card("store_item", new Info { title = "New characters", description = "Visit the store", life_time = "23:59:59", img_src = Url + "/images/default.png", action = Acts((2, null)) }));
        feed.Add(Card("advertisement", new Info { ad_coins = Store().ad_coins, img_src = Url + "/images/default.png", action = Acts((5, null)) }));
        feed.Add(Card("info_tip", new Info { title = "Tip", description = "Head the ball to keep it up", img_src = Url + "/images/default.png", action = Acts((1, Url + "/images/default.png"), (3, null), (4, Url + "/images/default.png")) }));
        return new ViewCards { has_event = Registrations.Any(r => r.player_id == id), feed = feed };
    }
}
