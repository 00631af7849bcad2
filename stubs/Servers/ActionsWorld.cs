// Stand-in of the game server: actions on state shared by all players (arena, blood war, world boss, fragment raids, oil fields).
using System.Text.Json.Nodes;

namespace Servers;

static partial class Game
{
    static string NpcName(int seed)
    {
        var n = T.A("player_names");
        if (n.Count == 0) return "NPC" + seed;
        var r = new Random(seed);
        return J.S(n[r.Next(n.Count)]["name_first"]) + J.S(n[r.Next(n.Count)]["name_mid"]) + J.S(n[r.Next(n.Count)]["name_last"]);
    }

    // a raid or duel: pvp energy, exp and cash, daily-task mark
    static int Fight(Ctx c, out JsonObject res, int task, JsonObject side)
    {
        res = null;
        if (c.p.Of("playerLineupSlots").All(s => J.S(s["fighterId"]) == "")) return 2042;
        if (c.p["pvpEnergy"] < T.Cfg("pvp_energy_cost_per_battle")) return 2039;
        AddEnergy(c, "pvpEnergy", -T.Cfg("pvp_energy_cost_per_battle"));
        res = Duel(Side(c.p), side);
        bool win = J.I(res["result"]) > 0;
        long exp = win ? T.Cfg("pvp_win_exp") : 0, cash = win ? T.Cfg("pvp_win_cash") : 0;
        (res["playerExp"], res["cash"], res["fighterExp"]) = (exp, cash, exp);
        Gain(c, exp, cash);
        Mark(c, task);
        return 0;
    }

    // my side against a side by the game's own battle rules; a win earns 3 stars less one per fighter lost, at least 1
    static JsonObject Duel(JsonObject my, JsonObject side)
    {
        long seed = NewSeed();
        var b = RunBattle(seed, my, side);
        return new JsonObject { ["result"] = b.winSide != 0 ? 0 : Math.Max(1, 3 - b.lost), ["battleDamage"] = b.damage, ["battleSeed"] = seed };
    }

    static JsonObject Brief(P p) => new() { ["name"] = J.S(p.Info["nickName"]), ["level"] = p["level"], ["fighterKeys"] = LineupKeys(p) };

    // arena: ranks are NPCs ("npc:<rank>", lineup of a level_data row) until players take them
    static readonly List<string> Arena = new();
    // a defender is locked against other challengers for a while after a duel (error 2043)
    static readonly Dictionary<string, (string by, long until)> Locks = new();

    // rank r's NPC: npc_data rows by level, strongest at the top ranks; it fights with the lineup of its level_key
    static JsonObject Npc(int r) { var a = T.Rows("npc_data").OrderByDescending(x => J.I(x["level"])).ToList(); return a[(r - 1) * a.Count / (int)T.Cfg("pvp_npc_count")]; }
    static JsonObject NpcLevel(int r) => T.Row("level_data", J.S(Npc(r)["level_key"]));

    static JsonObject RankEntry(int rank)
    {
        string o = Arena[rank - 1];
        bool npc = o.StartsWith("npc:");
        int n = npc ? int.Parse(o[4..]) : 0;
        return new JsonObject
        {
            ["id"] = rank, ["playerId"] = o, ["isNpc"] = npc ? 1 : 0,
            ["playerData"] = npc ? new JsonObject
            {
                ["name"] = NpcName(n), ["level"] = J.I(Npc(n)["level"]), ["fighterKeys"] = J.Arr(J.S(Npc(n)["fighters"]).Split(',').Select(k => (JsonNode)k))
            } : Brief(Players[o])
        };
    }

    static int MyRank(P p)
    {
        if (Arena.Count == 0) for (int i = 1; i <= T.Cfg("pvp_npc_count"); i++) Arena.Add("npc:" + i);
        if (!Arena.Contains(p.Id)) Arena.Add(p.Id);
        return Arena.IndexOf(p.Id) + 1;
    }

