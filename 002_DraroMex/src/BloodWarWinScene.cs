/*
 * Popup shown after a blood-war battle, reading the result JSON and battle index from the scene
 * data. A positive result is a win whose value is the star count; zero or less is a loss. Continue
 * pops the popup on a win, or goes on to the battle-end page on a loss. Replay reruns the recorded
 * battle and arranges for this popup to reappear when the replay finishes.
 */
using Britero;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;

public class BloodWarWinScene : Scene
{

	private Text m_txtFightWinTitle;
	private Text m_txtGetStarNumber;
	private Text m_txtAttributeUpdateInfo;
	private Text m_txtRewardInfo;
	private Image m_imgFighter;
	private Button m_btnContinue;
	private Button m_btnReplay;
	private GameObject m_panWin;
	private GameObject m_panLose;
	/// <summary>
	/// Three star images; the first result of them are shown on a win.
	/// </summary>
	private List<Image> m_imgStarList;
	private GameObject m_panEffFighterWin;
	private GameObject m_panEffFighterLose;

	public BloodWarWinScene ()
	{
		CacheGroupName = "bloodwar";
	}

	#region implemented methods

	public override GameObject Create ()
	{
		CreateFromPrefab (Game.Instance.PopupCanvasObject, "UI/Bloodwar/bloodwar_win");

		m_txtFightWinTitle = FindChildObject ("txt_fight_win_title").GetComponent<Text> ();
		m_txtGetStarNumber = FindChildObject ("txt_get_star_number").GetComponent<Text> ();
		m_txtAttributeUpdateInfo = FindChildObject ("txt_attribute_update_info").GetComponent<Text> ();
		m_txtRewardInfo = FindChildObject ("txt_reward_info").GetComponent<Text> ();
		m_imgFighter = FindChildObject ("img_fighter").GetComponent<Image> ();
		m_btnContinue = FindChildObject ("btn_continue").GetComponent<Button> ();
		m_btnReplay = FindChildObject ("btn_replay").GetComponent<Button> ();
		m_panWin = FindChildObject ("pan_win");
		m_panLose = FindChildObject ("pan_lose");

		m_imgStarList = new List <Image> ();
		m_imgStarList.Add (FindChildObject ("img_star1").GetComponent<Image> ());
		m_imgStarList.Add (FindChildObject ("img_star2").GetComponent<Image> ());
		m_imgStarList.Add (FindChildObject ("img_star3").GetComponent<Image> ());

		m_panEffFighterWin = FindChildObject ("eff_fight_win");
		m_panEffFighterLose = FindChildObject ("eff_fight_lose");

		return RootObject;
	}

	public override void Enter (string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);

		PlayerBloodWarState playerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
		JsonData resultJsonData = (JsonData)data ["result"];
		int battleIndex = (int)data ["battleIndex"];

		// result
		int result = (int)resultJsonData ["result"];
		m_panEffFighterWin.SetActive (result > 0);
		m_panEffFighterLose.SetActive (result <= 0);
		m_panWin.SetActive (result > 0);
		m_panLose.SetActive (result == 0);

		// result > 0, win
		if (result > 0) {
			m_txtFightWinTitle.text = TextData.Instance ["fight_win_title"];
			// Star count times battle number: result 2 on battleIndex 0 gives "2x1".
			m_txtGetStarNumber.text = result + "x" + (battleIndex + 1);
			// Battles remaining in the current block of 3, counting the current one: level 1 gives
			// 3, level 3 gives 1, level 4 gives 3 again.
			m_txtAttributeUpdateInfo.text = string.Format (TextData.Instance ["attribute_update_info"], 3 - ((playerBloodWarState.BattleLevelCurrent - 1) % 3));
			// Same countdown over blocks of 5 (the reward group of BloodWarGetAwardScene).
			m_txtRewardInfo.text = string.Format (TextData.Instance ["reward_info"], 5 - ((playerBloodWarState.BattleLevelCurrent - 1) % 5));

			// stars image
			for (int i = 0; i < m_imgStarList.Count; i++) {
				// With result 2 the first two stars show and the third is hidden.
				m_imgStarList [i].enabled = i < result;
			}

			AddButtonAction (m_btnContinue, () => {
				// Next Challenge
				SceneManager.Instance.PopScene ();
			});
		} else { // lose
			AddButtonAction (m_btnContinue, () => {
				// End page
				SceneManager.Instance.PopScene ();
				// Passes the same data on, so the end page receives this battle's result and
				// index.
				SceneManager.Instance.PushScene ("BloodWarBattleEnd", null, data, true, false);
			});
		}

		// Replay
		AddButtonAction (m_btnReplay, () => {
			SceneManager.Instance.PopScene ();
			// Set before EnterBattle so it is in place when the replay ends. It reads the
			// blood-war state at that moment, rebuilds the challenge page over ChallengeHomeScene,
			// and pushes this popup again with four entries copied from the original data.
			BattleManager.Instance.PlayEndCallback = delegate {
				var playerBloodWarState_1 = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
				var readChallengePageName = BloodWarHelper.GetBloodWarSceneName (playerBloodWarState_1);
				var dic1 = new Dictionary<string, object> ();
				dic1["playerBloodWarState"] = playerBloodWarState_1;
				SceneManager.Instance.BackToAndChangeToScene ("ChallengeHomeScene", readChallengePageName, null, dic1);
				var dic2 = new Dictionary<string, object> ();
				dic2 ["result"] = data ["result"];
				dic2 ["battleIndex"] = data ["battleIndex"];
				dic2 ["battleCurrentLevel"] = data ["battleCurrentLevel"];
				dic2 ["scoreCurrent"] = data ["scoreCurrent"];
				SceneManager.Instance.PushScene ("BloodWarWinScene", null, dic2);
			};
			// The recorded seed drives the replay, and Star is set to the recorded result only
			// after the battle has been entered.
			BattleManager.Instance.EnterBattle ((long)resultJsonData ["battleSeed"], BattleManager.BattleType.Replay, false);
			BattleManager.Instance.Star = (int)resultJsonData ["result"];
		});
	}

	public override void Exit ()
	{
		m_anim.SetTrigger ("out");
	}

	#endregion

}
