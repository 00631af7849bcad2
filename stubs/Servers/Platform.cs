// Stand-in of the platform services AppCenter (app start), UserCenter (accounts) and PayCenter (pay items): form POST, {code,data,message} replies.
using System.Text.Json.Nodes;

namespace Servers;

static class Platform
{
    class User { public long Uid; public string Name, Pwd, Ticket; }
    static readonly Dictionary<string, User> Users = new();
    public static readonly Dictionary<string, long> Sessions = new(); // sk -> uid
    static long s_uid = 100000;

    public static string Handle(string path, Dictionary<string, string> f)
    {
        if (path == "/supersdk/user") path = "/uc/v1/user/connect_login_new"; // the SuperSDK user server connects the channel account at the UserCenter
        string name = path[(path.LastIndexOf('/') + 1)..];
        int code = 0; string msg = "";
        JsonNode data = null;
        string V(string k) => f.GetValueOrDefault(k, "");
        if (path == "/supersdk/pay") return Game.SuperSdkPay(f);
        if (path == "/notice") return J.S(T.Srv["notice"]); // the announcements page (HTML)
        if (name == "app_start") data = AppStart(V("version"));
        else if (path.StartsWith("/uc/"))
        {
            Users.TryGetValue(V("userName"), out var u);
            switch (name)
            {
                case "register_nomail":
                    if (V("userName") == "" || V("pwd") == "") (code, msg) = (1001, "用户名和密码不能为空");
                    else if (V("pwd") != V("pwd2")) (code, msg) = (1003, "两次输入的密码不一致");
                    else if (u != null) (code, msg) = (1002, "用户名已存在");
                    else data = Login(Users[V("userName")] = new User { Uid = ++s_uid, Name = V("userName"), Pwd = V("pwd") });
                    break;
                case "login":
                    if (u == null || u.Pwd != V("pwd")) (code, msg) = (1004, "用户名或密码错误");
                    else data = Login(u);
                    break;
                case "ticket_login":
                    u = Users.Values.FirstOrDefault(x => x.Ticket != null && x.Ticket == V("ticket"));
                    if (u == null) (code, msg) = (1005, "登录凭证无效");
                    else data = Login(u, false);
                    break;
                case "connect_login_new": // a channel account (channel, cuid) has a user of its own
                    string cu = V("channel") + ":" + V("cuid");
                    if (V("verify") != Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.ASCII.GetBytes($"{V("cuid")}@{V("nickName")}@{V("csk")}@0@{J.S(T.Srv["connectLoginSalt"])}"))))
                        (code, msg) = (1007, "校验失败");
                    else data = Login(Users.TryGetValue(cu, out u) ? u : Users[cu] = new User { Uid = ++s_uid, Name = cu });
                    break;
                case "modify_password":
                    if (u == null || u.Pwd != V("oldPwd")) (code, msg) = (1004, "用户名或密码错误");
                    else if (V("newPwd") == "" || V("newPwd") != V("newPwd2")) (code, msg) = (1003, "两次输入的密码不一致");
                    else u.Pwd = V("newPwd");
                    break;
                default: (code, msg) = (404, "unknown call " + name); break;
            }
        }
        else if (name == "get_pay_item_new")
        {
            if (!Sessions.TryGetValue(V("sk"), out long uid) || uid.ToString() != V("uid")) (code, msg) = (1006, "会话已失效");
            else data = J.Arr(T.Rows("recharge_data").Select(r => new JsonObject
            {
                ["productId"] = J.S(r["product_id"]), ["bucks"] = J.I(r["coins"]), ["price"] = J.S(r["price"]),
                ["priceTitle"] = "¥" + J.S(r["price"]), ["statPrice"] = J.L(r["price"]) // whole number: the client reads it with (float)
            }));
        }
        else (code, msg) = (404, "unknown path " + path);
        var o = new JsonObject { ["code"] = code, ["message"] = msg };
        if (data != null) o["data"] = data;
        return o.ToJsonString(Game.Opt);
    }

    static JsonObject Login(User u, bool newTicket = true)
    {
        if (newTicket || u.Ticket == null) u.Ticket = Guid.NewGuid().ToString("N");
        string sk = Guid.NewGuid().ToString("N");
        Sessions[sk] = u.Uid;
        return new JsonObject { ["uid"] = u.Uid, ["userName"] = u.Name, ["sk"] = sk, ["ticket"] = u.Ticket };
    }

    static Version V(string s) => Version.TryParse(s.Contains('.') ? s : s + ".0", out var v) ? v : new Version(0, 0);

    static JsonObject AppStart(string version)
    {
        string b = Program.Base;
        return new JsonObject
        {
            ["updateState"] = V(version) < V(Program.MinVersion) ? 2 : V(version) < V(Program.NewestVersion) ? 1 : 0,
            // the client reads newVersion with (float), which LitJson allows only on a whole number
            ["newVersion"] = (int)J.D(Program.NewestVersion),
            ["marketUrl"] = "", ["downloadUrl"] = b + "download", ["evaluateUrl"] = "",
            ["ucUrl"] = b, ["payUrl"] = b, ["csUrl"] = b + "cs", ["noticeUrl"] = b + "notice",
            ["superSdkUser"] = b + "supersdk/user", ["superSdkPay"] = b + "supersdk/pay",
            ["servers"] = J.Arr(T.Srv["servers"].AsArray().Select(s => { var o = s.DeepClone(); o["url"] = b + "game/"; return o; })), // one game server answers for each
            ["ads"] = new JsonObject()
        };
    }
}