    static void PvpState(Ctx c)
    {
        var p = c.p;
        int me = MyRank(p);
        if (!J.SameDay(p["pvpUpdatedAt"])) p["pvpDailyCount"] = 0;
        var st = (JsonObject)(p.S["playerPvpStoreState"] ??= new JsonObject { ["maxRank"] = me, ["dailyBuyCount"] = "", ["totalBuyCount"] = "", ["_day"] = 0 });
        int n = T.A("store_pvp_data").Count;
        if (!J.SameDay(J.L(st["_day"]))) { st["dailyBuyCount"] = string.Join(",", Enumerable.Repeat("0", n)); st["_day"] = J.Now; }
        if (J.S(st["totalBuyCount"]) == "") st["totalBuyCount"] = string.Join(",", Enumerable.Repeat("0", n));
        st["maxRank"] = Math.Min(J.I(st["maxRank"]), me);
        long iv = T.Cfg("pvp_score_interval") * 1000, due = p["nextPvpScoreGetTime"];
        if (due <= J.Now) // the rank's point award, once per whole interval passed
        {
            long k = due > 0 ? (J.Now - due) / iv + 1 : 0;
            p["pvpScore"] += k * J.L(T.Rows("pvp_point_award_data").FirstOrDefault(r => J.I(r["start_rank"]) <= me && me <= J.I(r["end_rank"]))?["point_award"]);
            p["nextPvpScoreGetTime"] = due > 0 ? due + k * iv : J.Now + iv;
        }
        p.S["playerPvpState"] = new JsonObject
        {
            ["id"] = p.Id, ["currentRank"] = me,
            ["topPvpRank"] = J.Arr(Enumerable.Range(Math.Max(1, me - 5), Math.Min(5, me - 1)).Select(r => (JsonNode)RankEntry(r))),
            ["bottomPvpRank"] = J.Arr(Enumerable.Range(me + 1, Math.Max(0, Math.Min(2, Arena.Count - me))).Select(r => (JsonNode)RankEntry(r)))
        };
        p.S["pvpRankingTopTen"] = J.Arr(Enumerable.Range(1, Math.Min(10, Arena.Count)).Select(r => (JsonNode)RankEntry(r)));
        foreach (var k in new[] { "playerPvpState", "pvpRankingTopTen", "playerPvpStoreState" }) c.Whole(k);
        Info(c);
    }

    static int getPvpInfo(Ctx c) { PvpState(c); return 0; }

    static int getPvpPlayerDataAndResult(Ctx c)
    {
        var p = c.p;
        int me = MyRank(p), d = c.CI("defenderRank");
        PvpState(c);
        if (d < Math.Max(1, me - 5) || d > Math.Min(Arena.Count, me + 2) || d == me) return Bad(c, "cannot attack this rank");
        if (p["pvpDailyCount"] >= J.L(T.A("vip_data")[(int)p["vip"]]["pvp_num"])) return Bad(c, "no arena fights left today");
        string o = Arena[d - 1];
        if (p["pvpEnergy"] < T.Cfg("pvp_energy_cost_per_battle")) return 2039;
        if (Locks.TryGetValue(o, out var l) && l.by != p.Id && l.until > J.Now) return 2043;
        bool npc = o.StartsWith("npc:");
        var side = npc ? new JsonObject { ["level"] = NpcLevel(int.Parse(o[4..])).DeepClone() } : new JsonObject { ["player"] = Public(Players[o]) };
        int err = Fight(c, out var res, 4, side);
        if (err != 0) return err;
        Locks[o] = (p.Id, J.Now + T.Cfg("pvp_defender_lock") * 1000);
        if (npc) c.r["npcLevelKey"] = J.S(side["level"]["id"]);
        else c.r["enemyPlayer"] = side["player"].DeepClone();
        p["pvpDailyCount"]++;
        p["pvpUpdatedAt"] = J.Now;
        if (J.I(res["result"]) > 0)
        {
            p["pvpScore"] += T.Cfg("pvp_win_point");
            if (d < me) (Arena[d - 1], Arena[me - 1]) = (Arena[me - 1], Arena[d - 1]);
        }
        c.r["result"] = res;
        PvpState(c);
        return 0;
    }

    static JsonObject Public(P o)
    {
        var r = new JsonObject();
        foreach (var k in new[] { "playerInfo", "playerFighters", "playerMissiles", "playerEquipments", "playerLineupSlots", "playerWingPosition", "playerResearchs", "playerAchievements" })
            r[k] = P.Pub(o.S[k]);
        return r;
    }

    static int buyPvpItem(Ctx c)
    {
        PvpState(c);
        var rows = T.Rows("store_pvp_data").ToList();
        int i = rows.FindIndex(r => J.S(r["id"]) == c.C("itemId"));
        if (i < 0) return Bad(c, "no such item");
        var (row, st) = (rows[i], (JsonObject)c.p.S["playerPvpStoreState"]);
        var daily = J.S(st["dailyBuyCount"]).Split(',').Select(int.Parse).ToArray();
        var total = J.S(st["totalBuyCount"]).Split(',').Select(int.Parse).ToArray();
        if (J.I(st["maxRank"]) > J.I(row["rank_limit"]) && J.I(row["rank_limit"]) > 0) return 2047;
        if (J.I(row["daily_limit"]) >= 0 && daily[i] >= J.I(row["daily_limit"]) || J.I(row["total_limit"]) >= 0 && total[i] >= J.I(row["total_limit"])) return Bad(c, "limit reached");
        if (c.p["pvpScore"] < J.L(row["point_needed"])) return Bad(c, "not enough pvp points");
        c.p["pvpScore"] -= J.L(row["point_needed"]);
        daily[i]++; total[i]++;
        (st["dailyBuyCount"], st["totalBuyCount"]) = (string.Join(",", daily), string.Join(",", total));
        Grant(c, J.S(row["id_prize"]), J.I(row["prize_num"]));
        return 0;
    }

    static int usePvpEnergyItem(Ctx c) => UseEnergyItem(c, "pvpEnergy");

