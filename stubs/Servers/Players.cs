// Stand-in of the game server: players in memory, the request envelope, and the shared rules (grant, spend, exp, stats, energy).
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Servers;

// One player: S holds every section under the key the client's PlayerData.UpdateAll reads; keys starting with "_" stay on the server.
class P
{
    public JsonObject S = new();
    public JsonObject Info => (JsonObject)S["playerInfo"];
    public string Id => J.S(Info["id"]);
    public JsonArray L(string k) => (JsonArray)S[k];
    public IEnumerable<JsonObject> Of(string k) => L(k).OfType<JsonObject>();
    public JsonObject Find(string k, string id) => Of(k).FirstOrDefault(o => J.S(o["id"]) == id);
    public long this[string k] { get => J.L(Info[k]); set => Info[k] = value; }
    public JsonObject Snapshot() => (JsonObject)Pub(S);
    // a copy for the client, without the server's own "_" keys
    public static JsonNode Pub(JsonNode n)
    {
        var c = n?.DeepClone();
        void Strip(JsonNode x)
        {
            if (x is JsonObject o) { foreach (var k in o.Select(kv => kv.Key).Where(k => k.StartsWith('_')).ToList()) o.Remove(k); foreach (var kv in o) Strip(kv.Value); }
            else if (x is JsonArray a) foreach (var e in a) Strip(e);
        }
        Strip(c);
        return c;
    }
}

// One request: the player, the command, and the reply data built from what the action changed.
class Ctx
{
    public P p;
    public JsonObject cmd, r = new();
    public string Msg;
    readonly List<(string key, JsonObject o)> m_up = new();
    readonly HashSet<string> m_whole = new();
    public string C(string k) => J.S(cmd?[k]);
    public int CI(string k) => J.I(cmd?[k]);
    // an updated list entry goes out under its update key ("updatedFighters", ...); a section under its own key
    public void Up(string key, JsonObject o) { if (!m_up.Any(u => u.key == key && ReferenceEquals(u.o, o))) m_up.Add((key, o)); }
    public void Whole(string section) => m_whole.Add(section);
    public void Del(string key, string listKey, JsonObject o)
    {
        p.L(listKey).Remove(o);
        m_up.RemoveAll(u => ReferenceEquals(u.o, o));
        Add(key, P.Pub(o)); // the whole entry: some clients (fragments) parse more than its id
    }
    public void Add(string key, JsonNode n) => ((JsonArray)(r[key] ??= new JsonArray())).Add(n);
    public JsonObject Finish()
    {
        foreach (var (key, o) in m_up) Add(key, P.Pub(o));
        foreach (var s in m_whole) r[s] = P.Pub(p.S[s]);
        return r;
    }
}

static partial class Game
{
    public static readonly Dictionary<string, P> Players = new();
    static readonly Dictionary<string, Func<Ctx, int>> Actions = typeof(Game).GetMethods(BindingFlags.Static | BindingFlags.NonPublic)
        .Where(m => m.ReturnType == typeof(int) && m.GetParameters() is var ps && ps.Length == 1 && ps[0].ParameterType == typeof(Ctx))
        .ToDictionary(m => m.Name, m => (Func<Ctx, int>)m.CreateDelegate(typeof(Func<Ctx, int>)));

    public static readonly JsonSerializerOptions Opt = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static string Handle(string action, string body)
    {
        var req = JsonNode.Parse(body == "" ? "{}" : body);
        var h = req["header"];
        var c = new Ctx { cmd = req["command"] as JsonObject };
        int err;
        if (!Actions.TryGetValue(action, out var f)) (err, c.Msg) = (9001, "unknown action " + action);
        else if (!Platform.Sessions.TryGetValue(J.S(h?["sk"]), out long uid)) (err, c.Msg) = (5001, "登录已失效，请重新登录");
        else if (action == "getPlayerByUserCenterId" || action == "createPlayer")
            err = c.C("userCenterId") != uid.ToString() ? 5001 : f(c);
        else if (!Players.TryGetValue(J.S(h["playerId"]), out c.p) || J.S(c.p.Info["userCenterId"]) != uid.ToString()) (err, c.Msg) = (5001, "登录已失效，请重新登录");
        else
        {
            Refresh(c);
            err = f(c);
        }
        var o = new JsonObject { ["error"] = err, ["timestamp"] = J.Now };
        if (c.Msg != null) o["errorMsg"] = c.Msg;
        if (err == 0) o["data"] = c.p == null ? c.r : c.Finish();
        return o.ToJsonString(Opt);
    }

