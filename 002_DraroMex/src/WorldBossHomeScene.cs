/*
 * Shows the world-boss lobby before and around the event start, with the boss level and either a
 * countdown or the minutes since the start. RefreshData hands this scene and the boss data to
 * WorldBossHomeUpdate through SetParam, so that component redraws the clock every frame. The join
 * button fetches fresh data and switches to WorldBossCampaignScene only while now is inside the
 * event window. Otherwise the screen redraws from the new data and shows a prompt.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;
using Britero.Core;

public class WorldBossHomeScene : Britero.Scene
{
	private Text	m_txtWorldBossLevel			= null;
	private Text	m_txtWorldBossStartCountDown	= null;
	private Text	m_txtWorldBossStartTip		= null;
	private Button	m_btnBack					= null;
	private Button	m_btnJoinWorldBoss			= null;
	private Button	m_btnLastWorldBossRanking	= null;

	private JsonData m_preWorldBossData		= null;			//总活动开始前的boss数据

	public WorldBossHomeScene() : base()
	{
		CacheGroupName = "worldBoss";
	}
	
	public override GameObject Create()
	{		
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/WorldBoss/world_boss_home");
		m_txtWorldBossLevel			= FindChildObject("txt_world_boss_level").GetComponent<Text>();
		m_txtWorldBossStartCountDown	= FindChildObject("txt_world_boss_start_count_down").GetComponent<Text>();
		m_txtWorldBossStartTip		= FindChildObject("txt_world_boss_start_tip").GetComponent<Text>();
		m_btnBack					= FindChildObject("btn_back").GetComponent<Button>();
		m_btnJoinWorldBoss			= FindChildObject("btn_join_world_boss").GetComponent<Button>();
		m_btnLastWorldBossRanking	= FindChildObject("btn_last_world_boss_ranking").GetComponent<Button>();

		AddButtonAction(m_btnBack, () => {
			Britero.SceneManager.Instance.GoBack();
		});

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		Britero.SceneManager.Instance.AddSharedScene("WorldBossBg");
		Britero.SceneManager.Instance.AddSharedScene("LoginBg");
		Britero.SceneManager.Instance.AddSharedScene("TopInfoBar");
		if (data != null)
		{
			m_preWorldBossData = (JsonData)(data["preWorldBossData"]);
		}
		// Uses the data kept from an earlier Enter when the caller passes none.
		RefreshData(m_preWorldBossData);
		AddButtonAction(m_btnJoinWorldBoss, () => {
			HttpClient.PreWorldBossInfo((JsonData jsonData) => {
				GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
				System.DateTime startTime = Watch.LongToDateTime((long)jsonData["beginTime"]);
				System.DateTime endTime = Watch.LongToDateTime((long)jsonData["endTime"]);
				System.DateTime now	= Watch.Instance.Now;
				// The campaign scene gets the original Enter dictionary, whose preWorldBossData it
				// reads for level and times.
				if (now >= startTime && now < endTime)
				{
					Britero.SceneManager.Instance.GoBackAndChangeToScene("WorldBossCampaignScene", null, data);
				}
				else
				{
					RefreshData(jsonData);
					UIUtils.ShowPrompt(this, "world_boss_dead");
				}
			});
		});
		AddButtonAction(m_btnLastWorldBossRanking, () => {
			HttpClient.GetLastBattleInfo((JsonData jsonData) => {
				Dictionary<string, object> data = new Dictionary<string, object>();
				data["bossTopRankList"]	= jsonData["bossTopRankList"];
				// Type 1 adds bossLevel to the payload for last-battle results.
				data["type"]	= 1;
				data["lastMinute"]	= (long)(jsonData["lastMinute"]);
				if (jsonData.Contains("lastHiter"))
				{
					data["lastHiter"]	= jsonData["lastHiter"];
				}
				data["bossLevel"]	= (int)(jsonData["bossLevel"]);
				Britero.SceneManager.Instance.PushScene("WorldBossRankingScene", null, data);
			});
		});
	}
	
	public override void Exit()
	{
		RootObject.GetComponent<Animator>().SetTrigger("out");
	}

	//刷新数据
	public void RefreshData(JsonData preWorldBossData)
	{
		// Also re-sends the data to the update component, so its per-frame clock uses the newest
		// times.
		RootObject.SendMessage("SetParam", new object[] { this, preWorldBossData }, SendMessageOptions.DontRequireReceiver);
		int bossLevel	= (int)preWorldBossData["bossLevel"];
		m_txtWorldBossLevel.text	= bossLevel.ToString();
		RefreshTime(preWorldBossData);
	}

	//刷新boss时间
	public void RefreshTime(JsonData preWorldBossData)
	{
		System.DateTime startTime	= Watch.LongToDateTime((long)preWorldBossData["beginTime"]);
		System.DateTime now			= Watch.Instance.Now;
		// Before the start, only the countdown and the last-ranking button show; for example, 1 h
		// 5 min 3 s left reads 01:05:03. After the start, the tip shows whole minutes elapsed and
		// the join button appears.
		if (now < startTime)
		{
			m_txtWorldBossStartCountDown.gameObject.SetActive(true);
			m_txtWorldBossStartTip.gameObject.SetActive(false);
			System.TimeSpan timeSpan	= startTime - now;
			m_txtWorldBossStartCountDown.text	= string.Format("{0:d2}:{1:d2}:{2:d2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
			m_btnJoinWorldBoss.gameObject.SetActive(false);
			m_btnLastWorldBossRanking.gameObject.SetActive(true);
		}
		else
		{
			m_txtWorldBossStartCountDown.gameObject.SetActive(false);
			m_txtWorldBossStartTip.gameObject.SetActive(true);
			System.TimeSpan timeSpan	= now - startTime;
			m_txtWorldBossStartTip.text	= string.Format(TextData.Instance["world_boss_start_tip"], timeSpan.Minutes);
			m_btnJoinWorldBoss.gameObject.SetActive(true);
			m_btnLastWorldBossRanking.gameObject.SetActive(false);
		}
	}
}
