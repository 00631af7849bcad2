/*
 * Drives the campaign screen for one chapter. It builds the UI from a prefab, embeds a
 * level-choosing panel and turns the chosen level into server battle requests. The panel reports
 * each selection through two callbacks: a button callback that shows, hides and shifts the fight,
 * sweep, reward, next-chapter and lineup buttons, and SetCurrentLevelIndex, which stores the level
 * index. Every action reads m_currentChapterIndex and m_currentLevelIndex to find the chapter
 * record and the level's JSON. Fight paths pass CanFight first, then call HttpClient, merge the
 * reply with UpdateAll and refresh the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System;
using LitJson;
using Britero;
using Britero.Core;

public class CampaignBaseScene : Scene
{
	public CampaignBaseScene()
	{
		// Groups this scene's cached resources under the "campaign" name.
		CacheGroupName = "campaign";
	}

	GameObject m_panContent;
	Button m_btnBack;
	Button m_btnFight;
	Button m_btnFight10Times;
	Text m_strFight10Times;
	Button m_btnGet;
	Button m_btnNextLevel;
	Button m_btnChangeLineup;

	CampaignChooseLevelPan m_campaignChooseLevelPan;

	/// <summary>
	/// Index into both the player's ChapterDatas list and DataMgr's chapter list; set on Enter and
	/// advanced by OnNextLevel.
	/// </summary>
	int m_currentChapterIndex;
	/// <summary>
	/// Index into the current chapter's level JSON array, written by SetCurrentLevelIndex or by
	/// Enter's "levelIndex" entry.
	/// </summary>
	int m_currentLevelIndex;

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Campaign/campaign_base");

		m_panContent = FindChildObject("pan_content");
		m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
		m_btnFight = FindChildObject("btn_fight").GetComponent<Button>();
		m_btnFight10Times = FindChildObject("btn_fight_10_times").GetComponent<Button>();
		m_strFight10Times = FindChildObject("str_fight_10_times").GetComponent<Text>();
		m_btnGet = FindChildObject("btn_get").GetComponent<Button>();
		m_btnNextLevel = FindChildObject("btn_next_level").GetComponent<Button>();
		m_btnChangeLineup = FindChildObject("btn_change_lineup").GetComponent<Button>();

		// Only the back button is wired here; the other buttons get their handlers in Enter, after
		// the panel exists.
		AddButtonAction(m_btnBack, delegate {
			SceneManager.Instance.GoBack();
		});

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");

		// A non-null data dictionary must hold "chapterIndex" as a boxed int, or the cast throws.
		if (data != null)
		{
			m_currentChapterIndex = (int)data["chapterIndex"];
		}

		// The panel and its callback are built on the first Enter only and reused on later visits
		// to this scene instance.
		if (m_campaignChooseLevelPan == null)
		{
			m_campaignChooseLevelPan = new CampaignChooseLevelPan();
			m_campaignChooseLevelPan.Create(this, m_panContent);
			m_campaignChooseLevelPan.SetButtonCallback(delegate(string levelKey) {
				PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;

				// A null key means no level is selected, so the chapter reward view is shown:
				// reward and next-chapter buttons instead of fight buttons.
				if (levelKey == null)
				{
					m_btnFight.gameObject.SetActive(false);
					m_btnFight10Times.gameObject.SetActive(false);
					m_btnGet.gameObject.SetActive(true);
					m_btnChangeLineup.gameObject.SetActive(false);

					// A next chapter needs to exist both in the static chapter table and in the
					// player's unlocked chapter list.
					bool hasNext = (m_currentChapterIndex + 1 < DataMgr.Instance.ChapterData.Count) && (m_currentChapterIndex + 1 < GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas.Count);
					if (hasNext)
					{
						m_btnNextLevel.gameObject.SetActive(true);
						// Places the reward button at the mirror image of the next-chapter button;
						// for example, with next-chapter at x = 150, reward goes to x = -150.
						m_btnGet.transform.localPosition = new Vector2(-m_btnNextLevel.transform.localPosition.x, m_btnGet.transform.localPosition.y);
					}
					else
					{
						m_btnNextLevel.gameObject.SetActive(false);
						// With no next chapter, the reward button is centred alone.
						m_btnGet.transform.localPosition = new Vector2(0, m_btnGet.transform.localPosition.y);
					}
				}
				else
				{
					m_btnFight.gameObject.SetActive(true);
					m_btnFight10Times.gameObject.SetActive(true);
					m_btnGet.gameObject.SetActive(false);
					m_btnNextLevel.gameObject.SetActive(false);

					// String comparison of level keys against the player's furthest level: at or
					// beyond it hides the lineup button, below it shows it.
					if (levelKey.CompareTo(playerInfo.lastLevelDataKey) >= 0)
					{
						m_btnChangeLineup.gameObject.SetActive(false);
						float dis = m_btnFight.transform.localPosition.x;
						// Fight at x = 0 means the lineup-visible layout is active; shifting by
						// half the fight-to-sweep gap centres the pair, e.g. fight 0 and sweep
						// -200 give dis 100, moving them to 100 and -100.
						if (dis == 0f)
						{
							dis = (m_btnFight.transform.localPosition.x - m_btnFight10Times.transform.localPosition.x) / 2;
							m_btnFight.transform.localPosition = new Vector2(m_btnFight.transform.localPosition.x + dis, m_btnFight.transform.localPosition.y);
							m_btnFight10Times.transform.localPosition = new Vector2(m_btnFight10Times.transform.localPosition.x + dis, m_btnFight10Times.transform.localPosition.y);
							m_btnChangeLineup.transform.localPosition = new Vector2(m_btnChangeLineup.transform.localPosition.x + dis, m_btnChangeLineup.transform.localPosition.y);
						}

						// On the furthest level itself, the fight button opens the lineup scene
						// first instead of fighting straight away.
						if (levelKey.CompareTo(playerInfo.lastLevelDataKey) == 0)
						{
							AddButtonAction(m_btnFight, OnChangeLineup);
						}
						else
						{
							AddButtonAction(m_btnFight, OnFight);
						}
					}
					else
					{
						m_btnChangeLineup.gameObject.SetActive(true);
						float dis = m_btnFight.transform.localPosition.x;
						// Undoes the centring shift so the fight button returns to x = 0, making
						// room for the visible lineup button.
						if (dis != 0f)
						{
							m_btnFight.transform.localPosition = new Vector2(m_btnFight.transform.localPosition.x - dis, m_btnFight.transform.localPosition.y);
							m_btnFight10Times.transform.localPosition = new Vector2(m_btnFight10Times.transform.localPosition.x - dis, m_btnFight10Times.transform.localPosition.y);
							m_btnChangeLineup.transform.localPosition = new Vector2(m_btnChangeLineup.transform.localPosition.x - dis, m_btnChangeLineup.transform.localPosition.y);
						}

						AddButtonAction(m_btnFight, OnFight);
					}
				}
			});
		}

		AddButtonAction(m_btnFight, OnFight);
		AddButtonAction(m_btnFight10Times, OnFightTenTimes);
		AddButtonAction(m_btnGet, OnGet);
		AddButtonAction(m_btnNextLevel, OnNextLevel);
		AddButtonAction(m_btnChangeLineup, OnChangeLineup);

		// A supplied "levelIndex" selects that level directly; otherwise the boolean overload
		// passes a sentinel index to the panel.
		if (data != null)
		{
			if (data.ContainsKey("levelIndex"))
			{
				m_currentLevelIndex = (int)data["levelIndex"];
				RefreshData(m_currentLevelIndex, false);
			}
			else
			{
				RefreshData(data != null, false);
			}
		}
		else
		{
			RefreshData(data != null, false);
		}
	}

	public override void Exit()
	{
		// Leaving only fires the animator's "out" trigger.
		m_anim.SetTrigger("out");
	}

	public void OnGet()
	{
		ChapterData cd = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas[m_currentChapterIndex];
		// An EnergyRewardState of 1 marks the chapter's energy reward as already claimed; the
		// claim also requires every star in the chapter.
		if (cd.EnergyRewardState == 1)
		{
			UIUtils.ShowPrompt(this, "energy_already_get");
			return;
		}
		else if (cd.CurrentChapterStarCount != cd.ChapterStarCountMax)
		{
			UIUtils.ShowPrompt(this, "condition_not_match");
			return;
		}

		HttpClient.GetPveEnergyReward(cd.ChapterKey,
			delegate (JsonData jsonData)
			{
				GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
				// Refreshes the same chapter after the reply so the panel reflects the claimed
				// reward state.
				m_campaignChooseLevelPan.RefreshData(m_currentChapterIndex, false, true, SetCurrentLevelIndex);

				UIUtils.ShowPrompt(this, "pve_energy_reward_get");
			}
			,
			null
		);
	}

	public void OnNextLevel()
	{
		// No bounds check here; the button is shown only when the hasNext test in the panel
		// callback passed.
		m_currentChapterIndex++;
		RefreshData(true, false);
	}

	public void OnChangeLineup()
	{
		if (!CanFight(0))
		{
			return;
		}
		
		ChapterData cd = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas[m_currentChapterIndex];
		JsonData jd = DataMgr.Instance.LevelData[cd.ChapterKey];
		JsonData jdLevel = jd[m_currentLevelIndex];

		// The lineup scene receives DoFight as its callback, so the battle starts from there once
		// the lineup is confirmed.
		Dictionary<string, object> data = new Dictionary<string, object> {
			{"callback", (UnityAction)DoFight}
			,{"levelJsonData", jdLevel}
		};
		SceneManager.Instance.ChangeToScene("CampaignChangeLineupBaseScene", null, data);
	}

	public void OnFight()
	{
		if (!CanFight(0))
		{
			return;
		}

		DoFight();
	}

	/// <summary>
	/// Sweep: asks the server for result mode 1 and shows the multi-win scene with the whole result
	/// array, with no battle playback.
	/// </summary>
	public void OnFightTenTimes()
	{
		if (!CanFight(1))
		{
			return;
		}

		ChapterData cd = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas[m_currentChapterIndex];
		JsonData jd = DataMgr.Instance.LevelData[cd.ChapterKey];
		JsonData jdLevel = jd[m_currentLevelIndex];

		string levelTypeKey = (string)jdLevel["id"];

		HttpClient.GetPveBattleResult(levelTypeKey, 1,
			delegate (JsonData jsonData)
			{
				TalkingGameManager.OnReward(jsonData, "campaign");
				TalkingGameManager.OnMissileCompleted(levelTypeKey);
				GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
				RefreshData(false, false);

				Dictionary<string, object> data = new Dictionary<string, object> {
					{"result", jsonData["result"]}
				};
				SceneManager.Instance.PushScene("CampaignFightMultiWinScene", null, data, true);
			}
			,
			null
		);
	}

	/// <summary>
	/// Single fight: gets the server's result first, then replays the battle locally with the
	/// server's seed and outcome.
	/// </summary>
	void DoFight()
	{
		ChapterData cd = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas[m_currentChapterIndex];
		JsonData jd = DataMgr.Instance.LevelData[cd.ChapterKey];
		JsonData currentLevelJsonData = jd[m_currentLevelIndex];

		string levelTypeKey = (string)currentLevelJsonData["id"];

		PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;

		HttpClient.GetPveBattleResult(levelTypeKey, 0,
			delegate (JsonData jsonData)
			{
				TalkingGameManager.OnReward(jsonData, "campaign");
				// A result above 0 counts as a completed level for analytics, and 0 as a failure.
				if ( (int)jsonData["result"][0]["result"] > 0)
				{
					TalkingGameManager.OnMissileCompleted(levelTypeKey);
				}
				else
				{
					TalkingGameManager.OnMissileFailed(levelTypeKey);
				}

				// 战斗
				BattleFighterGroup bfgMy = new BattleFighterGroup();
				bfgMy.Init(0);
				bfgMy.SetFromPlayerData(GameData.Instance.MyPlayerData);

				BattleFighterGroup bfgOther = new BattleFighterGroup();
				bfgOther.Init(1);
				// The enemy side is labelled with 1-based chapter and level numbers, e.g. indexes
				// 0 and 2 give "1-3".
				bfgOther.SetFromLevelData(currentLevelJsonData, string.Format("{0}-{1}", m_currentChapterIndex + 1, m_currentLevelIndex + 1));

				BattleManager.Instance.SetFighterGroup(0, bfgMy);
				BattleManager.Instance.SetFighterGroup(1, bfgOther);
				BattleManager.Instance.MapIndex = (int)currentLevelJsonData["scene"];

				// Counts taken before UpdateAll so the end callback can tell whether the fight
				// unlocked a new chapter or level.
				int oldCount = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas.Count;
				int oldLevel = GameData.Instance.CurrentPlayerData.mPlayerLevelDatas.LevelDatas.Count;
				int oldPlayerLevel = GameData.Instance.CurrentPlayerData.mPlayerInfo.level;

				// Player data is merged only when playback ends, so the screens behind the battle
				// keep showing pre-fight values until then.
				BattleManager.Instance.PlayEndCallback = delegate ()
				{
					GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

					int newCount = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas.Count;
					int newLevel = GameData.Instance.CurrentPlayerData.mPlayerLevelDatas.LevelDatas.Count;

					Dictionary<string, object> data = new Dictionary<string, object> {
						{"result", jsonData["result"][0]},
						{"levelUp", (GameData.Instance.CurrentPlayerData.mPlayerInfo.level > oldPlayerLevel)},
						{"levelJson", currentLevelJsonData}
					};

					SceneManager.Instance.BackToAndChangeToScene("CampaignChooseChapterScene", "CampaignBaseScene", null, null);
					// Growth in level or chapter counts is passed on as the flags that make the
					// panel pick its sentinel level or force the energy view.
					RefreshData(newLevel > oldLevel, newCount > oldCount);
					SceneManager.Instance.PushScene("CampaignFightWinScene", null, data, true);
				};

				// The server's result is mapped to the battle's winner flag: result 0 gives 1 and
				// any other result gives 0, along with the server's damage figure.
				BattleManager.Instance.SetServerComputeResult((int)jsonData["result"][0]["result"] == 0 ? 1 : 0, (int)jsonData["result"][0]["battleDamage"]);
				// The battle is replayed from the server's seed; a level type of 2 switches on
				// EnterBattle's last flag.
				BattleManager.Instance.EnterBattle((long)jsonData["result"][0]["battleSeed"], BattleManager.BattleType.Campaign, ((int)currentLevelJsonData["type"] == 2));

				BattleManager.Instance.SetCampaignLevelJsonData(currentLevelJsonData);
				BattleManager.Instance.Star = (int)jsonData["result"][0]["result"];
				// Battles on levels below the player's furthest level can be skipped.
				BattleManager.Instance.mBattleScene.SetForceSkip(levelTypeKey.CompareTo(playerInfo.lastLevelDataKey) < 0);
			}
			,
			null
		);
	}

	/// <summary>
	/// Checks run in order and the first failure shows a prompt or dialog and returns false: level
	/// locked, then sweep-only rules when multi is 1, then the daily attack limit, then energy
	/// below 5.
	/// </summary>
	bool CanFight(int multi)
	{
		ChapterData cd = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas[m_currentChapterIndex];
		JsonData jd = DataMgr.Instance.LevelData[cd.ChapterKey];
		JsonData jdLevel = jd[m_currentLevelIndex];

		string levelTypeKey = (string)jdLevel["id"];
		LevelData ld = GameData.Instance.CurrentPlayerData.mPlayerLevelDatas.GetLevelDataByTypeKey(levelTypeKey);
		PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
		JsonData gameServerConfig = DataMgr.Instance.GameServerConfig;

		if (levelTypeKey.CompareTo(playerInfo.lastLevelDataKey) > 0)
		{
			UIUtils.ShowPrompt(this, "level_unlocked");
			return false;
		}
		else if (multi == 1)
		{
			if (ld.StarCount == 0)
			{
				UIUtils.ShowPrompt(this, "can_not_use_multi_attack_before_win");
				return false;
			}

			if (playerInfo.level < (int)gameServerConfig["attack_multi_player_level_limit"] &&
				playerInfo.vip < (int)gameServerConfig["attack_multi_vip_limit"])
			{
				UIUtils.ShowPrompt(this, "multi_fight_level_and_vip_locked");
				return false;
			}

			// A pending sweep cooldown offers a paid reset instead of fighting; after a reset the
			// player has to press the button again.
			if (playerInfo.nextMultiAttackTime > Watch.Instance.Now)
			{
				TimeSpan timeSpan = playerInfo.nextMultiAttackTime - Watch.Instance.Now;
				// 向上取整
				int resetCoins = (int)((double)timeSpan.TotalMilliseconds / 300000f + 1) * (int)gameServerConfig["attack_multi_reset_gold"];

				UIUtils.ShowMessageBoxTwoButton(string.Format(TextData.Instance["warning_reset_multi_attack_cooldown"], resetCoins),
					delegate ()
					{
						if (playerInfo.coins < resetCoins)
						{
							UIUtils.ShowPrompt(null, "no_enough_coins");
							return;
						}

						HttpClient.ResetMultiAttackColdDown(
							delegate (JsonData jsonData)
							{
								TalkingGameManager.OnPurchase("resetMultiAttackColdDown", 1, resetCoins);

								// Closes the confirmation dialog before merging the server's
								// reply.
								SceneManager.Instance.PopScene(false);

								GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
							}
							,
							null
						);
					}
					, true
				);

				return false;
			}
		}

		if (ld.DailyAttackCount >= (int)jdLevel["fight_daily_limit_num"])
		{
			int type = (int)jdLevel["type"];
			// Type 1 levels use the elite reset price and other types the boss price; type 0
			// levels cannot be reset at all, as the dialog callback below checks.
			int resetCoins = type == 1 ? (int)gameServerConfig["elite_level_fight_limit_reset_gold"] : (int)gameServerConfig["boss_level_fight_limit_reset_gold"];

			UIUtils.ShowMessageBoxTwoButton(string.Format(TextData.Instance["warning_reset_attack_count"], resetCoins),
				delegate ()
				{
					if (type == 0)
					{
						UIUtils.ShowPrompt(null, "no_enough_attack_count");
						return;
					}

					if (playerInfo.coins < resetCoins)
					{
						UIUtils.ShowPrompt(null, "no_enough_coins");
						return;
					}

					if (playerInfo.vip < (int)gameServerConfig["level_fight_limit_reset_vip_limit"])
					{
						UIUtils.ShowPrompt(null, "need_vip_to_refresh_attack_count");
						return;
					}

					HttpClient.ResetDailyAttackCount(levelTypeKey,
						delegate (JsonData jsonData)
						{
							TalkingGameManager.OnPurchase("resetDailyAttackCount", 1, resetCoins);

							SceneManager.Instance.PopScene(false);

							GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
							RefreshData(false, false);
						}
						,
						null
					);
				}
				, true
			);

			return false;
		}

		if (playerInfo.pveEnergy < 5)
		{
			PlayerItems itemList = GameData.Instance.CurrentPlayerData.mPlayerItems;
			// A player with no stack of the energy item gets a dummy item so its name can still be
			// shown and its count reads as empty.
			Item item = itemList.GetItemByTypeId("210015");
			if (item == null)
			{
				item = Item.MakeDummyItem("210015");
			}
			
			// With none held, the dialog offers to jump to the black market scene; otherwise it
			// offers to use one item.
			if (item.Count <= 0)
			{
				UIUtils.ShowMessageBoxTwoButton(string.Format(TextData.Instance["warning_get_pve_energy"], item.GetName()),
					delegate ()
					{
						Dictionary<string, object> data = new Dictionary<string,object> {
							{"reinit", 1}
						};
						SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, data);
					}
					, true
				);
			}
			else
			{
				UIUtils.ShowMessageBoxTwoButton(string.Format(TextData.Instance["warning_use_pve_energy"], item.GetName(), item.Count),
					delegate ()
					{
						HttpClient.UsePveEnergyItem(item.ItemKey,
							delegate (JsonData jsonData)
							{
								SceneManager.Instance.PopScene(false);

								GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
								RefreshData(false, false);
							}
							,
							null
						);
					}
					, true
				);
			}

			return false;
		}

		return true;
	}

	void RefreshData(bool forceLevel, bool forceGetEnergy)
	{
		// Maps the flag to a sentinel level index, -1 when true and -2 when false, that the panel
		// resolves itself.
		RefreshData(forceLevel ? -1 : -2, forceGetEnergy);
	}

	void RefreshData(int levelIndex, bool forceGetEnergy)
	{
		// The panel reports the level it settles on back through SetCurrentLevelIndex.
		m_campaignChooseLevelPan.RefreshData(m_currentChapterIndex, levelIndex, forceGetEnergy, SetCurrentLevelIndex);
	}

	void SetCurrentLevelIndex(int index)
	{
		m_currentLevelIndex = index;
		ChapterData cd = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas[m_currentChapterIndex];
		JsonData jd = DataMgr.Instance.LevelData[cd.ChapterKey];
		JsonData jdLevel = jd[m_currentLevelIndex];

		// Passes the level's daily fight limit to any "init" handler on the sweep button;
		// DontRequireReceiver keeps this from erroring when no handler exists.
		m_btnFight10Times.gameObject.SendMessage("init", (int)jdLevel["fight_daily_limit_num"], SendMessageOptions.DontRequireReceiver);
	}
}
