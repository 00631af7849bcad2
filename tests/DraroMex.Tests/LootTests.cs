/*
 * Plays fragment looting and oil field occupation through the challenge screens. For each test,
 * the constructor fixes the server clock, the NPC loot rate and the oil field table, and Dispose
 * restores them. Players come from NewPlayer and are raised by Up to level 6, with a winning
 * fighter when asked, then re-entered. Pick cycles enemy lists until a wanted enemy appears. The
 * last test sends game actions straight through HttpClient, with Call turning the callbacks into a
 * result code, to check that the server applies only its own prices.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static DraroMex.Tests.Harness;

namespace DraroMex.Tests
{
	// Loot fragments and oil fields: HomeScene -> ChallengeHomeScene -> UIUtils.EnterLootFragment / EnterLootOilField.
	public class LootTests : IDisposable
	{
		/// <summary>
		/// Formats a TextData entry with arguments, so expected messages match the client's.
		/// </summary>
		static string T(string key, params object[] a) => string.Format(TextData.Instance[key], a);

		// the server clock at 12:00 (players can be looted from 10:00 on), NPCs always dropping their fragment, every oil field free
		readonly JsonNode m_rate;
		/// <summary>
		/// Reads the server's non-public static Oil table by reflection; dynamic lets the tests
		/// clear and index it without its type.
		/// </summary>
		static dynamic Oil => typeof(Servers.Game).GetField("Oil", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		/// <summary>
		/// Shift moves the server clock by the gap from now to today at 12:00. The loot rate is
		/// deep-cloned before 100 replaces it, so Dispose can put the same node back.
		/// </summary>
		public LootTests() { Start(); Oil.Clear(); Servers.J.Shift = (long)(DateTime.Today.AddHours(12) - DateTime.Now).TotalMilliseconds; m_rate = Servers.T.Srv["config"]["loot_npc_rate"].DeepClone(); Servers.T.Srv["config"]["loot_npc_rate"] = 100; }
		public void Dispose() { Servers.J.Shift = 0; Servers.T.Srv["config"]["loot_npc_rate"] = m_rate; }

		// a level 6 player, with a strong fighter when asked, re-entered
		static Servers.P Up(string nick, bool strong = true)
		{
			var p = Server(nick);
			p["level"] = 6;
			// Sets attack, defence and hp, and each one's refit value, to 100000 on the first
			// fighter in one tuple assignment.
			if (strong) foreach (var k in new[] { "Attack", "Defence", "Hp" }) (p.Of("playerFighters").First()[k.ToLower()], p.Of("playerFighters").First()["refit" + k]) = (100000, 100000);
			Reenter();
			return p;
		}

		// clicks the enemy cell whose text NAME is TEXT, changing enemies until one shows
		static void Pick(string name, string text)
		{
			// After 30 rounds of changing enemies without a match, the test fails.
			for (int t = 0; t < 30; t++)
			{
				// i is the 1-based index of the first of five cells showing the text, or 0 when
				// none does.
				int i = Enumerable.Range(1, 5).FirstOrDefault(i => Text(name + "#" + i) == text);
				if (i > 0) { Do("click loot_fragment_enemy_cell(Clone)#" + i); return; }
				Do("click btn_change_enemy");
			}
			Assert.Fail("no enemy " + text);
		}

		static string S(JsonNode n) => Servers.J.S(n);

		[Fact]
		public void LootFromNpcAndPlayerCombineAndNoEnergyPrompt()
		{
			string other = NewPlayer();
			Server(other).L("fragmentSelfList").Add(new JsonObject { ["id"] = "f" + other, ["typeId"] = "120202", ["num"] = 1 });
			string nick = NewPlayer();
			Do("click btn_challenge", "click btn_loot_fragment");
			// A new player is below level 4, so the unlock message shows instead of the fragment
			// screen.
			Assert.Equal(T("loot_fragment_unlock_at_level", 4), Text("txt_information"));
			var p = Up(nick);
			// npc is the loot-percent label that Pick looks for; missile is the name of 20002, the
			// missile the fragments combine into.
			string npc = TextData.Instance["loot_low_percent"], missile = Missile.MakeDummyMissile("20002").GetName();
			Do("click btn_challenge", "click btn_loot_fragment", "click loot_fragment_empty_cell(Clone)");
			Pick("txt_loot_percent", npc);
			// The wait lets the battle run before its result is confirmed.
			Do("click btn_loot", "wait 300", "click btn_confirm");
			Assert.Contains(missile, Text("txt_fragment_name"));
			Do("click btn_continue", "click loot_fragment_empty_cell(Clone)");
			Pick("txt_player_name", other);
			Do("click btn_loot", "wait 300", "click btn_confirm");
			Assert.Equal(TextData.Instance["battle_successed"], Text("txt_congratulation"));
			// Beating the other player took its only fragment, so its list is empty.
			Assert.Empty(Server(other).L("fragmentSelfList"));
			Do("click btn_continue", "click loot_fragment_empty_cell(Clone)");
			Pick("txt_loot_percent", npc);
			Do("click btn_loot_ten");
			Assert.Contains(missile, Text("txt_fragment_name"));
			Do("click btn_continue", "click btn_combine");
			Assert.Equal(missile, Text("loot_fragment_combine_success(Clone)/txt_fragment_name"));
			// Combining uses up every fragment and adds missile 20002 to the player's missiles.
			Assert.Empty(p.L("fragmentSelfList"));
			Assert.Contains(p.Of("playerMissiles"), m => S(m["missileKey"]) == "20002");
			Assert.Null(p.S["_battleDebug"]);

			(p["pvpEnergy"], p["pvpEnergyFullTime"]) = (1, Servers.J.Now + 19L * 1800000);
			Reenter();
			Do("click btn_challenge", "click btn_loot_fragment", "click loot_fragment_empty_cell(Clone)", "click loot_fragment_enemy_cell(Clone)", "click btn_loot");
			Assert.Equal(T("warning_get_pvp_energy", GameUtils.GetNameByTypeId("210017")), Text("txt_content"));
		}

		[Fact]
		public void OccupyWinExtendCancelQuickOccupyAndSell()
		{
			string other = NewPlayer();
			Do("click btn_challenge", "click btn_loot_oil_field");
			// Oil fields open at level 6.
			Assert.Equal(T("loot_oil_field_unlock_at_level", 6), Text("txt_information"));
			// No strong fighter is needed: the fields were all cleared, so the other player
			// occupies a free one.
			Up(other, false);
			Do("click btn_challenge", "click btn_loot_oil_field", "click loot_oil_field_button(Clone)", "click btn_occupy");
			Assert.Equal(other, Text("txt_occupy_player"));

			string nick = NewPlayer();
			// The player gets 10 oil, which is sold at the end for 10 times the price.
			Server(nick).Info["_oil"] = 10;
			var p = Up(nick);
			// The field is held by the other player, so occupying it means a battle that the
			// strong fighter wins.
			Do("click btn_challenge", "click btn_loot_oil_field", "click loot_oil_field_button(Clone)", "click btn_occupy", "wait 300", "click btn_confirm");
			Assert.Equal(nick, Text("txt_occupy_player"));
			Assert.Null(p.S["_battleDebug"]);
			long coins = p["coins"];
			Do("click btn_extend_occupy");
			Assert.Equal(TextData.Instance["extend_occupy_successed"], Text("txt_information"));
			// Extending costs exactly 10 coins.
			Assert.Equal(coins - 10, p["coins"]);
			Do("click btn_cancel_occupy");
			Assert.Null(Player.Find("loot_oil_field_occupied(Clone)"));
			Do("click btn_battle_message");
			Assert.Equal(TextData.Instance["oil_report3"], Text("txt_progress_title")); // the newest report on top
			Do("click btn_confirm");
			Do("click btn_quick_occupy", "click loot_oil_field_button(Clone)", "click btn_confirm", "click loot_oil_field_button(Clone)", "click btn_occupy", "click btn_confirm");
			Assert.NotNull(Player.Find("loot_oil_field_occupied(Clone)"));

			Do("click btn_sell", "click btn_cancel", "click btn_sell"); // the price refresh runs from the second open on
			string price = Text("txt_price");
			Do("wait 61");
			Assert.Equal(price, Text("txt_price")); // the next price is due at 13:00
			// Selling all 10 oil at the shown price adds 10 × price to cash, and the oil shown
			// drops to 0.
			long cash = p["cash"] + 10 * int.Parse(price);
			Do("click btn_sell");
			Assert.Equal(cash, p["cash"]);
			Assert.Equal("0", Text("txt_oil_value"));
		}

		[Fact]
		public void HeldSlotShowsTheLiveFieldAfterTheFirstEnds()
		{
			string nick = NewPlayer();
			// The first field started 30 s short of 8 hours ago and the second just now; both are
			// held by the player.
			foreach (var (id, start) in new[] { ("691001", Servers.J.Now - 8 * 3600000L + 30000), ("692001", Servers.J.Now) })
				Oil[id] = new JsonObject { ["id"] = id, ["playerId"] = Server(nick).Id, ["startTime"] = start, ["buyTimes"] = 0, ["nickName"] = nick, ["level"] = 6 };
			Up(nick, false);
			// After 40 s, the first field's 8 hours are over, and only one occupied slot remains.
			Do("click btn_challenge", "click btn_loot_oil_field", "wait 40");
			Assert.NotNull(Player.Find("loot_oil_field_occupied(Clone)"));
			Assert.Null(Player.Find("loot_oil_field_occupied(Clone)#2"));
			Do("click loot_oil_field_occupied(Clone)/loot_oil_field_button(Clone)");
			// The slot now shows the live field, which can still be extended.
			Assert.NotNull(Player.Find("btn_extend_occupy"));
		}

		// a game action sent as the client sends it; 0 or the error code
		static int Call(Action<HttpManager.SuccessHandler, HttpManager.FailHandler> send)
		{
			// r stays -2 if neither callback ran during Settle; success sets 0 and failure sets
			// the error code.
			int r = -2;
			send(_ => r = 0, e => r = e);
			Player.Settle();
			return r;
		}

		// The client sends the prices itself (costCoin, cliPrice); the server takes only its own.
		[Fact]
		public void ServerRefusesPricesOtherThanItsOwn()
		{
			var p = Up(NewPlayer(), false);
			p.Info["_oil"] = 10;
			long coins = p["coins"], cash = p["cash"];
			Do("click btn_challenge", "click btn_loot_oil_field");
			// A costCoin of 0 is refused with 9001, while 20 goes through and takes 20 coins.
			Assert.Equal(9001, Call((ok, no) => HttpClient.OccupyOilField("691001", "-1", 0, ok, no)));
			Assert.Equal(0, Call((ok, no) => HttpClient.OccupyOilField("691001", "-1", 20, ok, no)));
			Assert.Equal(coins - 20, p["coins"]);
			// Extending with a client price of 1 is refused, and the coins stay the same.
			Assert.Equal(9001, Call((ok, no) => HttpClient.ExtendOilField("691001", 1, ok, no)));
			Assert.Equal(coins - 20, p["coins"]);
			// Selling at a client price of 1 is refused, and the cash stays the same.
			Assert.Equal(9001, Call((ok, no) => HttpClient.SellOil(1, ok, no)));
			Assert.Equal(cash, p["cash"]);
		}
	}
}