    static string NewId() => Guid.NewGuid().ToString("N")[..12];
    static JsonObject Lvl(P p) => (JsonObject)T.A("player_level_exp")[(int)p["level"] - 1];

    // --- player creation ---
    static P NewPlayer(string uc, string nick, string fighterKey)
    {
        var p = new P();
        long now = J.Now;
        p.S["playerInfo"] = new JsonObject
        {
            ["id"] = NewId(), ["userCenterId"] = uc, ["nickName"] = nick, ["coins"] = T.Cfg("init_coins"), ["cash"] = T.Cfg("init_cash"),
            ["level"] = 1, ["exp"] = 0, ["vip"] = 0, ["momentum"] = 0, ["lineupSlotCount"] = 0, ["wingPositionUnlockCount"] = 0,
            ["wingPositionActiveCount"] = 0, ["lastLevelDataKey"] = J.S(T.A("level_data")[0]["id"]), ["pvpDailyCount"] = 0, ["pvpScore"] = 0,
            ["pveEnergy"] = 0, ["maxPveEnergy"] = T.Cfg("max_pve_energy"), ["pveEnergyFullTime"] = now,
            ["pvpEnergy"] = 0, ["maxPvpEnergy"] = T.Cfg("max_pvp_energy"), ["pvpEnergyFullTime"] = now,
            ["firstPayState"] = 0, ["nextVipLevelCoinsNeeded"] = 0, ["nextMultiAttackTime"] = 0, ["pvpUpdatedAt"] = 0,
            ["nextPvpScoreGetTime"] = 0, ["clientFlag"] = 0, ["_vipCoins"] = 0
        };
        p["pveEnergy"] = p["maxPveEnergy"];
        p["pvpEnergy"] = p["maxPvpEnergy"];
        foreach (var k in new[] { "playerFighters", "playerFighterMaterials", "playerMissiles", "playerEquipments", "playerItems", "playerMails",
            "playerLevelDatas", "playerChapterDatas", "fragmentSelfList", "playerGallery" }) p.S[k] = new JsonArray();
        p.S["playerLineupSlots"] = J.Arr(Enumerable.Range(0, 8).Select(i => new JsonObject
        {
            ["id"] = NewId(), ["slotIndex"] = i, ["fighterId"] = "", ["missile1Id"] = "", ["missile2Id"] = "", ["missile3Id"] = "", ["cannonId"] = "", ["coatId"] = "", ["armorId"] = ""
        }));
        p.S["playerWingPosition"] = new JsonObject { ["id"] = NewId(), ["fighterIdList"] = J.Arr(T.Rows("wing_position_data").Select(_ => (JsonNode)"")) };
        p.S["playerResearchs"] = J.Arr(T.Rows("research_center_type").Select(r => new JsonObject { ["id"] = NewId(), ["researchKey"] = J.S(r["id"]), ["level"] = 0, ["exp"] = 0 }));
        p.S["playerStoreFighter"] = new JsonObject { ["id"] = NewId(), ["dailyCount0"] = J.I(T.A("store_fighter_data").FirstOrDefault()?["daily_free_num_limit"]), ["nextDailyCountResetTime0"] = J.Midnight, ["nextStartTime0"] = 0, ["nextStartTime1"] = 0, ["nextStartTime2"] = 0 };
        p.S["storeItemBuys"] = Store("item");
        p.S["storeGiftPackageBuys"] = Store("gift_package");
        p.S["activity"] = new JsonObject
        {
            ["signCount"] = 0, ["loginCount"] = 1, ["playerDailyTimes"] = new JsonObject(), ["userRegisterAwardStatus"] = 0, ["levelUpAwardStatus"] = 0,
            ["nextPveEnergyGetTime"] = NextSupply(), ["_loginDay"] = now,
            ["actUserRegisterBonusData"] = T.Srv["actUserRegisterBonusData"].DeepClone(), ["actLevelUpBonusData"] = T.Srv["actLevelUpBonusData"].DeepClone(),
            ["actSignInBonusData"] = T.Srv["actSignInBonusData"].DeepClone()
        };
        p.S["playerDailyTask"] = NewDailyTask();
        p.S["playerAchievements"] = string.Join(",", T.Rows("achievement_type").Select(r => J.I(r["type"])).Distinct().Select(_ => "0").DefaultIfEmpty("0"));
        p.S["playerPveRanking"] = new JsonObject { ["myRank"] = 0, ["score"] = 0, ["nextUpdateTime"] = 0 };
        var m = T.Srv["welcomeMail"];
        if (m != null) Mail(p, 1, J.S(m["message"]), J.S(m["content"]));
        if ((m = T.Srv["welcomeSystemMail"]) != null) Mail(p, 0, J.S(m["message"]), J.S(m["content"]));
        var c = new Ctx { p = p };
        UnlockLevel(c, J.S(p.Info["lastLevelDataKey"]));
        LevelChanged(c);
        AddVipCoins(c, 0);
        var f = NewFighter(c, fighterKey);
        PutInSlot(c, (JsonObject)p.L("playerLineupSlots")[0], f);
        return p;
    }