    // the badge gives back param arena fights once today's fights are used up
    static int usePvpBadge(Ctx c)
    {
        if (!J.SameDay(c.p["pvpUpdatedAt"])) c.p["pvpDailyCount"] = 0;
        if (c.p["pvpDailyCount"] < J.L(T.A("vip_data")[(int)c.p["vip"]]["pvp_num"])) return 2050;
        if (ItemCount(c.p, "210028") < 1) return Bad(c, "no pvp badge");
        AddItem(c, "210028", -1);
        c.p["pvpDailyCount"] = Math.Max(0, c.p["pvpDailyCount"] - J.L(T.Row("item_type", "210028")["param"]));
        Info(c);
        return 0;
    }

    // blood war: a run of levels against blood_war_enemy_data; rewards every 5 levels, attribute upgrades every 3
    static JsonObject Bw(Ctx c)
    {
        var p = c.p;
        var b = (JsonObject)(p.S["playerBloodWarState"] ??= new JsonObject
        {
            ["id"] = NewId(), ["type"] = 5, ["typeLast"] = 0, ["scoreMaxToday"] = 0, ["scoreMaxLastDay"] = 0, ["scoreCurrent"] = 0, ["scoreUsed"] = 0,
            ["scoreRewardGroup"] = 0, ["scoreMaxRewardGroup"] = 0, ["battleLevelMax"] = 0, ["battleLevelCurrent"] = 1, ["rankingCurrent"] = 0,
            ["bloodWarStartFlag"] = 0, ["firstUpgradeFlag"] = 0, ["upgradeFlag"] = 0, ["rewardFlag"] = 0, ["battleTimes"] = 0, ["levelSkip"] = 0,
            ["nextBattleTimesResetTime"] = J.Midnight, ["attributeUpgradePercentList"] = new JsonArray(0, 0, 0, 0), ["attributeChooseList"] = new JsonArray(),
            ["enemyIdList"] = new JsonArray(), ["_groups"] = new JsonObject(), ["_daysRanked"] = 0
        });
        if (J.L(b["nextBattleTimesResetTime"]) <= J.Now)
        {
            var (t, s) = BwDay(b, true);
            int rank = BwRank(p, true);
            var bonus = T.Rows("blood_war_rank_bonus").FirstOrDefault(r => J.I(r["rank"]) >= rank);
            if (rank > 0) b["_daysRanked"] = J.I(b["_daysRanked"]) + 1;
            if (rank > 0 && bonus != null) { Mail(p, 1, "Blood War: rank " + rank + " yesterday", J.S(bonus["bonus_" + t + "_fighters"])); c.Whole("playerMails"); }
            (b["scoreMaxLastDay"], b["typeLast"], b["scoreMaxToday"], b["battleLevelMax"], b["battleTimes"], b["nextBattleTimesResetTime"]) = (s, t, 0, 0, 0, J.Midnight);
        }
        b["rankingCurrent"] = BwRank(p);
        c.Whole("playerBloodWarState");
        return b;
    }

    // a player's (type, best stars) of today while its reset time is ahead; of yesterday from the last-day fields, or from today's once the reset passed less than a day ago
    static (int, int) BwDay(JsonObject b, bool last)
    {
        long r = J.L(b["nextBattleTimesResetTime"]) - J.Now;
        return r > 0 ? (last ? (J.I(b["typeLast"]), J.I(b["scoreMaxLastDay"])) : (J.I(b["type"]), J.I(b["scoreMaxToday"])))
            : last && r > -86400000 ? (J.I(b["type"]), J.I(b["scoreMaxToday"])) : (0, 0);
    }
    static List<P> BwList(int type, bool last = false) => Players.Values.Where(p => p.S["playerBloodWarState"] is JsonObject b && BwDay(b, last) is var (t, s) && t == type && s > 0)
        .OrderByDescending(p => BwDay((JsonObject)p.S["playerBloodWarState"], last).Item2).Take(50).ToList();
    static int BwRank(P p, bool last = false) => BwList(BwDay((JsonObject)p.S["playerBloodWarState"], last).Item1, last).IndexOf(p) + 1;

    static void BwEnemies(JsonObject b)
    {
        var rows = T.Rows("blood_war_enemy_data").ToList();
        int ty = J.I(b["type"]);
        b["enemyIdList"] = J.Arr(Enumerable.Range(0, 3).Select(i => rows[Random.Shared.Next(rows.Count)]).Select((r, i) => (JsonNode)new JsonObject
        {
            ["id"] = J.S(r["id"]), ["enemyCount"] = Math.Max(1, ty - 2 + i), ["playerCount"] = ty, ["key"] = J.S(r["id"])
        }));
    }

    static int getPlayerBloodWarState(Ctx c) { Bw(c); return 0; }

