// Stand-in of the game server: fleet, lineup, shop, bag, mail, activity and daily-task actions.
using System.Text.Json.Nodes;

namespace Servers;

static partial class Game
{
    // n-th entry of a comma list column ("2,3,5")
    static int Nth(JsonNode n, int i) { var a = J.S(n).Split(','); return i < a.Length && int.TryParse(a[i], out int v) ? v : 0; }
    /// <summary>
    /// Looks up the fighter_rating_data row named by the fighter type's rating column; the advance,
    /// combine, draft, fuse and research amounts come from that row.
    /// </summary>
    static JsonObject Rating(JsonObject fighterType) => T.Row("fighter_rating_data", J.S(fighterType["rating"]));
    /// <summary>
    /// The fighter type a material stack belongs to, read from the id_fighter column of its
    /// fighter_material_type row.
    /// </summary>
    static string MaterialFighter(JsonObject m) => J.S(T.Row("fighter_material_type", J.S(m["fighterMaterialKey"]))?["id_fighter"]);
    /// <summary>
    /// A fighter is busy when it sits in a lineup slot or holds a wing position; an index of -1,
    /// which is set when it leaves one, means no wing position.
    /// </summary>
    static bool Used(JsonObject f) => J.S(f["lineupSlotId"]) != "" || J.I(f["wingPositionIndex"]) >= 0;
    /// <summary>
    /// The daily task type is also the index into processList; callers in this file pass 1, 2, 3,
    /// 7, 8, 11 and 12.
    /// </summary>
    static void Mark(Ctx c, int taskType) // daily task progress
    {
        var pl = (JsonArray)c.p.S["playerDailyTask"]["processList"];
        var t = T.Rows("daily_task_type").FirstOrDefault(r => J.I(r["type"]) == taskType);
        // Progress stops at the task's target: with target 5 and progress 5 nothing changes and
        // Whole is not called. An unknown type or an index past the list is ignored.
        if (t == null || taskType >= pl.Count || J.I(pl[taskType]) >= J.I(t["target"])) return;
        pl[taskType] = J.I(pl[taskType]) + 1;
        c.Whole("playerDailyTask");
    }
    /// <summary>
    /// Every pair's count is multiplied by mul, but the award text is returned unchanged, so a
    /// caller that passes it on shows the unmultiplied award.
    /// </summary>
    static string GrantAll(Ctx c, string award, int mul = 1)
    {
        foreach (var (k, n) in J.Pairs(award)) Grant(c, k, n * mul);
        return award;
    }

    /// <summary>
    /// Opens one more wing position while fewer are active than unlocked; otherwise returns 2026
    /// and changes nothing.
    /// </summary>
    static int activeNextWingPosition(Ctx c)
    {
        if (c.p["wingPositionActiveCount"] >= c.p["wingPositionUnlockCount"]) return 2026;
        c.p["wingPositionActiveCount"]++;
        Info(c);
        return 0;
    }

    /// <summary>
    /// The material stack picks the fighter: the owned fighter whose key matches the material's
    /// fighter type.
    /// </summary>
    static int advanceFighter(Ctx c)
    {
        var m = c.p.Find("playerFighterMaterials", c.C("advanceFighterMaterialId"));
        var f = m == null ? null : c.p.Of("playerFighters").FirstOrDefault(x => J.S(x["fighterKey"]) == MaterialFighter(m));
        if (f == null) return Bad(c, "no fighter to advance");
        var r = Rating(T.Row("fighter_type", J.S(f["fighterKey"])));
        int adv = J.I(f["advanceTime"]);
        if (adv >= T.Cfg("max_advance_level")) return 2018;
        // advanceTime indexes the rating's comma lists: with meterials_advance_need "2,3,5" and
        // advanceTime 1 the step needs 3 pieces; past the end of the list Nth gives 0.
        int need = Nth(r["meterials_advance_need"], adv);
        if (J.I(m["count"]) < need) return Bad(c, "not enough material");
        if (J.I(f["level"]) < Nth(r["level_advance_need"], adv)) return 2026;
        // Cash is spent only after every check passes and before the materials are taken, so a
        // failed payment leaves the stack and the fighter as they were.
        int err = Spend(c, "cash", Nth(r["money_advance_need"], adv));
        if (err != 0) return err;
        Stack(c, "playerFighterMaterials", "updatedFighterMaterials", "fighterMaterialKey", J.S(m["fighterMaterialKey"]), -need);
        f["advanceTime"] = adv + 1;
        // Each advance adds advance_potential_add to potentialCount, the budget that the refit
        // preview and confirm draw on.
        f["potentialCount"] = J.I(f["potentialCount"]) + T.Cfg("advance_potential_add");
        Stats(f);
        c.Up("updatedFighters", f);
        return 0;
    }

