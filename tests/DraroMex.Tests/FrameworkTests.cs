/*
 * Exercises the client framework beneath the screens, against the one game that Harness.Start
 * builds once per process: the server-synced clock, JSON save files, scene history and the pop-up
 * stack, the option-string parser and the event dispatcher. SceneManager state carries over
 * between tests, so the scene test first goes back to the start screen with ToStart. The option
 * and event tests run on bare instances and need no game.
 */
using System;
using System.Collections.Generic;
using Britero;
using Britero.Core;
using LitJson;
using UnityEngine;
using Xunit;
using static DraroMex.Tests.Harness;

namespace DraroMex.Tests
{
	// The framework the jobs rest on: the server clock, the save file, the screen manager, options and events.
	public class FrameworkTests
	{
		[Fact]
		public void WatchRunsOnFromTheLastServerTime()
		{
			Start();
			// Reinit sets the clock to a server time in milliseconds. After Player.Wait(10), the
			// stamp must have moved by about 10000 ms, within 100 ms either way, so the wait
			// counts seconds.
			Watch.Instance.Reinit(1000000);
			Player.Wait(10);
			Assert.InRange(Watch.Instance.TimeStamp, 1009900, 1010100);
			Assert.Equal(Watch.LongToDateTime(Watch.Instance.TimeStamp), Watch.Instance.Now);
			// 1070000 is 70 s past the reinit time and 10 s have passed, so about 60000 ms remain;
			// a time already reached gives 0.
			Assert.InRange(Watch.Instance.GetRemainingTime(1070000), 59900, 60100);
			Assert.Equal(0, Watch.Instance.GetRemainingTime(1000000));
			// 3723000 ms is 1 h, 2 min and 3 s, and each field is written with two digits.
			Assert.Equal("01:02:03", Watch.Instance.GetFormattedTime(3723000));
			// LongToDateTime reads milliseconds since the Unix epoch as UTC and returns local
			// time; 86400000 is one day.
			Assert.Equal(TimeZoneInfo.ConvertTimeFromUtc(new DateTime(1970, 1, 2), TimeZoneInfo.Local), Watch.LongToDateTime(86400000));
		}

		[Fact]
		public void SaveFileKeepsWhatWasSaved()
		{
			Start();
			// Loading a file that was never saved gives null rather than throwing.
			Assert.Null(SaveFile.Load("none.save.json"));
			var data = new JsonData();
			data["userName"] = "alice";
			data["loginedServers"] = new JsonData();
			data["loginedServers"].Add(3);
			SaveFile.Save("t.save.json", data);
			// Comparing the ToJson text checks that both keys and the nested array survive the
			// round trip.
			Assert.Equal(data.ToJson(), SaveFile.Load("t.save.json").ToJson());
		}

		[Fact]
		public void SceneManagerKeepsHistoryAndPopUpStack()
		{
			ToStart();
			var sm = SceneManager.Instance;
			sm.ChangeToScene("LoginScene");
			sm.ChangeToScene("RegisterScene");
			Player.Settle();
			// The history key joins scene names newest first with underscores, with StartScene at
			// the bottom after ToStart.
			Assert.Equal("RegisterScene_LoginScene_StartScene", sm.GetCurrentHistoryKey());
			sm.GoBack();
			Assert.IsType<LoginScene>(sm.CurrentScene);
			sm.ChangeToScene("ModifyPwdScene");
			// BackToScene drops every history entry above the named scene, so both LoginScene and
			// ModifyPwdScene go.
			sm.BackToScene("StartScene");
			Player.Settle();
			Assert.IsType<StartScene>(sm.CurrentScene);
			Assert.Equal("StartScene", sm.GetCurrentHistoryKey());
			Assert.NotNull(Player.Find("btn_enter"));

			Assert.NotNull(sm.PushScene("ServerList"));
			// Pushing a pop-up that is already on the stack returns null instead of a second copy.
			Assert.Null(sm.PushScene("ServerList"));
			Assert.NotNull(sm.PushScene("LoginScene"));
			Assert.IsType<LoginScene>(sm.GetTopScene());
			sm.PopScene();
			Assert.IsType<ServerList>(sm.GetTopScene());
			// Changing the main scene empties the pop-up stack, and after Settle the server list
			// object is gone.
			sm.ChangeToScene("LoginScene");
			Assert.False(sm.HasPopUpScene());
			Player.Settle();
			Assert.Null(Player.Find("server_list(Clone)"));
		}

		class OptionScene : Scene
		{
			/// <summary>
			/// Exposes the protected ParseOption and the m_options dictionary it fills.
			/// </summary>
			public Dictionary<string, string> Parse(string option) { ParseOption(option); return m_options; }
		}

		[Fact]
		public void ParseOptionKeepsTheLastValueOfAKey()
		{
			// Pairs split on '&', and empty pieces are skipped. A piece without '=', such as skip,
			// is dropped, a repeated key keeps its last value, and a=b=c keeps only b.
			var options = new OptionScene().Parse("anim=none&&reinit=0&skip&reinit=3&a=b=c");
			Assert.Equal(new Dictionary<string, string> { ["anim"] = "none", ["reinit"] = "3", ["a"] = "b" }, options);
			Assert.Empty(new OptionScene().Parse(null));
		}

		[Fact]
		public void EventSystemCallsEachListenerOnceAndThoseAddedDuringDispatch()
		{
			var events = Britero.EventSystem.Instance;
			var calls = new List<string>();
			Britero.EventSystem.EventHandler late = p => calls.Add("late");
			Britero.EventSystem.EventHandler first = p => { calls.Add("first " + p); events.AddEventListener("TestEvent", late); };
			events.AddEventListener("TestEvent", first);
			// Adding the same handler twice still calls it only once per trigger.
			events.AddEventListener("TestEvent", first);
			// The late listener, added while first runs, is called in this same dispatch.
			events.TriggerEvent("TestEvent", 7);
			Assert.Equal(new[] { "first 7", "late" }, calls);
			events.RemoveEventListener("TestEvent", first);
			events.TriggerEvent("TestEvent");
			Assert.Equal(new[] { "first 7", "late", "late" }, calls);
			// After RemoveAllEventListener, triggering the event adds nothing.
			events.RemoveAllEventListener("TestEvent");
			events.TriggerEvent("TestEvent");
			Assert.Equal(3, calls.Count);
		}
	}
}