    static JsonArray Store(string type) => J.Arr(T.Rows("item_type").Where(r => J.L(r["gold"]) > 0 && T.TypeName(J.S(r["id"])) == type)
        .Select((r, i) => new JsonObject
        {
            ["typeKey"] = J.S(r["id"]), ["coins"] = J.I(r["gold"]), ["originalCoins"] = J.I(r["gold"]), ["dailyBuy"] = 0, ["totalBuy"] = 0, ["sortIndex"] = i
        }));

    static JsonObject NewDailyTask() => new()
    {
        ["score"] = 0, ["nextUpdateTime"] = J.Midnight,
        ["processList"] = J.Arr(T.Rows("daily_task_type").Select(_ => (JsonNode)0)), ["statusList"] = J.Arr(T.Rows("daily_task_type").Select(_ => (JsonNode)0)),
        ["awardStatusList"] = J.Arr(T.Rows("daily_task_award").Select(_ => (JsonNode)0))
    };

    // --- per-request upkeep: energy regained over time, daily counters ---
    static void Refresh(Ctx c)
    {
        Regen(c.p, "pveEnergy");
        Regen(c.p, "pvpEnergy");
        var a = (JsonObject)c.p.S["activity"];
        if (!J.SameDay(J.L(a["_loginDay"])))
        {
            a["_loginDay"] = J.Now;
            a["loginCount"] = J.I(a["loginCount"]) + 1;
            a["playerDailyTimes"] = new JsonObject();
            c.Whole("activity");
        }
        if (J.L(a["nextPveEnergyGetTime"]) != NextSupply()) { a["nextPveEnergyGetTime"] = NextSupply(); c.Whole("activity"); }
        if (J.L(c.p.S["playerDailyTask"]["nextUpdateTime"]) < J.Now) { c.p.S["playerDailyTask"] = NewDailyTask(); c.Whole("playerDailyTask"); }
    }

    // energy k: current value and the time it is full again (cur = max - ceil((fullTime - now) / step))
    static long Max(P p, string k) => p["max" + char.ToUpper(k[0]) + k[1..]];
    static long Step(string k) => T.Cfg(k == "pveEnergy" ? "energy_restore_time" : "stamina_restore_time") * 1000;
    static void Regen(P p, string k)
    {
        long now = J.Now, max = Max(p, k), full = p[k + "FullTime"], step = Step(k);
        if (p[k] >= max) return;
        p[k] = now >= full ? max : Math.Max(p[k], max - (full - now + step - 1) / step);
    }

    static void AddEnergy(Ctx c, string k, long n)
    {
        long max = Max(c.p, k), v = Math.Max(0, c.p[k] + n);
        c.p[k] = v;
        c.p[k + "FullTime"] = v >= max ? J.Now : J.Now + (max - v) * Step(k);
        Info(c);
    }