    static int buyStoreItem(Ctx c)
    {
        string key = c.C("itemKey");
        int n = c.CI("count");
        string sec = "storeItemBuys";
        var b = c.p.Of(sec).FirstOrDefault(x => J.S(x["typeKey"]) == key);
        // Plain store items are searched first, then gift packages; sec records which one matched,
        // so the matching section is passed to Whole and the matching daily task (7 or 8) counts
        // the purchase.
        if (b == null) b = c.p.Of(sec = "storeGiftPackageBuys").FirstOrDefault(x => J.S(x["typeKey"]) == key);
        if (b == null || n <= 0) return Bad(c, "not on sale");
        // Daily counts reset on the first purchase of a new day, dated by _day; totalBuy never
        // resets.
        if (!J.SameDay(J.L(b["_day"]))) { b["dailyBuy"] = 0; b["_day"] = J.Now; }
        var it = T.Row("item_type", key);
        // Both limits are picked by VIP level from comma lists: with "1,2,5" and VIP 2 the limit
        // is 5. A missing entry gives 0 from Nth, which refuses any purchase.
        int day = Nth(it["vip_buy_num_daily_limit"], (int)c.p["vip"]), all = Nth(it["vip_buy_num_total_limit"], (int)c.p["vip"]);
        // A negative limit means no cap. For example, a daily limit of 5 with dailyBuy 4 and count
        // 2 makes 6, which returns 2027.
        if (day >= 0 && J.I(b["dailyBuy"]) + n > day || all >= 0 && J.I(b["totalBuy"]) + n > all) return 2027;
        // The price is widened to long before it is multiplied by the count.
        int err = Spend(c, "coins", (long)J.I(b["coins"]) * n);
        if (err != 0) return err;
        b["dailyBuy"] = J.I(b["dailyBuy"]) + n;
        b["totalBuy"] = J.I(b["totalBuy"]) + n;
        c.Whole(sec);
        Grant(c, key, n);
        Mark(c, sec == "storeItemBuys" ? 7 : 8);
        return 0;
    }

    static int combineFighter(Ctx c)
    {
        var m = c.p.Find("playerFighterMaterials", c.C("combineFighterMaterialId"));
        string key = m == null ? "" : MaterialFighter(m);
        // Combining only creates a fighter the player does not own yet; an existing one refuses
        // the call, and so does an unknown material id.
        if (m == null || c.p.Of("playerFighters").Any(f => J.S(f["fighterKey"]) == key)) return Bad(c, "cannot combine");
        // The fighter rating's full materials_collect_need is consumed, the same amount a draft
        // gives for a duplicate.
        int need = J.I(Rating(T.Row("fighter_type", key))["materials_collect_need"]);
        if (J.I(m["count"]) < need) return Bad(c, "not enough material");
        Stack(c, "playerFighterMaterials", "updatedFighterMaterials", "fighterMaterialKey", J.S(m["fighterMaterialKey"]), -need);
        NewFighter(c, key);
        return 0;
    }

    // draftType 0/1/2 = store_fighter_data rows; a draw from its fighter_list gives a fighter not yet owned, else its materials
    static int draftFighter(Ctx c)
    {
        // At least one draw is made even when draftTimes is zero or missing; draftType indexes the
        // store_fighter_data rows in table order.
        int ty = c.CI("draftType"), times = Math.Max(1, c.CI("draftTimes"));
        var row = T.Rows("store_fighter_data").ElementAtOrDefault(ty);
        if (row == null) return Bad(c, "no such store");
        var s = (JsonObject)c.p.S["playerStoreFighter"];
        long now = J.Now;
        // Only store 0 has a daily free count; once its reset time passes, the count refills from
        // row 0's daily_free_num_limit and the next reset is set to J.Midnight.
        if (J.L(s["nextDailyCountResetTime0"]) < now) { s["dailyCount0"] = J.I(T.A("store_fighter_data")[0]["daily_free_num_limit"]); s["nextDailyCountResetTime0"] = J.Midnight; }
        // A draw is free when the store's own cooldown in nextStartTime has passed and, for store
        // 0, free draws remain.
        bool free = J.L(s["nextStartTime" + ty]) < now && (ty != 0 || J.I(s["dailyCount0"]) > 0);
        // A free draw covers the price of one draw: with gold 100 and 10 draws the cost is 900
        // when free and 1000 otherwise; a single free draw costs 0.
        long cost = J.L(row["gold"]) * times - (free ? J.L(row["gold"]) : 0);
        int err = Spend(c, "coins", cost);
        if (err != 0) return err;
        if (free)
        {
            // free_cd is in seconds, while the stored start time is in milliseconds.
            s["nextStartTime" + ty] = now + J.L(row["free_cd"]) * 1000;
            if (ty == 0) s["dailyCount0"] = J.I(s["dailyCount0"]) - 1;
        }
        c.Whole("playerStoreFighter");
        var pool = J.S(row["fighter_list"]).Split(',').Select(k => T.Row("fighter_type", k)).Where(t => t != null).ToList();
        var res = new JsonArray();
        for (int i = 0; i < times; i++)
        {
            var t = pool[Random.Shared.Next(pool.Count)];
            string key = J.S(t["id"]);
            // Ownership is checked again on each draw, so a fighter given earlier in the same
            // draft turns later copies into materials.
            if (c.p.Of("playerFighters").Any(f => J.S(f["fighterKey"]) == key))
            {
                int n = J.I(Rating(t)["materials_collect_need"]);
                // A duplicate gives a full combine's worth of materials under the key "1" plus the
                // fighter key; its result entry holds the stack id and the count, while a new
                // fighter's entry holds the fighter id and -1.
                var m = Stack(c, "playerFighterMaterials", "updatedFighterMaterials", "fighterMaterialKey", "1" + key, n);
                res.Add(new JsonObject { ["key"] = J.S(m["id"]), ["value"] = n });
            }
            else res.Add(new JsonObject { ["key"] = J.S(NewFighter(c, key)["id"]), ["value"] = -1 });
        }
        c.r["lstDraftResult"] = res;
        Mark(c, 3);
        return 0;
    }

