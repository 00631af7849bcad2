// Stand-in of the SuperSDK pay server: the native SDK's notice of a paid order credits the game player its app data names, server to server.
using System.Text.Json.Nodes;

namespace Servers;

static partial class Game
{
    public static bool Paid; // orders stay unpaid unless a test's own call sets this
    // code 0 when the order is a pay item at its price for a player whose user's session the app data carries; then coins, VIP coins, first pay
    public static string SuperSdkPay(Dictionary<string, string> f)
    {
        string V(string k) => f.GetValueOrDefault(k, "");
        var app = JsonNode.Parse(V("app_data").StartsWith('{') ? V("app_data") : "{}");
        var item = T.Rows("recharge_data").FirstOrDefault(r => J.S(r["product_id"]) == V("product_id") && J.S(r["coins"]) == V("product_count") && J.S(r["price"]) == V("order_amount"));
        var p = Players.Values.FirstOrDefault(x => x.Id == V("role_id") && J.S(x.Info["userCenterId"]) == V("game_uid"));
        bool ok = Paid && item != null && p != null && Platform.Sessions.TryGetValue(J.S(app["sk"]), out long uid) && uid.ToString() == V("game_uid") && J.S(app["uid"]) == V("game_uid");
        if (ok)
        {
            p["coins"] += J.L(item["coins"]);
            AddVipCoins(new Ctx { p = p }, J.L(item["coins"]));
            if (p["firstPayState"] == 0) p["firstPayState"] = 1;
        }
        return new JsonObject { ["code"] = ok ? 0 : 1, ["message"] = ok ? "" : "订单无效" }.ToJsonString(Opt);
    }
}
