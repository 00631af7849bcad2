/*
 * Plays the campaign through its screens for a fresh player and checks the results in the same
 * server record the client reads. When a test needs a set-up, it edits that record: adds level
 * records for 1-2 to 1-4 to open them and sets lastLevelDataKey to choose where the chapter opens.
 * It may also set energy, gold, VIP or fighter stats. It then calls Reenter so the client reloads
 * the record, and ToChapterOne to reach the level screen. The helpers below only navigate, format
 * text or look up a level record.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Britero;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static DraroMex.Tests.Harness;
using J = Servers.J;

namespace DraroMex.Tests
{
	// The PvE campaign, its ranking and the unlock notice through the real screens against the stand-in server.
	public class CampaignTests
	{
		/// <summary>
		/// Opens the campaign and chapter one; callers mostly ignore the screen dump Do returns.
		/// </summary>
		static string ToChapterOne() => Do("click btn_campaign", "click btn_chapter");
		/// <summary>
		/// Formats the localised text for key with the given arguments, as the screens do.
		/// </summary>
		static string T(string key, params object[] a) => string.Format(TextData.Instance[key], a);
		/// <summary>
		/// First throws if the player has no record for that level key, so only call it for levels
		/// known to exist.
		/// </summary>
		static JsonObject Level(string nick, string key) => Server(nick).Of("playerLevelDatas").First(l => J.S(l["levelKey"]) == key);

		[Fact]
		public void NewPlayerFightsLevelOneFromTheLineupScreenAndGetsStarsAndAwards()
		{
			string nick = NewPlayer();
			Do("click btn_campaign", "click btn_ranking", "click btn_back", "click btn_chapter"); // the ranking fetched once: not again within its refresh time
			// Dropping the player's fighter on the empty cell tagged #3 must store it server-side
			// in the slot whose slotIndex is 3; the assertion picks the first slot with a
			// non-empty fighterId.
			Do("click btn_fight", "drag campaign_fighter_self_cell(Clone) campaign_fighter_empty_cell(Clone)#3");
			Assert.Equal(3, J.I(Server(nick).Of("playerLineupSlots").First(s => J.S(s["fighterId"]) != "")["slotIndex"]));
			Assert.DoesNotContain("error:", Do("click btn_continue", "wait 200", "click btn_confirm"));
			Assert.Equal(TextData.Instance["fight_win_title"], Text("txt_fight_win_title"));
			Assert.True(new[] { 1, 2, 3 }.All(i => Player.Find("img_star" + i).GetComponent<Image>().enabled));
			// The three lit stars are also stored on the server's record for level 010101.
			Assert.Equal(3, J.I(Level(nick, "010101")["starCount"]));
			Assert.Equal(("100", "60"), (Text("txt_bonus"), Text("txt_player_exp")));
			Assert.Equal(("10100", "520"), (Text("txt_cash"), Text("txt_gold"))); // level 2's award: 20 coins
			Do("click btn_continue");
			Assert.Equal(GameUtils.GetNameByTypeId("112001"), Text("txt_fighter_name"));
			Do("click btn_continue", "click btn_back", "click btn_ranking");
			Assert.Equal("3", Text("txt_now_get_star"));
		}

		// level 1-3 must be won within 10 rounds: a tough but toothless fighter outlasts them, the enemy flees, a dialog tells why
		[Fact]
		public void AFightLostOnTheRoundLimitEndsWithADialogAndOffersTheUpgradeShortcuts()
		{
			string nick = NewPlayer();
			var p = Server(nick);
			// Records for 1-2 and 1-3 open those levels; lastLevelDataKey below makes the chapter
			// open on 1-3.
			foreach (var k in new[] { "010102", "010103" })
				p.L("playerLevelDatas").Add(new JsonObject { ["id"] = "l" + k, ["levelKey"] = k, ["dailyAttackCount"] = 0, ["starCount"] = 0, ["updatedAt"] = J.Now });
			var f = p.Of("playerFighters").First();
			(p.Info["lastLevelDataKey"], f["hp"], f["attack"]) = ("010103", 100000, 1);
			Reenter();
			ToChapterOne();
			Do("click btn_fight", "click btn_continue", "wait 300");
			// The round counter reads 11, one past the limit of 10, when the dialog appears.
			Assert.Equal((TextData.Instance["campaign_killall_round_fail"], "11"), (Text("txt_dialog"), Text("txt_round")));
			// The dialog must be dismissed before the result popup can be confirmed.
			Do("click tutorial_dialog(Clone)", "wait 5", "click btn_confirm");
			Assert.Equal(TextData.Instance["fight_lose_title"], Text("txt_fight_win_title"));
			// A lost fight stores no stars.
			Assert.Equal(0, J.I(Level(nick, "010103")["starCount"]));
			// The lose screen's button leads to the fighter list, one of the upgrade shortcuts.
			Do("click btn_fight_lose");
			Assert.NotNull(Player.Find("fighter_list(Clone)"));
		}

		// level 1-4 is a boss level: its warning plays out before round 1, then the fight runs on to its popup
		[Fact]
		public void ABossLevelShowsItsWarningThenFightsToTheEnd()
		{
			string nick = NewPlayer();
			var p = Server(nick);
			foreach (var k in new[] { "010102", "010103", "010104" })
				p.L("playerLevelDatas").Add(new JsonObject { ["id"] = "l" + k, ["levelKey"] = k, ["dailyAttackCount"] = 0, ["starCount"] = k == "010104" ? 0 : 1, ["updatedAt"] = J.Now });
			(p.Info["lastLevelDataKey"], p.Of("playerFighters").First()["attack"]) = ("010104", 100000);
			Reenter();
			ToChapterOne();
			// Only a short wait, so the boss warning effect is still on screen when checked.
			Do("click btn_fight", "click btn_continue", "wait 1");
			Assert.NotNull(Player.Find("campaign_boss_prompt_effect(Clone)"));
			Do("wait 300", "click btn_confirm");
			Assert.Equal(TextData.Instance["fight_win_title"], Text("txt_fight_win_title"));
		}

		[Fact]
		public void SweepNeedsAStarAndLevelOrVipThenFightsTenTimesAndCoolsDown()
		{
			string nick = NewPlayer();
			ToChapterOne();
			// Without a star on 1-1 the ten-fight sweep is refused first.
			Do("click btn_fight_10_times");
			Assert.Equal(TextData.Instance["can_not_use_multi_attack_before_win"], Text("txt_information"));
			var p = Server(nick);
			// Level returns the live server object, so this edit takes effect after Reenter.
			Level(nick, "010101")["starCount"] = 3;
			Reenter();
			ToChapterOne();
			Do("click btn_fight_10_times");
			Assert.Equal(TextData.Instance["multi_fight_level_and_vip_locked"], Text("txt_information"));
			// At level 5 the sweep opens without VIP.
			p["level"] = 5;
			Reenter();
			ToChapterOne();
			Do("click btn_fight_10_times");
			// Exactly ten result entries appear: the tenth exists and no eleventh.
			Assert.Equal(T("multi_fight_win_title", 10), Text("txt_index_title#10"));
			Assert.Null(Player.Find("txt_index_title#11"));
			Assert.Equal("10 / 60", Text("txt_thew"));
			Do("click btn_continue", "click btn_fight_10_times");
			Assert.Equal(T("warning_reset_multi_attack_cooldown", 20), Text("txt_content")); // 10 coins a started 5 minutes of 10
			Do("click btn_confirm");
			// From the new player's 500 gold, paying the 20 leaves 480, and the server clears
			// nextMultiAttackTime to 0.
			Assert.Equal(("480", 0L), (Text("txt_gold"), p["nextMultiAttackTime"]));
		}

		[Fact]
		public void TooLittleEnergyOffersTheEnergyItemOrElseTheBlackMarket()
		{
			string nick = NewPlayer();
			var p = Server(nick);
			(p["pveEnergy"], p["pveEnergyFullTime"]) = (0, J.Now + 60 * 360000);
			Reenter();
			ToChapterOne();
			Do("click btn_fight");
			// The warnings name item 210015 by the name its item type gives.
			string pack = Item.MakeDummyItem("210015").GetName();
			Assert.Equal(T("warning_get_pve_energy", pack), Text("txt_content"));
			// With none owned, confirming sends the player to the black market.
			Do("click btn_confirm");
			Assert.NotNull(Player.Find("blackmarket_base(Clone)"));
			// One pack is put straight into the server's item list, so the next attempt offers to
			// use it.
			p.L("playerItems").Add(new JsonObject { ["id"] = "pack", ["itemKey"] = "210015", ["count"] = 1, ["totalBuy"] = 0, ["dailyBuy"] = 0, ["nextDailyBuyResetTime"] = 0 });
			Reenter();
			ToChapterOne();
			Do("click btn_fight");
			Assert.Equal(T("warning_use_pve_energy", pack, 1), Text("txt_content"));
			Do("click btn_confirm");
			// Using the pack refills energy to the 60 cap.
			Assert.Equal("60 / 60", Text("txt_thew"));
		}

		[Fact]
		public void TheLastEnergyPointShowsOnceTheFullTimeHasPassedWithoutAServerCall()
		{
			string nick = NewPlayer();
			(Server(nick)["pveEnergy"], Server(nick)["pveEnergyFullTime"]) = (59, J.Now + 120000);
			Reenter();
			Assert.Equal("59 / 60", Text("txt_thew"));
			Do("wait 150");
			Assert.Equal("60 / 60", Text("txt_thew"));
		}

		[Fact]
		public void TheDailyCapResetsForCoinsWithVipButNotOnPlainLevels()
		{
			string nick = NewPlayer();
			var p = Server(nick);
			foreach (var k in new[] { "010102", "010103", "010104" })
				p.L("playerLevelDatas").Add(new JsonObject { ["id"] = "l" + k, ["levelKey"] = k, ["dailyAttackCount"] = 0, ["starCount"] = 1, ["updatedAt"] = J.Now });
			(p.Info["lastLevelDataKey"], Level(nick, "010104")["dailyAttackCount"], Level(nick, "010101")["dailyAttackCount"]) = ("010104", 3, 20);
			Reenter();
			ToChapterOne();
			Do("click btn_fight");
			// The reset for 1-4 is offered at 50 gold.
			Assert.Equal(T("warning_reset_attack_count", 50), Text("txt_content"));
			Do("click btn_confirm");
			// Without VIP, confirming the reset is refused.
			Assert.Equal(TextData.Instance["need_vip_to_refresh_attack_count"], Text("txt_information"));
			p["vip"] = 1;
			Reenter();
			ToChapterOne();
			Do("click btn_fight", "click btn_confirm");
			// With VIP the reset goes through: 500 − 50 = 450 gold, and 1-4's daily count is back
			// to 0.
			Assert.Equal(("450", 0), (Text("txt_gold"), J.I(Level(nick, "010104")["dailyAttackCount"])));
			// Level 1-1, at 20 attacks, only reports that no attacks are left; no reset is
			// offered.
			Do("click campaign_level_button(Clone)", "click btn_fight", "click btn_confirm");
			Assert.Equal(TextData.Instance["no_enough_attack_count"], Text("txt_information"));
		}

		[Fact]
		public void TheChapterEnergyRewardNeedsAllStarsAndIsPaidOnce()
		{
			string nick = NewPlayer();
			ToChapterOne();
			Do("click campaign_pve_energy_button(Clone)", "click btn_get");
			Assert.Equal(TextData.Instance["condition_not_match"], Text("txt_information"));
			// 12 is used as the chapter's full star count, which the reward requires.
			Server(nick).Of("playerChapterDatas").First()["currentChapterStarCount"] = 12;
			Reenter();
			ToChapterOne();
			Do("click campaign_pve_energy_button(Clone)", "click btn_get");
			// The reward adds 20 energy above the cap: 60 + 20 shows as 80 / 60.
			Assert.Equal((TextData.Instance["pve_energy_reward_get"], "80 / 60"), (Text("txt_information"), Text("txt_thew")));
			// A second claim for the same chapter is refused.
			Do("wait 3", "click btn_get");
			Assert.Equal(TextData.Instance["energy_already_get"], Text("txt_information"));
		}

		[Fact]
		public void RankingListsPlayersByStarsAndShowsOnesLineupReadOnly()
		{
			string top = NewPlayer();
			// One more than every existing player's score, so this player ranks first whatever
			// earlier tests left on the server.
			int best = Servers.Game.Players.Values.Max(p => J.I(p.S["playerPveRanking"]["score"])) + 1;
			Server(top).S["playerPveRanking"]["score"] = best;
			// The second new player becomes the client's player and looks at the ranking.
			NewPlayer();
			Do("click btn_campaign", "click btn_ranking");
			Assert.Equal((top, best.ToString()), (Text("txt_player_name"), Text("txt_star_score")));
			// Checking a lineup before selecting a row only warns.
			Do("click btn_check");
			Assert.Equal(TextData.Instance["warning_please_select_ranking_player"], Text("txt_information"));
			Do("click campaign_star_ranking_cell(Clone)", "click btn_check");
			Assert.Equal(top, Text("lineup_base(Clone)/txt_player_name"));
			Do("click btn_back");
			// Viewing another player's lineup switches the player data; going back must return to
			// the client's own.
			Assert.True(GameData.Instance.IsUseMyPlayerData());
			Assert.NotNull(Player.Find("campaign_star_ranking(Clone)"));
		}

		[Fact]
		public void ALevelUpShowsTheUnlockNoticeWhoseGoButtonOpensTheFeature()
		{
			string nick = NewPlayer();
			(Server(nick)["level"], Server(nick)["exp"]) = (2, 150);
			Reenter();
			ToChapterOne();
			Do("click btn_fight", "click btn_continue", "wait 200", "click btn_confirm", "click btn_continue", "click btn_continue");
			// The level-3 notice shows the new level, a 30-coin award and the first unlock type.
			Assert.Equal(("3", "+30", TextData.Instance["level_unlock_type_1"]), (Text("txt_force_level"), Text("txt_coins"), Text("txt_function_name")));
			// The notice has no close button, only its go button.
			Assert.Null(Player.Find("message_unlock(Clone)/btn_close"));
			Do("click btn_go");
			// Go opens the feature just unlocked, a Blood War scene.
			Assert.StartsWith("BloodWar", SceneManager.Instance.GetTopScene().GetType().Name);
		}
	}
}