    static void Info(Ctx c) => c.Whole("playerInfo");

    // --- money ---
    static int Spend(Ctx c, string what, long n) // what: coins | cash
    {
        if (c.p[what] < n) return what == "coins" ? 2006 : 2010;
        c.p[what] -= n;
        Info(c);
        return 0;
    }

    // --- grant anything named by a type key (type number from type_data) ---
    static JsonObject Grant(Ctx c, string key, int n)
    {
        var p = c.p;
        switch (T.TypeName(key))
        {
            case "gold": p["coins"] += n; Info(c); break;
            case "money": p["cash"] += n; Info(c); break;
            case "pvp_point": p["pvpScore"] += n; Info(c); break;
            case "gold_vip": AddVipCoins(c, n); break;
            case "fighter": for (int i = 0; i < n; i++) NewFighter(c, key); break;
            case "missile": for (int i = 0; i < n; i++) NewMissile(c, key, 0); break;
            case "equipment_cannon": case "equipment_coat": case "equipment_armor": for (int i = 0; i < n; i++) NewEquipment(c, key); break;
            case "fighter_material": Stack(c, "playerFighterMaterials", "updatedFighterMaterials", "fighterMaterialKey", key, n); break;
            case "missile_fragment": case "equipment_armor_fragment": Fragment(c, key, n); break;
            default: AddItem(c, key, n); break;
        }
        return new JsonObject { ["typeKey"] = key, ["count"] = n };
    }

    static JsonObject Stack(Ctx c, string list, string upKey, string keyName, string key, int n)
    {
        var o = c.p.Of(list).FirstOrDefault(x => J.S(x[keyName]) == key);
        if (o == null) c.p.L(list).Add(o = new JsonObject { ["id"] = NewId(), [keyName] = key, ["count"] = 0 });
        o["count"] = J.I(o["count"]) + n;
        c.Up(upKey, o);
        if (J.I(o["count"]) <= 0) c.p.L(list).Remove(o);
        return o;
    }

    static JsonObject AddItem(Ctx c, string key, int n)
    {
        var o = c.p.Of("playerItems").FirstOrDefault(x => J.S(x["itemKey"]) == key);
        if (o == null) c.p.L("playerItems").Add(o = new JsonObject { ["id"] = NewId(), ["itemKey"] = key, ["count"] = 0, ["totalBuy"] = 0, ["dailyBuy"] = 0, ["nextDailyBuyResetTime"] = J.Midnight });
        o["count"] = J.I(o["count"]) + n;
        c.Up("updatedItems", o);
        return o;
    }

    static int ItemCount(P p, string key) => J.I(p.Of("playerItems").FirstOrDefault(x => J.S(x["itemKey"]) == key)?["count"]);

    static void Fragment(Ctx c, string key, int n)
    {
        var o = c.p.Of("fragmentSelfList").FirstOrDefault(x => J.S(x["typeId"]) == key);
        if (o == null) c.p.L("fragmentSelfList").Add(o = new JsonObject { ["id"] = NewId(), ["typeId"] = key, ["num"] = 0 });
        o["num"] = J.I(o["num"]) + n;
        if (J.I(o["num"]) > 0) c.Up("updateFragmentSelfList", o);
        else c.Del("delFragmentSelfList", "fragmentSelfList", o);
    }

    static void AddVipCoins(Ctx c, long n)
    {
        var p = c.p;
        p["_vipCoins"] += n;
        var vips = T.Rows("vip_data").ToList();
        while (p["vip"] + 1 < vips.Count && p["_vipCoins"] >= J.L(vips[(int)p["vip"] + 1]["recharge_gold"])) p["vip"]++;
        p["nextVipLevelCoinsNeeded"] = p["vip"] + 1 < vips.Count ? J.L(vips[(int)p["vip"] + 1]["recharge_gold"]) - p["_vipCoins"] : 0;
        Info(c);
    }