    static int getBloodWarRanking(Ctx c)
    {
        var b = Bw(c);
        c.r["myLastRanking"] = BwRank(c.p, true);
        for (int t = 5; t <= 8; t++)
            c.r["bloodWarRanking" + t] = J.Arr(BwList(t).Select(p => (JsonNode)new JsonObject
            {
                ["id"] = NewId(), ["playerId"] = p.Id, ["nickName"] = J.S(p.Info["nickName"]), ["playerLevel"] = p["level"],
                ["level"] = J.I(p.S["playerBloodWarState"]["battleLevelMax"]), ["score"] = J.I(p.S["playerBloodWarState"]["scoreMaxToday"]), ["timesInRanking"] = J.I(p.S["playerBloodWarState"]["_daysRanked"]) + 1
            }));
        return 0;
    }

    static int startBloodWar(Ctx c)
    {
        var b = Bw(c);
        if (J.I(b["bloodWarStartFlag"]) == 1 || J.I(b["battleTimes"]) >= T.Cfg("blood_war_fight_num_limit")) return Bad(c, "no blood war runs left today");
        (b["battleTimes"], b["bloodWarStartFlag"], b["firstUpgradeFlag"], b["battleLevelCurrent"], b["scoreCurrent"], b["scoreUsed"], b["scoreRewardGroup"], b["levelSkip"]) =
            (J.I(b["battleTimes"]) + 1, 1, 1, 1, 0, 0, 0, J.I(b["battleLevelMax"]));
        b["type"] = (int)Math.Clamp(c.p["lineupSlotCount"], 5, 8);
        b["attributeUpgradePercentList"] = new JsonArray(0, 0, 0, 0);
        BwEnemies(b);
        return 0;
    }

    static int getBloodWarFirstAttributeUpgrade(Ctx c)
    {
        var b = Bw(c);
        int i = c.CI("index");
        if (J.I(b["firstUpgradeFlag"]) != 1 || i < 0 || i > 3) return Bad(c, "no upgrade offered");
        b["attributeUpgradePercentList"][i] = J.I(b["attributeUpgradePercentList"][i]) + Math.Max(1, J.I(b["scoreMaxLastDay"]) / (int)T.Cfg("blood_war_pre_buff_star_divisor"));
        b["firstUpgradeFlag"] = 0;
        return 0;
    }

    static int getBloodWarAttributeUpgrade(Ctx c)
    {
        var b = Bw(c);
        int i = c.CI("index");
        if (J.I(b["upgradeFlag"]) != 1) return Bad(c, "no upgrade offered");
        if (i >= 0 && i < b["attributeChooseList"].AsArray().Count)
        {
            int cost = Nth(T.CfgN("blood_war_buff_star_deduct_num"), i), a = J.I(b["attributeChooseList"][i]);
            if (J.I(b["scoreCurrent"]) - J.I(b["scoreUsed"]) < cost) return Bad(c, "not enough stars");
            b["scoreUsed"] = J.I(b["scoreUsed"]) + cost;
            b["attributeUpgradePercentList"][a] = J.I(b["attributeUpgradePercentList"][a]) + cost;
        }
        b["upgradeFlag"] = 0;
        return 0;
    }

    static int getBloodWarBattleResult(Ctx c)
    {
        var b = Bw(c);
        int i = c.CI("enemyIndex"), lvl = J.I(b["battleLevelCurrent"]), ty = J.I(b["type"]);
        var e = b["enemyIdList"].AsArray().ElementAtOrDefault(i);
        if (J.I(b["bloodWarStartFlag"]) != 1 || e == null || J.I(b["rewardFlag"]) == 1 || J.I(b["upgradeFlag"]) == 1) return Bad(c, "no fight now");
        // both sides as BloodWarChooseDifficultyScene builds them
        var res = Duel(new JsonObject { ["player"] = c.p.Snapshot(), ["count"] = J.I(e["playerCount"]), ["buffs"] = b["attributeUpgradePercentList"].DeepClone() },
            new JsonObject { ["bloodWar"] = new JsonArray(lvl, J.S(e["id"]), J.I(e["enemyCount"]), ty, lvl) });
        int stars = J.I(res["result"]);
        if (stars > 0)
        {
            int gain = stars * (i + 1);
            b["scoreCurrent"] = J.I(b["scoreCurrent"]) + gain;
            b["scoreRewardGroup"] = J.I(b["scoreRewardGroup"]) + gain;
            b["battleLevelCurrent"] = lvl + 1;
            b["battleLevelMax"] = Math.Max(J.I(b["battleLevelMax"]), lvl);
            b["scoreMaxToday"] = Math.Max(J.I(b["scoreMaxToday"]), J.I(b["scoreCurrent"]));
            if (lvl % 5 == 0) { b["rewardFlag"] = 1; b["scoreMaxRewardGroup"] = J.I(b["_groups"][lvl.ToString()] ?? 0); }
            if (lvl % 3 == 0) { b["upgradeFlag"] = 1; b["attributeChooseList"] = J.Arr(Enumerable.Range(0, 3).Select(_ => (JsonNode)Random.Shared.Next(4))); }
            BwEnemies(b);
        }
        else b["bloodWarStartFlag"] = 0;
        b["rankingCurrent"] = BwRank(c.p);
        c.r["result"] = res;
        Mark(c, 5);
        return 0;
    }

