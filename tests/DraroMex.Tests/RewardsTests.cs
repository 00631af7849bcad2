/*
 * Covers the reward screens of a fresh player: mail, the activity tabs, daily missions, the
 * gallery, settings, announcements and gift codes. Each test drives the UI with typed commands and
 * checks the result against the server state, with Items counting a player's items by key.
 * ServerClock moves the server clock to a local time of day for the supply-window test. A finally
 * block puts the clock back, so the other tests see real time.
 */
using System;
using System.Linq;
using Britero;
using UnityEngine;
using Xunit;
using static DraroMex.Tests.Harness;
using J = Servers.J;

namespace DraroMex.Tests
{
	// Mail, activities, daily missions, gallery, settings, announcements, gift codes.
	public class RewardsTests
	{
		/// <summary>
		/// Sums count over every playerItems entry with that key, since one key can span several
		/// entries.
		/// </summary>
		static int Items(string nick, string key) => Server(nick).Of("playerItems").Where(o => J.S(o["itemKey"]) == key).Sum(o => J.I(o["count"]));
		// the stand-in server's clock set to today h:m (local time); 0 puts it back
		static void ServerClock(int h, int m = 0) => J.Shift = h < 0 ? 0 : new DateTimeOffset(DateTime.Today.AddHours(h).AddMinutes(m)).ToUnixTimeMilliseconds() - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

		[Fact]
		public void ReadsSystemMailAndTakesTheAwardOfTheWelcomeMail()
		{
			string nick = NewPlayer();
			// Single expects exactly one mail of type 0, the system message read here.
			var news = Server(nick).Of("playerMails").Single(m => J.I(m["type"]) == 0);
			Do("click btn_email");
			Assert.Equal(J.S(news["message"]), Text("txt_message"));
			Do("toggle toggle_get_award", "click btn_get");
			Assert.NotNull(Player.Find("blackmarket_gift_info(Clone)"));
			// Taking the welcome award gives 2 of item 210015.
			Assert.Equal(2, Items(nick, "210015"));
			Do("click btn_confirm", "click btn_back");
			// Once its award is taken, the mail's state is 1, and after re-entering no system mail
			// is left to read.
			Assert.Equal(1, J.I(news["state"]));
			Reenter();
			Assert.False(GameData.Instance.MyPlayerData.mPlayerMails.CanReadSysMail);
		}

		[Fact]
		public void ClaimsSuppliesInAWindowSignsInAndTakesLevelUpAndNewServerAwards()
		{
			string nick = NewPlayer();
			var p = Server(nick);
			p["level"] = 5;
			try
			{
				// 12:30 lies in a supply window, so the first get adds 30 pve energy.
				ServerClock(12, 30);
				Reenter();
				long energy = p["pveEnergy"], items = Items(nick, "210015");
				Do("click btn_activity", "click btn_get");
				Assert.Equal(energy + 30, p["pveEnergy"]);
				Assert.Equal(TextData.Instance["already_receive_award"], Text("txt_has_get"));
				Do("toggle toggle_everday_sign", "click btn_item", "click btn_get");
				Assert.Equal(string.Format(TextData.Instance["month_sign_in_days"], 1), Text("txt_check_day"));
				Do("toggle toggle_levelup_award", "click btn_get");
				Assert.Equal(items + 1 + 2, Items(nick, "210015"));
				Do("toggle toggle_new_server_award", "click btn_get");
				Assert.Equal(items + 3 + 2, Items(nick, "210015"));

				// At 15:00 no window is open: there is no get button, and the countdown shows just
				// under 3 hours.
				ServerClock(15);
				Reenter();
				Do("click btn_activity");
				Assert.Null(Player.Find("btn_get"));
				Assert.StartsWith("02:59:5", Text("txt_has_get"));
				int err = 0;
				// Asking for the energy directly outside the window fails with code 9001.
				HttpClient.GetPveEnergy(_ => err = -2, e => err = e);
				Do("wait 1", "click btn_confirm");
				Assert.Equal(9001, err);
			}
			finally { ServerClock(-1); }
		}