    /// <summary>
    /// The cost is the equipment type's entry in enhance_base_money from the rating row (rating 2
    /// is row 0), times the mul of the level row (level 1 is row 0): rating 3, list "10,20,30",
    /// type 2 and mul 1.5 give 45. The product is truncated.
    /// </summary>
    static long EnhanceCost(JsonObject e, JsonObject t) =>
        (long)(Nth(T.A("equipment_rating_data")[J.I(t["rating"]) - 2]["enhance_base_money"], J.I(t["type"])) * J.D(T.A("equipment_enhance_money_mul")[J.I(e["level"]) - 1]["mul"]));

    // enhanceType 0 once, 1 as long as cash and the level cap (twice the player level) allow
    static int enhanceEquipment(Ctx c)
    {
        var e = c.p.Find("playerEquipments", c.C("updatedEquipmentId"));
        if (e == null) return Bad(c, "no such equipment");
        var t = T.Row("equipment_type", J.S(e["equipmentKey"]));
        int done = 0;
        do
        {
            // Levels are capped at twice the player level and at the length of the multiplier
            // table; a player at level 10 stops at 20.
            if (J.I(e["level"]) >= 2 * c.p["level"] || J.I(e["level"]) >= T.A("equipment_enhance_money_mul").Count) { if (done == 0) return 2018; break; }
            // Only a failure on the first step is an error (2018 or 2010); once a level has been
            // bought, reaching the cap or running out of cash ends the loop and keeps the levels
            // gained.
            if (Spend(c, "cash", EnhanceCost(e, t)) != 0) { if (done == 0) return 2010; break; }
            e["level"] = J.I(e["level"]) + 1;
            done++;
        } while (c.CI("enhanceType") == 1);
        c.Up("updatedEquipments", e);
        Mark(c, 1);
        return 0;
    }

    // the destroyed fighter's exp goes to the kept one; its materials and refit metal come back, scaled by the crystal
    static int fuseFighter(Ctx c)
    {
        var f = c.p.Find("playerFighters", c.C("updatedFighterId"));
        var d = c.p.Find("playerFighters", c.C("destroyedFighterId"));
        // fuseType 1 picks one crystal item and any other value picks the other; the crystal's
        // param is the return percent.
        string spar = c.CI("fuseType") == 1 ? "210013" : "210014";
        // The destroyed fighter must differ from the kept one and be out of every lineup slot and
        // wing position; the kept fighter may be in use.
        if (f == null || d == null || f == d || Used(d)) return Bad(c, "cannot fuse");
        if (ItemCount(c.p, spar) < 1) return Bad(c, "no fuse crystal");
        AddItem(c, spar, -1);
        // A crystal row without a param counts as 100 percent.
        double mul = J.L(T.Row("item_type", spar)?["param"] ?? 100) / 100.0;
        var t = T.Row("fighter_type", J.S(d["fighterKey"]));
        var r = Rating(t);
        // The materials returned are the collect need plus the need of each advance step taken:
        // collect 10, list "2,3,5" and advanceTime 2 give 10+2+3 = 15.
        int mats = J.I(r["materials_collect_need"]) + Enumerable.Range(0, J.I(d["advanceTime"])).Sum(i => Nth(r["meterials_advance_need"], i));
        AddFighterExp(c, f, J.L(d["exp"]));
        // Rounding goes to even: 15 at 50 percent is 7.5, which gives 8, while 2.5 would give 2.
        Grant(c, "1" + J.S(d["fighterKey"]), (int)Math.Round(mats * mul, MidpointRounding.ToEven));
        // refitTime counts refit rolls, so the refund is one metal per roll, scaled by the
        // crystal.
        int metal = (int)Math.Round(J.I(d["refitTime"]) * mul, MidpointRounding.ToEven);
        if (metal > 0) AddItem(c, "210012", metal);
        DeleteFighter(c, d);
        return 0;
    }

    static void DeleteFighter(Ctx c, JsonObject f)
    {
        // The fighter's innate missile is deleted along with it.
        var m = c.p.Find("playerMissiles", J.S(f["innateMissileId"]));
        if (m != null) c.Del("deletedMissiles", "playerMissiles", m);
        c.Del("deletedFighters", "playerFighters", f);
    }

