/*
 * Tests fighter browsing, combining, advancing, refitting, fusing and partnerships through the
 * screens, and the Fighter, FighterMaterial and FighterInfo rules behind them. Screen tests follow
 * one pattern: grant fighters, materials or items with Srv, or edit the server record directly;
 * call Reenter so the client reloads it; drive the screens with Do; then compare the screen text
 * and the server record. F and Count read that record after the actions. The theory and the rating
 * test call the rule code directly after Harness.Start, with no player.
 */
using System.Linq;
using System.Text.Json.Nodes;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static DraroMex.Tests.Harness;
using J = Servers.J;

namespace DraroMex.Tests
{
	// Fighters (browse, view, combine, advance, refit, fuse) and the Fighter/FighterInfo rules the screens show.
	public class FighterTests
	{
		/// <summary>
		/// Null when the player owns no fighter with that key.
		/// </summary>
		static JsonObject F(string nick, string key) => Server(nick).Of("playerFighters").FirstOrDefault(f => J.S(f["fighterKey"]) == key);
		/// <summary>
		/// FirstOrDefault gives null when no entry has the key, and ?. carries that null into J.I;
		/// the asserts read 0 for materials or items fully spent.
		/// </summary>
		static int Count(string nick, string list, string keyName, string key) => J.I(Server(nick).Of(list).FirstOrDefault(o => J.S(o[keyName]) == key)?["count"]);

		[Fact]
		public void ListsFightersByRatingOpensOneAndFollowsHowToGetToACampaignLevel()
		{
			string nick = NewPlayer();
			Srv(nick, "Grant", "14001", 1);
			Reenter();
			// Sorting by rating puts 14001 first; the default order puts 13002 first.
			Do("click btn_fighter", "toggle toggle_rating");
			Assert.Equal("Fighter 14001", Text("txt_fighter_name"));
			Do("toggle toggle_default");
			Assert.Equal("Fighter 13002", Text("txt_fighter_name"));
			Do("click btn_fighter#2");
			// Same base attack and HP as the theory's level-1, advance-0 row.
			Assert.Equal(("Fighter 14001 Fighter", "170", "1000"), (Text("txt_fighter_name"), Text("txt_attack"), Text("txt_hp")));
			Do("click btn_missile");
			Assert.NotNull(Player.Find("missile_information(Clone)"));
			// The fourth gallery fighter's how-to-get points to level 010101, and its go button
			// opens that level in the campaign.
			Do("click btn_back", "click btn_back", "click btn_back", "click btn_gallery", "click btn_fighter#4", "click btn_how_to_get");
			Assert.Equal("Level 010101", Text("txt_level_name"));
			Do("click btn_go", "wait 1");
			Assert.Equal("Level 010101", Text("campaign_choose_level(Clone)/txt_level_name"));
		}

		[Fact]
		public void CombinesAFighterFromEnoughMaterialsAndPromptsWhenTooFew()
		{
			string nick = NewPlayer();
			Srv(nick, "Grant", "112001", 10);
			Srv(nick, "Grant", "113001", 3);
			Reenter();
			// The second combine entry lacks materials; the first combines fighter 12001, using
			// all 10 of 112001 and none of 113001.
			Do("click btn_fighter", "toggle toggle_combine", "click btn_fighter#2", "click btn_combine");
			Assert.Equal(TextData.Instance["material_not_enough"], Text("txt_content"));
			Do("click btn_confirm", "click btn_back", "click btn_fighter", "click btn_combine", "wait 1");
			Assert.Equal("Fighter 12001 Fighter", Text("fighter_combine_result(Clone)/txt_fighter_name"));
			Assert.NotNull(F(nick, "12001"));
			Assert.Equal((0, 3), (Count(nick, "playerFighterMaterials", "fighterMaterialKey", "112001"), Count(nick, "playerFighterMaterials", "fighterMaterialKey", "113001")));
		}

		[Fact]
		public void AdvancesAFighterSpendingMaterialsAndCash()
		{
			string nick = NewPlayer();
			var f = F(nick, "13002");
			// Exp and 10 materials make the advance affordable.
			Srv(nick, "AddFighterExp", f, 3000L);
			Srv(nick, "Grant", "113002", 10);
			Reenter();
			Do("click btn_fighter", "toggle toggle_advance", "click btn_fighter", "click btn_advance");
			// The advance costs 3000 cash and 4 materials and adds 15 attack.
			Assert.Equal(("x3000", "x4", "+15"), (Text("txt_need_money"), Text("txt_material_need"), Text("txt_attack_add")));
			Do("click btn_advance", "wait 1");
			Assert.Equal(("1", "152"), (Text("txt_advance_time"), Text("txt_attack")));
			// Cash 10000 − 3000 = 7000 and materials 10 − 4 = 6 on the server.
			Assert.Equal((1, 7000L, 6), (J.I(f["advanceTime"]), Server(nick)["cash"], Count(nick, "playerFighterMaterials", "fighterMaterialKey", "113002")));
		}