    // the group's award as BloodWarGetAwardScene lists it: stars times star_money, then each milestone (5/15/30/45 stars) not reached before
    static int getBloodWarReward(Ctx c)
    {
        var b = Bw(c);
        if (J.I(b["rewardFlag"]) != 1) return Bad(c, "no reward now");
        int lvl = J.I(b["battleLevelCurrent"]) - 1, t = J.I(b["type"]) - 5, got = J.I(b["scoreRewardGroup"]), best = J.I(b["scoreMaxRewardGroup"]);
        var row = T.Rows("blood_war_level_bonus").FirstOrDefault(r => J.I(r["level"]) == lvl);
        if (row != null)
        {
            Grant(c, "890001", Nth(row["star_money"], t) * got + (best < 5 && got >= 5 ? Nth(row["bonus_money"], t) : 0));
            if (best < 15 && got >= 15) GrantAll(c, J.S(row["bonus_chest"]).Split(',')[t]);
            if (best < 30 && got >= 30) GrantAll(c, J.S(row["bonus_key"]).Split(',')[t]);
            if (best < 45 && got >= 45 && J.I(row["bonus_gold"]) > 0) Grant(c, "880001", J.I(row["bonus_gold"]));
        }
        b["_groups"][lvl.ToString()] = Math.Max(best, got);
        (b["rewardFlag"], b["scoreRewardGroup"]) = (0, 0);
        return 0;
    }

    // world boss: one boss at a time, its window given at start (--world-boss, else world_boss_begin seconds after midnight, world_boss_duration long), then a day later
    class Boss { public long Begin, End, Left, KilledAt; public int Level = 1, N; public Dictionary<string, JsonObject> Hits = new(); public JsonArray Reports = new(); public JsonObject LastHit; public Dictionary<string, (int n, long hp)> Seen = new(); }
    static Boss s_boss, s_lastBoss;

    // a new boss for [begin, end) (ms); the one before becomes the last raid (start option and tests)
    internal static void WorldBoss(long begin, long end)
    {
        s_lastBoss = s_boss;
        int level = s_lastBoss == null ? 1 : Math.Min(T.A("world_boss_level_data").Count, s_lastBoss.Level + (s_lastBoss.KilledAt > 0 ? 1 : 0));
        long hp = J.L(T.A("world_boss_level_data").ElementAtOrDefault(level - 1)?["hp"]);
        s_boss = new Boss { Begin = begin, End = end, Left = hp, Level = level };
    }

    static Boss CurBoss()
    {
        if (s_boss != null && J.Now >= s_boss.End) WorldBoss(s_boss.Begin + 86400000, s_boss.End + 86400000); // over: the next one a day later
        if (s_boss != null) return s_boss;
        long begin = new DateTimeOffset(J.Local.Date).ToUnixTimeMilliseconds() + T.Cfg("world_boss_begin") * 1000, len = T.Cfg("world_boss_duration") * 1000;
        if (J.Now >= begin + len) begin += 86400000; // today's is over: tomorrow's
        WorldBoss(begin, begin + len);
        return s_boss;
    }

    static JsonObject Mine(Boss b, P p) => b.Hits.TryGetValue(p.Id, out var h) ? h : new JsonObject { ["damage"] = 0, ["times"] = 0, ["lastAtkTime"] = 0, ["_pvp"] = 0, ["_cash"] = 0 };

    static JsonArray Top(Boss b) => J.Arr(b.Hits.OrderByDescending(h => J.L(h.Value["damage"])).Take(10).Select(h => (JsonNode)new JsonObject
    {
        ["playerId"] = h.Key, ["playerNickName"] = J.S(Players[h.Key].Info["nickName"]), ["playerLevel"] = Players[h.Key]["level"], ["damage"] = J.L(h.Value["damage"])
    }));

    static int Rank(Boss b, P p) { var l = b.Hits.OrderByDescending(h => J.L(h.Value["damage"])).Select(h => h.Key).ToList(); int i = l.IndexOf(p.Id); return i < 0 || i >= 50 ? -1 : i + 1; }

    static void BossSummary(Ctx c, Boss b)
    {
        var m = Mine(b, c.p);
        c.r["playerWorldBoss"] = P.Pub(m);
        (c.r["bossTopRankList"], c.r["myRank"], c.r["award"], c.r["cash"], c.r["bossLevel"]) = (Top(b), Rank(b, c.p), J.I(m["_pvp"]), J.I(m["_cash"]), b.Level);
        c.r["lastMinute"] = Math.Max(0, (b.KilledAt > 0 ? b.KilledAt : Math.Min(J.Now, b.End)) - b.Begin) / 60000;
        if (b.LastHit != null) c.r["lastHiter"] = b.LastHit.DeepClone();
    }

    static int preWorldBossInfo(Ctx c)
    {
        var b = CurBoss();
        (c.r["beginTime"], c.r["endTime"], c.r["bossLevel"]) = (b.Begin, b.End, b.Level);
        c.r["playerWorldBoss"] = P.Pub(Mine(b, c.p));
        return 0;
    }