    static int getAwardWithCode(Ctx c)
    {
        // The code is trimmed before the lookup; an unknown code gives an empty award.
        string code = c.C("code").Trim(), award = J.S(T.Srv["giftCodes"]?[code]);
        // The codes a player has used are kept in a _codes list, which is created on first use.
        var used = (JsonArray)(c.p.S["_codes"] ??= new JsonArray());
        // cmd is 1 for an unknown code, 2 for a code this player has already used and 0 when the
        // award is granted; the call itself returns 0 in every case.
        c.r["cmd"] = award == "" ? 1 : used.Any(x => J.S(x) == code) ? 2 : 0;
        if (J.I(c.r["cmd"]) != 0) return 0;
        used.Add(code);
        c.r["awardStr"] = GrantAll(c, award);
        return 0;
    }

    static int getFirstRechargePrize(Ctx c)
    {
        // firstPayState 1 means the prize can be claimed; setting it to 2 refuses any second
        // claim.
        if (c.p["firstPayState"] != 1) return Bad(c, "no first recharge");
        c.p["firstPayState"] = 2;
        GrantAll(c, J.S(T.CfgN("first_pay_gift")));
        Info(c);
        return 0;
    }

    // a bonus row's "bonusIdList" and "numList" as an award string
    static string Bonus(JsonNode b) => string.Join(",", J.S(b["bonusIdList"]).Split(',').Zip(J.S(b["numList"]).Split(','), (k, n) => k + ":" + n));
    /// <summary>
    /// Calls Whole for the activity section before returning it; every caller changes the section
    /// afterwards.
    /// </summary>
    static JsonObject Act(Ctx c) { c.Whole("activity"); return (JsonObject)c.p.S["activity"]; }

    static int getLevelUpBonus(Ctx c)
    {
        var a = Act(c);
        // levelUpAwardStatus holds the needLevel last claimed, and the next bonus is the smallest
        // needLevel above it. With status 10, rows 10, 20 and 30 and player level 25, the 20 row
        // is paid and the status becomes 20.
        var b = a["actLevelUpBonusData"].AsArray().Where(x => J.I(x["needLevel"]) > J.I(a["levelUpAwardStatus"])).MinBy(x => J.I(x["needLevel"]));
        if (b == null || J.I(b["needLevel"]) > c.p["level"]) return 2026;
        a["levelUpAwardStatus"] = J.I(b["needLevel"]);
        // Bonus pairs the two lists by position and stops at the shorter one: "a,b" with "5,1"
        // gives "a:5,b:1".
        GrantAll(c, Bonus(b));
        return 0;
    }

    static int getUserRegisterBonus(Ctx c)
    {
        var a = Act(c);
        int st = J.I(a["userRegisterAwardStatus"]);
        var b = a["actUserRegisterBonusData"].AsArray().ElementAtOrDefault(st);
        // Rows are paid in order, at most one per login: the status counts the rows taken, so
        // loginCount 3 with status 3 is refused.
        if (b == null || J.I(a["loginCount"]) <= st) return Bad(c, "nothing to collect");
        a["userRegisterAwardStatus"] = st + 1;
        GrantAll(c, Bonus(b));
        return 0;
    }

    // daily supplies: 12:00-14:00 and 18:00-20:00, playerDailyTimes["1"] = windows collected
    static int getPveEnergy(Ctx c)
    {
        var a = Act(c);
        // w is 1 in the noon window, 2 in the evening window and 0 outside them; at 13:00 with
        // nothing collected, w is 1.
        int h = J.Local.Hour, w = h >= 12 && h < 14 ? 1 : h >= 18 && h < 20 ? 2 : 0, got = J.I(a["playerDailyTimes"]["1"]);
        // The counter keeps the highest window taken, so a missed noon window still allows the
        // evening one, but after the evening nothing more is given until the counter goes back
        // below 2.
        if (w == 0 || got >= w) return Bad(c, "no supplies now");
        a["playerDailyTimes"]["1"] = w;
        AddEnergy(c, "pveEnergy", T.Cfg("daily_energy_bonus"));
        return 0;
    }

    // the start of the next supplies window (12:00 or 18:00), which the client counts down to
    static long NextSupply() { var d = J.Local; return new DateTimeOffset(d.Date.AddHours(d.Hour < 12 ? 12 : d.Hour < 18 ? 18 : 36)).ToUnixTimeMilliseconds(); }

    static int signIn(Ctx c)
    {
        var a = Act(c);
        int n = J.I(a["signCount"]);
        var b = a["actSignInBonusData"].AsArray().FirstOrDefault(x => J.I(x["needDay"]) == n + 1);
        // playerDailyTimes["2"] equal to 1 marks today's sign-in; the row paid is the one whose
        // needDay is signCount plus one, so running out of rows also refuses.
        if (J.I(a["playerDailyTimes"]["2"]) == 1 || b == null) return Bad(c, "already signed in");
        a["playerDailyTimes"]["2"] = 1;
        a["signCount"] = n + 1;
        int v = J.I(b["bonusVipLevel"]);
        // A row with a bonusVipLevel doubles its amount for players at or above that VIP level:
        // bonusNum 50, bonusVipLevel 2 and VIP 3 give 100.
        Grant(c, J.S(b["bonusId"]), J.I(b["bonusNum"]) * (v > 0 && c.p["vip"] >= v ? 2 : 1));
        return 0;
    }