		[Fact]
		public void RefitsByHandThenAutoRefitsKeepingOnlyTheWantedTrade()
		{
			string nick = NewPlayer();
			var f = F(nick, "13002");
			// Potential of 30 and 100 refit metals.
			f["potentialCount"] = 30;
			Srv(nick, "Grant", "210012", 100);
			Reenter();
			// A refit that is given up leaves attack at 130; the counter reads 5 needed out of 95
			// left of the 100.
			Do("click btn_fighter", "click btn_fighter", "click btn_refit", "click btn_refit", "wait 1", "click btn_giveup");
			Assert.Equal(("130", "5/95"), (Text("txt_attack"), Text("txt_refit_metal_num")));
			Do("click btn_refit", "wait 1");
			// The preview value is read from the server before confirming, then must become both
			// the shown and stored attack.
			string preview = J.S(f["previewAttack"]);
			Do("click btn_confirm", "wait 1");
			Assert.Equal((preview, preview), (Text("txt_attack"), J.S(f["attack"])));
			int[] before = Refit(f);
			// Only attack and defence can change and potential is kept; with two + clicks the run
			// ends after 3 refits, as the closing message reports.
			Do("click btn_auto_refit", "toggle toggle_attack_defence", "toggle toggle_potential", "click btn_plus", "click btn_plus", "click btn_start", "wait 20");
			Assert.Equal("自动改装结束，共改装3次。", Text("txt_content"));
			var d = Refit(f).Zip(before, (a, b) => a - b).ToArray();
			// Either attack rose while defence fell, or no refit was kept and nothing changed; the
			// message carries the differences.
			Assert.True(d[0] > 0 && d[1] < 0 || d.All(x => x == 0), string.Join(",", d));
			Do("click btn_confirm", "wait 1");
			// Metals: 95 − 5 for the confirmed refit − 15 for the three automatic ones = 75.
			Assert.Equal((J.S(f["attack"]), "5/75"), (Text("fighter_refit(Clone)/txt_attack"), Text("txt_refit_metal_num")));
		}
		/// <summary>
		/// Refit bonuses in a fixed order: attack, defence, HP, energy.
		/// </summary>
		static int[] Refit(JsonObject f) => new[] { "Attack", "Defence", "Hp", "Energy" }.Select(s => J.I(f["refit" + s])).ToArray();

		[Fact]
		public void FusesAFighterIntoAnotherOrOffersTheBlackMarketWithoutACrystal()
		{
			string nick = NewPlayer();
			Srv(nick, "Grant", "14001", 2);
			// Two 14001 fighters with 500 exp each, one to fuse into the other.
			foreach (var f in Server(nick).Of("playerFighters").Where(f => J.S(f["fighterKey"]) == "14001").ToList()) Srv(nick, "AddFighterExp", f, 500L);
			Reenter();
			Do("click btn_fighter", "click btn_fighter", "click btn_fuse", "click btn_fuse");
			// Without a crystal the fuse offers a purchase, and confirming opens the black market
			// on its item tab.
			Assert.Equal(TextData.Instance["fuse_spar_if_buy"], Text("txt_content"));
			Do("click btn_confirm", "wait 1");
			Assert.True(Player.Find("blackmarket_base(Clone)/toggle_item").GetComponent<Toggle>().isOn);
			Srv(nick, "Grant", "210013", 1);
			Srv(nick, "Grant", "210014", 1);
			Reenter();
			Do("click btn_fighter", "click btn_fighter", "click btn_fuse", "click btn_fuse_spar", "click btn_spar_common", "click btn_confirm");
			Assert.Equal(("Fuse crystal", "1/1"), (Text("txt_fuse_spar"), Text("txt_fuse_spar_num")));
			Do("click btn_choose_fused_fighter", "click btn_fighter");
			// The preview shows the target at level 3 with 816 HP, and the fused result matches
			// it.
			Assert.Equal(("<size=\"12\">Lv .</size>3", "816"), (Text("txt_level_new"), Text("txt_hp_new")));
			Do("click btn_fuse", "wait 1", "click btn_confirm");
			Assert.Equal(("<size=\"12\">Lv .</size>3", "816"), (Text("pan_fighter_info/txt_level"), Text("pan_fighter_info/txt_hp")));
			// Fusing returned 45 materials of 114001.
			Assert.Equal(45, Count(nick, "playerFighterMaterials", "fighterMaterialKey", "114001"));
			// the spent crystal gives way to the other one still owned, and the next fuse goes through
			Assert.Equal(("Super fuse crystal", "1/1"), (Text("txt_fuse_spar"), Text("txt_fuse_spar_num")));
			Do("click btn_choose_fused_fighter", "click btn_fighter", "click btn_fuse", "wait 1", "click btn_confirm");
			// After the second fuse no 14001 fighter remains, materials reach 105 and both
			// crystals are spent.
			Assert.Null(F(nick, "14001"));
			Assert.Equal((105, 0, 0), (Count(nick, "playerFighterMaterials", "fighterMaterialKey", "114001"), Count(nick, "playerItems", "itemKey", "210013"), Count(nick, "playerItems", "itemKey", "210014")));
		}

