/*
 * Drives the lineup screens with typed commands on a fresh player from NewPlayer. The player's
 * server state is set up through Server and Srv, then reloaded into the client by Reenter. Helpers
 * read the screen back: With finds the numbered button whose cell shows a text, Shown pulls quoted
 * texts from the screen dump, Gear lists the mounted gear and Lit reads which partnership lines
 * are lit. The checks cover both what the client shows and what the server stored. The read-only
 * test confirms that another player's lineup accepts no change on the server.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static DraroMex.Tests.Harness;

namespace DraroMex.Tests
{
	// The lineup: slots, gear, swaps, wing positions, achievements, another player's lineup; and the partnership and achievement rules it shows.
	public class LineupTests
	{
		// "NAME#n": the first active NAME whose cell (its parent) shows that text
		static string With(string name, string text)
		{
			// Player.Find takes NAME#i for the i-th active match, so the loop walks 1, 2 and on
			// until Find returns null, which fails the pattern match and ends the loop.
			for (int i = 1; Player.Find(name + "#" + i) is GameObject g; i++)
				if (g.transform.parent.gameObject.GetComponentsInChildren<Text>().Any(t => t.text == text)) return name + "#" + i;
			// No match returns a name that no object has, carrying the text that was not found.
			return "no " + text;
		}
		/// <summary>
		/// Each matching screen line holds the object's text between its first pair of double
		/// quotes, taken out by splitting on the quote character.
		/// </summary>
		static string[] Shown(string end) => Screen().Split('\n').Where(l => l.Contains(end)).Select(l => l.Split('"')[1]).ToArray();
		static string Gear() => string.Join(",", Shown("/txt_missile_name "));
		/// <summary>
		/// Reads the two partnership lines as '+' when the text is white, meaning met, and '-'
		/// otherwise, so "-+" means only the second is met.
		/// </summary>
		static string Lit() => string.Concat(Enumerable.Range(1, 2).Select(i => Player.Find("lineup_partnership_txt(Clone)#" + i).GetComponent<Text>().color.Equals(Color.white) ? '+' : '-'));
		/// <summary>
		/// Sets the level directly, then runs the server's LevelChanged rule so that whatever
		/// depends on level follows it.
		/// </summary>
		static void Level(string nick, int level) { Server(nick)["level"] = level; Srv(nick, "LevelChanged"); }

		[Fact]
		public void FillsASlotGearsItAutoMountsSwapsFillsAWingPositionOpensAnAchievementButNotALockedSlot()
		{
			string nick = NewPlayer();
			// Grants one of each of these keys; the 13xxx and 12xxx keys are fighters, 20xxx
			// missiles and the rest equipment, as the names shown below bear out.
			foreach (var k in new[] { "13001", "13003", "12001", "12002", "12003", "20002", "20009", "30001", "30002", "40001", "50002" }) Srv(nick, "Grant", k, 1);
			Srv(nick, "AddPlayerExp", 1600L); // level 9
			Reenter();
			// The second unlock button belongs to a slot that is still locked, so clicking it
			// opens no fighter picker.
			Do("click btn_lineup", "click lineup_information_unlock_button(Clone)#2");
			Assert.Null(Player.Find("lineup_fighter_select(Clone)"));
			Do("click lineup_information_unlock_button(Clone)");
			// Fills the first free slot with fighter 13001, then selects the second slot's fighter
			// and opens its empty missile cell.
			Do("click " + With("btn_fighter", "Fighter 13001"), "click lineup_information_fighter_button(Clone)#2", "click missile_cell_empty(Clone)/btn_missile");
			Do("click " + With("missile_cell(Clone)/btn_missile", "Missile 20002"));
			Do("click " + With("missile_cell_empty(Clone)/btn_missile", "Add armour"), "click missile_cell(Clone)/btn_missile");
			// Missile 20001 was already mounted; 20002 and armour 50002 now join it in cell order.
			Assert.Equal("Missile 20001,Missile 20002,Equipment 50002", Gear());
			Do("click lineup_information_fighter_button(Clone)", "click btn_auto_mount");
			// Auto mount on the first slot drops the manual picks for its own choice, 20009 and
			// two other equipment items.
			Assert.Equal("Missile 20001,Missile 20009,Equipment 40001,Equipment 30002", Gear());
			Do("click btn_advance");
			Assert.NotNull(Player.Find("fighter_advance(Clone)"));
			Do("click btn_back", "click btn_information");
			// The selected slot holds 13002, the starting fighter.
			Assert.Equal("Fighter 13002 Fighter", Text("fighter_information(Clone)/txt_fighter_name"));

			// Dragging the first swap cell's image onto the second swaps the two fighters' order.
			Do("click btn_back", "toggle toggle_lineup", "drag lineup_fighter_swap_cell(Clone)/img_fighter lineup_fighter_swap_cell(Clone)#2");
			Assert.Equal(new[] { "Fighter 13001", "Fighter 13002" }, Shown("swap_cell(Clone)/txt_fighter_name "));
			Do("toggle toggle_wing");
			// The second empty wing cell shows 12 followed by the level_to_unlock text, so it
			// opens at level 12.
			Assert.Equal("12" + TextData.Instance["level_to_unlock"], Shown("cell_empty(Clone)/txt_content ")[1]);
			Do("click lineup_wing_position_cell_empty(Clone)");
			Do("click " + With("btn_fighter", "Fighter 13003"));
			// The filled wing position is saved on the server as an active count of 1.
			Assert.Equal(("Fighter 13003", 1L), (Text("lineup_wing_position_cell(Clone)/txt_fighter_name"), Server(nick)["wingPositionActiveCount"]));
			Do("toggle toggle_achievement", "click btn_achievement");
			// The first achievement is already reached, with momentum 5 both on screen and on the
			// server.
			Assert.Equal((TextData.Instance["name_achievement_0"], TextData.Instance["already_get"], "5", 5L),
				(Text("lineup_achievement_information(Clone)/txt_achievement"), Text("txt_already_had"), Text("txt_momentum"), Server(nick)["momentum"]));

			// level 9 fields five fighters: a sixth slot stays locked
			var p = Server(nick);
			// Writes the three 12xxx fighters into slot indexes 2 to 4 directly on the server,
			// which fills the five slots that level 9 allows.
			foreach (var (k, i) in new[] { ("12001", 2), ("12002", 3), ("12003", 4) })
				Srv(nick, "PutInSlot", (JsonObject)p.L("playerLineupSlots")[i], p.Of("playerFighters").First(f => Servers.J.S(f["fighterKey"]) == k));
			Reenter();
			Do("click btn_lineup");
			// The next slot's button names level 10 for the sixth fighter.
			Assert.Equal(string.Format(TextData.Instance["level_to_unlock_next_fighter"], 10, 6), Text("lineup_information_unlock_button(Clone)/txt_unlock_level"));
			Do("click lineup_information_unlock_button(Clone)");
			Assert.Null(Player.Find("lineup_fighter_select(Clone)"));
		}
	

		// a partnership shows lit once met (partner fighter placed, named gear in the fighter's slot); auto mount takes partnership gear before better gear
		[Fact]
		public void AutoMountPrefersPartnershipGearAndLightsThePartnershipsItMeets()
		{
			string nick = NewPlayer();
			foreach (var k in new[] { "13001", "20002", "20004", "20004", "50002", "50003" }) Srv(nick, "Grant", k, 1);
			Reenter();
			Do("click btn_lineup");
			// The starting fighter has two partnerships, and neither is met before any gear is
			// placed.
			Assert.Equal(new[] { "Partnership 620001", "Partnership 620004" }, Shown("lineup_partnership_txt(Clone) "));
			Assert.Equal("--", Lit());
			Do("click btn_auto_mount");
			// Auto mount takes 20004 over 20002 because 20004 is partnership gear, and this lights
			// the second line.
			Assert.Equal(("Missile 20001,Missile 20004,Equipment 50002", "-+"), (Gear(), Lit()));
			// Placing 13001 in the next slot meets the first partnership through its partner
			// fighter.
			Do("click lineup_information_unlock_button(Clone)", "click btn_fighter");
			Assert.Equal("++", Lit());
			Do("click lineup_information_fighter_button(Clone)#2", "click btn_auto_mount");
			// For the second fighter, auto mount picks 20002 and 50003, and both lines stay lit.
			Assert.Equal(("Missile 20001,Missile 20002,Equipment 50003", "++"), (Gear(), Lit()));
		}

		// an achievement not reached shows darkened as level 1 with how to get it; a reached one its bonus and the next level's; the top level no next
		[Fact]
		public void AchievementsShowTheLevelReachedItsBonusAndWhatTheNextLevelNeeds()
		{
			string nick = NewPlayer();
			// Achievement levels as a comma list, one per achievement: 0 means not reached.
			Server(nick).S["playerAchievements"] = "0,2,3,0";
			Reenter();
			Do("click btn_lineup", "toggle toggle_achievement");
			// Unreached achievements show level 1 darkened, hence exactly two img_black lines for
			// the two zeros.
			Assert.Equal(new[] { "1", "2", "3", "1" }, Shown("achievement_cell(Clone)/txt_value "));
			Assert.Equal(2, Screen().Split('\n').Count(l => l.EndsWith("achievement_cell(Clone)/img_black")));
			var t = TextData.Instance;
			Do("click btn_achievement");
			// An unreached achievement shows its level-1 momentum of 5 and its condition, with no
			// next-level bonus image.
			Assert.Equal((t["not_get"], "5", t["achievement_get_condition"], string.Format(t["desc_achievement_0"], 1, 5, 0)),
				(Text("txt_already_had"), Text("txt_momentum"), Text("txt_upgrade_condition_title"), Text("txt_upgrade_condition")));
			Assert.Null(Player.Find("img_levelup_momentum"));
			Do("click btn_back", "click btn_achievement#2");
			// At level 2, the achievement gives 20 momentum now and 25 at the next level, whose
			// condition is formatted with 3 and 20.
			Assert.Equal((t["already_get"], "2", "20", "25", string.Format(t["desc_achievement_1"], 3, 20)),
				(Text("txt_already_had"), Text("txt_level_value"), Text("txt_momentum"), Text("txt_levelup_momentum"), Text("txt_upgrade_condition")));
			Do("click btn_back", "click btn_achievement#3");
			// Level 3 shows 35 momentum, with no next-level bonus and no condition.
			Assert.Equal(("3", "35", null, null), (Text("txt_level_value"), Text("txt_momentum"), Player.Find("img_levelup_momentum"), Player.Find("txt_upgrade_condition")));
			Do("click btn_back");
		}

		// another player's lineup, reached from the campaign ranking, can be looked at but not changed
		[Fact]
		public void AnotherPlayersLineupIsReadOnly()
		{
			string owner = NewPlayer();
			var p = Server(owner);
			Srv(owner, "Grant", "13001", 1);
			// The fighter just granted is the last entry in playerFighters and goes into slot
			// index 1.
			Srv(owner, "PutInSlot", (JsonObject)p.L("playerLineupSlots")[1], p.Of("playerFighters").Last());
			Level(owner, 9);
			// A score of 1 << 30 puts the owner first in the campaign star ranking, so the first
			// ranking cell is theirs.
			p.S["playerPveRanking"]["score"] = 1 << 30;
			NewPlayer();
			Do("click btn_campaign", "click btn_ranking", "click campaign_star_ranking_cell(Clone)", "click btn_check");
			p.S["playerPveRanking"]["score"] = 0; // out of the other tests' rankings
			Assert.Equal(owner, Text("lineup_base(Clone)/txt_player_name"));
			// None of the editing buttons exist on another player's lineup.
			Assert.All(new[] { "btn_advance", "btn_replace", "btn_auto_mount" }, b => Assert.Null(Player.Find(b)));
			Do("click lineup_information_unlock_button(Clone)", "toggle toggle_lineup", "drag lineup_fighter_swap_cell(Clone)/img_fighter lineup_fighter_swap_cell(Clone)#2");
			// After the drag, the cells still show 13002 before 13001, so the swap had no effect.
			Assert.Equal(new[] { "Fighter 13002", "Fighter 13001" }, Shown("swap_cell(Clone)/txt_fighter_name "));
			Do("toggle toggle_wing", "click lineup_wing_position_cell_empty(Clone)");
			// Clicking an empty wing cell opens no picker, and the owner's wingPositionActiveCount
			// stays 0.
			Assert.Equal((null, null, 0L), (Player.Find("btn_replace"), Player.Find("lineup_fighter_select(Clone)"), p["wingPositionActiveCount"]));
			Do("click btn_back");
		}
	}
}
