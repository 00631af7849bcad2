/*
 * Drives Blood War end to end through the real screens, using the same server record that the
 * client reloads. The first test edits that record: level, extra fighters, lineup slots and,
 * between steps, the Blood War state itself. It calls Reenter after the pre-fight edits so the
 * client sees them, then forces a win at stage 15, a reward, an upgrade, a loss and the ranking.
 * The theory checks BloodWarHelper's choice of scene, which depends only on the four state flags.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static DraroMex.Tests.Harness;

namespace DraroMex.Tests
{
	// Blood War: the gauntlet from ChallengeHomeScene, its upgrades, rewards and ranking.
	public class BloodWarTests
	{
		[Fact]
		public void NewPlayerRunsTheGauntletUpgradesCollectsLosesAndIsRanked()
		{
			string nick = NewPlayer();
			var p = Server(nick);
			// Below level 3 the Blood War button shows the unlock notice formatted with level 3;
			// the assertion searches the screen dump for that text.
			Assert.Contains(string.Format(TextData.Instance["bloodwar_unlock_at_level"], 3), Do("click btn_challenge", "click btn_bloodwar", "screen"));
			p["level"] = 3;
			// Grants four more fighters so the lineup holds five; pass i takes fighter i and puts
			// it in lineup slot i, leaving index 0 and slot 0 as they were.
			for (int i = 1; i < 5; i++)
			{
				Srv(nick, "Grant", "13001", 1);
				var f = p.Of("playerFighters").ElementAt(i);
				Srv(nick, "AddFighterExp", f, 100000000L);
				(f["hp"], f["attack"]) = (10000000, 100000); // sure to win stage 15 whatever the seed
				Srv(nick, "PutInSlot", (JsonObject)p.L("playerLineupSlots")[i], f);
			}
			// The edits above were made on the server record only, so the client must re-enter to
			// load them.
			Reenter();
			Do("click btn_challenge", "click btn_bloodwar", "click btn_challenge_again");
			// A fresh run opens on the first-upgrade screen with 0 in its text; one upgrade then
			// shows 1% attack.
			Assert.Equal(string.Format(TextData.Instance["bloodwar_first_upgrade_info"], 0), Text("txt_bloodwar_first_upgrade_info"));
			Do("click bloodwar_attribute_upgrade_cell(Clone)", "click btn_addition");
			Assert.Equal("1%", Text("txt_attack_percent"));

			// stage 15 ends a reward group (every 5 stages) and brings an upgrade (every 3)
			var b = p.S["playerBloodWarState"];
			(b["battleLevelCurrent"], b["scoreCurrent"]) = (15, 40);
			// Cash before the fight, so the reward can be checked as an exact difference.
			long cash = p["cash"];
			Do("click btn_back", "click btn_bloodwar", "click bloodwar_difficulty_fighter_btn(Clone)", "click btn_fight", "wait 300", "click btn_confirm");
			// The stars won are whatever the fight added to the score of 40 set above, so the
			// later checks work for any result.
			int stars = (int)b["scoreCurrent"] - 40;
			Assert.Equal(stars + "x1", Text("txt_get_star_number"));
			Assert.Equal(string.Format(TextData.Instance["attribute_update_info"], 3), Text("txt_attribute_update_info"));
			Assert.Equal(string.Format(TextData.Instance["reward_info"], 5), Text("txt_reward_info"));
			Do("click btn_continue");
			Assert.Equal(string.Format(TextData.Instance["get_star"], 11, 15), Text("txt_get_star"));
			foreach (var e in b["enemyIdList"].AsArray()) e["playerCount"] = 1; // the next fight with the unlevelled first fighter alone
			Do("click btn_get_award", "click btn_confirm");
			Assert.Equal(cash + 250 * stars, p["cash"]); // star_money of stage 15, 5 fighters
			Assert.NotNull(Player.Find("pan_medium_upgrade"));
			Do("click bloodwar_attribute_upgrade_cell(Clone)", "click btn_addition");
			// The win at stage 15 moved the counter to 16.
			Assert.Equal("16", Text("txt_level_number"));
			// The stage-15 upgrade cost 3 stars (the 3 in attribute_update_info), so 40 + stars −
			// 3 remain.
			Assert.Equal((37 + stars).ToString(), Text("txt_star_remain"));

			// With every enemy slot set to one player and only the unlevelled fighter, this fight
			// is lost, and the stage falls back to 15 with the stars of the won run kept.
			Do("click bloodwar_difficulty_fighter_btn(Clone)", "click btn_fight", "wait 300", "click btn_confirm");
			Assert.NotNull(Player.Find("pan_lose"));
			Do("click btn_continue");
			Assert.Equal("15", Text("txt_level_number"));
			Assert.Equal((40 + stars).ToString(), Text("txt_star_number"));
			Do("click btn_confirm");
			// Today's rank must be a positive number, and the same value appears on the ranking
			// screen next to the player's name.
			string rank = Text("txt_ranking_today");
			Assert.True(int.Parse(rank) > 0);
			Assert.Contains("/txt_playername \"" + nick + "\"", Do("click btn_ranking", "screen"));
			Assert.Equal(string.Format(TextData.Instance["today_rank"], rank), Text("txt_today_rank"));
		}

		[Theory]
		[InlineData(1, 1, 1, 1, "BloodWarFirstAttributeUpgradeScene")]
		[InlineData(1, 0, 1, 1, "BloodWarGetAwardScene")]
		[InlineData(0, 1, 1, 1, "BloodWarGetAwardScene")]
		[InlineData(0, 1, 0, 1, "BloodWarAttributeUpgradeScene")]
		[InlineData(0, 1, 0, 0, "BloodWarChooseDifficultyScene")]
		[InlineData(1, 0, 0, 0, "BloodWarHomePageScene")]
		public void HelperPicksTheScreenFromTheStateFlags(int first, int start, int reward, int upgrade, string scene)
		{
			// Each row sets the four flags and names the scene the helper must return for that
			// combination.
			var s = new PlayerBloodWarState { FirstUpgradeFlag = first, BloodWarStartFlag = start, RewardFlag = reward, UpgradeFlag = upgrade };
			Assert.Equal(scene, BloodWarHelper.GetBloodWarSceneName(s));
		}
	}
}