    // --- fighters, missiles, equipment ---
    static JsonObject NewFighter(Ctx c, string key)
    {
        var t = T.Row("fighter_type", key);
        string innate = J.S(t["id_innate_missile"]);
        var f = new JsonObject
        {
            ["id"] = NewId(), ["fighterKey"] = key, ["lineupSlotId"] = "", ["wingPositionIndex"] = -1,
            ["innateMissileId"] = innate == "" || innate == "-1" ? "" : J.S(NewMissile(c, innate, 1)["id"]),
            ["level"] = 1, ["exp"] = 0, ["expInCurrentLevel"] = 0, ["potentialCount"] = 0, ["advanceTime"] = 0, ["refitTime"] = 0,
            ["previewAttack"] = 0, ["previewDefence"] = 0, ["previewHp"] = 0, ["previewEnergy"] = 0,
            ["refitAttack"] = 0, ["refitDefence"] = 0, ["refitHp"] = 0, ["refitEnergy"] = 0, ["partnershipList"] = new JsonArray()
        };
        Stats(f);
        c.p.L("playerFighters").Add(f);
        c.Up("updatedFighters", f);
        Gallery(c, key);
        Partners(c);
        return f;
    }

    // the collection codex: per rating r (index r-2) the fighter keys' last digits (key = 10000 + r*1000 + n)
    static void Gallery(Ctx c, string key)
    {
        int k = int.Parse(key), r = (k - 10000) / 1000, n = k - 10000 - r * 1000;
        var g = c.p.L("playerGallery");
        if (r < 2) return;
        while (g.Count <= r - 2) g.Add(new JsonArray());
        var a = (JsonArray)g[r - 2];
        if (a.All(x => J.I(x) != n)) { a.Add(n); c.Whole("playerGallery"); }
    }

    static JsonObject NewMissile(Ctx c, string key, int innate)
    {
        var m = new JsonObject { ["id"] = NewId(), ["missileKey"] = key, ["lineupSlotId"] = "", ["level"] = 1, ["exp"] = MissileLevelExp(key, 0), ["expInCurrentLevel"] = 0, ["isInnateMissile"] = innate };
        c.p.L("playerMissiles").Add(m);
        c.Up("updatedMissiles", m);
        return m;
    }

    // exp of missile_level_exp row i: what level i takes to reach level i + 1, so a new level 1 missile has row 0's worth
    static int MissileLevelExp(string key, int i) => J.I(T.A("missile_level_exp")[i]["rating_" + J.I(T.Row("missile_type", key)["rating"]) + "_exp"]);

    static JsonObject NewEquipment(Ctx c, string key)
    {
        var e = new JsonObject { ["id"] = NewId(), ["equipmentKey"] = key, ["lineupSlotId"] = "", ["level"] = 1, ["alIncreasePercent"] = 0, ["mgIncreasePercent"] = 0, ["tiIncreasePercent"] = 0 };
        c.p.L("playerEquipments").Add(e);
        c.Up("updatedEquipments", e);
        return e;
    }

    // base + growth*(level-1)/10 + refit + growth*12*advance/10 + unlocked abilities, as Fighter.ComputeFighterBaseAttributes
    static void Stats(JsonObject f)
    {
        var t = T.Row("fighter_type", J.S(f["fighterKey"]));
        int lv = J.I(f["level"]), adv = J.I(f["advanceTime"]);
        var v = new[] { "attack", "defence", "hp", "energy" }.Select(s => J.I(t["base_" + s]) + J.I(t["growth_" + s]) * (lv - 1) / 10
            + J.I(f["refit" + char.ToUpper(s[0]) + s[1..]]) + J.I(t["growth_" + s]) * 12 * adv / 10).ToArray();
        var ab = J.S(t["ability"]);
        if (ab != "" && ab != "-1")
            foreach (var (id, i) in ab.Split(',').Select((id, i) => (id, i)).Where(x => x.i <= adv - 2))
                foreach (var (ty, val) in J.Pairs(J.S(T.Row("fighter_ability_type", id)?["effect_list"])).Select(e => (int.Parse(e.Item1), e.Item2)))
                    if (ty <= 3) v[ty == 0 ? 2 : ty == 1 ? 0 : ty == 2 ? 1 : 3] += val;
        (f["attack"], f["defence"], f["hp"], f["energy"]) = (v[0], v[1], v[2], v[3]);
    }

