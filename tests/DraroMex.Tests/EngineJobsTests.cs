using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static DraroMex.Tests.Harness;

namespace DraroMex.Tests
{
	// J41, J42, J44, J45, J46, J47: the jobs that are not screens (SDK wrapper, analytics, image effects, UI2Code, local push, audio and engine helpers).
	public class EngineJobsTests
	{
		[Fact]
		public void J42_CampaignFightRecordsItsAnalyticsEvents()
		{
			string nick = NewPlayer();
			TalkingDataGA.Events.Clear();
			Do("click btn_campaign", "click btn_chapter", "click btn_fight", "click btn_continue", "wait 2", "click btn_skip_battle", "wait 200", "click btn_confirm", "pause 5");
			Console.Error.WriteLine("EV:" + string.Join("|", TalkingDataGA.Events)); Assert.Fail();
		}
	}
}
