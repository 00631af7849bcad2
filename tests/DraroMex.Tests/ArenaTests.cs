using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Britero;
using UnityEngine;
using Xunit;
using static DraroMex.Tests.Harness;

namespace DraroMex.Tests
{
	// Arena duels and the arena's exchange shop: HomeScene -> ChallengeHomeScene -> UIUtils.EnterArena -> ArenaBaseScene.
	public class ArenaTests : System.IDisposable
	{
		// Each test starts on a ladder of NPCs alone and no defender locked, whatever other tests' players (strong or locked) did before.
		public ArenaTests() { foreach (var f in new[] { "Arena", "Locks" }) ((dynamic)typeof(Servers.Game).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear(); }
		// Leaves the arena, so its refresh timer does not fetch for the next test's player during its logout.
		public void Dispose() => Do("click btn_back");

		static string T(string key, params object[] a) => string.Format(TextData.Instance[key], a);

		// A level 5 player (with a strong fighter when asked) re-entered and in the arena.
		static Servers.P ToArena(string nick, bool strong = false)
		{
			var p = Server(nick);
			p["level"] = 5;
			if (strong) foreach (var k in new[] { "attack", "defence", "hp" }) p.Of("playerFighters").First()[k] = 100000;
			Reenter();
			Do("click btn_challenge", "click btn_arena");
			Assert.NotNull(Player.Find("arena_ranking(Clone)"));
			return p;
		}

		static void Give(Servers.P p, string item, int n) => p.L("playerItems").Add(new JsonObject { ["id"] = item + "x", ["itemKey"] = item, ["count"] = n, ["totalBuy"] = 0, ["dailyBuy"] = 0, ["nextDailyBuyResetTime"] = 0 });

		static int Rank => int.Parse(Text("txt_current_ranking"));

		[Fact]
		public void UnlockChallengeScoreAndEnergyPrompt()
		{
			string nick = NewPlayer();
			Do("click btn_challenge", "click btn_arena");
			Assert.Equal(T("arena_unlock_at_level", 2), Text("txt_information"));

			var p = ToArena(nick, true);
			int me = Rank;
			Do("click arena_ranking_cell(Clone)", "click btn_challenge");
			Assert.NotNull(Player.Find("battle_ui(Clone)"));
			for (int i = 0; i < 60 && Player.Find("battle_win_lose(Clone)") == null; i++) Player.Wait(10);
			Do("click btn_confirm");
			Assert.Equal(TextData.Instance["fight_win_pvp_title"], Text("txt_fight_win_title"));
			Assert.Equal("10", Text("txt_bonus"));
			Do("click btn_continue");
			Assert.Equal(me - 1, Rank);
			Assert.Equal("4", Text("txt_challenge_time_remain"));
			Assert.Equal(10, p["pvpScore"]);

			(p["pvpEnergy"], p["pvpEnergyFullTime"]) = (1, Servers.J.Now + 19L * 1800000);
			Do("click btn_back", "click btn_arena", "click arena_ranking_cell(Clone)", "click btn_challenge");
			Assert.Equal(T("warning_get_pvp_energy", GameUtils.GetNameByTypeId("210017")), Text("txt_content"));
			Do("click btn_confirm");
			Assert.NotNull(Player.Find("blackmarket_base(Clone)"));
		}

		// Exactly the first item's point_needed (100) buys it; the second (200) is refused.
		[Fact]
		public void ShopBuysWithScoreAndRefusesTooLittle()
		{
			string nick = NewPlayer();
			Server(nick)["pvpScore"] = 100;
			var p = ToArena(nick);
			Do("toggle toggle_exchange", "click blackmarket_gift_cell(Clone)#2", "click btn_exchange");
			Assert.Equal(TextData.Instance["no_enough_score"], Text("txt_information"));
			Do("wait 3", "click blackmarket_gift_cell(Clone)", "click btn_exchange");
			Assert.Equal(TextData.Instance["exchange_success"], Text("txt_information"));
			Assert.Equal("0", Text("txt_current_score"));
			Assert.Equal(2, p.Of("playerItems").Where(i => Servers.J.S(i["itemKey"]) == "210017").Sum(i => Servers.J.I(i["count"])));
		}

		// Used-up fights take the PvP badge and low energy takes item 210017, each after the code's prompt; the server answers 2050 and 2039 otherwise.
		[Fact]
		public void BadgeAndEnergyItemRestoreFightsAndServerCodes()
		{
			string nick = NewPlayer();
			var p = Server(nick);
			(p["pvpDailyCount"], p["pvpUpdatedAt"], p["pvpEnergy"], p["pvpEnergyFullTime"]) = (5, Servers.J.Now, 1, Servers.J.Now + 19L * 1800000);
			Give(p, "210028", 1);
			Give(p, "210017", 1);
			ToArena(nick);
			Assert.Equal("0", Text("txt_challenge_time_remain"));
			Do("click arena_ranking_cell(Clone)", "click btn_challenge");
			Assert.Equal(T("warning_use_pvp_badge", GameUtils.GetNameByTypeId("210028"), 1), Text("txt_content"));
			Do("click btn_confirm");
			Assert.Equal("5", Text("txt_challenge_time_remain"));

			Do("click arena_ranking_cell(Clone)", "click btn_challenge");
			Assert.Equal(T("warning_use_pvp_energy", GameUtils.GetNameByTypeId("210017"), 1), Text("txt_content"));
			int badge = 0, fight = 0;
			HttpClient.UsePvpBadge(d => { }, c => badge = c);
			HttpClient.GetPvpPlayerDataAndResult(Rank - 1, d => { }, c => fight = c);
			Player.Wait(1);
			Assert.Equal((2050, 2039), (badge, fight));
			Do("click btn_confirm");
			Assert.Equal(11, p["pvpEnergy"]);
		}

		// A defender just challenged (the farthest rank above, so no other test's lock is on it) is locked against other challengers (2043).
		[Fact]
		public void ChallengedDefenderIsLockedForOthers()
		{
			ToArena(NewPlayer(), true);
			string name = Text("txt_player_name#5");
			Do("click arena_ranking_cell(Clone)#5", "click btn_challenge");
			for (int i = 0; i < 60 && Player.Find("battle_win_lose(Clone)") == null; i++) Player.Wait(10);
			Do("click btn_confirm", "click btn_continue", "click btn_back");
			ToArena(NewPlayer());
			int k = Enumerable.Range(1, 8).First(n => Text("txt_player_name#" + n) == name);
			Do("click arena_ranking_cell(Clone)#" + k, "click btn_challenge");
			Assert.Equal(TextData.Instance["defender_locked"], Text("txt_information"));
		}

		// ArenaRefreshTimeUpdate fetches getPvpInfo once nextPvpScoreGetTime passes, and the server pays the rank's points for each whole interval passed.
		[Fact]
		public void RefreshTimerPaysTheRanksPoints()
		{
			var p = ToArena(NewPlayer());
			int award = BattleDataMgr.Instance.GetPvpPointAward(Rank);
			Servers.J.Shift += 1801000;
			try { Do("wait 1801"); } finally { Servers.J.Shift -= 1801000; }
			Assert.Equal(3 * award, p["pvpScore"]);
			Assert.Equal(3 * award, GameData.Instance.MyPlayerData.mPlayerInfo.pvpScore);
		}
	}
}