    static long FighterNeedExp(JsonObject f)
    {
        var rows = T.A("fighter_level_exp_mul");
        int lv = J.I(f["level"]);
        return lv >= rows.Count ? long.MaxValue : (long)(J.L(T.Row("fighter_type", J.S(f["fighterKey"]))["base_exp"]) * J.D(rows[lv]["exp_mul"]));
    }

    static void AddFighterExp(Ctx c, JsonObject f, long n)
    {
        f["exp"] = J.L(f["exp"]) + n;
        long cur = J.L(f["expInCurrentLevel"]) + n, need;
        while ((need = FighterNeedExp(f)) <= cur) { cur -= need; f["level"] = J.I(f["level"]) + 1; }
        f["expInCurrentLevel"] = cur;
        Stats(f);
        c.Up("updatedFighters", f);
    }

    // partnershipList[i] = 1 when partnership i of the fighter's type is met: type 0 all partner fighters in lineup or wing,
    // type 1 the named missile in the fighter's slot, type 2 the named equipment in the fighter's slot
    static void Partners(Ctx c)
    {
        var p = c.p;
        var used = p.Of("playerFighters").Where(f => J.S(f["lineupSlotId"]) != "" || J.I(f["wingPositionIndex"]) >= 0).Select(f => J.S(f["fighterKey"])).ToHashSet();
        foreach (var f in p.Of("playerFighters"))
        {
            var ids = J.S(T.Row("fighter_type", J.S(f["fighterKey"]))?["id_partnership_list"]);
            var slot = p.Find("playerLineupSlots", J.S(f["lineupSlotId"]));
            var list = J.Arr((ids == "" || ids == "-1" ? [] : ids.Split(',')).Select(id =>
            {
                var pd = T.Row("partnership_data", id);
                var keys = J.S(pd?["list"]).Split(',');
                int ty = J.I(pd?["type"]);
                bool on = (J.S(f["lineupSlotId"]) != "" || J.I(f["wingPositionIndex"]) >= 0) && (ty == 0 ? keys.All(used.Contains)
                    : slot != null && (ty == 1 ? new[] { "missile1Id", "missile2Id", "missile3Id" }.Any(s => J.S(p.Find("playerMissiles", J.S(slot[s]))?["missileKey"]) == keys[0])
                    : new[] { "cannonId", "coatId", "armorId" }.Any(s => J.S(p.Find("playerEquipments", J.S(slot[s]))?["equipmentKey"]) == keys[0])));
                return (JsonNode)(on ? 1 : 0);
            }));
            if (list.ToJsonString() != f["partnershipList"]?.ToJsonString()) { f["partnershipList"] = list; c.Up("updatedFighters", f); }
        }
    }

    static void PutInSlot(Ctx c, JsonObject slot, JsonObject f)
    {
        var old = c.p.Find("playerFighters", J.S(slot["fighterId"]));
        if (old != null) { old["lineupSlotId"] = ""; c.Up("updatedFighters", old); SetMissile(c, slot, "missile1Id", ""); }
        slot["fighterId"] = f == null ? "" : J.S(f["id"]);
        if (f != null) { f["lineupSlotId"] = J.S(slot["id"]); c.Up("updatedFighters", f); SetMissile(c, slot, "missile1Id", J.S(f["innateMissileId"])); }
        c.Up("updatedLineupSlots", slot);
        Partners(c);
    }

    // puts a missile or equipment (by id, "" = none) into a slot field, freeing the one there
    static void SetMissile(Ctx c, JsonObject slot, string field, string id)
    {
        string list = field.StartsWith("missile") ? "playerMissiles" : "playerEquipments", up = list == "playerMissiles" ? "updatedMissiles" : "updatedEquipments";
        var old = c.p.Find(list, J.S(slot[field]));
        if (old != null) { old["lineupSlotId"] = ""; c.Up(up, old); }
        var n = c.p.Find(list, id);
        if (n != null)
        {
            var from = c.p.Find("playerLineupSlots", J.S(n["lineupSlotId"]));
            if (from != null) foreach (var kv in from.Where(kv => J.S(kv.Value) == id).ToList()) { from[kv.Key] = ""; c.Up("updatedLineupSlots", from); }
            n["lineupSlotId"] = J.S(slot["id"]);
            c.Up(up, n);
        }
        slot[field] = n == null ? "" : id;
        c.Up("updatedLineupSlots", slot);
    }

