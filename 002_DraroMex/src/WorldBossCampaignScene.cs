/*
 * Runs the live world-boss fight screen. Enter reads the boss level and the event window from
 * preWorldBossData. RefreshData then polls the server for boss HP, the player's rank, attack
 * reports and the top list. A WorldBossCampaignUpdate component on the root receives this scene
 * through SetParam messages and calls RefreshData, RefreshRevive and RefreshDamageAndMessage every
 * frame; the bool it receives turns polling off while a request is pending or once the boss is
 * dead. The attack and revive buttons call AtkWorldBoss, and OnAttackBoss either polls again or
 * plays the returned battle and then shows the award scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;
using Britero.Core;

public class WorldBossCampaignScene : Britero.Scene
{
	/// <summary>
	/// Values are sent to AtkWorldBoss as ints by position: Revive 0, ReviveImmediately 1,
	/// ReviveBuff 2, Normal 3. OnAttackBoss compares atkType against 1 and 2 to tell the two paid
	/// revives apart.
	/// </summary>
	private enum AttackType
	{
		Revive,				//复活
		ReviveImmediately,	//加速复活
		ReviveBuff,			//复活且加伤害
		Normal,				//正常打boss
	};

	/// <summary>
	/// Seconds over which the HP bar eases from m_bossPreHp down to m_bossLeftHp, counted back from
	/// m_nextUpdateTime.
	/// </summary>
	private const float RefreshTime			= 10.0f;

	private Slider	m_sliderBossHp			= null;
	private Text	m_txtSelfAttackInformation		= null;
	private GameObject	m_panAttack			= null;
	private Text	m_txtRanking			= null;
	private Button	m_btnAttack				= null;
	private GameObject	m_panRevive			= null;
	private Text	m_txtReviveTime			= null;
	private Button	m_btnAdvanceRevive		= null;
	private Button	m_btnRevive				= null;
	private Text	m_txtAdvanceConsumeCoins		= null;
	private Text	m_txtConsumeCoins		= null;
	private Text	m_txtAttackValue			= null;
	private Button	m_btnBack				= null;
	private Button	m_btnAttackRanking		= null;
	private GameObject m_imgBoss			= null;
	private List<Text>	m_txtWorldBossHurtPromptList					= null;

	private int	m_myRank					= 0;		//自己的名次
	private System.DateTime m_nextUpdateTime;	//下一次血条更新时间点
	private int	m_bossPreHp					= 0;		//上一次刷新时boss的血
	private int m_bossLeftHp				= 0;		//当前剩余血量
	private List<JsonData>	m_bossAttackReportList				= null;		//战斗伤害
	private int m_bossAttackReportCount		= 0;		//战斗伤害个数
	private JsonData m_bossTopRankList		= null;		//前20名排行列表

	private System.DateTime m_startTime;
	private System.DateTime m_endTime;

	private float m_hpUpdateTime			= 0;		//下一次血量更新时间

	/// <summary>
	/// Denominator of the HP bar fraction; it is set only in Enter, and only when data is given.
	/// </summary>
	private float m_bossFullHp				= 0;		//boss总血量
	private bool m_isBossDead				= false;	//boss是否死亡

	/// <summary>
	/// Index, 0 or 1, of the prompt text now on screen; the other text is the next one to roll in.
	/// </summary>
	private int m_currentHurtPromptIndex	= 0;		//当前伤害提示索引
	/// <summary>
	/// Accumulated seconds; one attack report is shown for each full second.
	/// </summary>
	private float m_attackReportTimer		= 0;		//伤害提示更新计数器
	
	public WorldBossCampaignScene() : base()
	{
		CacheGroupName = "worldBoss";
	}
	
	public override GameObject Create()
	{		
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/WorldBoss/world_boss_campaign");
		m_sliderBossHp							= FindChildObject("slider_boss_hp").GetComponent<Slider>();
		m_txtSelfAttackInformation					= FindChildObject("txt_self_attack_information").GetComponent<Text>();
		m_panAttack								= FindChildObject("pan_attack");
		m_txtRanking							= FindChildObject("txt_ranking").GetComponent<Text>();
		m_btnAttack								= FindChildObject("btn_attack").GetComponent<Button>();
		m_panRevive								= FindChildObject("pan_revive");
		m_txtReviveTime							= FindChildObject("txt_revive_time").GetComponent<Text>();
		m_btnAdvanceRevive						= FindChildObject("btn_advance_revive").GetComponent<Button>();
		m_btnRevive								= FindChildObject("btn_revive").GetComponent<Button>();
		m_txtAdvanceConsumeCoins					= FindChildObject("txt_advance_consume_coins").GetComponent<Text>();
		m_txtConsumeCoins						= FindChildObject("txt_consume_coins").GetComponent<Text>();
		m_txtAttackValue							= FindChildObject("txt_attack_value").GetComponent<Text>();
		m_btnBack								= FindChildObject("btn_back").GetComponent<Button>();
		m_btnAttackRanking						= FindChildObject("btn_attack_ranking").GetComponent<Button>();
		m_imgBoss								= 	FindChildObject("img_boss_shadow");

		// Two prompt texts; RefreshDamageAndMessage alternates between them with the index taken
		// modulo 2.
		m_txtWorldBossHurtPromptList				= new List<Text>();
		m_txtWorldBossHurtPromptList.Add(FindChildObject("txt_world_boss_hurt_prompt1").GetComponent<Text>());
		m_txtWorldBossHurtPromptList.Add(FindChildObject("txt_world_boss_hurt_prompt2").GetComponent<Text>());
		m_currentHurtPromptIndex					= 0;

		AddButtonAction(m_btnBack, () => {
			Britero.SceneManager.Instance.GoBack();
		});

		// Created here because each server response in RefreshData clears and refills it.
		m_bossAttackReportList					= new List<JsonData>();
		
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
			// bossLevel is 1-based, so level 1 reads WorldBossLevelData[0].
			JsonData preWorldBossScene = (JsonData)data["preWorldBossData"];
			int bossLevel = (int)preWorldBossScene["bossLevel"];
			m_bossFullHp = (int)(BattleDataMgr.Instance.WorldBossLevelData[bossLevel - 1]["hp"]);
			m_startTime	= Watch.LongToDateTime((long)preWorldBossScene["beginTime"]);
			m_endTime	= Watch.LongToDateTime((long)preWorldBossScene["endTime"]);
		}
		// Forced, so the first poll runs at once instead of waiting for m_nextUpdateTime.
		RefreshData(true);
		RefreshPlayerBloodWar();
	}
	
	public override void Exit()
	{
		RootObject.GetComponent<Animator>().SetTrigger("out");
	}

	public override void OnBecomeTop(bool needRefresh)
	{
		// Only once the boss is dead: returning to this scene with a refresh request fetches the
		// final results and pushes the ranking scene as type 2, with rank, award, cash and the
		// optional last hitter.
		if (needRefresh && m_isBossDead)
		{
			HttpClient.GetLastBattleInfo((JsonData battleInfojsonData) => {
				Dictionary<string, object> data = new Dictionary<string, object>();
				data["bossTopRankList"]	= battleInfojsonData["bossTopRankList"];
				data["type"]	= 2;
				data["lastMinute"]	= (long)(battleInfojsonData["lastMinute"]);
				if (battleInfojsonData.Contains("lastHiter"))
				{
					data["lastHiter"]	= battleInfojsonData["lastHiter"];
				}
				data["myRank"]	= (int)(battleInfojsonData["myRank"]);
				data["award"]	= (int)(battleInfojsonData["award"]);
				data["cash"]	= (int)(battleInfojsonData["cash"]);
				data["playerWorldBoss"]	= battleInfojsonData["playerWorldBoss"];
				Britero.SceneManager.Instance.PushScene("WorldBossRankingScene", null, data);
			}, null);
		}
	}

	public void RefreshData(bool forceUpdate = false)
	{
		// Polls only when forced or when m_nextUpdateTime has passed; that field starts at
		// DateTime.MinValue. The HP bar below is redrawn on every call either way.
		if (forceUpdate || m_nextUpdateTime <= Watch.Instance.Now)
		{
			// Stops the per-frame component from calling RefreshData while this request is
			// pending; polling resumes only if the response shows the boss alive.
			RootObject.SendMessage("SetParam", new object[] { this, false }, SendMessageOptions.DontRequireReceiver);
			HttpClient.RefreshWorldBossInfo((JsonData jsonData) => {
				m_myRank	= (int)jsonData["myRank"];
				// Two seconds are added to the server's next update time; this value also marks
				// the end of the HP bar's easing window.
				m_nextUpdateTime	= Watch.LongToDateTime((long)(jsonData["nextUpdateTime"])).AddSeconds(2);
				m_bossPreHp	= (int)jsonData["bossPreHp"];
				m_bossLeftHp	= (int)jsonData["bossLeftHp"];
				// Reports not yet shown from the previous poll are replaced by the new batch.
				m_bossAttackReportList.Clear();
				JsonData bossAttackReportJsonData = jsonData["bossAtkReportList"];
				m_bossAttackReportCount = bossAttackReportJsonData.Count;
				for (int index = 0; index < m_bossAttackReportCount; index++)
				{
					m_bossAttackReportList.Add(bossAttackReportJsonData[index]);
				}
				m_bossTopRankList = jsonData["bossTopRankList"];

				System.DateTime now	= Watch.Instance.Now;
				// The boss counts as alive only with HP left and now inside [start, end); for
				// example, HP 500 with now equal to endTime counts as dead.
				if (m_bossLeftHp > 0 && m_startTime <= now && m_endTime > now)
				{
					//boss还活着
					m_isBossDead = false;
					// Restarts the one-per-second pacing for the new batch of reports.
					m_attackReportTimer = 0;
					RootObject.SendMessage("SetParam", new object[] { this, true }, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					//boss已死亡
					m_isBossDead = true;
					// The final-results fetch is deferred by a frame and skipped while a pop-up
					// scene is showing.
					CallNextFrame(() => {
						if (!Britero.SceneManager.Instance.HasPopUpScene())
						{
							HttpClient.GetLastBattleInfo((JsonData battleInfojsonData) => {
								Dictionary<string, object> data = new Dictionary<string, object>();
								data["bossTopRankList"]	= battleInfojsonData["bossTopRankList"];
								data["type"]	= 2;
								data["lastMinute"]	= (long)(battleInfojsonData["lastMinute"]);
								if (battleInfojsonData.Contains("lastHiter"))
								{
									data["lastHiter"]	= battleInfojsonData["lastHiter"];
								}
								data["myRank"]	= (int)(battleInfojsonData["myRank"]);
								data["award"]	= (int)(battleInfojsonData["award"]);
								data["cash"]	= (int)(battleInfojsonData["cash"]);
								data["playerWorldBoss"]	= battleInfojsonData["playerWorldBoss"];
								Britero.SceneManager.Instance.PushScene("WorldBossRankingScene", null, data);
							}, null);
						}
					});
				}

				// Button handlers are attached again after every successful poll; the ranking
				// button passes the latest top list as type 0.
				RefreshReviveOnce();
				AddButtonAction(m_btnAttackRanking, () => {
					Dictionary<string, object> data = new Dictionary<string, object>();
					data["bossTopRankList"]	= m_bossTopRankList;
					data["type"]	= 0;
					Britero.SceneManager.Instance.PushScene("WorldBossRankingScene", null, data);
				});
			});
		}
		RefreshBloodBar();
	}

	//刷新血条(平滑变化)
	public void RefreshBloodBar()
	{
		if (m_isBossDead)
		{
			m_sliderBossHp.value = 0;
		}
		else
		{
			// rate is the share of RefreshTime still left before m_nextUpdateTime, clamped to
			// 0..1. Example: 5 s left gives 0.5, and with preHp 1000, leftHp 800 and full HP 2000
			// the bar reads (200*0.5+800)/2000 = 0.45, falling to 0.4 when the time runs out.
			System.TimeSpan timeSpan = m_nextUpdateTime - Watch.Instance.Now;
			float rate = timeSpan.Seconds / RefreshTime;
			rate = (rate > 1.0f) ? 1.0f : (rate < 0.0f) ? 0.0f : rate;
			m_sliderBossHp.value = ((m_bossPreHp - m_bossLeftHp) * rate + m_bossLeftHp) / m_bossFullHp;
		}
	}

	//刷新伤害提示
	public void RefreshDamageAndMessage(float dt)
	{
		m_attackReportTimer += dt;
		if (m_attackReportTimer > 1)
		{
			// Subtracting 1 keeps the remainder, so 1.2 s leaves 0.2 s toward the next report.
			m_attackReportTimer -= 1;
			if (m_bossAttackReportList.Count > 0)
			{
				// Oldest report first.
				JsonData bossAttackJsonData = m_bossAttackReportList[0];
				m_bossAttackReportList.RemoveAt(0);
				string playerNickName = (string)bossAttackJsonData["playerNickName"];
				int atype = (int)bossAttackJsonData["atype"];
				long damage = (long)bossAttackJsonData["damage"];
				int times = (int)bossAttackJsonData["times"];
				// The shown text rolls up out of view, and the other text, loaded with the new
				// message, rolls in from below as the index flips between 0 and 1.
				Text txtWorldBossHurtPromptPrevious = m_txtWorldBossHurtPromptList[m_currentHurtPromptIndex];
				txtWorldBossHurtPromptPrevious.SendMessage("Roll", SendMessageOptions.DontRequireReceiver);
				m_currentHurtPromptIndex = (m_currentHurtPromptIndex + 1) % 2;
				Text txtWorldBossHurtPrompt = m_txtWorldBossHurtPromptList[m_currentHurtPromptIndex];
				// The template is chosen by atype (atype 2 reads key world_boss_hurt_prompt_2) and
				// is filled with the name, the times and the damage.
				txtWorldBossHurtPrompt.text = string.Format(TextData.Instance["world_boss_hurt_prompt_" + atype], playerNickName, times, damage);
				txtWorldBossHurtPrompt.SendMessage("ResetAndRoll", SendMessageOptions.DontRequireReceiver);

				Vector3 pos = m_imgBoss.transform.localPosition;
				Rect rect		= ((RectTransform)m_imgBoss.transform).rect;
				// Offsets fall within [-width/2, width/2] and [-height/2, height/2] around the
				// boss image's position; with width 200, a roll of 0.25 gives an x offset of -50.
				float randomX	= Random.Range(0f, 1.0f) * rect.width - rect.width / 2;
				float randomY	= Random.Range(0f, 1.0f) * rect.height - rect.height / 2;
				GameObject txtObj	= InstantiatePrefab(RootObject, "UI/WorldBoss/world_boss_hurt_prompt");
				txtObj.SendMessage("init", "-" + damage);
				txtObj.transform.localPosition = new Vector3(pos.x + randomX, pos.y + randomY, 0);
			}
		}
	}

	//刷新玩家战斗信息
	public void RefreshPlayerBloodWar()
	{
		PlayerWorldBoss playerWorldBoss = GameData.Instance.CurrentPlayerData.mPlayerWorldBoss;
		m_txtSelfAttackInformation.text = string.Format(TextData.Instance["self_attack_information"], playerWorldBoss.Times, playerWorldBoss.Damage);
	}

	//刷新复活状态
	public void RefreshRevive(float dt)
	{
		PlayerWorldBoss playerWorldBoss	= GameData.Instance.CurrentPlayerData.mPlayerWorldBoss;
		// Revive time is the last attack plus the configured revival seconds. Example: last attack
		// at 12:00:00 with 60 s gives 12:01:00, so at 12:00:15 the text reads 00:45 and the revive
		// panel replaces the attack panel.
		System.DateTime reviveTime	= playerWorldBoss.LastAttackTime.AddSeconds((int)DataMgr.Instance.GameServerConfig["world_boss_battle_revival_time"]);
		System.TimeSpan timeSpan	= reviveTime - Watch.Instance.Now;
		m_txtReviveTime.text	= string.Format("{0:d2}:{1:d2}", timeSpan.Minutes, timeSpan.Seconds);
		m_panAttack.SetActive(reviveTime <= Watch.Instance.Now);
		m_panRevive.SetActive(reviveTime > Watch.Instance.Now);
	}

	//刷新复活界面(仅执行一次)
	public void RefreshReviveOnce()
	{
		// A rank of -1 from the server shows the out-of-rank text instead of a number.
		if (m_myRank == -1)
		{
			m_txtRanking.text = TextData.Instance["world_boss_out_of_rank"];
		}
		else
		{
			m_txtRanking.text = m_myRank.ToString();
		}
		AddButtonAction(m_btnAttack, () => {
			PlayerWorldBoss playerWorldBoss	= GameData.Instance.CurrentPlayerData.mPlayerWorldBoss;
			// The player's first attack (Times 0) is sent as Normal; every later one is sent as
			// Revive.
			int type	= (playerWorldBoss.Times == 0) ? ((int)AttackType.Normal) : ((int)AttackType.Revive);
			HttpClient.AtkWorldBoss(type, OnAttackBoss);
		});
		AddButtonAction(m_btnAdvanceRevive, () => {
			PlayerInfo playerInfo	= GameData.Instance.CurrentPlayerData.mPlayerInfo;
			// The request is sent only when local coins cover the configured price; otherwise a
			// prompt is shown and nothing is sent.
			if (playerInfo.coins < (int)DataMgr.Instance.GameServerConfig["world_boss_battle_revival_pro_gold"])
			{
				UIUtils.ShowPrompt(this, "no_enough_coins");
				return;
			}
			HttpClient.AtkWorldBoss((int)AttackType.ReviveBuff, OnAttackBoss);
		});
		AddButtonAction(m_btnRevive, () => {
			PlayerInfo playerInfo	= GameData.Instance.CurrentPlayerData.mPlayerInfo;
			if (playerInfo.coins < (int)DataMgr.Instance.GameServerConfig["world_boss_battle_revival_gold"])
			{
				UIUtils.ShowPrompt(this, "no_enough_coins");
				return;
			}
			HttpClient.AtkWorldBoss((int)AttackType.ReviveImmediately, OnAttackBoss);
		});
		m_txtAdvanceConsumeCoins.text = ((int)DataMgr.Instance.GameServerConfig["world_boss_battle_revival_pro_gold"]).ToString();
		m_txtConsumeCoins.text = ((int)DataMgr.Instance.GameServerConfig["world_boss_battle_revival_gold"]).ToString();
		m_txtAttackValue.text = "+" + (int)DataMgr.Instance.GameServerConfig["world_boss_battle_revival_pro_buff"] + "%";
	}

	private void OnAttackBoss(JsonData jsonData)
	{
		int cmd	= (int)(jsonData["cmd"]);
		// With cmd 1 the screen only polls again, with a forced refresh; any other value plays the
		// returned battle.
		if (cmd == 1)
		{
			RefreshData(true);
		}
		else
		{
			if ((int)(jsonData["atkType"]) == 1)
			{
				// Logs the paid revive with its configured price: atkType 1 uses the revival gold,
				// atkType 2 the pro gold.
				TalkingGameManager.OnPurchase("reviveImmediately", 1, (int)DataMgr.Instance.GameServerConfig["world_boss_battle_revival_gold"]);
			}
			else if ((int)(jsonData["atkType"]) == 2)
			{
				TalkingGameManager.OnPurchase("reviveBuff", 1, (int)DataMgr.Instance.GameServerConfig["world_boss_battle_revival_pro_gold"]);
			}
			
			int revivePromotionValue	= 0;
			// Only atkType 2 applies the configured buff percentage to the four stat arguments of
			// the player's group; otherwise they are all 0.
			if ((int)(jsonData["atkType"]) == 2)
			{
				revivePromotionValue = (int)DataMgr.Instance.GameServerConfig["world_boss_battle_revival_pro_buff"];
			}
			BattleFighterGroup battleFighterGroupFriend	= new BattleFighterGroup();
			battleFighterGroupFriend.Init(0);
			battleFighterGroupFriend.SetFromPlayerData(GameData.Instance.MyPlayerData, 0, revivePromotionValue, revivePromotionValue, revivePromotionValue, revivePromotionValue);

			BattleFighterGroup battleFighterGroupEnemy	= new BattleFighterGroup();
			battleFighterGroupEnemy.Init(1);
			battleFighterGroupEnemy.SetFromWorldBossData();

			BattleManager.Instance.SetFighterGroup(0, battleFighterGroupFriend);
			BattleManager.Instance.SetFighterGroup(1, battleFighterGroupEnemy);
			// Runs after battle playback: it applies the attack response to player data, leaves
			// the battle and pushes the award scene with the pvp gain and the damage.
			BattleManager.Instance.PlayEndCallback = new BattlePlayEndDelegate(()=>
			{
				PlayerInfo playerInfo	= GameData.Instance.CurrentPlayerData.mPlayerInfo;
				int pvpScoreTemp = playerInfo.pvpScore;
				GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
				Britero.SceneManager.Instance.GoBack();
				Dictionary<string, object> data = new Dictionary<string, object>();
				// pvpAdded is pvpScore read after UpdateAll minus the value saved before it.
				data["pvpAdded"] = playerInfo.pvpScore - pvpScoreTemp;
				data["damage"]	= (long)jsonData["damage"];

				Britero.SceneManager.Instance.PushScene("WorldBossAwardScene", null, data);
			});

			// Server result 0 is passed as 1 and any other value as 0, together with the server's
			// battle damage; the battle then replays from the server seed, and Star gets the raw
			// result.
			BattleManager.Instance.SetServerComputeResult((int)jsonData["result"]["result"] == 0 ? 1 : 0, (int)jsonData["result"]["battleDamage"]);
			BattleManager.Instance.EnterBattle((long)(jsonData["result"]["battleSeed"]), BattleManager.BattleType.WorldBoss, false);
			BattleManager.Instance.Star		= (int)jsonData["result"]["result"];
		}
	}
	
}
