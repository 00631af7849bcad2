// Stand-in of the game server: entering the game, creating a player, and the PvE campaign actions.
using System.Text.Json.Nodes;

namespace Servers;

static partial class Game
{
    static int Bad(Ctx c, string msg) { c.Msg = msg; return 9001; }

    static void All(Ctx c) { foreach (var kv in c.p.Snapshot()) c.Whole(kv.Key); }

    // no player yet: data without playerInfo, which the client takes as a new user
    static int getPlayerByUserCenterId(Ctx c)
    {
        c.p = Players.Values.FirstOrDefault(p => J.S(p.Info["userCenterId"]) == c.C("userCenterId"));
        if (c.p == null) return 0;
        Refresh(c);
        All(c);
        return 0;
    }

    static int createPlayer(Ctx c)
    {
        string nick = c.C("nickName").Trim(), key = c.C("fighterKey");
        if (Players.Values.Any(p => J.S(p.Info["userCenterId"]) == c.C("userCenterId"))) return Bad(c, "player exists");
        int err = NickError(nick);
        if (err != 0) return err;
        if (!J.S(T.CfgN("init_select_fighters")).Split(',').Contains(key)) return Bad(c, "fighter not offered");
        c.p = NewPlayer(c.C("userCenterId"), nick, key);
        Players[c.p.Id] = c.p;
        All(c);
        return 0;
    }

    static int NickError(string nick) => nick == "" || nick.Any(char.IsControl) ? 5002 : Players.Values.Any(p => J.S(p.Info["nickName"]) == nick) ? 2001 : 0;

    static int checkPlayerCoins(Ctx c) { Info(c); return 0; }

    static int getPlayerByPlayerId(Ctx c)
    {
        if (!Players.TryGetValue(c.C("playerId"), out var o)) return Bad(c, "no such player");
        c.r = Public(o);
        return 0;
    }

    // a client whose replay differs from the result it was sent: logged, and the last report kept with the player
    static int battleDebug(Ctx c)
    {
        c.p.S["_battleDebug"] = c.C("debugLog");
        Console.WriteLine("battleDebug " + c.p.Id + ": " + c.C("debugLog"));
        return 0;
    }

    static int swapLineupSlot(Ctx c)
    {
        var a = c.p.Find("playerLineupSlots", c.C("swapLineupSlotId1"));
        var b = c.p.Find("playerLineupSlots", c.C("swapLineupSlotId2"));
        if (a == null || b == null) return Bad(c, "no such slot");
        (a["slotIndex"], b["slotIndex"]) = (J.I(b["slotIndex"]), J.I(a["slotIndex"]));
        c.p.S["playerLineupSlots"] = J.Arr(c.p.Of("playerLineupSlots").OrderBy(s => J.I(s["slotIndex"])));
        c.Up("updatedLineupSlots", c.p.Find("playerLineupSlots", J.S(a["id"])));
        c.Up("updatedLineupSlots", c.p.Find("playerLineupSlots", J.S(b["id"])));
        return 0;
    }

    // one fight (multi 0, the client replays it from battleSeed) or up to 10 sweeps of a starred level (multi 1, no battle shown)
    static int getPveBattleResult(Ctx c)
    {
        var p = c.p;
        string key = c.C("levelKey");
        var lv = T.Row("level_data", key);
        var ld = LevelData(c, key);
        if (lv == null || ld == null || key.CompareTo(J.S(p.Info["lastLevelDataKey"])) > 0) return Bad(c, "level locked");
        long cost = T.Cfg("energy_cost_per_battle"), left = J.L(lv["fight_daily_limit_num"]) - J.L(ld["dailyAttackCount"]);
        int times = 1;
        if (c.CI("multi") == 1)
        {
            if (J.I(ld["starCount"]) == 0) return Bad(c, "win the level first");
            if (p["level"] < T.Cfg("attack_multi_player_level_limit") && p["vip"] < T.Cfg("attack_multi_vip_limit")) return 2026;
            if (p["nextMultiAttackTime"] > J.Now) return Bad(c, "multi attack cooling down");
            times = (int)Math.Min(10, Math.Min(left, p["pveEnergy"] / Math.Max(1, cost)));
        }
        if (left <= 0) return Bad(c, "no attacks left today");
        if (p["pveEnergy"] < cost || times <= 0) return 2032;
        if (c.CI("multi") == 1) p["nextMultiAttackTime"] = J.Now + T.Cfg("attack_multi_cold_down") * 1000;
        var results = new JsonArray();
        for (int t = 0; t < times; t++)
        {
            var res = c.CI("multi") == 1 ? new JsonObject { ["result"] = J.I(ld["starCount"]), ["battleDamage"] = 0, ["battleSeed"] = 0 } : LevelFight(p, lv);
            AddEnergy(c, "pveEnergy", -cost);
            Mark(c, 0);
            bool win = J.I(res["result"]) > 0;
            long exp = win ? J.L(lv["exp_bonus"]) : 0, cash = win ? J.L(lv["money_bonus"]) : 0;
            (res["playerExp"], res["cash"], res["fighterExp"]) = (exp, cash, exp);
            if (win)
            {
                ld["dailyAttackCount"] = J.I(ld["dailyAttackCount"]) + 1;
                ld["updatedAt"] = J.Now;
                var cd = p.Of("playerChapterDatas").First(x => J.S(x["chapterKey"]) == J.S(lv["id_chapter"]));
                int gain = Math.Max(0, J.I(res["result"]) - J.I(ld["starCount"]));
                if (gain > 0)
                {
                    ld["starCount"] = J.I(res["result"]);
                    cd["currentChapterStarCount"] = J.I(cd["currentChapterStarCount"]) + gain;
                    p.S["playerPveRanking"]["score"] = J.I(p.S["playerPveRanking"]["score"]) + gain;
                    c.Whole("playerPveRanking");
                    c.Up("updatedChapterDatas", cd);
                }
                c.Up("updatedLevelDatas", ld);
                Gain(c, exp, cash);
                var drops = J.Pairs(J.S(lv["item_drop"])).ToList();
                if (drops.Count > 0)
                {
                    var (dk, dn) = drops[Random.Shared.Next(drops.Count)];
                    res["levelBonus"] = Grant(c, dk, dn);
                }
                var next = T.A("level_data").SkipWhile(r => J.S(r["id"]) != key).Skip(1).FirstOrDefault();
                if (key == J.S(p.Info["lastLevelDataKey"]) && next != null) UnlockLevel(c, J.S(next["id"]));
            }
            results.Add(res);
        }
        c.r["result"] = results;
        return 0;
    }

