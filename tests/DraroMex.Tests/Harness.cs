using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DraroMex.Tests
{
	// One game, as the player program starts it, against the stand-in servers started in this process.
	public static class Harness
	{
		public static int Port;
		static int s_users;

		public static void Start()
		{
			if (Port != 0) return;
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start(); Port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
			Servers.Program.Start(new[] { Port.ToString() });
			Application.persistentDataPath = Directory.CreateTempSubdirectory("draromex").FullName;
			Program.BuildMainScene($"http://127.0.0.1:{Port}/app/");
			Player.Settle();
		}

		// Runs typed commands as the player program does; returns what they printed.
		public static string Do(params string[] commands)
		{
			Start();
			return string.Concat(commands.Select(Player.Execute));
		}

		public static string Screen() => Player.Execute("screen");

		// The text shown on the first active object of that name, or null.
		public static string Text(string name) => Player.Find(name)?.GetComponent<UnityEngine.UI.Text>()?.text;

		// Back at the start screen with no session, as after a logout.
		public static void ToStart()
		{
			Start();
			Game.Instance.ExitToServerList();
			Player.Settle();
		}

		// The game from its splash screen again, as after a start of the program.
		public static void Restart()
		{
			ToStart();
			Britero.SceneManager.Instance.ChangeToScene("SplashScene", null, null);
			Player.Settle();
		}

		// Runs a test in a channel build (SDK login) from the splash screen, then goes back to the own-account build.
		public static void InChannel(string channel, Action test)
		{
			var field = typeof(SDKTools).GetField("s_channel", BindingFlags.NonPublic | BindingFlags.Static);
			try
			{
				field.SetValue(null, channel);
				Restart();
				test();
			}
			finally
			{
				Application.quitRequested = false;
				field.SetValue(null, "00000000_ADWUYOU");
				typeof(supersdkUnity.SuperSDKUnity3D).GetField("androidJavaObject", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
				Restart();
			}
		}

		// A new account registered through RegisterScene; the start screen then shows it logged in.
		public static string Register()
		{
			ToStart();
			string user = "user" + Environment.ProcessId + "_" + ++s_users;
			Do("click btn_login", "click btn_register", "type input_name " + user, "type input_pwd secret1",
				"type input_pwd2 secret1", "type input_mail a@b.c", "click btn_confirm", "click btn_confirm");
			return user;
		}

		// A new player that has passed the intro, chosen a fighter, named its force and played the first battle.
		public static string NewPlayer()
		{
			string user = Register();
			string nick = "P" + s_users;
			Do("click btn_enter", "click tutorial_choose_first_fighter_cell(Clone)#2", "click btn_confirm",
				"type input_name " + nick, "click btn_confirm", "wait 200");
			Assert.True(Player.Find("HomePage(Clone)") != null, Screen());
			return nick;
		}

		// The stand-in server's state of a player, for a test's set-up (level, coins, items...).
		internal static Servers.P Server(string nick) => Servers.Game.Players.Values.First(p => Servers.J.S(p.Info["nickName"]) == nick);

		// Applies one of the stand-in server's own rules (Grant, AddFighterExp, PutInSlot...) to a player, for set-up.
		internal static object Srv(string nick, string rule, params object[] a) => typeof(Servers.P).Assembly.GetType("Servers.Game")
			.GetMethod(rule, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, [new Servers.Ctx { p = Server(nick) }, .. a]);

		// Enters again from the start screen with the saved login, so the client reloads the player from the server.
		public static void Reenter()
		{
			ToStart();
			Do("click btn_enter");
			Assert.True(Player.Find("HomePage(Clone)") != null, Screen());
		}
	}
}