    static int getMailAward(Ctx c)
    {
        var m = c.p.Find("playerMails", c.C("mailId"));
        // Only type 1 mails carry an award, held in content as an award string; state 2 marks it
        // as taken, so it pays once.
        if (m == null || J.I(m["type"]) != 1 || J.I(m["state"]) == 2) return Bad(c, "no award");
        m["state"] = 2;
        c.Up("updatedMails", m);
        GrantAll(c, J.S(m["content"]));
        return 0;
    }

    static int setMailReadStatus(Ctx c)
    {
        // Unknown ids are skipped and only unread mails (state 0) become read, so a mail whose
        // award was taken stays at state 2.
        foreach (var id in c.C("mailIdList").Split(','))
            if (c.p.Find("playerMails", id) is JsonObject m && J.I(m["state"]) == 0) { m["state"] = 1; c.Up("updatedMails", m); }
        return 0;
    }

    /// <summary>
    /// New mails start unread; for type 1 the content is the award string that getMailAward grants.
    /// </summary>
    static void Mail(P p, int type, string message, string content) => p.L("playerMails").Add(new JsonObject
    {
        ["id"] = NewId(), ["type"] = type, ["state"] = 0, ["message"] = message, ["content"] = content, ["param"] = "", ["sendTime"] = J.Now
    });

    static int getTaskScore(Ctx c)
    {
        var d = c.p.S["playerDailyTask"];
        int ty = c.CI("type");
        var t = T.Rows("daily_task_type").FirstOrDefault(r => J.I(r["type"]) == ty);
        // A task's score can be claimed once, after its progress reaches the target; statusList
        // and processList are indexed by task type.
        if (t == null || J.I(d["statusList"][ty]) != 0 || J.I(d["processList"][ty]) < J.I(t["target"])) return Bad(c, "task not done");
        d["statusList"][ty] = 1;
        d["score"] = J.I(d["score"]) + J.I(t["score"]);
        c.Whole("playerDailyTask");
        return 0;
    }

    static int getTaskAward(Ctx c)
    {
        var d = c.p.S["playerDailyTask"];
        int i = c.CI("awardIndex");
        var a = T.Rows("daily_task_award").ElementAtOrDefault(i);
        // awardIndex selects the daily_task_award row in table order; each row pays once, when the
        // summed score reaches score_need.
        if (a == null || J.I(d["awardStatusList"][i]) != 0 || J.I(d["score"]) < J.I(a["score_need"])) return Bad(c, "award not available");
        d["awardStatusList"][i] = 1;
        c.Whole("playerDailyTask");
        GrantAll(c, J.S(a["award"]));
        return 0;
    }

    // each melted piece gives cash (melt_base_money of its type times level) and back the reforge metals it took
    static int meltEquipment(Ctx c)
    {
        var res = new JsonArray();
        // A missing list melts nothing; an unknown or equipped piece stops the call with an error.
        foreach (var id in c.cmd["destroyedEquipmentIdList"]?.AsArray().Select(J.S) ?? [])
        {
            var e = c.p.Find("playerEquipments", id);
            if (e == null || J.S(e["lineupSlotId"]) != "") return Bad(c, "cannot melt " + id);
            var t = T.Row("equipment_type", J.S(e["equipmentKey"]));
            int ty = J.I(t["type"]);
            var r = T.A("equipment_rating_data")[J.I(t["rating"]) - 2];
            // Cash is the equipment type's melt_base_money times the piece's level: a base of 20
            // at level 5 gives 100.
            var o = new JsonObject { ["cash"] = Nth(r["melt_base_money"], ty) * J.I(e["level"]) };
            foreach (var (m, item) in new[] { ("al", "210031"), ("mg", "210030"), ("ti", "210029") })
            {
                // Each metal already reforged (percent above 0) returns that metal's full reforge
                // need; a metal that was never reforged returns 0.
                int n = J.I(e[m + "IncreasePercent"]) > 0 ? Nth(r["reforge_" + m + "_needed"], ty) : 0;
                o[m] = n;
                if (n > 0) AddItem(c, item, n);
            }
            // Cash goes straight to the player's total, and Info is called once after the whole
            // list.
            c.p["cash"] += J.I(o["cash"]);
            res.Add(o);
            c.Del("deletedEquipments", "playerEquipments", e);
        }
        Info(c);
        c.r["playerMeltEquipmentResults"] = res;
        return 0;
    }

