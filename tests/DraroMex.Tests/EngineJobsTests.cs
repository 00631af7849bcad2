/*
 * Covers code that has no screen of its own: the SDK wrapper, analytics events, image effects, the
 * UI2Code exporter, queued local pushes, audio, the waiting screen and page snapping. The tests
 * read and write private members by reflection. Each test puts back what it swaps or creates: the
 * Android handler and SDK field, the working directory and temporary objects. The tests that use
 * the game start from NewPlayer and drive it with Do; the others need only Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using supersdkUnity;
using UnityEngine;
using Xunit;
using static DraroMex.Tests.Harness;

namespace DraroMex.Tests
{
	// The jobs that are not screens (SDK wrapper, analytics, image effects, UI2Code, local push, audio and engine helpers).
	public class EngineJobsTests
	{
		/// <summary>
		/// Lets GetField reach private and public, static and instance members alike.
		/// </summary>
		const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;

		// Where the SDK's answers land (its callback object and functions, as init names them).
		class SdkAnswers : MonoBehaviour
		{
			/// <summary>
			/// Callback payloads in the order they arrive, each tagged with the function that
			/// received it.
			/// </summary>
			public List<string> Got = new List<string>();
			void User(string s) { Got.Add("user " + s); }
			void Pay(string s) { Got.Add("pay " + s); }
		}

		// The wrapper calls the channel tests do not take (SessionTests, ShopTests): before init nothing reaches the Android side.
		[Fact]
		public void SdkWrapperIsSilentBeforeInitThenHandsEachCallToTheAndroidSide()
		{
			Start();
			// The wrapper's static Android object; saved here and restored in finally so later
			// tests see the initialised SDK.
			var field = typeof(SuperSDKUnity3D).GetField("androidJavaObject", Any);
			object saved = field.GetValue(null);
			var prev = AndroidJavaObject.Handler;
			var seen = new List<string>();
			// Records each call's method name and arguments, then forwards to the previous handler
			// so behaviour is unchanged.
			AndroidJavaObject.Handler = (o, m, a) => { seen.Add(m + " " + string.Join(",", a)); return prev(o, m, a); };
			var go = new GameObject("sdk answers");
			var answers = go.AddComponent<SdkAnswers>();
			var sdk = SuperSDKUnity3D.getInstance();
			try
			{
				// With the object cleared the wrapper acts as before init: every call must be a
				// no-op and isSupported false.
				field.SetValue(null, null);
				var call = new SuperSDKCallFunInfo();
				call.addParam("a"); call.addParam("b"); call.addFun("f");
				sdk.call(call); sdk.resetPay(); sdk.release(); sdk.login("{}"); sdk.pay(new SuperSDKPayInfo());
				Assert.False(sdk.isSupported("exit"));
				Assert.Empty(seen);

				var info = new SuperSDKInitInfo();
				// The callback object and function names match the GameObject created above and
				// the methods of SdkAnswers.
				info.setGameObjectUserCallBack("sdk answers"); info.setUserCallBackFun("User");
				info.setGameObjectPayCallBack("sdk answers"); info.setPayCallBackFun("Pay");
				info.setIsLandScape(true);
				sdk.init(info);
				sdk.call(call);
				Assert.True(sdk.isSupported("exit"));
				Assert.False(sdk.isSupported("pay"));
				sdk.resetPay(); sdk.release();
				var pay = new SuperSDKPayInfo();
				pay.setProductId("p1"); pay.setProductCount("60"); pay.setOrderAmount("6");
				sdk.pay(pay);
				// Lets the queued SDK callbacks reach SdkAnswers before they are checked.
				Player.Settle();
				// Entries starting with "get:" are left out; the rest must be exactly these calls,
				// in this order, with init's landscape flag and pay's product id, count and amount
				// in their argument positions.
				Assert.Equal(new[] { "init ,,,,,,sdk answers,User,sdk answers,Pay,horizional", "call param=a;param=b;funName=f", "isSupported exit", "isSupported pay", "resetPay ", "release ", "pay ,p1,60,,,,6,,,,," }, seen.Where(s => !s.StartsWith("get:")));
				// The user callback arrives first with "0:{}"; the pay callback is "pay 1:"
				// followed by JSON.
				Assert.Equal("user 0:{}", answers.Got[0]);
				Assert.StartsWith("pay 1:", answers.Got[1]);
				// Strips the prefix and parses the rest with LitJson to check the pay fields.
				var paid = JsonMapper.ToObject(answers.Got[1].Substring("pay 1:".Length));
				Assert.Equal(("p1", "60", "6"), ((string)paid["product_id"], (string)paid["product_count"], (string)paid["order_amount"]));
				Assert.Equal("1.0.0.0.0", SDK_Object.GetIosVersion());
			}
			finally
			{
				// Restored even when an assertion fails, so other tests keep the real handler and
				// SDK object.
				AndroidJavaObject.Handler = prev;
				field.SetValue(null, saved);
				UnityEngine.Object.DestroyImmediate(go);
			}
		}

		[Fact]
		public void CampaignFightRecordsItsAnalyticsEvents()
		{
			NewPlayer();
			// Only events from the fight below are checked.
			TalkingDataGA.Events.Clear();
			Do("click btn_campaign", "click btn_chapter", "click btn_fight", "click btn_continue", "wait 2", "click btn_skip_battle", "wait 200", "click btn_confirm");
			// the fight's 60 exp make level 2, whose award is 20 coins: logged as the fight's reward; then the new level
			Assert.Equal(new[] { "Reward 20 campaign", "MissionBegin 010101", "MissionCompleted 010101" }, TalkingDataGA.Events.Take(3));
			// The last event sets level 2 for some account id.
			Assert.Matches("^SetLevel \\w+ 2$", TalkingDataGA.Events.Last());
			TalkingDataGA.Events.Clear();
			// Pausing ends the session and starts a new one: OnEnd, then OnStart with the app id
			// and channel.
			Do("pause 5");
			Assert.Equal(new[] { "OnEnd", "OnStart YOUR_TALKINGDATA_APP_ID 00000000_ADWUYOU" }, TalkingDataGA.Events.Take(2));
			// a new run of the program has no account yet: entering records the returning player's account, level and server
			typeof(TalkingGameManager).GetField("s_account", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			TalkingDataGA.Events.Clear();
			Reenter();
			var s = DraroMex.AppCenter.Instance.CurrentServer;
			var me = GameData.Instance.MyPlayerData.mPlayerInfo;
			// Distinct because entering may log the same Set event more than once; the server
			// label joins name, serverId and subServerId with underscores.
			Assert.Equal(new[] { $"SetAccount {me.id}", $"SetLevel {me.id} 2", $"SetGameServer {me.id} {s["name"]}_{s["serverId"]}_{s["subServerId"]}" },
				TalkingDataGA.Events.Where(e => e.StartsWith("Set")).Distinct());
		}

		[Fact]
		public void ImageEffectsBlitWithTheirParametersAndPopupsBlurTheMainCamera()
		{
			Start();
			// Both effects sit on one camera and run in the order added: grayscale first, then
			// colour correction.
			var go = new GameObject("effect camera", typeof(Camera), typeof(GrayscaleEffect), typeof(ColorCorrectionEffect));
			try
			{
				var cam = go.GetComponent<Camera>();
				// A small render target gives Render a destination for the last blit.
				cam.targetTexture = new RenderTexture(8, 8, 0);
				Texture ramp1 = new Texture2D(256, 1), ramp2 = new Texture2D(256, 1);
				var gray = go.GetComponent<GrayscaleEffect>();
				(gray.shader, gray.textureRamp, gray.rampOffset) = (Shader.Find("Hidden/Grayscale Effect"), ramp1, -0.25f);
				var cc = go.GetComponent<ColorCorrectionEffect>();
				(cc.shader, cc.textureRamp) = (Shader.Find("Hidden/Grayscale Effect"), ramp2);
				Graphics.Blits.Clear();
				cam.Render();
				Assert.Equal(2, Graphics.Blits.Count);
				var (g, c) = (Graphics.Blits[0], Graphics.Blits[1]);
				Assert.Equal((ramp1, -0.25f, "Hidden/Grayscale Effect"), (g.material.GetTexture("_RampTex"), g.material.GetFloat("_RampOffset"), g.material.shader.name));
				// Colour correction reads grayscale's output and writes to the camera's target
				// texture.
				Assert.Equal((ramp2, g.dest, cam.targetTexture), (c.material.GetTexture("_RampTex"), c.source, c.dest));
				// A disabled effect is skipped, so changing its offset has no effect and only
				// colour correction blits.
				gray.enabled = false;
				gray.rampOffset = 0.5f;
				Graphics.Blits.Clear();
				cam.Render();
				Assert.Equal(ramp2, Graphics.Blits.Single().material.GetTexture("_RampTex"));
			}
			finally { UnityEngine.Object.DestroyImmediate(go); }

			NewPlayer();
			// The main camera's blur is off until a popup opens and off again once it closes.
			var blur = Game.Instance.MainCamera.GetComponent<Blur>();
			Assert.False(blur.enabled);
			UIUtils.ShowHelp("help_arena");
			Player.Settle();
			Assert.True(blur.enabled);
			Assert.Equal(TextData.Instance["help_arena"], Text("txt_content"));
			Do("click btn_confirm");
			Assert.False(blur.enabled);
		}

		[Fact]
		public void UI2CodeWritesFieldsAndLookupsForASmallTree()
		{
			Start();
			// The export goes under a temporary directory; the current directory is saved for
			// restoring.
			string dir = Directory.CreateTempSubdirectory("ui2code").FullName, cwd = Directory.GetCurrentDirectory();
			var root = new GameObject("test_panel");
			// A slash puts the node under pan_body, giving a nested img_icon and txt_title beside
			// a second txt_title at the root, plus str_hint and bg.
			foreach (var n in new[] { "btn_ok_close", "pan_body", "pan_body/img_icon", "pan_body/txt_title", "txt_title", "str_hint", "bg" })
			{
				var node = new GameObject(Path.GetFileName(n));
				// GetFileName keeps the last path segment as the node's name.
				node.transform.SetParent(n.Contains('/') ? root.transform.Find("pan_body") : root.transform);
			}
			var ui = new GameObject("ui2code").AddComponent<UI2Code>();
			(ui.m_root, ui.m_exportStr) = (root.transform, true);
			try
			{
				// The working directory is dir/run, and the file is read from dir, its parent.
				Directory.CreateDirectory(Path.Combine(dir, "run"));
				Directory.SetCurrentDirectory(Path.Combine(dir, "run"));
				// Gives the exporter a frame to run before the directory and objects are removed.
				Player.Wait(0.1f);
			}
			finally
			{
				Directory.SetCurrentDirectory(cwd);
				UnityEngine.Object.DestroyImmediate(root);
				UnityEngine.Object.DestroyImmediate(ui.gameObject);
			}
			// Prefixes pick the type (btn Button, pan GameObject, img Image, txt and str Text),
			// and names become m_ plus camel case. bg gets no line. The second txt_title gets "_1"
			// and a //duplicated! note in both sections.
			Assert.Equal(new[] {
				"/////////////////////////////",
				"private Button m_btnOkClose;", "private GameObject m_panBody;", "private Image m_imgIcon;", "private Text m_txtTitle;",
				"private Text m_txtTitle_1;//duplicated!", "private Text m_strHint;",
				"/////////////////////////////",
				"m_btnOkClose = FindChildObject (\"btn_ok_close\").GetComponent<Button>();", "m_panBody = FindChildObject (\"pan_body\");",
				"m_imgIcon = FindChildObject (\"img_icon\").GetComponent<Image>();", "m_txtTitle = FindChildObject (\"txt_title\").GetComponent<Text>();",
				"m_txtTitle_1 = FindChildObject (\"txt_title\").GetComponent<Text>();//duplicated!", "m_strHint = FindChildObject (\"str_hint\").GetComponent<Text>();",
			}, File.ReadAllLines(Path.Combine(dir, "test_panel.cs")));
		}

		// Each entry into the game queues the three daily notices again; SendLocalPush (on pause) has an empty body, so they only stay queued.
		[Fact]
		public void EnteringQueuesTheDailyNoticesAndPauseSendsNothing()
		{
			NewPlayer();
			// The private list of queued local pushes.
			var field = typeof(Game).GetField("m_localPushData", Any);
			int before = ((JsonData)field.GetValue(Game.Instance)).Count;
			Reenter();
			var queued = (JsonData)field.GetValue(Game.Instance);
			// Each entry adds three notices, so the count rises by exactly 3.
			Assert.Equal(before + 3, queued.Count);
			string supply = TextData.Instance["push_get_supply"], boss = TextData.Instance["push_world_boss"];
			// Ids 1 to 3, type 1, the game's title, the supply or world boss text and their times,
			// in that order.
			Assert.Equal(new[] { $"1 1 DraroMex {supply} 120000", $"2 1 DraroMex {boss} 123000", $"3 1 DraroMex {supply} 180000" },
				Enumerable.Range(before, 3).Select(i => $"{queued[i]["id"]} {queued[i]["type"]} {queued[i]["title"]} {queued[i]["text"]} {queued[i]["time"]}"));
			// Pausing runs SendLocalPush without error and leaves the queue as it was.
			Assert.DoesNotContain("error", Do("pause 5"));
			Assert.Equal(before + 3, queued.Count);
		}

		[Fact]
		public void HomeMusicItsOnOffStateTheEffectCacheWaitingScreenAndPageSnap()
		{
			NewPlayer();
			var am = AudioManager.Instance;
			var bgm = am.GetComponent<AudioSource>();
			Assert.Equal(("BGMusic", true), (bgm.clip.name, bgm.isPlaying));
			Do("click btn_campaign", "click btn_chapter", "click btn_fight", "click btn_continue", "wait 2");
			// During the fight the battle clip plays; back home the home music returns.
			Assert.Equal("battle", bgm.clip.name);
			Do("click btn_skip_battle", "wait 200", "click btn_confirm", "click btn_back", "click btn_back");
			Assert.Equal(("BGMusic", true), (bgm.clip.name, bgm.isPlaying));
			// the 3D home show, with a fighter of the lineup on its attacker node
			Assert.StartsWith("fighter_", Game.Instance.transform.Find("menushow_1(Clone)/attacker").GetChild(0).name);

			// off from the start (a restart with music off): the home asks for its music, which plays once music is on
			Do("click btn_setting", "click btn_switch_music", "click btn_back");
			// Switching music off stops it and stores 0 in the preference.
			Assert.Equal((false, 0), (bgm.isPlaying, PlayerPrefs.GetInt(AudioManager.PREF_AUDIO_ENABLE_BGM)));
			// Replaces the AudioManager to act like a restart; Destroy is deferred, so Settle lets
			// it finish before re-entering.
			UnityEngine.Object.Destroy(am.gameObject);
			new GameObject("AudioManager", typeof(AudioSource), typeof(AudioManager));
			Player.Settle();
			Reenter();
			am = AudioManager.Instance;
			bgm = am.GetComponent<AudioSource>();
			// With music off from the start, the new manager has no clip loaded.
			Assert.Null(bgm.clip);
			Do("click btn_setting", "click btn_switch_music", "click btn_back");
			// Switching music on loads and plays the home clip and stores 1.
			Assert.Equal(("BGMusic", true, 1), (bgm.clip.name, bgm.isPlaying, PlayerPrefs.GetInt(AudioManager.PREF_AUDIO_ENABLE_BGM)));

			// effects: at most 10 cached, the least recently used goes; none loaded while effects are off
			var cache = (IDictionary)typeof(AudioManager).GetField("m_soundEffectCache", Any).GetValue(am);
			// Starts from an empty cache so the count below is exact.
			am.UnloadAllSoundEffects();
			// Caches s0 to s9, one per wait, so each has its own last-use time.
			for (int i = 0; i < 10; i++) { am.PlaySoundEffect("s" + i); Player.Wait(0.05f); }
			// Loading s0 again marks it as recently used, leaving s1 the oldest; s10 therefore
			// evicts s1.
			am.LoadSoundEffect("s0");
			Player.Wait(0.05f);
			am.PlaySoundEffect("s10");
			Assert.Equal((10, true, false), (cache.Count, cache.Contains("s0"), cache.Contains("s1")));
			// With effects off, s11 is not loaded or cached.
			am.IsEnableSfx = false;
			am.PlaySoundEffect("s11");
			am.IsEnableSfx = true;
			Assert.False(cache.Contains("s11"));

			// one waiting screen however often it is asked for; one hide removes it
			UIUtils.ShowWaiting(); UIUtils.ShowWaiting();
			Player.Settle();
			// The screen dump lists exactly one waiting screen after two requests.
			Assert.Single(Screen().Split('\n'), l => l.EndsWith("waitingScreen(Clone)"));
			UIUtils.HideWaiting();
			Player.Settle();
			Assert.Null(Player.Find("waitingScreen(Clone)"));

			// a page list released between pages snaps to the nearer one; a fling past the last page stays on it
			var pages = new GameObject("pages");
			// Built inactive and activated once content and sizes are set, so the component starts
			// with its final layout.
			pages.SetActive(false);
			var scroll = pages.AddComponent<PageScrollRect>();
			scroll.content = (RectTransform)new GameObject("content").transform;
			scroll.content.SetParent(pages.transform);
			((RectTransform)pages.transform).sizeDelta = new Vector2(400, 300);
			scroll.content.sizeDelta = new Vector2(1200, 300);
			pages.SetActive(true);
			try
			{
				var drag = new UnityEngine.EventSystems.PointerEventData();
				// At −650 the content is 150 from −800 and 250 from −400, so release snaps to
				// −800.
				scroll.content.anchoredPosition = new Vector2(-650, 0);
				scroll.OnBeginDrag(drag); scroll.OnEndDrag(drag);
				Player.Wait(0.5f);
				Assert.Equal(-800, scroll.content.anchoredPosition.x);
				// A fling further left would pass the last page; the content stays at −800.
				scroll.OnBeginDrag(drag); scroll.velocity = new Vector2(-50, 0); scroll.OnEndDrag(drag);
				Player.Wait(0.5f);
				Assert.Equal(-800, scroll.content.anchoredPosition.x);
			}
			finally { UnityEngine.Object.DestroyImmediate(pages); }
		}
	}
}