		[Theory]
		[InlineData(1, 0, 170, 65, 1000, 100)]
		[InlineData(11, 1, 207, 78, 1220, 122)]
		[InlineData(11, 2, 227, 95, 1340, 134)]
		[InlineData(11, 4, 268, 109, 1580, 168)]
		public void StatsGrowByLevelAndAdvanceWithAbilitiesFromAdvanceTwo(int level, int advance, int attack, int defence, int hp, int energy)
		{
			Harness.Start();
			// Stats come from the fighter type, level and advance count alone.
			Fighter.ComputeFighterBaseAttributes(Fighter.MakeDummyFighter("14001"), level, advance, out int a, out int d, out int h, out int e);
			Assert.Equal((attack, defence, hp, energy), (a, d, h, e));
		}

		[Fact]
		public void RatingOrdersTheListsAndPricesTheNextAdvance()
		{
			Harness.Start();
			Fighter Dummy(string key, int level, string slot = "") { var f = Fighter.MakeDummyFighter(key); f.Level = level; f.LineupSlotId = slot; return f; }
			Fighter a = Dummy("14001", 1), b = Dummy("13002", 30), c = Dummy("12001", 5, "slot");
			// Sorts a copy of the three fighters with the given comparison and lists their keys in
			// the resulting order.
			string Order(System.Comparison<Fighter> by) { var l = new[] { a, b, c }.ToList(); l.Sort(by); return string.Join(",", l.Select(x => x.FighterKey)); }
			Assert.Equal("14001,13002,12001", Order(Fighter.SortByRatingFunc));
			Assert.Equal("13002,12001,14001", Order(Fighter.SortByLevelFunc));
			// SortFunc puts c, the fighter in a lineup slot, first.
			Assert.Equal("12001,14001,13002", Order(Fighter.SortFunc));
			// Fighter a needs 450 exp to reach level 3.
			Assert.Equal(450, a.GetLevelUpNeedExp(3));
			var m = FighterMaterial.MakeDummyFighterMaterial(a);
			// The next advance needs 6 materials, 4000 cash and level 5.
			Assert.Equal((6, 4000, 5), (m.NextAdvanceNeedCount, m.NextAdvanceMoneyNeed, m.NextAdvanceLevelNeed));
			a.AdvanceTime = 5;
			// At advance count 5 there is no next advance, marked by −1.
			Assert.Equal(-1, FighterMaterial.MakeDummyFighterMaterial(a).NextAdvanceNeedCount);
		}

		[Fact]
		public void FighterInfoLightsMetPartnershipsAndUnlockedAbilities()
		{
			string nick = NewPlayer();
			Srv(nick, "Grant", "13001", 1);
			// Putting 13001 in slot 1 meets 13002's partnership with it.
			Srv(nick, "PutInSlot", (JsonObject)Server(nick).L("playerLineupSlots")[1], F(nick, "13001"));
			// Advance count 2 unlocks the ability shown as the third description.
			F(nick, "13002")["advanceTime"] = 2;
			Reenter();
			Do("click btn_fighter", "click btn_fighter");
			Assert.Equal("Fighter 13002 Fighter", Text("txt_fighter_name"));
			Assert.Equal(("143", "Partnership 620001"), (Text("txt_attack"), Text("txt_partnership_name")));
			Assert.Equal("With <color=#ffc232>Fighter 13001</color> in the lineup at the same time:  Attack +10", Text("txt_partnership_desp"));
			Assert.Equal("Equipped with Equipment 50002: HP +5", Text("txt_partnership_desp#2"));
			Assert.Equal("HP +100; Cannon attack +20", Text("txt_partnership_desp#3"));
			// Alpha 1 marks a lit line: the lineup partnership and the ability are lit, while the
			// equipment partnership and the fourth line are dimmed.
			Assert.Equal(new[] { true, false, true, false }, Enumerable.Range(1, 4).Select(i => Player.Find("txt_partnership_desp#" + i).GetComponent<Text>().color.a == 1));
			// Each [type, value] effect pair becomes a phrase, and the phrases are joined with ";
			// ".
			var ability = JsonMapper.ToObject("{\"_effects\":[[4,101],[23,0],[7,30]]}");
			Assert.Equal("Never misses; Evade up after a missile hit; Anti-critical rate +30%", FighterInfo.GetAbilityDesp(ability));
		}
	}
}