    static int refreshWorldBossInfo(Ctx c)
    {
        var b = CurBoss();
        BossSummary(c, b);
        // since this player's last look: the HP then and the hits after
        var (n, pre) = b.Seen.GetValueOrDefault(c.p.Id, (0, b.Left));
        (c.r["bossPreHp"], c.r["bossLeftHp"], c.r["nextUpdateTime"], c.r["bossAtkReportList"]) = (pre, b.Left, J.Now + 10000, P.Pub(J.Arr(b.Reports.Where(r => J.I(r["_n"]) > n))));
        b.Seen[c.p.Id] = (b.N, b.Left);
        return 0;
    }

    static int getLastBattleInfo(Ctx c)
    {
        var b = CurBoss();
        if ((J.Now >= b.Begin ? b : s_lastBoss) is not Boss last) { c.Msg = "no raid has ended yet"; return 1; } // no summary: the client's callers pass no onFail, so no ranking opens
        BossSummary(c, last);
        return 0;
    }

    // atkType 0 revive (after the revive time), 1 revive now (coins), 2 revive with a buff (coins), 3 the first attack; cmd 1 = nothing to attack
    static int atkWorldBoss(Ctx c)
    {
        var b = CurBoss();
        int ty = c.CI("atkType");
        var m = Mine(b, c.p);
        c.r["cmd"] = 1;
        c.r["atkType"] = ty;
        if (J.Now < b.Begin || J.Now >= b.End || b.Left <= 0) return 0;
        if (ty == 0 && J.L(m["lastAtkTime"]) + T.Cfg("world_boss_battle_revival_time") * 1000 > J.Now) return 0;
        int err = ty == 1 ? Spend(c, "coins", T.Cfg("world_boss_battle_revival_gold")) : ty == 2 ? Spend(c, "coins", T.Cfg("world_boss_battle_revival_pro_gold")) : 0;
        if (err != 0) return err;
        // my lineup (the buff revive adds its percent to all four stats) against the boss's fleet, as WorldBossCampaignScene replays it
        long seed = NewSeed(), buff = ty == 2 ? T.Cfg("world_boss_battle_revival_pro_buff") : 0;
        var r = RunBattle(seed, new JsonObject { ["player"] = c.p.Snapshot(), ["buffs"] = new JsonArray(buff, buff, buff, buff) }, new JsonObject { ["worldBoss"] = 1 });
        long dmg = Math.Min(b.Left, r.damage);
        b.Left -= dmg;
        b.Hits[c.p.Id] = m;
        long pvp = T.Cfg("world_boss_attack_pvp_point"), cash = dmg / Math.Max(1, T.Cfg("world_boss_cash_divisor"));
        (m["damage"], m["times"], m["lastAtkTime"], m["_pvp"], m["_cash"]) = (J.L(m["damage"]) + dmg, J.I(m["times"]) + 1, J.Now, J.I(m["_pvp"]) + pvp, J.L(m["_cash"]) + cash);
        c.p["pvpScore"] += pvp;
        c.p["cash"] += cash;
        Info(c);
        b.Reports.Add(new JsonObject { ["_n"] = ++b.N, ["playerNickName"] = J.S(c.p.Info["nickName"]), ["atype"] = ty, ["damage"] = dmg, ["times"] = J.I(m["times"]) });
        while (b.Reports.Count > 20) b.Reports.RemoveAt(0);
        if (b.Left <= 0) { b.KilledAt = J.Now; b.LastHit = new JsonObject { ["playerId"] = c.p.Id, ["playerNickName"] = J.S(c.p.Info["nickName"]), ["playerLevel"] = c.p["level"], ["damage"] = J.L(m["damage"]) }; }
        (c.r["cmd"], c.r["damage"], c.r["playerWorldBoss"]) = (0, dmg, P.Pub(m));
        c.r["result"] = new JsonObject { ["result"] = r.winSide == 0 ? 1 : 0, ["battleDamage"] = r.damage, ["battleSeed"] = seed };
        Mark(c, 6);
        return 0;
    }

    // fragments: each missile / armor of fragment_type.id_missile is combined from one of each of its fragments
    static int getFragmentSelf(Ctx c) { c.Whole("fragmentSelfList"); return 0; }

    static int getFragmentOwner(Ctx c)
    {
        string ty = c.C("typeId");
        c.r["fragmentOwners"] = J.Arr(Players.Values.Where(p => p != c.p).Select(p => (p, f: p.Of("fragmentSelfList").FirstOrDefault(x => J.S(x["typeId"]) == ty && J.I(x["num"]) > 0)))
            .Where(x => x.f != null).Take(10).Select(x => (JsonNode)new JsonObject
            {
                ["id"] = J.S(x.f["id"]), ["playerId"] = x.p.Id, ["typeId"] = ty, ["nickName"] = J.S(x.p.Info["nickName"]), ["level"] = x.p["level"], ["fighterKeys"] = LineupKeys(x.p)
            }));
        return 0;
    }

