using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static DraroMex.Tests.Harness;

namespace DraroMex.Tests
{
	// Missiles, equipment and research: each job from the home screen, then the level and cost rules the screens compute.
	public class GearTests
	{
		/// <summary>
		/// Looks up a text under a given root, unlike Harness.Text, which searches the active
		/// scene; the panes built directly in the tests are not part of any scene.
		/// </summary>
		static string Text(GameObject root, string name) => Britero.Scene.FindChildObject(root, name).GetComponent<UnityEngine.UI.Text>().text;

		/// <summary>
		/// The equipment travels to the scene under the key "equipment"; Settle lets the scene
		/// build before any text is read.
		/// </summary>
		static void Show(string scene, object equipment)
		{
			Britero.SceneManager.Instance.ChangeToScene(scene, null, new Dictionary<string, object> { ["equipment"] = equipment });
			Player.Settle();
		}

		[Fact]
		public void MissileUpgradedWithTwoOthersShowsItsNewLevel()
		{
			string nick = NewPlayer();
			// The grant only reaches the client after Reenter reloads the player from the server.
			Srv(nick, "Grant", "20001", 3);
			Reenter();
			Do("click btn_missile", "click btn_missile", "click btn_upgrade", "click btn_auto_choose", "click missile_cell_empty(Clone)/btn_missile");
			// Counts the lines of the screen dump under the selection list that end in img_effect;
			// after auto choose, exactly two missiles carry that mark.
			Assert.Equal(2, Screen().Split('\n').Count(l => l.StartsWith("Canvas/missile_select_list") && l.EndsWith("/img_effect")));
			Do("click btn_confirm");
			Assert.Equal("400", Harness.Text("txt_expend_cash"));
			Assert.Equal("2", Harness.Text("txt_level_change"));
			Do("click btn_confirm");
			Assert.Equal(("2", "0/120", "9600"), (Harness.Text("txt_level"), Harness.Text("txt_exp"), Harness.Text("txt_cash")));
			// Exactly one granted missile is left, so the two used as material were consumed.
			Assert.Single(Server(nick).L("playerMissiles"), m => Servers.J.I(m["isInnateMissile"]) == 0);
		}

		// the upgrade has five slots, so the picker takes no sixth missile; a missile fitted in a lineup is not offered
		[Fact]
		public void MissilePickerTakesAtMostFiveAndNoneFromALineup()
		{
			string nick = NewPlayer();
			Srv(nick, "Grant", "20001", 8);
			var p = Server(nick);
			// Fits the last granted missile into the first lineup slot's missile2Id, so the picker
			// must leave it out.
			Srv(nick, "SetMissile", (System.Text.Json.Nodes.JsonObject)p.L("playerLineupSlots")[0], "missile2Id", Servers.J.S(p.Of("playerMissiles").Last()["id"]));
			Reenter();
			Do("click btn_missile", "click btn_missile#2", "click btn_upgrade", "click missile_cell_empty(Clone)/btn_missile");
			Assert.Null(Player.Find("Content/missile_cell(Clone)/btn_missile#7"));
			// Six clicks ask for one more missile than the five slots hold; the count shown stays
			// at 5.
			Do(Enumerable.Range(1, 6).Select(i => "click Content/missile_cell(Clone)/btn_missile#" + i).Append("click btn_confirm").ToArray());
			Assert.Equal("5", Harness.Text("txt_expend_missile_num"));
		}

		[Fact]
		public void EquipmentEnhancedOnceRefusedAutoReforgedAndTwoMelted()
		{
			string nick = NewPlayer();
			Server(nick)["level"] = 10;
			Srv(nick, "Grant", "30003", 3);
			Srv(nick, "Grant", "210031", 10);
			Reenter();
			Do("click btn_equipment", "click btn_missile", "click btn_enhance", "click btn_auto_enhance");
			// The player has no VIP level, so auto enhance is refused with a message and only a
			// manual enhance goes ahead.
			Assert.Equal("Auto enhance unlocks at VIP 1", Harness.Text("txt_information"));
			Do("click btn_enhance");
			Assert.Equal(("1", "2"), (Harness.Text("txt_level"), Harness.Text("txt_level_new")));
			Do("click btn_confirm", "click btn_back", "click btn_missile", "click btn_reforge", "click btn_al_reforge");
			Assert.Equal("6", Harness.Text("txt_al_value"));
			Assert.NotEqual("0%", Harness.Text("txt_al_percent"));
			Assert.NotNull(Player.Find("btn_mg_reforge"));
			Do("click btn_back", "toggle toggle_melt", "click btn_missile", "click btn_missile#2", "click btn_melt");
			Assert.Equal("+400", Harness.Text("txt_value"));
			Assert.Equal(10000, Server(nick)["cash"]); // 400 spent on the enhance, 400 back from the melt
			// Of the three granted, the two selected for melting are gone.
			Assert.Single(Server(nick).L("playerEquipments"));
		}