    // preview: 1 or 10 re-rolls of the four refit values, keeping the best one the potential can pay for; costs refit metal (and coins for type 1)
    static int refitFighterPreview(Ctx c)
    {
        var f = c.p.Find("playerFighters", c.C("refitFighterId"));
        // refitCountType 1 rolls 10 times and any other value once; refitType 1 doubles the range
        // and costs one coin per roll.
        int tries = c.CI("refitCountType") == 1 ? 10 : 1, range = (int)T.Cfg("refit_range") * (c.CI("refitType") == 1 ? 2 : 1);
        if (f == null) return Bad(c, "no such fighter");
        // Each roll costs 5 refit metal; the metal is checked before any coins are spent and taken
        // afterwards.
        if (ItemCount(c.p, "210012") < 5 * tries) return Bad(c, "not enough refit metal");
        if (c.CI("refitType") == 1 && Spend(c, "coins", tries) != 0) return 2006;
        AddItem(c, "210012", -5 * tries);
        int[] best = null;
        for (int i = 0; i < tries; i++)
        {
            var d = Enumerable.Range(0, 4).Select(_ => Random.Shared.Next(-range, range + 1)).ToArray();
            // Each roll draws four values in [-range, range], and the roll kept has the largest
            // sum not above potentialCount: with potential 2 and sums of 4, 1 and -2, the roll
            // summing to 1 is kept.
            if (d.Sum() <= J.I(f["potentialCount"]) && (best == null || d.Sum() > best.Sum())) best = d;
        }
        // When no roll fits the budget, the preview equals the current stats.
        best ??= new int[4];
        f["previewAttack"] = J.I(f["attack"]) + best[0];
        f["previewDefence"] = J.I(f["defence"]) + best[1];
        f["previewHp"] = J.I(f["hp"]) + best[2];
        f["previewEnergy"] = J.I(f["energy"]) + best[3];
        // refitTime grows by the number of rolls, which fuseFighter later refunds as metal.
        f["refitTime"] = J.I(f["refitTime"]) + tries;
        c.Up("updatedFighters", f);
        Mark(c, 2);
        return 0;
    }

    static int refitFighterConfirm(Ctx c)
    {
        var f = c.p.Find("playerFighters", c.C("refitFighterId"));
        // A previewHp of zero is taken to mean no preview is pending.
        if (f == null || J.I(f["previewHp"]) == 0) return Bad(c, "nothing to confirm");
        int sum = 0;
        foreach (var s in new[] { "Attack", "Defence", "Hp", "Energy" })
        {
            // Each delta is the preview minus the current stat; it is added to the refit field,
            // the preview is cleared and the deltas' total is taken from potentialCount.
            int d = J.I(f["preview" + s]) - J.I(f[s.ToLower()]);
            f["refit" + s] = J.I(f["refit" + s]) + d;
            f["preview" + s] = 0;
            sum += d;
        }
        f["potentialCount"] = J.I(f["potentialCount"]) - sum;
        Stats(f);
        c.Up("updatedFighters", f);
        return 0;
    }

    // reforgeType 0 al, 1 mg, 2 ti: spends that metal and rolls its percent; later stages start again
    static int reforgeEquipment(Ctx c)
    {
        var e = c.p.Find("playerEquipments", c.C("updatedEquipmentId"));
        int k = c.CI("reforgeType");
        // k picks the metal and its item in the arrays below; values outside 0 to 2 are refused.
        if (e == null || k < 0 || k > 2) return Bad(c, "cannot reforge");
        var t = T.Row("equipment_type", J.S(e["equipmentKey"]));
        string[] m = { "al", "mg", "ti" }, items = { "210031", "210030", "210029" };
        // The metal needed comes from the rating row (rating 2 is row 0), at the equipment type's
        // entry in reforge_<metal>_needed.
        int need = Nth(T.A("equipment_rating_data")[J.I(t["rating"]) - 2]["reforge_" + m[k] + "_needed"], J.I(t["type"]));
        if (ItemCount(c.p, items[k]) < need) return Bad(c, "not enough metal");
        AddItem(c, items[k], -need);
        e[m[k] + "IncreasePercent"] = Random.Shared.Next(1, int.Parse(J.S(T.Row("item_type", items[k])["param"]).Split(':')[^1]) + 1); // up to the metal's top percent, the client's full slider
        // Reforging a stage clears the later stages: al resets mg and ti, while ti resets nothing.
        for (int i = k + 1; i < 3; i++) e[m[i] + "IncreasePercent"] = 0;
        c.Up("updatedEquipments", e);
        return 0;
    }

    /// <summary>
    /// The flag is stored as sent, with no check.
    /// </summary>
    static int updateClientFlag(Ctx c) { c.p["clientFlag"] = c.CI("flag"); Info(c); return 0; }

    static int updatePlayerInfoNickName(Ctx c)
    {
        string nick = c.C("nickName").Trim();
        // The name is checked before the card is counted, so an invalid name keeps the card.
        int err = NickError(nick);
        if (err != 0) return err;
        if (ItemCount(c.p, "210027") < 1) return Bad(c, "no rename card");
        AddItem(c, "210027", -1);
        c.p.Info["nickName"] = nick;
        Info(c);
        return 0;
    }

