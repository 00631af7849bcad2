// Stand-in of the game's servers (AppCenter, UserCenter, PayCenter, game server): start-up, HTTP loop, JSON and table helpers.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace Servers;

public static class Program
{
    public static string Base, NewestVersion = "1.1", MinVersion = "0";
    public static readonly object Lock = new();
    static HttpListener Listener;

    static void Main(string[] a)
    {
        Start(a);
        Console.WriteLine("servers on " + Base + " (appcenter " + Base + "app/, game " + Base + "game/)");
        // A typed "ahead SECONDS" moves the server clock on, e.g. to try a long pause by hand.
        for (string l; (l = Console.ReadLine()) != null;)
            if (l.StartsWith("ahead ") && long.TryParse(l[6..], out long s)) J.Shift += s * 1000;
        Thread.Sleep(Timeout.Infinite);
    }

    // Starts serving on 127.0.0.1:a[0] in the background; Stop ends it.
    public static void Start(string[] a)
    {
        string res = null;
        long[] boss = null;
        for (int i = 1; i + 1 < a.Length; i++)
        {
            if (a[i] == "--newest-version") NewestVersion = a[i + 1];
            if (a[i] == "--min-version") MinVersion = a[i + 1];
            if (a[i] == "--resources") res = a[i + 1];
            if (a[i] == "--world-boss") boss = a[i + 1].Split(',').Select(x => long.Parse(x) * 1000).ToArray(); // opens in START seconds, LENGTH long
        }
        T.Load(res ?? T.Find());
        if (boss != null) Game.WorldBoss(J.Now + boss[0], J.Now + boss[0] + boss[1]);
        Base = $"http://127.0.0.1:{a[0]}/";
        var l = Listener = new HttpListener();
        l.Prefixes.Add(Base);
        l.Start();
        new Thread(() => { try { while (true) { var c = l.GetContext(); Task.Run(() => Serve(c)); } } catch (HttpListenerException) { } catch (ObjectDisposedException) { } }) { IsBackground = true }.Start();
    }

    public static void Stop() => Listener.Close();

    static void Serve(HttpListenerContext c)
    {
        string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd(), path = c.Request.Url.AbsolutePath, reply;
        try
        {
            lock (Lock)
                reply = path.StartsWith("/game/") ? Game.Handle(path[6..], body) : Platform.Handle(path, Form(body));
        }
        catch (Exception e)
        {
            Console.WriteLine(path + ": " + e);
            reply = path.StartsWith("/game/") ? new JsonObject { ["error"] = 9001, ["errorMsg"] = e.Message, ["timestamp"] = J.Now }.ToJsonString()
                : new JsonObject { ["code"] = 9001, ["message"] = e.Message }.ToJsonString();
        }
        var b = Encoding.UTF8.GetBytes(reply);
        c.Response.ContentType = (reply.StartsWith('<') ? "text/html" : "application/json") + "; charset=utf-8";
        c.Response.OutputStream.Write(b);
        c.Response.Close();
    }

    static Dictionary<string, string> Form(string body)
    {
        var d = new Dictionary<string, string>();
        foreach (var kv in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int i = kv.IndexOf('=');
            if (i > 0) d[WebUtility.UrlDecode(kv[..i])] = WebUtility.UrlDecode(kv[(i + 1)..]);
        }
        return d;
    }
}

// JSON value helpers: the tables may hold numbers as numbers or as strings.
static class J
{
    public static long Shift; // milliseconds the server clock runs ahead of the machine's (set by tests or the typed "ahead SECONDS")
    public static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + Shift;
    public static DateTime Local => DateTimeOffset.FromUnixTimeMilliseconds(Now).LocalDateTime;
    public static long Midnight => new DateTimeOffset(Local.Date.AddDays(1)).ToUnixTimeMilliseconds();
    public static bool SameDay(long ms) => DateTimeOffset.FromUnixTimeMilliseconds(ms).LocalDateTime.Date == Local.Date;
    public static string S(JsonNode n) => n == null ? "" : n is JsonValue v && v.TryGetValue(out string s) ? s : n.ToJsonString();
    public static long L(JsonNode n)
    {
        string s = S(n);
        return s == "" ? 0 : long.TryParse(s, out long v) ? v : (long)double.Parse(s, CultureInfo.InvariantCulture);
    }
    public static int I(JsonNode n) => (int)L(n);
    public static double D(JsonNode n) => double.Parse(S(n) is var s && s != "" ? s : "0", CultureInfo.InvariantCulture);
    public static JsonArray Arr(IEnumerable<JsonNode> e) => new(e.Select(x => x?.DeepClone()).ToArray());
    // "key:count,key:count" award strings; "-1" means none
    public static IEnumerable<(string, int)> Pairs(string s) => s == "" || s == "-1" ? [] :
        s.Split(',').Select(p => p.Split(':')).Select(p => (p[0], p.Length > 1 ? int.Parse(p[1]) : 1));
}

// The data tables of 002_DraroMex/Resources (<table>.json = {"root":{"<table>":[rows]}}) plus server-only settings (server.json).
static class T
{
    static readonly Dictionary<string, JsonArray> Tabs = new();
    public static string Dir;
    public static JsonObject Srv;

    public static string Find()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, "002_DraroMex", "Resources"))) return Path.Combine(d.FullName, "002_DraroMex", "Resources");
        if (Directory.Exists(Path.Combine(AppContext.BaseDirectory, "Resources"))) return Path.Combine(AppContext.BaseDirectory, "Resources");
        throw new Exception("002_DraroMex/Resources not found; pass --resources DIR");
    }

    public static void Load(string dir)
    {
        Dir = dir;
        Srv = (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server.json")));
    }

    public static JsonArray A(string t)
    {
        if (!Tabs.TryGetValue(t, out var a))
        {
            string f = Path.Combine(Dir, t + ".json");
            var n = File.Exists(f) ? JsonNode.Parse(File.ReadAllText(f))["root"][t] : null;
            Tabs[t] = a = n as JsonArray ?? (n == null ? new JsonArray() : new JsonArray(n.DeepClone()));
        }
        return a;
    }
    public static IEnumerable<JsonObject> Rows(string t) => A(t).OfType<JsonObject>();
    public static JsonObject Row(string t, string id, string key = "id") => Rows(t).FirstOrDefault(r => J.S(r[key]) == id);
    // game_server_config first, then server.json "config" for values the client never reads
    public static JsonNode CfgN(string k) => A("game_server_config").FirstOrDefault()?[k] ?? Srv["config"][k];
    public static long Cfg(string k) => J.L(CfgN(k));
    // type number of a type key: all but its last four digits ("210015" -> 21), named in type_data
    public static int TypeOf(string key) => int.Parse(key[..^4]);
    public static string TypeName(string key) => ((JsonObject)A("type_data")[0]).FirstOrDefault(kv => kv.Value is JsonValue && J.S(kv.Value) == TypeOf(key).ToString()).Key;
}
