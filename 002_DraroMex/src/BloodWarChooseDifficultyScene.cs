/*
 * Shows the player's blood war progress and a column of enemy choices, lets the player pick one,
 * and runs the chosen fight. Create builds the view once and caches its widgets. Enter refills
 * them from a PlayerBloodWarState and reuses or adds one BloodWarDifficultyFighterButtonPan per
 * enemy. Picking a pan stores its index. The fight button sends that index to the server, builds
 * both fighter groups and starts a battle seeded from the reply. When the battle ends, the reply
 * is applied to the player data, the scene for the new state is opened, and BloodWarWinScene is
 * pushed on top with pre-battle values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

public class BloodWarChooseDifficultyScene : Britero.Scene
{
	private Text m_txtBloodwarNextAwardWarning;
	private Text m_txtLevelNumber;
	private Text m_txtStarNumber;
	private Text m_txtStarRemain;
	private GameObject m_strEnableSkipBattle;
	private Text m_txtAttackPercent;
	private Text m_txtHpPercent;
	private Text m_txtDefencePercent;
	private Text m_txtEnegyPercent;
	private Text m_txtLevelNumberMax;
	private Text m_txtStarNumberMax;
	private GameObject m_holderFighterButton;
	private Button m_btnBack;
	private Button m_btnFight;
	private Button m_btnRanking;
	
	private List<BloodWarDifficultyFighterButtonPan> m_bloodWarDifficultyFighterButtonPanList;
	/// <summary>
	/// Index into the enemy list of the selected pan, or -1 while nothing is selected. This is the
	/// value the fight button sends to the server.
	/// </summary>
	private int m_batteleIndex;
	/// <summary>
	/// The pan currently shown as selected, kept so it can be deselected when another is picked;
	/// null when nothing is selected.
	/// </summary>
	private BloodWarDifficultyFighterButtonPan m_currentBloodWarDifficultyFighterButtonPan;
	
	public BloodWarChooseDifficultyScene() : base() 
	{	
		// Same cache group as the other blood war scenes, such as
		// BloodWarFirstAttributeUpgradeScene.
		CacheGroupName = "bloodwar";
	}
	
	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Bloodwar/bloodwar_choose_difficulty");
		
		m_txtBloodwarNextAwardWarning = FindChildObject("txt_bloodwar_next_award_warning").GetComponent<Text>();
		m_txtLevelNumber = FindChildObject("txt_level_number").GetComponent<Text>();
		m_txtStarNumber = FindChildObject("txt_star_number").GetComponent<Text>();
		m_txtStarRemain = FindChildObject("txt_star_remain").GetComponent<Text>();
		m_strEnableSkipBattle = FindChildObject("str_enable_skip_battle");
		m_txtAttackPercent = FindChildObject("txt_attack_percent").GetComponent<Text>();
		m_txtHpPercent = FindChildObject("txt_hp_percent").GetComponent<Text>();
		m_txtDefencePercent = FindChildObject("txt_defence_percent").GetComponent<Text>();
		m_txtEnegyPercent = FindChildObject("txt_enegy_percent").GetComponent<Text>();
		m_txtLevelNumberMax = FindChildObject("txt_level_number_max").GetComponent<Text>();
		m_txtStarNumberMax = FindChildObject("txt_star_number_max").GetComponent<Text>();
		// Serves only as a template for position and row height; the pans are created beside it
		// under its parent.
		m_holderFighterButton = FindChildObject("holder_figher_button");
		m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
		m_btnFight = FindChildObject("btn_fight").GetComponent<Button>();
		m_btnRanking = FindChildObject("btn_ranking").GetComponent<Button>();
		
		m_bloodWarDifficultyFighterButtonPanList = new List<BloodWarDifficultyFighterButtonPan>();
		
		AddButtonAction(m_btnBack, delegate() {
			SceneManager.Instance.GoBack();
		}, true);
		
		return RootObject;
	}
	
	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		
		SceneManager.Instance.AddSharedScene("BloodwarBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");
		
		PlayerBloodWarState playerBloodWarState;
		// A state passed by the scene that opened this one takes priority over the one stored in
		// GameData, so a caller can show a state it has just received.
		if (data!= null && data.ContainsKey("playerBloodWarState") == true)
		{
			playerBloodWarState = (PlayerBloodWarState)data["playerBloodWarState"];
		}
		else
		{
			playerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
		}
		
		// Levels left until the next award, counting the current one, with awards every five
		// levels. Level 1 gives 5 - 0 = 5, level 5 gives 5 - 4 = 1, and level 6 starts over at 5.
		int nextAwardCount = 5 - (playerBloodWarState.BattleLevelCurrent - 1) % 5;
		m_txtBloodwarNextAwardWarning.text = string.Format(TextData.Instance["bloodwar_next_award_warning"], nextAwardCount);
		
		m_txtLevelNumber.text = "" + playerBloodWarState.BattleLevelCurrent;
		m_txtStarNumber.text = "" + playerBloodWarState.ScoreCurrent;
		// Stars still spendable: earned minus used.
		m_txtStarRemain.text = "" + (playerBloodWarState.ScoreCurrent - playerBloodWarState.ScoreUsed);
		
		
		// The list holds four percents in the order attack, defence, hp, energy. The player's
		// battle group below is built with the same order.
		m_txtAttackPercent.text = playerBloodWarState.AttributeUpgradePercentList[0] + "%";
		m_txtDefencePercent.text = playerBloodWarState.AttributeUpgradePercentList[1] + "%";
		m_txtHpPercent.text = playerBloodWarState.AttributeUpgradePercentList[2] + "%";
		m_txtEnegyPercent.text = playerBloodWarState.AttributeUpgradePercentList[3] + "%";
		
		m_txtLevelNumberMax.text = "" + playerBloodWarState.BattleLevelMax;
		m_txtStarNumberMax.text = "" + playerBloodWarState.ScoreMaxToday;
		
		// The skip-battle note is shown only while the current level does not exceed LevelSkip.
		m_strEnableSkipBattle.SetActive(playerBloodWarState.BattleLevelCurrent <= playerBloodWarState.LevelSkip);                                    
		
		List<EnemyBloodWar> enemyBloodWarList = playerBloodWarState.EnemyIdList;
		int enemyCount = enemyBloodWarList.Count;
		for (int index = 0;  index < enemyCount; index ++)
		{
			BloodWarDifficultyFighterButtonPan bloodWarDifficultyFIghterButtonPan;
			
			// Pans are kept across visits. Existing ones are reused in order, and new ones are
			// created only when this state has more enemies than any earlier visit.
			if (index < m_bloodWarDifficultyFighterButtonPanList.Count)
			{
				bloodWarDifficultyFIghterButtonPan = m_bloodWarDifficultyFighterButtonPanList[index];
			}
			else
			{
				bloodWarDifficultyFIghterButtonPan = new BloodWarDifficultyFighterButtonPan();
				GameObject tempObject = bloodWarDifficultyFIghterButtonPan.Create(this, m_holderFighterButton.transform.parent.gameObject);
				// Rows stack downward from the holder, so the last enemy sits at the holder and
				// the first is lowest. With 3 enemies and row height h, index 0 is at y - 2h,
				// index 1 at y - h and index 2 at y. The position is set only when a pan is
				// created.
				tempObject.transform.localPosition = new Vector3(m_holderFighterButton.transform.localPosition.x, m_holderFighterButton.transform.localPosition.y - (enemyCount - 1 - index) * m_holderFighterButton.GetComponent<RectTransform>().rect.height, 0.0f);
				m_bloodWarDifficultyFighterButtonPanList.Add(bloodWarDifficultyFIghterButtonPan);
			}
			
			// A per-iteration copy, because the for loop variable is shared by every closure
			// created in the loop.
			int tempIndex = index;
			bloodWarDifficultyFIghterButtonPan.RefreshData(enemyBloodWarList[index], index, delegate() {
				// Clicking the already selected pan changes nothing. Otherwise the previous pan is
				// deselected before the new index and pan are recorded and highlighted.
				if (m_currentBloodWarDifficultyFighterButtonPan == bloodWarDifficultyFIghterButtonPan)
				{
					return;
				}
				else
				{
					if (m_currentBloodWarDifficultyFighterButtonPan != null)
					{
						m_currentBloodWarDifficultyFighterButtonPan.SetSelected(false);
					}
					m_batteleIndex = tempIndex;
					m_currentBloodWarDifficultyFighterButtonPan = bloodWarDifficultyFIghterButtonPan;
					m_currentBloodWarDifficultyFighterButtonPan.SetSelected(true);
				}
			});
			
			// Every pan starts unselected on each visit.
			bloodWarDifficultyFIghterButtonPan.SetSelected(false);
		}
		
		// Cleared after the loop so that no enemy is preselected when the scene opens.
		m_batteleIndex = -1;
		m_currentBloodWarDifficultyFighterButtonPan = null;
		AddButtonAction(m_btnFight, delegate() {
			// Without a selection, only a prompt is shown and no request is made.
			if (m_batteleIndex < 0)
			{
				GameObject obj = InstantiatePrefab(RootObject, "UI/Common/prompt");
				obj.SendMessage("init", TextData.Instance["please_choose_a_bloodwar_fighter"]);
				return;
			}
			
			// Index and level are copied before the request, so the battle and the win scene use
			// the values that were chosen.
			int index = m_batteleIndex;
			int currentLevel = playerBloodWarState.BattleLevelCurrent;
			HttpClient.GetBloodWarBattleResult(m_batteleIndex, delegate (JsonData jsonData) {
				
				//update all.
				playerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
								
				// The state is read again from GameData when the reply arrives. The enemy at the
				// chosen index supplies the fighter counts and the enemy config id.
				EnemyBloodWar enemyBloodWar = playerBloodWarState.EnemyIdList[index];
				string id = enemyBloodWar.Id;
				int playerCount = enemyBloodWar.PlayerCount;
				// This assigns the enemyCount local of Enter, which the closure shares, and sets
				// the enemy group's size.
				enemyCount = enemyBloodWar.EnemyCount;
				int hostType = playerBloodWarState.Type;
				int level = playerBloodWarState.BattleLevelCurrent;
				BattleFighterGroup playerGroup = new BattleFighterGroup();
				// Group 0 is the player's side and group 1 the enemy side; SetFighterGroup below
				// uses the same numbers.
				playerGroup.Init(0);
				playerGroup.SetFromPlayerData(GameData.Instance.MyPlayerData, playerCount, playerBloodWarState.AttributeUpgradePercentList[0], playerBloodWarState.AttributeUpgradePercentList[1], playerBloodWarState.AttributeUpgradePercentList[2], playerBloodWarState.AttributeUpgradePercentList[3]);
				
				BattleFighterGroup enemyGroup = new BattleFighterGroup();
				enemyGroup.Init(1);
				enemyGroup.SetFromBloodEnemyData(currentLevel, id, enemyCount, hostType, level);
				
				BattleManager.Instance.SetFighterGroup(0, playerGroup);
				BattleManager.Instance.SetFighterGroup(1, enemyGroup);
				// Set before EnterBattle so it is in place when the battle ends. The reply is
				// applied to the player data only inside this callback.
				BattleManager.Instance.PlayEndCallback = () => {
					
					//获取星星改变之前的数据
					PlayerBloodWarState oldPlayerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
					
					// One less than the current level, read before UpdateAll, and handed to the
					// win scene as battleCurrentLevel.
					int oldBattleCurrentLevel = oldPlayerBloodWarState.BattleLevelCurrent - 1;
					int oldScoreCurrent = oldPlayerBloodWarState.ScoreCurrent;
					
					//set new player data.
					GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);                   
					PlayerBloodWarState newPlayerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
					
					//set new scene name
					string name = BloodWarHelper.GetBloodWarSceneName(newPlayerBloodWarState);
					
					Dictionary<string, object> data = new Dictionary<string, object>();
					data["playerBloodWarState"] = newPlayerBloodWarState;
					
					//change to new level scene
					SceneManager.Instance.BackToAndChangeToScene("ChallengeHomeScene", name, null, data);
					
					Dictionary<string, object> winSceneData = new Dictionary<string, object>();

					winSceneData["result"] = jsonData["result"];
					winSceneData["battleIndex"] = index;
					winSceneData["battleCurrentLevel"] = oldBattleCurrentLevel;
					winSceneData["scoreCurrent"] = oldScoreCurrent;
					
					// Pushed after the scene change so the win scene shows above the new scene.
					SceneManager.Instance.PushScene("BloodWarWinScene", null, winSceneData, true);
				};
				
				// The server decides the outcome: a result of 0 is passed as 1 and any other
				// result as 0, together with the server's battle damage.
				BattleManager.Instance.SetServerComputeResult((int)jsonData["result"]["result"] == 0 ? 1 : 0, (int)jsonData["result"]["battleDamage"]);
				// The server's seed drives the battle.
				BattleManager.Instance.EnterBattle((long)jsonData["result"]["battleSeed"], BattleManager.BattleType.BloodWar, false);
				// Star is set after EnterBattle and takes the raw result value.
				BattleManager.Instance.Star = (int)jsonData["result"]["result"];
				
			});
			
		}, true);
		
		AddButtonAction(m_btnRanking, delegate() {
			// The ranking reply is passed unchanged as rankingData to BloodWarRankingScene.
			HttpClient.GetBloodWarRanking( delegate (JsonData jsonData) {
				Dictionary<string, object> data = new Dictionary<string, object >();
				data["rankingData"] = jsonData;
				SceneManager.Instance.ChangeToScene("BloodWarRankingScene", null, data);
			});
		}, true);
		
	}
	
	public override void Exit()
	{
		// Leaving only fires the out animation trigger.
		m_anim.SetTrigger("out");
	}
	
}