		[Fact]
		public void ResearchLevelRaisedByGivingAFighter()
		{
			string nick = NewPlayer();
			Do("click btn_research");
			Assert.Equal("Research unlocks at level 7", Harness.Text("txt_information"));
			Server(nick)["level"] = 10;
			Srv(nick, "Grant", "13001", 1);
			Reenter();
			Do("click btn_research", "click research_mode_button(Clone)", "click btn_fighter");
			Assert.Equal(("1", "0/150"), (Harness.Text("txt_level"), Harness.Text("txt_exp")));
			Do("click btn_confirm");
			Assert.Null(Player.Find("research_fighter_button(Clone)"));
			// The server keeps the running exp of 100, which the screen showed as 0 of the next
			// 150.
			Assert.Equal((1, 100), (Servers.J.I(Server(nick).L("playerResearchs")[0]["level"]), Servers.J.I(Server(nick).L("playerResearchs")[0]["exp"])));
			// the last row of the exp table (level 20), reachable above player level 20
			Server(nick)["level"] = 25;
			(Server(nick).L("playerResearchs")[0]["level"], Server(nick).L("playerResearchs")[0]["exp"]) = (20, 11500);
			Reenter();
			Do("click btn_research");
			// Reenter reloads the edited research, and the home screen shows level 20.
			Assert.Equal("20", Harness.Text("txt_level"));
		}

		// a level 1 missile holds row 0's exp; the preview spends rows of its rating's column from there
		[Theory]
		[InlineData("20001", 40, 39, "1", "39/80")]
		[InlineData("20001", 40, 80, "2", "0/120")]
		[InlineData("20001", 40, 200, "3", "0/160")]
		[InlineData("20002", 60, 120, "2", "0/180")]
		public void MissileExpPreviewLevel(string key, long exp, int added, string level, string expText)
		{
			Start();
			var m = Missile.MakeDummyMissile(key);
			m.Exp = exp;
			var pan = new MissileInformationPan();
			pan.Create(new MissileUpgradeScene { RootObject = new GameObject("gear") });
			pan.RefreshData(m, added);
			// Worked: exp 40 plus 39 added is 79, short of 40+80=120, so the level stays 1 at
			// 39/80. Adding 80 reaches 120 for level 2 at 0/120. Adding 200 reaches 40+80+120=240
			// for level 3 at 0/160.
			Assert.Equal((level, expText), (Text(pan.ObjectInstance, "txt_level_change"), Text(pan.ObjectInstance, "txt_exp_change")));
		}

		// a fighter gives its rating's xp times material_mul, a material its xp per piece; the level is the last row reached
		[Fact]
		public void ResearchExpToLevel()
		{
			NewPlayer();
			var r = GameData.Instance.CurrentPlayerData.mPlayerResearches.Researches[0];
			var pan = new ResearchButtonPan();
			// Sets the research's exp and level, builds the dummy fighters and pieces of material
			// 112001, and returns what GetUpdatedLevel gives: {exp, level}.
			long[] Up(long exp, int level, string[] fighters, int pieces)
			{
				(r.Exp, r.Level) = (exp, level);
				return pan.GetUpdatedLevel(0, fighters.Select(Fighter.MakeDummyFighter).ToList(),
					new Dictionary<FighterMaterial, int> { [FighterMaterial.MakeDummyFighterMaterial("112001")] = pieces });
			}
			// Fighter 12001 gives 50, short of the 100 that level 1 needs.
			Assert.Equal(new long[] { 50, 0 }, Up(0, 0, new[] { "12001" }, 0));
			Assert.Equal(new long[] { 100, 1 }, Up(0, 0, new[] { "13001" }, 0));
			Assert.Equal(new long[] { 290, 2 }, Up(60, 0, new[] { "14001" }, 3));
			// With nothing given, exp and level come back as they were.
			Assert.Equal(new long[] { 120, 1 }, Up(120, 1, new string[0], 0));
		}

		// enhance: base money of rating and type times the level's multiplier; reforge: each metal's need by rating and type
		[Fact]
		public void EnhanceAndReforgeCosts()
		{
			NewPlayer();
			// Each case holds an equipment key, its level, the expected enhance cash and the
			// expected metal texts.
			foreach (var (key, level, cash, metals) in new[] { ("30001", 1, "200", "x2 x3 x4"), ("50003", 11, "960", "x4 x5 x6"), ("40002", 60, "1800", "x3 x4 x5") })
			{
				var e = Equipment.MakeDummyEquipment(key);
				e.Level = level;
				Show("EquipmentEnhanceScene", e);
				Assert.Equal(cash, Harness.Text("txt_expend_cash"));
				Show("EquipmentReforgeScene", e);
				// The three metal texts are joined in al, mg, ti order.
				Assert.Equal(metals, string.Join(" ", new[] { "al", "mg", "ti" }.Select(m => Harness.Text("txt_" + m + "_material"))));
			}
		}

		// at twice the player level the client stops with a prompt, and the server answers 2018
		[Fact]
		public void EnhanceStopsAtTheLevelCap()
		{
			string nick = NewPlayer();
			Srv(nick, "Grant", "30001", 1);
			var e = Server(nick).Of("playerEquipments").Single();
			// Sets the level to the cap directly on the server, so the first enhance click already
			// meets the client's check.
			e["level"] = 2;
			Reenter();
			Do("click btn_equipment", "click btn_missile", "click btn_enhance", "click btn_enhance");
			Assert.Equal(("2", "Already at maximum level"), (Harness.Text("txt_level"), Harness.Text("txt_information")));
			int err = 0;
			// Calls the server without the client's check; the success callback stores -2 and the
			// failure callback stores the code. Settle waits for the answer before the assert.
			HttpClient.EnhanceEquipment((string)e["id"], 0, d => err = -2, c => err = c);
			Player.Settle();
			Assert.Equal(2018, err);
		}
	}
}