    static int lootFragment(Ctx c)
    {
        if (!Players.TryGetValue(c.C("lootPlayerId"), out var o) || o == c.p) return Bad(c, "no such player");
        var f = o.Of("fragmentSelfList").FirstOrDefault(x => J.S(x["typeId"]) == c.C("typeId") && J.I(x["num"]) > 0);
        int err = Fight(c, out var res, 10, Side(o));
        if (err != 0) return err;
        if (J.I(res["result"]) > 0 && f != null)
        {
            f["num"] = J.I(f["num"]) - 1;
            if (J.I(f["num"]) <= 0) o.L("fragmentSelfList").Remove(f);
            Fragment(c, c.C("typeId"), 1);
        }
        c.r["result"] = res;
        return 0;
    }

    // type 1 one raid (played), 2 up to ten raids until the fragment drops; the NPC is a loot_fragment_enemy_data row at a level next to the player's
    static int lootFragmentNpc(Ctx c)
    {
        int idx = T.Rows("loot_fragment_enemy_data").ToList().FindIndex(r => J.S(r["id"]) == c.C("npcId")), lv = c.CI("npcLevel");
        if (idx < 0 || T.Row("fragment_type", c.C("typeId")) == null || lv < 1 || lv > T.A("loot_fragment_enemy_level_data").Count || Math.Abs(lv - c.p["level"]) > 1) return Bad(c, "no such enemy");
        var side = new JsonObject { ["lootFragment"] = new JsonArray("", idx, c.p["lineupSlotCount"], lv) };
        var list = new JsonArray();
        for (int i = 0; i < (c.CI("type") == 2 ? 10 : 1); i++)
        {
            int err = Fight(c, out var res, 10, side);
            if (err != 0) { if (i == 0) return err; break; }
            list.Add(res);
            if (J.I(res["result"]) > 0 && Random.Shared.Next(100) < T.Cfg("loot_npc_rate")) { Fragment(c, c.C("typeId"), 1); break; }
        }
        c.r["resultList"] = list;
        return 0;
    }

    static int combineFragment(Ctx c)
    {
        string target = c.C("combineTarType");
        var need = T.Rows("fragment_type").Where(r => J.S(r["id_missile"]) == target).Select(r => J.S(r["id"])).ToList();
        var have = need.Select(k => c.p.Of("fragmentSelfList").FirstOrDefault(x => J.S(x["typeId"]) == k && J.I(x["num"]) > 0)).ToList();
        if (need.Count == 0 || have.Any(h => h == null)) return Bad(c, "fragments missing");
        for (int n = c.CI("type") == 2 ? have.Min(h => J.I(h["num"])) : 1; n > 0; n--)
        {
            foreach (var k in need) Fragment(c, k, -1);
            Grant(c, target, 1);
        }
        return 0;
    }

    // oil fields: a field is held 8 hours (plus 8 per extension) and yields output per hour, times the level's oil_field_output_mul
    static readonly Dictionary<string, JsonObject> Oil = new();
    static readonly Dictionary<string, JsonArray> OilReports = new();

    static JsonObject Field(string id)
    {
        if (!Oil.TryGetValue(id, out var f)) Oil[id] = f = new JsonObject { ["id"] = id, ["playerId"] = "-1" };
        if (J.S(f["playerId"]) != "-1" && J.L(f["startTime"]) + 8 * 3600000L * (1 + J.I(f["buyTimes"])) <= J.Now) Release(f, 2);
        return f;
    }

    // ends a hold: the owner gets the oil for the hours held and a report (rtype 1 lost, 2 ended, 3 cancelled)
    static void Release(JsonObject f, int rtype, string taker = "-1")
    {
        var o = Players[J.S(f["playerId"])];
        long end = Math.Min(J.Now, J.L(f["startTime"]) + 8 * 3600000L * (1 + J.I(f["buyTimes"])));
        long oil = (long)(J.L(T.Row("oil_field_data", J.S(f["id"]))["output"]) * J.D(Lvl(o)["oil_field_output_mul"]) * (end - J.L(f["startTime"])) / 3600000);
        o.Info["_oil"] = J.L(o.Info["_oil"]) + oil;
        Report(o, rtype, J.S(f["id"]), taker, oil);
        Oil[J.S(f["id"])] = new JsonObject { ["id"] = J.S(f["id"]), ["playerId"] = "-1" };
    }

    static void Report(P p, int rtype, string field, string name, long oil)
    {
        if (!OilReports.TryGetValue(p.Id, out var l)) OilReports[p.Id] = l = new JsonArray();
        l.Add(new JsonObject { ["rtype"] = rtype, ["oilFieldId"] = field, ["occupyName"] = name, ["oilNum"] = oil, ["reportTime"] = J.Now }); // the client shows the last entry on top
        while (l.Count > 20) l.RemoveAt(0);
    }

    static void AllFields(Ctx c)
    {
        c.r["oilFieldsAll"] = J.Arr(T.Rows("oil_field_data").Select(r => (JsonNode)Field(J.S(r["id"]))));
        c.r["oil"] = J.L(c.p.Info["_oil"]);
    }