    static void Gain(Ctx c, long exp, long cash)
    {
        c.p["cash"] += cash;
        AddPlayerExp(c, exp);
        foreach (var f in c.p.Of("playerLineupSlots").Select(s => c.p.Find("playerFighters", J.S(s["fighterId"]))).Where(f => f != null)) AddFighterExp(c, f, exp);
    }

    // the level fought by the game's own battle rules; stars on a win: by rounds for round-limited goals (60% / 80% / all of the limit), else 3
    static JsonObject LevelFight(P p, JsonObject lv)
    {
        long seed = NewSeed();
        var b = RunBattle(seed, Side(p), new JsonObject { ["level"] = lv.DeepClone() }, true);
        int goal = J.I(lv["victory_requirement"]), turn = int.Parse(J.S(lv["victory_requirement_param"]).Split(',')[0]);
        int stars = b.winSide != 0 ? 0 : goal != 2 && goal != 6 ? 3 : b.rounds <= (int)(turn * 0.6f) ? 3 : b.rounds <= (int)(turn * 0.8f) ? 2 : 1;
        return new JsonObject { ["result"] = stars, ["battleDamage"] = b.damage, ["battleSeed"] = seed };
    }

    static int resetDailyAttackCount(Ctx c)
    {
        var lv = T.Row("level_data", c.C("levelKey"));
        var ld = LevelData(c, c.C("levelKey"));
        if (lv == null || ld == null || J.I(lv["type"]) == 0) return Bad(c, "this level cannot be reset");
        if (c.p["vip"] < T.Cfg("level_fight_limit_reset_vip_limit")) return 2027;
        int err = Spend(c, "coins", T.Cfg(J.I(lv["type"]) == 1 ? "elite_level_fight_limit_reset_gold" : "boss_level_fight_limit_reset_gold"));
        if (err != 0) return err;
        ld["dailyAttackCount"] = 0;
        c.Up("updatedLevelDatas", ld);
        return 0;
    }

    // the client's price: each started 5 minutes of the cooldown costs attack_multi_reset_gold
    static int resetMultiAttackColdDown(Ctx c)
    {
        long ms = c.p["nextMultiAttackTime"] - J.Now;
        if (ms <= 0) return 0;
        int err = Spend(c, "coins", (ms / 300000 + 1) * T.Cfg("attack_multi_reset_gold"));
        if (err != 0) return err;
        c.p["nextMultiAttackTime"] = 0;
        return 0;
    }

    static int usePveEnergyItem(Ctx c) => UseEnergyItem(c, "pveEnergy");

    static int UseEnergyItem(Ctx c, string energy)
    {
        string key = c.C("itemTypeId");
        if (ItemCount(c.p, key) < 1) return Bad(c, "no such item");
        AddItem(c, key, -1);
        AddEnergy(c, energy, J.L(T.Row("item_type", key)["param"]));
        return 0;
    }

    static int getPveEnergyReward(Ctx c)
    {
        var cd = c.p.Of("playerChapterDatas").FirstOrDefault(x => J.S(x["chapterKey"]) == c.C("chapterKey"));
        if (cd == null || J.I(cd["energyRewardState"]) != 0 || J.I(cd["currentChapterStarCount"]) < J.I(cd["chapterStarCountMax"])) return Bad(c, "reward not available");
        cd["energyRewardState"] = 1;
        c.Up("updatedChapterDatas", cd);
        AddEnergy(c, "pveEnergy", J.L(T.Row("chapter_data", c.C("chapterKey"))?["energy_reward"]));
        return 0;
    }

    static int getPveRanking(Ctx c)
    {
        var all = Players.Values.OrderByDescending(p => J.I(p.S["playerPveRanking"]["score"])).ToList();
        var top = all.Take((int)T.Cfg("pve_ranking_size")).ToList();
        c.r["pveRankingList"] = J.Arr(top.Select(p => new JsonObject
        {
            ["playerId"] = p.Id, ["score"] = J.I(p.S["playerPveRanking"]["score"]), ["nickName"] = J.S(p.Info["nickName"]), ["level"] = p["level"], ["fighters"] = LineupKeys(p)
        }));
        var me = c.p.S["playerPveRanking"];
        me["myRank"] = top.Contains(c.p) ? top.IndexOf(c.p) + 1 : -1;
        me["nextUpdateTime"] = J.Now + T.Cfg("pve_ranking_refresh") * 1000;
        c.Whole("playerPveRanking");
        return 0;
    }

    static JsonArray LineupKeys(P p) => J.Arr(p.Of("playerLineupSlots").Select(s => p.Find("playerFighters", J.S(s["fighterId"])))
        .Where(f => f != null).Select(f => (JsonNode)J.S(f["fighterKey"])));
}
