/*
 * These tests drive the player through session flows with the harness commands and check the shown
 * text together with what the test servers record. Tests that change static server settings
 * (versions, clock shift, stored sessions, a stopped server) or `Application.quitRequested` put
 * them back in a `finally` or at the end, so the tests that follow find the defaults again.
 * `Child` runs a separate player process whose saved files live under a given home folder, so two
 * runs on the same folder share saved state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static DraroMex.Tests.Harness;

namespace DraroMex.Tests
{
	// Update prompts, accounts, channel login, server list, resume, errors, logout, exit; and a restart of the program.
	public class SessionTests
	{
		// The start again from the splash, as Game.Start ends (the AppCenter reloads its saved file).
		// The player program itself, started with this home folder against the test's servers; returns what it printed.
		static string Child(string home, params string[] commands)
		{
			Start();
			// Runs `player.dll` from the test output folder under `dotnet`, pointed at the harness
			// `Port`, with stdin and stdout redirected so the test can feed commands and read the
			// printed screens.
			var psi = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "player.dll")}\" http://127.0.0.1:{Port}/app/") { RedirectStandardInput = true, RedirectStandardOutput = true };
			// Saved files go under this folder, so a second call with the same `home` starts from
			// what the first run saved.
			psi.Environment["HOME"] = home;
			using var p = Process.Start(psi);
			// The trailing `quit` ends the child. Closing stdin then marks the end of input.
			p.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
			p.StandardInput.Close();
			// The whole output is read before `WaitForExit`, so the child never blocks on a full
			// stdout pipe while the test waits for it to exit.
			string o = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return o;
		}

		[Fact]
		public void NewerVersionOffersUpdateDecliningGoesOnAndForcedUpdateQuits()
		{
			try
			{
				// With a newest version of "2", the boot shows the optional update text, and
				// cancelling still reaches the start screen.
				Servers.Program.NewestVersion = "2";
				Restart();
				Assert.Equal(TextData.Instance["app_get_new_version"], Text("txt_content"));
				Do("click btn_cancel");
				Assert.NotNull(Player.Find("btn_enter"));
				// Raising the minimum version too makes the update forced. Confirming requests a
				// quit and opens the server's download URL.
				Servers.Program.MinVersion = "2";
				Restart();
				Assert.Equal(TextData.Instance["app_force_update"], Text("txt_content"));
				Do("click btn_confirm");
				Assert.True(Application.quitRequested);
				Assert.Equal(Servers.Program.Base + "download", Application.openedUrls.Last());
			}
			finally { Servers.Program.NewestVersion = "1.1"; Servers.Program.MinVersion = "0"; Application.quitRequested = false; Restart(); }
		}

		[Fact]
		public void ChangedPasswordLogsInAndTheOldOneIsRefused()
		{
			string user = Register();
			// Changes the password from secret1 to secret2, filling the old, new and repeated
			// fields.
			Do("click btn_login", "click btn_modify_password", "type input_pwd secret1", "type input_new_pwd secret2", "type input_pwd2 secret2", "click btn_modify");
			Assert.Equal(TextData.Instance["modify_password_success"], Text("txt_content"));
			Do("click btn_confirm", "click btn_login", "type input_name " + user, "type input_password secret1", "click btn_login");
			// The refusal for the old password is compared as a literal string, not through
			// `TextData`.
			Assert.Equal("用户名或密码错误", Text("txt_content"));
			Do("click btn_confirm", "type input_password secret2", "click btn_login");
			Assert.Equal(TextData.Instance["login_success"], Text("txt_content"));
		}

		/// <summary>
		/// The first argument is the `TextData` key of the expected box. The remaining `InlineData`
		/// values bind to `params commands`: a name without a password, and two screens whose
		/// password fields don't match.
		/// </summary>
		[Theory]
		[InlineData("login_input_error", "click btn_login", "type input_name someone", "click btn_login")]
		[InlineData("two_password_not_match", "click btn_login", "click btn_register", "type input_name someone", "type input_pwd a1", "type input_pwd2 a2", "click btn_confirm")]
		[InlineData("two_password_not_match", "click btn_login", "click btn_modify_password", "type input_name someone", "type input_pwd a1", "type input_new_pwd b1", "type input_pwd2 b2", "click btn_modify")]
		public void AccountScreensCheckTheirFields(string text, params string[] commands)
		{
			// Each row starts from the start screen, and the box is dismissed at the end so the
			// next row starts clean.
			ToStart();
			Do(commands);
			Assert.Equal(TextData.Instance[text], Text("txt_content"));
			Do("click btn_confirm");
		}

		// The player program quit and started again; the same user enters with the saved ticket and sees what the server holds.
		[Fact]
		public void RestartedPlayerEntersWithSavedTicketToWhatTheServerHolds()
		{
			// The fresh temporary home means the first child has no saved ticket and must log in
			// by name with the in-process player's account.
			string nick = NewPlayer(), user = DraroMex.AppCenter.Instance.GetSavedUserName(), home = Directory.CreateTempSubdirectory("h2home").FullName;
			var s = Server(nick);
			(s["level"], s["coins"], s["cash"]) = (3, 4321, 8765);
			string first = Child(home, "click btn_login", "type input_name " + user, "type input_password secret1", "click btn_login", "click btn_confirm", "click btn_enter", "screen");
			Assert.Contains($"txt_name \"{nick}\"", first);
			// The second run only taps enter, without logging in, so it depends on the ticket the
			// first run saved under the same home.
			string again = Child(home, "click btn_enter", "screen");
			foreach (var t in new[] { $"txt_name \"{nick}\"", "txt_level \"3\"", "txt_gold \"4321\"", "txt_cash \"8765\"" }) Assert.Contains(t, again);
		}

		[Fact]
		public void ServerListShowsBothServersAndTheChoiceIsKept()
		{
			string user = Register(), home = Directory.CreateTempSubdirectory("h2home").FullName;
			// Opens the server list, prints it, picks the second entry (indices after `#` count
			// from 1), then logs in and prints again.
			string first = Child(home, "click btn_server", "screen", "click server_item(Clone)#2", "click btn_login", "type input_name " + user, "type input_password secret1", "click btn_login", "click btn_confirm", "screen");
			Assert.Contains("txt_server_name \"Second\"", first);
			Assert.Contains("txt_server_name \"127.0.0.1\"", first);
			Assert.Contains("txt_server_name \"2: Second\"", first);
			// The second run prints before opening the list, so the kept label is read straight
			// after startup. The list then marks the choice with the `current_login` text.
			string again = Child(home, "screen", "click btn_server", "screen");
			Assert.Contains("txt_server_name \"2: Second\"", again);
			Assert.Contains($"\"{TextData.Instance["current_login"]}\"", again);
		}

		[Fact]
		public void ChannelBuildLogsInEntersAndExitsThroughTheSdk()
		{
			InChannel("10000009_ADSESSION", () =>
			{
				Assert.NotNull(Player.Find("startPageChannel(Clone)"));
				// The channel start page and the SDK call log show the float button request at
				// boot.
				Assert.Contains("param=0;param=0;funName=showFloatButton", SuperSDKAndroid.Calls);
				// Creates the player through the intro: picks the second fighter, names it Chan,
				// then waits for the home screen.
				Do("click btn_enter", "click tutorial_choose_first_fighter_cell(Clone)#2", "click btn_confirm", "type input_name Chan", "click btn_confirm", "wait 200");
				Assert.Equal("Chan", Text("txt_name"));
				// The nickname reaches the SDK's `submitData` call, with the last two params being
				// 2 and empty.
				Assert.Contains(SuperSDKAndroid.Calls, c => c.Contains(";param=Chan;") && c.EndsWith(";param=2;param=;funName=submitData"));
				// The saved user name is the channel id followed by ":default".
				Assert.Equal("10000009_ADSESSION:default", DraroMex.AppCenter.Instance.GetSavedUserName());
				// In the channel build, Escape quits at once, unlike the own-account build, which
				// asks first (see the logout test).
				Do("key Escape");
				Assert.True(Application.quitRequested);
			});
		}

		[Fact]
		public void ResumeRefreshesCoinsAndAfterTwoHoursGoesBackToStart()
		{
			string nick = NewPlayer();
			Server(nick)["coins"] = 777;
			// A one-minute pause and resume reloads coins, so the server's 777 shows.
			Do("pause 60");
			Assert.Equal("777", Text("txt_gold"));
			try
			{
				Servers.J.Shift = 7260 * 1000; // the server's clock moves on with the time away: two hours and a minute
				// The pause length in seconds matches the shift of 7260 × 1000 ms.
				Do("pause 7260");
				Assert.NotNull(Player.Find("btn_enter"));
			}
			finally { Servers.J.Shift = 0; }
		}

		[Fact]
		public void ServerDownUnknownActionAndKickShowTheirBoxAndGoBackToStart()
		{
			string nick = NewPlayer();
			// With the server stopped, the resume request fails. The `finally` restarts it on the
			// same `Port` even if the pause throws.
			Servers.Program.Stop();
			try { Do("pause 1"); }
			finally { Servers.Program.Start(new[] { Port.ToString() }); }
			Assert.Equal(TextData.Instance["common_network_error"], Text("txt_content"));
			Do("click btn_confirm");
			Assert.NotNull(Player.Find("btn_enter"));

			Reenter();
			var command = new LitJson.JsonData();
			command.SetJsonType(LitJson.JsonType.Object);
			// Sends an action name the server doesn't know, with an empty object and no callbacks.
			// `Settle` then lets the reply arrive.
			HttpManager.Instance.Request("noSuchAction", command, null, null);
			Player.Settle();
			Assert.Equal(TextData.Instance["server_exception_error"], Text("txt_content"));
			Do("click btn_confirm");
			Assert.NotNull(Player.Find("btn_enter"));

			Reenter();
			string sk = (string)DraroMex.UserCenter.Instance.LoginedUser.Data["sk"];
			// Removing the ticket's session makes the server refuse it on the next resume. The
			// `finally` puts the same uid back under the key.
			Servers.Platform.Sessions.Remove(sk, out long uid);
			try { Do("pause 1"); }
			finally { Servers.Platform.Sessions[sk] = uid; }
			Assert.Equal("登录已失效，请重新登录", Text("txt_content"));
			Do("click btn_confirm");
			Assert.NotNull(Player.Find("btn_enter"));

			// with the tutorial done a failed entry only shows the box on the start screen; a later tap enters
			Server(nick)["clientFlag"] = 1;
			Reenter();
			ToStart();
			Servers.Program.Stop();
			// The first tap fails while the server is down. After confirming, a second tap with
			// the server back reaches `HomePage`.
			try { Do("click btn_enter"); }
			finally { Servers.Program.Start(new[] { Port.ToString() }); }
			Assert.Equal(TextData.Instance["common_network_error"], Text("txt_content"));
			Do("click btn_confirm", "click btn_enter");
			// `Screen()` is passed as the message, so a failure prints what was showing.
			Assert.True(Player.Find("HomePage(Clone)") != null, Screen());
		}

		[Fact]
		public void LogoutFromSettingsAndBackKeyAsksBeforeQuitting()
		{
			NewPlayer();
			// Logging out from settings returns to the start screen.
			Do("click btn_setting", "click btn_logout");
			Assert.NotNull(Player.Find("btn_enter"));
			Do("key Escape");
			Assert.Equal(TextData.Instance["warning_quit_game"], Text("txt_content"));
			Do("click btn_cancel");
			// Cancel closes the two-button box without quitting, and a second Escape and confirm
			// does quit.
			Assert.Null(Player.Find("message_box_two_button(Clone)"));
			Do("key Escape", "click btn_confirm");
			Assert.True(Application.quitRequested);
			// `quitRequested` is reset by hand here because no `finally` covers it.
			Application.quitRequested = false;
		}
	}
}