    static int getAllOilField(Ctx c) { AllFields(c); return 0; }

    static int occupyOilField(Ctx c)
    {
        var f = Field(c.C("oilFieldId"));
        var row = T.Row("oil_field_data", c.C("oilFieldId"));
        string owner = J.S(f["playerId"]);
        c.r["cmd"] = 1;
        if (row == null || owner != c.C("ownerId") || owner == c.p.Id) { AllFields(c); return 0; }
        var mine = Oil.Keys.ToList().Select(Field).Where(x => J.S(x["playerId"]) == c.p.Id).ToList(); // ended holds released first
        if (mine.Count >= 2 || mine.Any(x => J.I(T.Row("oil_field_data", J.S(x["id"]))["zone"]) == J.I(row["zone"]))) return Bad(c, "one field per zone");
        long price = J.I(row["zone"]) == 1 ? T.Cfg("occupy_oil_field_gold") : 0;
        if (c.CI("costCoin") != price) return Bad(c, "wrong price");
        if (c.p["pvpEnergy"] < T.Cfg("pvp_energy_cost_per_battle")) return 2039;
        int err = Spend(c, "coins", price);
        if (err != 0) return err;
        bool win = true;
        if (owner != "-1")
        {
            err = Fight(c, out var res, -1, Side(Players[owner]));
            if (err != 0) return err;
            c.r["result"] = res;
            win = J.I(res["result"]) > 0;
            if (win) Release(f, 1, J.S(c.p.Info["nickName"]));
        }
        else AddEnergy(c, "pvpEnergy", -T.Cfg("pvp_energy_cost_per_battle"));
        if (win)
        {
            Oil[J.S(row["id"])] = f = new JsonObject { ["id"] = J.S(row["id"]), ["playerId"] = c.p.Id, ["startTime"] = J.Now, ["buyTimes"] = 0, ["nickName"] = J.S(c.p.Info["nickName"]), ["level"] = c.p["level"] };
            Report(c.p, 0, J.S(row["id"]), J.S(c.p.Info["nickName"]), 0);
        }
        c.r["cmd"] = 0;
        c.r["updateOilField"] = new JsonArray(f.DeepClone());
        return 0;
    }

    static int extendOilField(Ctx c)
    {
        var f = Field(c.C("oilFieldId"));
        c.r["cmd"] = 1;
        if (J.S(f["playerId"]) != c.p.Id || J.I(f["buyTimes"]) >= 2) { AllFields(c); return 0; }
        if (c.CI("costCoin") != T.Cfg("extend_occupy_oil_field_gold")) return Bad(c, "wrong price");
        if (c.p["pvpEnergy"] < T.Cfg("pvp_energy_cost_per_battle")) return 2039;
        int err = Spend(c, "coins", T.Cfg("extend_occupy_oil_field_gold"));
        if (err != 0) return err;
        AddEnergy(c, "pvpEnergy", -T.Cfg("pvp_energy_cost_per_battle"));
        f["buyTimes"] = J.I(f["buyTimes"]) + 1;
        (c.r["cmd"], c.r["updateOilField"]) = (0, new JsonArray(f.DeepClone()));
        return 0;
    }

    static int cancelOilField(Ctx c)
    {
        var f = Field(c.C("oilFieldId"));
        c.r["cmd"] = 1;
        if (J.S(f["playerId"]) != c.p.Id) { AllFields(c); return 0; }
        Release(f, 3);
        (c.r["cmd"], c.r["updateOilField"], c.r["oil"]) = (0, new JsonArray(Field(c.C("oilFieldId")).DeepClone()), J.L(c.p.Info["_oil"]));
        return 0;
    }

    static int getOilFieldReport(Ctx c)
    {
        foreach (var r in T.Rows("oil_field_data")) Field(J.S(r["id"]));
        c.r["oilFieldReportList"] = OilReports.GetValueOrDefault(c.p.Id)?.DeepClone() ?? new JsonArray();
        c.r["oil"] = J.L(c.p.Info["_oil"]);
        return 0;
    }

    // one price an hour between min_oil_price and max_oil_price: 9 hours up to the current one (index 8) and 3 to come
    static int OilPrice(long hour) => (int)(T.Cfg("min_oil_price") + new Random((int)hour).Next((int)(T.Cfg("max_oil_price") - T.Cfg("min_oil_price") + 1)));

    static int oilPriceHistory(Ctx c)
    {
        long h = J.Now / 3600000;
        c.r["oilHistoryPrice"] = J.Arr(Enumerable.Range(-8, 12).Select(i => (JsonNode)new JsonObject { ["price"] = OilPrice(h + i), ["priceTime"] = (h + i) * 3600000 }));
        return 0;
    }

    static int sellOil(Ctx c)
    {
        int price = OilPrice(J.Now / 3600000);
        if (c.CI("cliPrice") != price) return Bad(c, "the price has changed");
        c.p["cash"] += price * J.L(c.p.Info["_oil"]);
        c.p.Info["_oil"] = 0;
        c.r["oil"] = 0;
        Info(c);
        return 0;
    }
}
