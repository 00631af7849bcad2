using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static DraroMex.Tests.Harness;

namespace DraroMex.Tests
{
	public class LootTests
	{
		static void Log(string s) { File.AppendAllText("/tmp/h10/out.txt", string.Join("\n", s.Split('\n').Where(l => !l.Contains("topInfoBar") && !l.Contains("arena_ranking_fighter_cell") && !l.Contains("/img_"))) + "\n-----\n"); foreach (var e in Debug.errors) File.AppendAllText("/tmp/h10/out.txt", e + "\n"); Debug.errors.Clear(); }

		static string T(string key, params object[] a) => string.Format(TextData.Instance[key], a);

		// clicks (changing enemies until one shows) the enemy cell whose NAME text is TEXT
		static void Pick(string name, string text)
		{
			for (int t = 0; t < 30; t++)
			{
				int i = Enumerable.Range(1, 5).FirstOrDefault(i => Text(name + "#" + i) == text);
				if (i > 0) { Do("click loot_fragment_enemy_cell(Clone)#" + i); return; }
				Do("click btn_change_enemy");
			}
			Assert.Fail("no enemy " + text);
		}

		[Fact]
		public void ExploreJ16()
		{
			string other = NewPlayer();
			Server(other).L("fragmentSelfList").Add(new JsonObject { ["id"] = "f" + other, ["typeId"] = "120202", ["num"] = 1 });
			string nick = NewPlayer();
			var p = Server(nick);
			p["level"] = 6;
			foreach (var k in new[] { "attack", "defence", "hp" }) p.Of("playerFighters").First()[k] = 100000;
			Servers.T.Srv["config"]["loot_npc_rate"] = 100;
			Servers.J.Shift = (long)(System.DateTime.Today.AddHours(12) - System.DateTime.Now).TotalMilliseconds;
			Reenter();
			Do("click btn_challenge", "click btn_loot_fragment", "click loot_fragment_empty_cell(Clone)");
			Pick("txt_loot_percent", TextData.Instance["loot_low_percent"]);
			Log(Do("click btn_loot", "wait 300", "click btn_confirm", "screen"));
			Log(Do("click btn_continue", "screen"));
			Do("click loot_fragment_empty_cell(Clone)");
			Pick("txt_player_name", other);
			Log(Do("click btn_loot", "wait 300", "click btn_confirm", "screen"));
			Log(Do("click btn_continue", "click loot_fragment_empty_cell(Clone)", "click btn_loot_ten", "screen"));
			Pick("txt_loot_percent", TextData.Instance["loot_low_percent"]);
			Log(Do("click btn_loot_ten", "screen"));
			Log(Do("click btn_continue", "click btn_combine", "screen"));
			Log(Do("click btn_confirm", "screen"));
			Log(p.S["fragmentSelfList"].ToJsonString() + p.S["playerMissiles"].ToJsonString() + Server(other).S["fragmentSelfList"].ToJsonString());
			Servers.J.Shift = 0;
		}

		[Fact]
		public void ExploreJ17()
		{
			string other = NewPlayer();
			Server(other)["level"] = 6;
			Reenter();
			Log(Do("click btn_challenge", "click btn_loot_oil_field", "screen"));
			Log(Do("click loot_oil_field_button(Clone)", "screen"));
			Log(Do("click btn_occupy", "screen"));
			string nick = NewPlayer();
			var p = Server(nick);
			p["level"] = 6;
			p.Info["_oil"] = 10;
			foreach (var k in new[] { "attack", "defence", "hp" }) p.Of("playerFighters").First()[k] = 100000;
			Reenter();
			Log(Do("click btn_challenge", "click btn_loot_oil_field", "screen"));
			Log(Do("click loot_oil_field_button(Clone)", "click btn_occupy", "wait 300", "click btn_confirm", "screen"));
			Log(Do("click btn_extend_occupy", "screen"));
			Log(Do("click btn_cancel_occupy", "screen"));
			Log(Do("click btn_battle_message", "screen"));
			Log(Do("click btn_confirm", "click btn_sell", "screen"));
			Log(Do("click btn_sell", "screen"));
		}
	}
}
