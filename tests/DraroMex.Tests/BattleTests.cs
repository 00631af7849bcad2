using System;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;
using static DraroMex.Tests.Harness;

namespace DraroMex.Tests
{
	// The scripted first battle and battle simulation and playback: the battle screen against the stand-in's judge, and the battle rules through
	// BattleComputer with fixed seeds (GameUtils' generator: seed 2 rolls 74, 38, 87...; a gun shot is evaded on a roll of
	// 80 or more, a crit below 5, blocked below 5, as every fighter type has hit 90/evade 10, cri 10/anticri 5, block 10/antiblock 5).
	public class BattleTests
	{
		const string Me = "12001,10000,100,0,100,20001,1"; // type,hp,attack,defence,energy,missile,missileLevel as level_data holds enemies

		// One battle on a BattleManager of its own (the client's is put back after); goal = campaign condition "type:param1,param2".
		static (BattleResult r, BattleFighter my, BattleFighterGroup me, BattleFighterGroup enemy) Fight(long seed, string[] my, string[] enemy, string goal = null, Action<BattleManager> set = null)
		{
			Start();
			var client = BattleManager.Instance;
			var go = new GameObject("test battle");
			go.SetActive(false);
			var bm = go.AddComponent<BattleManager>();
			bm.m_battleSceneRoot = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("BattleScene"));
			go.SetActive(true);
			try
			{
				bm.SetFighterGroup(0, Side(0, my));
				bm.SetFighterGroup(1, Side(1, enemy));
				set?.Invoke(bm);
				bm.Computer.Init(bm.GetBattleFighterGroup(0), bm.GetBattleFighterGroup(1), seed);
				if (goal != null) { var g = goal.Split(':', ','); bm.Computer.SetCampaignVictoryCondition(int.Parse(g[0]), int.Parse(g[1]), g.Length > 2 ? int.Parse(g[2]) : 0); }
				bm.Computer.Run();
				var me = bm.GetBattleFighterGroup(0);
				return (bm.Computer.BattleResult, me.GetBattleFighter(0), me, bm.GetBattleFighterGroup(1));
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(bm.m_battleSceneRoot);
				UnityEngine.Object.DestroyImmediate(go);
				typeof(BattleManager).GetProperty("Instance").SetValue(null, client);
			}
		}

		static BattleFighterGroup Side(int side, string[] fighters)
		{
			var row = new JsonData();
			for (int i = 0; i < 8; i++) row["enemy" + (i + 1)] = i < fighters.Length ? fighters[i] : "-1";
			row["enemy_special_skill"] = "1,1,1,1,1,1,1,1";
			row["boss_lock"] = "-1";
			var g = new BattleFighterGroup();
			g.Init(side);
			g.SetFromLevelData(row, "");
			return g;
		}

		static BattleFighterData Data(BattleManager bm, int side) => bm.GetBattleFighterGroup(side).GetBattleFighter(0).FighterData;

		[Fact]
		public void NewPlayerPlaysTheScriptedFirstBattleAndReachesHome()
		{
			Register();
			Do("click btn_enter", "click tutorial_choose_first_fighter_cell(Clone)#2", "click btn_confirm", "type input_name First", "click btn_confirm", "wait 2");
			Assert.Equal(TextData.Instance["name_first_battle_0"], Text("txt_name_a"));
			Assert.Equal(TextData.Instance["momentum_colon"] + 50, Text("txt_point_b"));
			Assert.Equal("X 1", Text("txt_speed"));
			Do("wait 200");
			Assert.Null(Player.Find("battle_ui(Clone)"));
			Assert.Equal("First", Text("txt_name"));
		}

		[Fact]
		public void CampaignBattlePlaysWithItsSpeedAndSkipGatesAndAgreesWithTheServer()
		{
			string nick = NewPlayer();
			Do("click btn_campaign", "click btn_chapter", "click btn_fight", "click btn_continue", "wait 2");
			Assert.Equal(nick, Text("txt_name_a"));
			Assert.Equal("1-1", Text("txt_name_b"));
			Do("click btn_speed");
			Assert.Equal("X 2", Text("txt_speed"));
			Do("click btn_speed");
			Assert.Equal("X 1", Text("txt_speed"));
			Assert.Equal(string.Format(TextData.Instance["speed_x_four_unlock_at_level_and_vip"], 3, 8), Text("txt_information"));
			Do("wait 3", "click btn_skip_battle");
			Assert.Equal(string.Format(TextData.Instance["skip_campaign_unlock_at_level_and_vip"], 1, 5), Text("txt_information"));
			Assert.DoesNotContain("error:", Do("wait 200"));
			Assert.NotNull(Player.Find("img_mission_complete"));
			Assert.Null(Server(nick).S["_battleDebug"]);
			Do("click btn_confirm", "click btn_replay", "wait 2", "click btn_skip_battle", "wait 10");
			Assert.NotNull(Player.Find("img_mission_complete"));
			Do("click btn_confirm");
			Assert.NotNull(Player.Find("campaign_fight_win(Clone)"));

			Fight(2, new[] { Me }, new[] { Me }, null, bm => bm.SetServerComputeResult(1, 5));
			Do("wait 1");
			Assert.StartsWith("2#[", (string)Server(nick).S["_battleDebug"]);
		}

		[Theory]
		[InlineData(2, 80, 1)]  // hit: attack 100 - defence 20
		[InlineData(44, 120, 1)] // crit: 150%
		[InlineData(3, 40, 1)]  // blocked: 50%
		[InlineData(1, 80, 2)]  // evaded, so the 1 hp enemy falls only to the round 2 shot
		public void GunShotHitsCritsIsBlockedOrEvaded(long seed, int damage, int round)
		{
			var r = Fight(seed, new[] { Me }, new[] { "12001,1,100,20,100,20001,1" }).r;
			Assert.Equal((0, damage, round), (r.WinSide, r.AttackSideTotalDamage, r.FinalRoundNum));
		}

