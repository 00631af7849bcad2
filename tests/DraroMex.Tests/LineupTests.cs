using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static DraroMex.Tests.Harness;

namespace DraroMex.Tests
{
	public class LineupTests
	{
		static void Log(string s) => File.AppendAllText("/tmp/h11/out.txt", s + "\n=====\n");

		// the empty gear cell showing that text, as a click target
		static string Empty(string text) => "missile_cell_empty(Clone)/btn_missile#" + (Screen().Split('\n').Where(l => l.Contains("missile_cell_empty(Clone)/txt_add_missile")).ToList().FindIndex(l => l.EndsWith('"' + text + '"')) + 1);

		[Fact]
		public void Scratch()
		{
			File.WriteAllText("/tmp/h11/out.txt", "");
			string nick = NewPlayer();
			foreach (var k in new[] { "13001", "13003", "20002", "20009", "30001", "30002", "40001", "50002" }) Srv(nick, "Grant", k, 1);
			Reenter();
			Log(Do("click btn_lineup", "click lineup_information_unlock_button(Clone)", "screen"));
			Log(Do("click btn_fighter#2", "click lineup_information_fighter_button(Clone)#2", "screen"));
			Log(Do("click missile_cell_empty(Clone)/btn_missile", "click missile_cell(Clone)/btn_missile"));
			Log(Do("screen"));
			Log(Empty("Add armour")); Log(string.Join("\n", Screen().Split('\n').Where(l => l.Contains("btn_missile"))));
			Log(Do("click " + Empty("Add armour"), "screen"));
			Log(Do("click missile_cell(Clone)/btn_missile", "click lineup_information_fighter_button(Clone)", "click btn_auto_mount", "screen"));
			Log(Do("toggle toggle_lineup", "screen"));
		}
	}
}