    // fighter (with its innate missile as missile 1), or missiles 2/3 and equipment; a missile 2/3 of missile 1's fire round is taken off
    static int updateLineupSlot(Ctx c)
    {
        var p = c.p;
        var slot = p.Find("playerLineupSlots", c.C("updatedLineupSlotId"));
        if (slot == null) return Bad(c, "no such slot");
        if (c.cmd.ContainsKey("updatedFighterId"))
        {
            var f = p.Find("playerFighters", c.C("updatedFighterId"));
            if (f == null) return Bad(c, "no such fighter");
            // The lineupSlotCount limit applies only when an empty slot is filled; replacing the
            // fighter in a filled slot adds none.
            if (J.S(slot["fighterId"]) == "" && p.Of("playerLineupSlots").Count(s => J.S(s["fighterId"]) != "") >= p["lineupSlotCount"]) return 2026;
            // The fighter leaves its previous slot and its wing position before entering the new
            // slot, so it never sits in two places.
            if (p.Find("playerLineupSlots", J.S(f["lineupSlotId"])) is JsonObject from) PutInSlot(c, from, null);
            if (J.I(f["wingPositionIndex"]) >= 0) { p.S["playerWingPosition"]["fighterIdList"][J.I(f["wingPositionIndex"])] = ""; f["wingPositionIndex"] = -1; c.Whole("playerWingPosition"); }
            PutInSlot(c, slot, f);
        }
        foreach (var (k, field) in new[] { ("updatedMissile2Id", "missile2Id"), ("updatedMissile3Id", "missile3Id"), ("updatedCannonId", "cannonId"), ("updatedCoatId", "coatId"), ("updatedArmorId", "armorId") })
            if (c.cmd.ContainsKey(k)) SetMissile(c, slot, field, c.C(k));
        // The fire round of the missile in a slot field; an empty field or an unknown type gives
        // -1.
        int Round(string f) => J.I(T.Row("missile_type", J.S(p.Find("playerMissiles", J.S(slot[f]))?["missileKey"]))?["fire_round"] ?? -1);
        foreach (var f in new[] { "missile2Id", "missile3Id" })
            if (J.S(slot[f]) != "" && Round(f) == Round("missile1Id")) SetMissile(c, slot, f, "");
        Partners(c);
        return 0;
    }

    static int updateWingPosition(Ctx c)
    {
        var f = c.p.Find("playerFighters", c.C("updatedFighterId"));
        int i = c.CI("updatedWingPositionIndex");
        var list = (JsonArray)c.p.S["playerWingPosition"]["fighterIdList"];
        // The index must be among the active positions and inside the list, and a fighter in a
        // lineup slot cannot take a wing position.
        if (f == null || i < 0 || i >= c.p["wingPositionActiveCount"] || i >= list.Count || J.S(f["lineupSlotId"]) != "") return Bad(c, "cannot place");
        // The fighter already at that index is freed; when it is the same fighter, the lines below
        // put it back.
        if (c.p.Find("playerFighters", J.S(list[i])) is JsonObject old) { old["wingPositionIndex"] = -1; c.Up("updatedFighters", old); }
        if (J.I(f["wingPositionIndex"]) >= 0) list[J.I(f["wingPositionIndex"])] = "";
        list[i] = J.S(f["id"]);
        f["wingPositionIndex"] = i;
        c.Up("updatedFighters", f);
        c.Whole("playerWingPosition");
        Partners(c);
        return 0;
    }

    /// <summary>
    /// The exp the missile needs to pass its current level.
    /// </summary>
    static int MissileNeed(JsonObject m) => MissileLevelExp(J.S(m["missileKey"]), J.I(m["level"]));

    static int upgradeMissile(Ctx c)
    {
        var m = c.p.Find("playerMissiles", c.C("updatedMissileId"));
        var gone = (c.cmd["destroyedMissileIdList"]?.AsArray().Select(x => c.p.Find("playerMissiles", J.S(x))) ?? []).ToList();
        // At least one missile must be consumed, and each must exist, differ from the target, be
        // out of every slot and not be innate.
        if (m == null || gone.Count == 0 || gone.Any(x => x == null || x == m || J.S(x["lineupSlotId"]) != "" || J.I(x["isInnateMissile"]) == 1)) return Bad(c, "cannot upgrade");
        long exp = 0, cash = 0;
        foreach (var x in gone)
        {
            var t = T.Row("missile_type", J.S(x["missileKey"]));
            var row = T.A("missile_level_exp")[J.I(x["level"])];
            // A type with exp_missile 0 gives its level row's rating_<rating>_exp_gain and any
            // other type gives its own exp; a rating 3 missile at level 2 reads rating_3_exp_gain
            // from row 2.
            exp += J.I(t["exp_missile"]) == 0 ? J.I(row["rating_" + J.I(t["rating"]) + "_exp_gain"]) : J.I(t["exp"]);
            cash += J.I(row["rating_" + J.I(t["rating"]) + "_money"]);
        }
        // The summed cash is spent before any missile is deleted, so a failed payment keeps them
        // all.
        int err = Spend(c, "cash", cash);
        if (err != 0) return err;
        foreach (var x in gone) c.Del("deletedMissiles", "playerMissiles", x);
        m["exp"] = J.L(m["exp"]) + exp;
        long cur = J.L(m["expInCurrentLevel"]) + exp;
        // Exp carries over from level to level until the last table row; whatever is left stays in
        // expInCurrentLevel.
        while (J.I(m["level"]) < T.A("missile_level_exp").Count - 1 && cur >= MissileNeed(m)) { cur -= MissileNeed(m); m["level"] = J.I(m["level"]) + 1; }
        m["expInCurrentLevel"] = cur;
        c.Up("updatedMissiles", m);
        Mark(c, 11);
        return 0;
    }