		[Fact]
		public void CompletesDailyTasksTakesTheirScoreAndAScoreAward()
		{
			string nick = NewPlayer();
			var p = Server(nick);
			p["level"] = 2;
			var d = p.S["playerDailyTask"];
			// Marking tasks 2 and 3 done lets the two gets take their scores, 20 in total.
			d["processList"][2] = 1;
			d["processList"][3] = 1;
			Reenter();
			long cash = p["cash"];
			Do("click btn_activity", "toggle toggle_daily_mission", "click btn_get", "click btn_get");
			Assert.Equal("20", Text("txt_daily_mission_now_score"));
			Do("click btn_credits_box1", "click btn_get");
			Assert.Equal(cash + 1000, p["cash"]);
			// The first score box adds 1000 cash, and its status becomes 1.
			Assert.Equal(1, J.I(d["awardStatusList"][0]));
			// The go button of a task opens the campaign chapter choice.
			Do("click btn_go");
			Assert.Equal("CampaignChooseChapterScene", SceneManager.Instance.CurrentScene.GetType().Name);
		}

		[Fact]
		public void BrowsesTheGalleryByNation()
		{
			string nick = NewPlayer();
			string mine = J.S(Server(nick).Of("playerFighters").First()["fighterKey"]);
			// series indexes the toggle array, with index 0 the all toggle.
			int series = J.I(Servers.T.Row("fighter_type", mine)["series"]);
			string me = Fighter.MakeDummyFighter(mine).GetName();
			Do("click btn_gallery", "toggle " + new[] { "toggle_all", "toggle_cannon", "toggle_coat", "toggle_armour" }[series]);
			var names = Enumerable.Range(1, 9).Select(i => Text("txt_fighter_name#" + i)).Where(t => t != null).ToList();
			// The nation of the player's fighter lists four fighters.
			Assert.Equal(4, names.Count);
			Assert.Contains(me, names);
			Do("click btn_fighter#" + (names.IndexOf(me) + 1));
			Assert.NotNull(Player.Find("btn_look"));
			Do("click btn_back", "click btn_fighter#" + (names.FindIndex(n => n != me) + 1));
			// Only an owned fighter offers btn_look.
			Assert.Null(Player.Find("btn_look"));
		}

		[Fact]
		public void TurnsMusicOffAndFindsItOffAfterARestart()
		{
			NewPlayer();
			Do("click btn_setting", "click btn_switch_music", "click btn_back");
			// a restart: prefs read again from their file by a new AudioManager
			Application.persistentDataPath = Application.persistentDataPath;
			UnityEngine.Object.Destroy(AudioManager.Instance.gameObject);
			// The new AudioManager reads the saved music setting again, so music is found off.
			new GameObject("AudioManager", typeof(AudioSource), typeof(AudioManager));
			Player.Settle();
			Do("click btn_setting");
			Assert.False(AudioManager.Instance.IsEnableBgm);
			Assert.Equal(TextData.Instance["not_opened"], Text("txt_switch_music"));
			Do("click btn_switch_music", "click btn_go");
			// The go button opens CSUrl.
			Assert.Equal(DraroMex.AppCenter.Instance.CSUrl, Application.openedUrls.Last());
			Do("click btn_logout");
			Assert.NotNull(Player.Find("btn_enter"));
		}

		[Fact]
		public void OpensTheAnnouncements()
		{
			NewPlayer();
			Do("click btn_notice");
			var web = Player.Find("content").GetComponent<UniWebView>();
			Assert.Equal(DraroMex.AppCenter.Instance.NoticeUrl, web.url);
			Assert.StartsWith("Announcements", Text("content"));
			Do("click btn_confirm");
			// Confirm hides the web view.
			Assert.False(web.shown);
		}

		[Fact]
		public void RedeemsAGoodGiftCodeOnceAndIsToldABadOneIsWrong()
		{
			string nick = NewPlayer();
			long coins = Server(nick)["coins"];
			Do("click btn_setting", "click btn_exchange", "type input_exchange_password NOPE", "click btn_exchange");
			// An unknown code shows the first exchange error text.
			Assert.Equal(TextData.Instance["exchange_error_code0"], Text("txt_information"));
			Do("type input_exchange_password GOLD100", "click btn_exchange");
			Assert.NotNull(Player.Find("blackmarket_gift_info(Clone)"));
			Assert.Equal(coins + 100, Server(nick)["coins"]);
			// Using the same code a second time shows the second exchange error text.
			Do("click btn_confirm", "click btn_exchange", "wait 2", "type input_exchange_password GOLD100", "click btn_exchange");
			Assert.Equal(TextData.Instance["exchange_error_code1"], Text("txt_information"));
		}
	}
}