		[Theory]
		[InlineData(0, 0, 0)]
		[InlineData(0, 1, 1)]
		[InlineData(2, 1, 0)]
		public void TheSideWithMoreMomentumShootsFirstAndMySideOnATie(int mine, int theirs, int winner)
		{
			var one = "12001,1,100,0,100,20001,1";
			var r = Fight(2, new[] { one }, new[] { one }, null, bm => { bm.GetBattleFighterGroup(0).MomentumValue = mine; bm.GetBattleFighterGroup(1).MomentumValue = theirs; }).r;
			Assert.Equal(winner, r.WinSide);
		}

		// Over two rounds the innate missile (power 100, round 2) of a fighter with energy 100 sets the enemy burning for
		// energy x power x firedam 20 / 10000 = 20 a tick (a crit 30), 2 x fire_round 2 ticks; one tick is dealt before the enemy's turn.
		[Theory]
		[InlineData(2, 20)]
		[InlineData(8, 30)]
		[InlineData(1, 0)] // the missile is evaded
		public void AMissileHitSetsBurnThatHurtsEachTurn(long seed, int tick)
		{
			string[] me = { "14001,100000,100,0,100,20001,1" }, enemy = { "12001,100000,0,0,100,20001,1" };
			var burn = Fight(seed, me, enemy, "7:2", bm => Data(bm, 0).BurnOdds = 100);
			var none = Fight(seed, me, enemy, "7:2", bm => Data(bm, 0).BurnOdds = 0);
			Assert.Equal(tick, burn.me.TotalDamage - none.me.TotalDamage);
			Assert.Equal(tick == 0 ? "" : "3/" + tick, string.Join(";", burn.enemy.GetBattleFighter(0).BurnBufs.Select(b => b.Time + "/" + b.Param)));
		}

		// A dizzy enemy (2 x dizzy_round 1 actions) loses its round 2 missile turn: my fighter is then shot at twice, not three times.
		[Theory]
		[InlineData(2, 1)]
		[InlineData(1, 0)] // the missile is evaded
		public void AMissileHitStunsAndTheStunnedLoseTheirTurn(long seed, int stunned)
		{
			string[] me = { "15001,100000,100,0,100,20001,1" }, enemy = { "12001,100000,0,0,100,20001,1" };
			var dizzy = Fight(seed, me, enemy, "7:2", bm => Data(bm, 0).DizzyOdds = 100);
			var none = Fight(seed, me, enemy, "7:2", bm => Data(bm, 0).DizzyOdds = 0);
			Assert.Equal(stunned, dizzy.enemy.GetBattleFighter(0).DizzyTime);
			Assert.Equal(none.my.DefenceCount - stunned, dizzy.my.DefenceCount);
		}

		// Firing its innate missile in round 2 shields the fighter for 2 x antihurt_round 2 + 1 of its actions: the round 3 gun
		// shot of 1000 it takes is cut by antihurt_effect 30% (300, a crit's 1500 by 450, an evaded one by 0).
		[Theory]
		[InlineData(2, 300)]
		[InlineData(5, 450)]
		[InlineData(1, 0)]
		public void FiringTheInnateMissileShieldsAgainstGunDamage(long seed, int saved)
		{
			string[] me = { "16001,100000,100,0,100,20001,1" }, enemy = { "12001,100000,1000,0,0,20001,1" };
			var shield = Fight(seed, me, enemy, "7:3");
			var none = Fight(seed, me, enemy, "7:3", bm => Data(bm, 0).AntihurtEffect = 0);
			Assert.Equal(2, shield.my.AntihurtTime);
			Assert.Equal(saved, none.enemy.TotalDamage - shield.enemy.TotalDamage);
		}

		// level_data victory_requirement types: my fighter (hp 1000, attack 100) against enemies; "weak" is a 1 hp fighter of mine in front.
		[Theory]
		[InlineData("1:0", "12001,1,0,0,0,20001,1", false, true, 1)]           // kill all
		[InlineData("2:1", "12001,100000,0,0,0,20001,1", false, false, 2)]     // kill all within 1 round
		[InlineData("3:10", "12001,100000,500,0,0,20001,1", false, false, 2)]  // lose no more than 10% hp
		[InlineData("4:0", "12001,100000,100,0,0,20001,1", true, false, 1)]    // lose no fighter
		[InlineData("5:1", "12001,1,0,0,0,20001,1;12001,100000,0,0,0,20001,1", false, true, 1)]  // kill enemy 1
		[InlineData("6:1,2", "12001,1,0,0,0,20001,1;12001,100000,0,0,0,20001,1", false, false, 2)] // kill enemy 2 within 1 round
		[InlineData("7:2", "12001,100000,0,0,0,20001,1", false, true, 3)]      // hold 2 rounds
		[InlineData("8:50", "12001,150,0,0,0,20001,1", false, true, 1)]        // enemy hp below 50%
		[InlineData("9:1", "12001,1,0,0,0,20001,1;12001,100000,0,0,0,20001,1", false, true, 1)]  // kill 1 enemy
		public void CampaignVictoryConditions(string goal, string enemy, bool weak, bool victory, int round)
		{
			var my = (weak ? new[] { "12001,1,100,0,60,20001,1" } : new string[0]).Append("12001,1000,100,0,60,20001,1").ToArray();
			var r = Fight(2, my, enemy.Split(';'), goal).r;
			Assert.Equal((victory, victory ? 0 : 1, round), (r.IsCampaignVictory, r.WinSide, r.FinalRoundNum));
		}
	}
}