    // exp from sacrificed fighters (xp times material_mul) and materials (xp per piece), by fighter_rating_data
    static int upgradeResearch(Ctx c)
    {
        var r = c.p.Find("playerResearchs", c.C("updatedResearchId"));
        if (r == null) return Bad(c, "no such research");
        long exp = 0;
        foreach (var id in c.cmd["destroyedFighterIdList"]?.AsArray().Select(J.S) ?? [])
        {
            var f = c.p.Find("playerFighters", id);
            if (f == null || Used(f)) return Bad(c, "cannot use fighter " + id);
            var rt = Rating(T.Row("fighter_type", J.S(f["fighterKey"])));
            // A sacrificed fighter gives its rating's material_research_center_xp_add times
            // material_mul.
            exp += J.L(rt["material_research_center_xp_add"]) * J.L(rt["material_mul"]);
            DeleteFighter(c, f);
        }
        foreach (var o in c.cmd["destroyedFighterMaterialIdList"]?.AsArray() ?? [])
        {
            var m = c.p.Find("playerFighterMaterials", J.S(o["id"]));
            int n = J.I(o["count"]);
            // Each material entry gives its count times the rating's xp per piece, and the stack
            // must hold at least that count.
            if (m == null || n <= 0 || J.I(m["count"]) < n) return Bad(c, "not enough material");
            exp += n * J.L(Rating(T.Row("fighter_type", MaterialFighter(m)))["material_research_center_xp_add"]);
            Stack(c, "playerFighterMaterials", "updatedFighterMaterials", "fighterMaterialKey", J.S(m["fighterMaterialKey"]), -n);
        }
        r["exp"] = J.L(r["exp"]) + exp;
        var rows = T.A("research_center_level_exp");
        // The level becomes the last row whose exp threshold the total reaches, and the scan stops
        // at the first row above it: thresholds 0, 100 and 300 with 150 exp give level 1.
        for (int j = 0; j < rows.Count && J.L(rows[j]["exp"]) <= J.L(r["exp"]); j++) r["level"] = j;
        c.Up("updatedResearchs", r);
        Mark(c, 12);
        return 0;
    }

    // a chest needs its key (and the key its chest): one each, or ten each for type 0; each opening draws one entry of the chest's content
    static int useChest(Ctx c)
    {
        var it = c.p.Find("playerItems", c.C("chestId"));
        var pairs = new Dictionary<string, string> { ["210019"] = "210023", ["210020"] = "210024", ["210021"] = "210025", ["210022"] = "210026" };
        // Either the chest or its key may be named, and a key maps back to its chest; any other
        // item finds no pair, so chest is null and the call refuses.
        string k = J.S(it?["itemKey"]), chest = pairs.ContainsKey(k) ? k : pairs.FirstOrDefault(x => x.Value == k).Key;
        // Type 1 opens one chest; any other type opens ten.
        int n = c.CI("type") == 1 ? 1 : 10;
        if (chest == null || ItemCount(c.p, chest) < n || ItemCount(c.p, pairs[chest]) < n) return Bad(c, "chest or key missing");
        AddItem(c, chest, -n);
        AddItem(c, pairs[chest], -n);
        var content = J.Pairs(J.S(T.Row("item_type", chest)["content"])).ToList();
        // Draws are uniform and with replacement, so entries may repeat; the result string lists
        // every draw as key:count.
        var got = Enumerable.Range(0, n).Select(_ => content[Random.Shared.Next(content.Count)]).ToList();
        foreach (var (key, cnt) in got) Grant(c, key, cnt);
        c.r["content"] = string.Join(",", got.Select(g => g.Item1 + ":" + g.Item2));
        return 0;
    }

    static int useGiftPackage(Ctx c)
    {
        var it = c.p.Find("playerItems", c.C("giftPackageId"));
        if (it == null || J.I(it["count"]) < 1) return Bad(c, "no such gift package");
        AddItem(c, J.S(it["itemKey"]), -1);
        // A gift package grants its whole content at once, unlike a chest, which draws single
        // entries from it.
        GrantAll(c, J.S(T.Row("item_type", J.S(it["itemKey"]))["content"]));
        return 0;
    }
}
