using System.Linq;
using Servers;
using UnityEngine;
using Xunit;
using static DraroMex.Tests.Harness;

namespace DraroMex.Tests
{
	// World Boss: the timed raid from ChallengeHomeScene.
	public class WorldBossTests
	{
		// outside the window the home screen counts down to it (with no last raid to rank before the first); inside, the player attacks, sees the boss's HP fall by its damage and
		// its rank, revives for coins, and a paid revive it cannot pay for is refused (by the client's check, then by the server)
		[Fact]
		public void NewPlayerWaitsForTheRaidThenAttacksRanksAndRevivesForCoins()
		{
			string nick = NewPlayer();
			var p = Server(nick);
			Assert.Contains(string.Format(TextData.Instance["world_boss_unlock_at_level"], 5), Do("click btn_challenge", "click btn_world_boss", "screen"));
			(p["level"], p["coins"]) = (5, 25);
			p.Of("playerFighters").First()["hp"] = 100000; // it outlasts the boss fleet's salvoes, so it always lands hits
			Reenter();
			typeof(Servers.Game).GetField("s_boss", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null); // no raid before
			Servers.Game.WorldBoss(J.Now + 3630000, J.Now + 5400000);
			Do("click btn_challenge", "click btn_world_boss");
			Assert.StartsWith("01:00:", Text("txt_world_boss_start_count_down"));
			Assert.Null(Player.Find("btn_join_world_boss"));
			Do("click btn_last_world_boss_ranking");
			Assert.Null(Player.Find("world_boss_ranking(Clone)")); // no last raid to sum up

			Servers.Game.WorldBoss(J.Now - 60000, J.Now + 1800000);
			Do("click btn_back", "click btn_world_boss");
			Assert.Equal(string.Format(TextData.Instance["world_boss_start_tip"], 1), Text("txt_world_boss_start_tip"));
			Do("click btn_join_world_boss");
			Assert.Equal(TextData.Instance["world_boss_out_of_rank"], Text("txt_ranking"));
			Do("click btn_attack", "wait 3", "click btn_skip_battle", "wait 10", "click btn_confirm");
			long dmg = long.Parse(Text("txt_all_output_damage"));
			Assert.InRange(dmg, 1, 145000);
			Do("click btn_confirm", "wait 30");
			Assert.Equal((145000 - dmg) / 145000f, Player.Find("slider_boss_hp").GetComponent<UnityEngine.UI.Slider>().value);
			Assert.Equal("1", Text("txt_ranking"));

			Do("click btn_revive", "wait 3", "click btn_skip_battle", "wait 10", "click btn_confirm", "click btn_confirm");
			Assert.Equal(15, p["coins"]);
			Assert.Null(p.S["_battleDebug"]); // the client's replays agreed with the server's battles
			Do("click btn_advance_revive");
			Assert.Equal(TextData.Instance["no_enough_coins"], Text("txt_information"));
			p["coins"] = 5;
			Do("click btn_revive", "wait 1");
			Assert.Equal(5, p["coins"]);
			Do("click btn_attack_ranking");
			Assert.Equal(nick, Text("txt_player_name"));
			Assert.Equal(string.Format(TextData.Instance["self_attack_information"], 2, Text("txt_output_damage")), Text("txt_self_attack_information"));
		}
	}
}
