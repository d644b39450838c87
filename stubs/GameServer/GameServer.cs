// Stand-in for the game's server: a small HTTP server on 127.0.0.1 that answers the endpoints the
// game calls from state it keeps in memory: users found or made by device, access tokens that expire,
// balances in cents, the pending red envelope, rob chances and records, other players to rob (a few
// made-up players among them, who now and then rob this one), client logs and reminders. After a
// player's envelope is drawn, the next one waits a settable time (--envelope-seconds) and is not new.
// Every answer is {"errCode", "errDesc", "data"}; an unknown or expired access token gets 80003.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class GameServer
{
    public class User
    {
        public int UserId;
        public string Name, DeviceId, Gid, OpenId, AccessToken, RefreshToken;
        public DateTime TokenExpires;
        public int Balance, Chance = 3;
        public long RefreshTime, NextEnvelope;
        public bool PendingEnvelope = true, AgainDraw, IsNewReward = true, IsFirstLogin = true;
        public List<User> Targets;
        public readonly Dictionary<int, int> RobStatus = new Dictionary<int, int>();
        public readonly List<Record> Robs = new List<Record>(), Robbed = new List<Record>();
    }

    public class Record
    {
        public User Other;
        public int Amount, Status, RevengeStatus;
        public long Time;
        public bool Checked;
    }

    public readonly List<User> Users = new List<User>();
    public readonly List<JObject> Logs = new List<JObject>();
    public int TokenSeconds, EnvelopeSeconds;
    public double RobSuccessChance = 0.6, RobbedChance = 0.3;
    public Random Rng = new Random();
    public string BaseUrl { get; private set; }
    HttpListener listener;

    public GameServer(int tokenSeconds = 7200, int envelopeSeconds = 600)
    {
        TokenSeconds = tokenSeconds;
        EnvelopeSeconds = envelopeSeconds;
        for (int i = 0; i < 6; i++) NewUser(null).Balance = Rng.Next(500, 5000);
    }

    public static void Main(string[] args)
    {
        var server = new GameServer(Arg(args, "--token-seconds", 7200), Arg(args, "--envelope-seconds", 600));
        server.Start(Arg(args, "--port", 0));
        Console.WriteLine("game server on " + server.BaseUrl);
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
    }

    static int Arg(string[] args, string name, int def)
    {
        int i = Array.IndexOf(args, name);
        return i >= 0 && i + 1 < args.Length ? int.Parse(args[i + 1]) : def;
    }

    /// Listens on 127.0.0.1; port 0 takes a free one.
    public void Start(int port = 0)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        BaseUrl = $"http://127.0.0.1:{port}/";
        listener = new HttpListener();
        listener.Prefixes.Add(BaseUrl);
        listener.Start();
        listener.BeginGetContext(OnContext, null);
    }

    public void Stop() => listener.Close();

    void OnContext(IAsyncResult ar)
    {
        HttpListenerContext ctx;
        try { ctx = listener.EndGetContext(ar); listener.BeginGetContext(OnContext, null); }
        catch (Exception) { return; }
        string answer;
        lock (this)
        {
            try { answer = Handle(ctx.Request).ToString(Formatting.None); }
            catch (Exception e) { answer = Answer(500, e.Message, null).ToString(); }
        }
        var bytes = Encoding.UTF8.GetBytes(answer);
        ctx.Response.ContentType = "application/json";
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
    }

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    static JObject Answer(int code, string desc, object data) =>
        new JObject { ["errCode"] = code, ["errDesc"] = desc, ["data"] = data == null ? new JObject() : JToken.FromObject(data) };

    User NewUser(string deviceId)
    {
        var u = new User { UserId = 100001 + Users.Count, DeviceId = deviceId };
        u.Name = "用户" + u.UserId;
        u.Gid = (500000 + Users.Count).ToString();
        u.OpenId = Guid.NewGuid().ToString("N");
        Users.Add(u);
        return u;
    }

    /// New tokens; a refresh keeps the refresh token, so that two refreshes at once both succeed.
    object Issue(User u, bool refresh = false)
    {
        u.AccessToken = Guid.NewGuid().ToString("N");
        if (!refresh) u.RefreshToken = Guid.NewGuid().ToString("N");
        u.TokenExpires = DateTime.UtcNow.AddSeconds(TokenSeconds);
        return new { gid = u.Gid, accessToken = u.AccessToken, refreshToken = u.RefreshToken, expiresIn = TokenSeconds, openId = u.OpenId };
    }

    JObject Handle(HttpListenerRequest req)
    {
        var p = new JObject();
        foreach (string key in req.QueryString) p[key] = req.QueryString[key];
        if (req.HasEntityBody) p = JObject.Parse(new StreamReader(req.InputStream).ReadToEnd());
        string path = req.Url.AbsolutePath.Trim('/');

        if (path == "uc/v2/login/guest")
        {
            var found = Users.FirstOrDefault(x => x.DeviceId != null && x.DeviceId == (string)p["deviceId"]) ?? NewUser((string)p["deviceId"]);
            return Answer(0, "", Issue(found));
        }
        if (path == "uc/v1/token")
        {
            var owner = Users.FirstOrDefault(x => x.Gid == (string)p["gid"] && x.RefreshToken == (string)p["refreshToken"]);
            return owner == null ? Answer(80004, "refreshToken无效", null) : Answer(0, "", Issue(owner, true));
        }

        var u = Users.FirstOrDefault(x => x.AccessToken != null && x.AccessToken == req.Headers["accessToken"]);
        if (u == null || DateTime.UtcNow >= u.TokenExpires) return Answer(80003, "token过期", null);
        if (!u.PendingEnvelope && u.NextEnvelope > 0 && Now >= u.NextEnvelope) u.PendingEnvelope = true;

        switch (path)
        {
            case "uc/v1/user/info":
                var first = u.IsFirstLogin;
                u.IsFirstLogin = false;
                return Answer(0, "", new { userId = u.UserId.ToString(), unionId = "union" + u.UserId, ip = req.RemoteEndPoint.Address.ToString(), isFirstLogin = first });
            case "clientinfo/v1/private":
                Logs.Add(p);
                return Answer(0, "", null);
            case "psactivity/v1/leisure/fallrp/sync":
            case "psactivity/v1/leisure/asset/balance":
                return Answer(0, "", new { balance = u.Balance, hasReward = u.PendingEnvelope, isNew = u.IsNewReward });
            case "psactivity/v1/leisure/fallrp/draw":
                return Draw(u, (string)p["close"] == "True");
            case "psactivity/v1/leisure/rob/sufferer/list":
                if (u.Targets == null || (string)p["requestSame"] == "false")
                    u.Targets = Users.Where(x => x != u).OrderBy(x => Rng.Next()).Take(5).ToList();
                return Answer(0, "", new
                {
                    chance = u.Chance, refreshTime = u.RefreshTime,
                    sufferers = u.Targets.Select(t => new { name = t.Name, userId = t.UserId, balance = t.Balance, status = u.RobStatus.GetValueOrDefault(t.UserId) })
                });
            case "psactivity/v1/leisure/rob/do":
                return Rob(u, Users.FirstOrDefault(x => x.UserId == (int)p["suffererId"]));
            case "psactivity/v1/leisure/rob/add/chance":
                if (Now < u.RefreshTime) return Answer(1, "次数冷却中", null);
                u.Chance += 3;
                u.RefreshTime = Now + 600;
                return Answer(0, "", new { chance = u.Chance, refreshTime = u.RefreshTime });
            case "psactivity/v1/leisure/rob/record":
                return Answer(0, "", new
                {
                    successTimes = u.Robs.Count(r => r.Status == 1),
                    sufferers = Newest(u.Robs, p).Select(r => new { name = r.Other.Name, userId = r.Other.UserId, amount = r.Amount, time = r.Time, status = r.Status })
                });
            case "psactivity/v1/leisure/rob/robbed/record":
                return Answer(0, "", new
                {
                    chance = u.Chance, refreshTime = u.RefreshTime,
                    robbers = Newest(u.Robbed, p).Select(r => new { name = r.Other.Name, userId = r.Other.UserId, amount = r.Amount, time = r.Time, revengeStatus = r.RevengeStatus })
                });
            case "psactivity/v1/leisure/rob/check":
                var robber = Users.Where(x => x.DeviceId == null).OrderBy(x => Rng.Next()).First();
                if (u.Balance > 0 && Rng.NextDouble() < RobbedChance) Move(robber, u, Math.Max(1, u.Balance / 10), 1);
                var news = u.Robbed.Where(r => !r.Checked).ToList();
                news.ForEach(r => r.Checked = true);
                return Answer(0, "", new { status = news.Count > 0 ? 1 : 0, robbers = news.Select(r => new { name = r.Other.Name, amount = r.Amount }) });
            case "psnotice/v1/reminders":
                var reminders = new List<object>();
                if (u.PendingEnvelope) reminders.Add(new { content = "您有一个红包待领取" });
                return Answer(0, "", new { reminders });
        }
        return Answer(404, "no such request " + path, null);
    }

    static IEnumerable<Record> Newest(List<Record> records, JObject p) =>
        Enumerable.Reverse(records).Skip((int?)p["offset"] ?? 0).Take((int?)p["limit"] ?? 50);

    /// The pending envelope pays once, allows one more draw and sets the time of the next one; close
    /// only dismisses it, and it stays pending.
    JObject Draw(User u, bool close)
    {
        if (close) return Answer(0, "", null);
        if (!u.PendingEnvelope && !u.AgainDraw) return Answer(1, "没有可领取的红包", null);
        bool again = u.PendingEnvelope;
        if (again) u.NextEnvelope = Now + EnvelopeSeconds;
        int amount = Rng.Next(10, 201);
        u.Balance += amount;
        u.PendingEnvelope = false;
        u.IsNewReward = false;
        u.AgainDraw = again;
        return Answer(0, "", new { balance = u.Balance, rewards = new[] { new { num = amount } }, again });
    }

    JObject Rob(User u, User target)
    {
        if (target == null || target == u) return Answer(1, "没有这个玩家", null);
        if (u.Chance <= 0) return Answer(1, "今日抢夺次数已用完", null);
        u.Chance--;
        bool success = target.Balance > 0 && Rng.NextDouble() < RobSuccessChance;
        int amount = success ? Math.Max(1, target.Balance / 10) : 0;
        int status = success ? 1 : 2;
        Move(u, target, amount, status);
        u.RobStatus[target.UserId] = status;
        foreach (var r in u.Robbed.Where(r => r.Other == target && r.RevengeStatus == 0)) r.RevengeStatus = status;
        return Answer(0, "", new { chance = u.Chance, refreshTime = u.RefreshTime, status, amount });
    }

    void Move(User robber, User sufferer, int amount, int status)
    {
        robber.Balance += amount;
        sufferer.Balance -= amount;
        robber.Robs.Add(new Record { Other = sufferer, Amount = amount, Status = status, Time = Now });
        if (status == 1) sufferer.Robbed.Add(new Record { Other = robber, Amount = amount, Status = status, Time = Now });
    }
}
