/*
 * Start-up is tested from boot to the home screen: the start screen's server label, registration
 * through the intro with its nickname rule, and an existing player's server-held values.
 */
using UnityEngine;
using Xunit;
using static DraroMex.Tests.Harness;

namespace DraroMex.Tests
{
	// From Game.Start to the home screen.
	public class StartTests
	{
		[Fact]
		public void BootShowsStartScreenWithTheServerFromAppCenter()
		{
			ToStart();
			Assert.NotNull(Player.Find("btn_enter"));
			// The label shows the server's list position and then its name.
			Assert.Equal("1: 127.0.0.1", Text("txt_server_name"));
		}

		[Fact]
		public void NewUserRegistersEntersAndCreatesPlayerThroughTheIntro()
		{
			string user = Register();
			Assert.Equal(user, Text("txt_user_name"));
			Do("click btn_enter", "click tutorial_choose_first_fighter_cell(Clone)#2", "click btn_confirm", "type input_name A", "click btn_confirm");
			// The one-letter name "A" is refused with the nickname rule.
			Assert.Equal(TextData.Instance["nickname_rule"], Text("txt_content"));
			Do("click btn_confirm", "type input_name Newbie", "click btn_confirm", "wait 200");
			Assert.Equal("Newbie", Text("txt_name"));
			Assert.Equal("1", Text("txt_level"));
		}

		[Fact]
		public void ExistingPlayerEntersToHomeWithWhatTheServerHolds()
		{
			string nick = NewPlayer();
			Server(nick)["coins"] = 4321;
			// The client shows these server-set coins only after re-entering.
			Reenter();
			Assert.Equal(nick, Text("txt_name"));
			Assert.Equal("4321", Text("txt_gold"));
		}
	}
}