    // --- player exp and level ---
    static void AddPlayerExp(Ctx c, long n)
    {
        var p = c.p;
        p["exp"] += n;
        var rows = T.A("player_level_exp");
        while (p["level"] < rows.Count && p["exp"] >= J.L(rows[(int)p["level"]]["exp"]))
        {
            p["level"]++;
            var award = J.Pairs(J.S(Lvl(p)["level_award"])).ToList(); // coins first, PvP energy second (as MessageUnlock shows them)
            if (award.Count > 0) p["coins"] += award[0].Item2;
            if (award.Count > 1) AddEnergy(c, "pvpEnergy", award[1].Item2);
            LevelChanged(c);
        }
        Achievements(c);
        Info(c);
    }

    // type 0 of achievement_type: the levels whose player level and exp in it (param % 10000: level * 100 + exp, as the client reads it) are reached;
    // momentum: the bonus_total of each type's level reached
    static void Achievements(Ctx c)
    {
        var p = c.p;
        var rows = T.Rows("achievement_type").ToList();
        var got = J.S(p.S["playerAchievements"]).Split(',').Select(int.Parse).ToArray();
        long mine = p["level"] * 100 + Math.Min(99, p["exp"] - J.L(Lvl(p)["exp"]));
        got[0] = rows.Count(r => J.I(r["type"]) == 0 && J.I(r["param"]) % 10000 <= mine);
        p.S["playerAchievements"] = string.Join(",", got);
        p["momentum"] = rows.Where(r => J.I(r["level"]) == got[J.I(r["type"])]).Sum(r => J.L(r["bonus_total"]));
        c.Whole("playerAchievements");
    }

    static void LevelChanged(Ctx c)
    {
        var p = c.p;
        p["lineupSlotCount"] = J.L(T.Rows("player_level_fighters").LastOrDefault(r => J.L(r["level"]) <= p["level"])?["fighters"] ?? 1);
        p["wingPositionUnlockCount"] = T.Rows("wing_position_data").Count(r => J.L(r["level"]) <= p["level"]);
        Info(c);
    }

    // --- campaign progress ---
    static void UnlockLevel(Ctx c, string levelKey)
    {
        var lv = T.Row("level_data", levelKey);
        string ch = J.S(lv["id_chapter"]);
        if (c.p.Of("playerChapterDatas").All(x => J.S(x["chapterKey"]) != ch))
        {
            var cd = new JsonObject
            {
                ["id"] = NewId(), ["chapterKey"] = ch, ["currentChapterStarCount"] = 0,
                ["chapterStarCountMax"] = 3 * T.Rows("level_data").Count(r => J.S(r["id_chapter"]) == ch), ["energyRewardState"] = 0
            };
            c.p.L("playerChapterDatas").Add(cd);
            c.Up("updatedChapterDatas", cd);
        }
        var ld = new JsonObject { ["id"] = NewId(), ["levelKey"] = levelKey, ["dailyAttackCount"] = 0, ["starCount"] = 0, ["updatedAt"] = J.Now };
        c.p.L("playerLevelDatas").Add(ld);
        c.Up("updatedLevelDatas", ld);
        c.p.Info["lastLevelDataKey"] = levelKey;
        Info(c);
    }

    static JsonObject LevelData(Ctx c, string levelKey)
    {
        var ld = c.p.Of("playerLevelDatas").FirstOrDefault(x => J.S(x["levelKey"]) == levelKey);
        if (ld != null && !J.SameDay(J.L(ld["updatedAt"]))) { ld["dailyAttackCount"] = 0; ld["updatedAt"] = J.Now; c.Up("updatedLevelDatas", ld); }
        return ld;
    }
}
