/*
 * Builds one daily-mission row and keeps it in step with the player's daily task data. RefreshData
 * reads the task's id, target, score and type and fills the name, reward and progress texts. It
 * then chooses to show Get, Go or the received marker from the status and progress lists, indexed
 * by type. Get asks the server for the task's score and then refreshes the owning mission panel;
 * Go jumps to the screen where that task type is done.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;
using LitJson;

using static HttpManager;

public class DailyMissionCellPan {

	public GameObject ObjectInstance { get; set; }
	
	private Text m_txtMissionName;
	private Text m_txtAward;
	private Text m_txtMissionCount;
	private Button m_btnGet;
	private Button m_btnGo;
	private GameObject m_strAlreadyReceiveAward;
	private Britero.Scene m_scene;

	public GameObject Create(Britero.Scene scene, GameObject parent) {

		m_scene = scene;

		ObjectInstance = scene.InstantiatePrefab(parent, "UI/activity/daily_mission_cell");
		
		m_txtMissionName = Scene.FindChildObject(ObjectInstance, "txt_mission_name").GetComponent<Text>();
		m_txtAward = Scene.FindChildObject(ObjectInstance, "txt_award").GetComponent<Text>();
		m_txtMissionCount = Scene.FindChildObject(ObjectInstance, "txt_mission_count").GetComponent<Text>();
		m_btnGet = Scene.FindChildObject(ObjectInstance, "btn_get").GetComponent<Button>();
		m_btnGo = Scene.FindChildObject(ObjectInstance, "btn_go").GetComponent<Button>();
		m_strAlreadyReceiveAward = Scene.FindChildObject(ObjectInstance, "str_already_receive_award");

		return ObjectInstance;
	}

	public void RefreshData(JsonData dailyTaskType, DailyMissionPan dailyMissionPan) {
		PlayerDailyTask pdt = GameData.Instance.CurrentPlayerData.mPlayerDailyTask;

		// The name text comes from the key name_ plus the task id, formatted with the target
		// count.
		m_txtMissionName.text = string.Format(TextData.Instance["name_" + (string)dailyTaskType["id"]], (int)dailyTaskType["target"]);
		m_txtAward.text = string.Format(TextData.Instance["daily_mission_reward_score"], (int)dailyTaskType["score"]);
		// Shows progress over target, for example 2/5.
		m_txtMissionCount.text = pdt.ProcessList[(int)dailyTaskType["type"]] + "/" + (int)dailyTaskType["target"];
		
		int taskType = (int)dailyTaskType["type"];
		// Status 1 means the score was already taken. Otherwise Get appears only when progress
		// equals the target exactly, and any other progress shows Go.
		if (1 == pdt.StatusList[taskType]) {
			m_btnGet.gameObject.SetActive(false);
			m_btnGo.gameObject.SetActive(false);
			m_strAlreadyReceiveAward.SetActive(true);
		} else {
			if (pdt.ProcessList[taskType] == (int)dailyTaskType["target"]) {
				m_btnGet.gameObject.SetActive(true);
				m_btnGo.gameObject.SetActive(false);
				m_strAlreadyReceiveAward.SetActive(false);
			} else {
				m_btnGet.gameObject.SetActive(false);
				m_btnGo.gameObject.SetActive(true);
				m_strAlreadyReceiveAward.SetActive(false);
			}
		}
		
		Scene.AddButtonAction(m_btnGet, delegate() {
			// The task type serves both as the index into the player lists and as the server
			// argument.
			HttpClient.GetTaskScore(taskType, delegate (JsonData jsonData) {
				GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
				dailyMissionPan.RefreshData();
			});
		});
		
		Scene.AddButtonAction(m_btnGo, delegate() {
			Dictionary<string, object> gotoData;

			// Most types return to HomeScene and open the matching screen, passing reinit 0 or 1;
			// types 2 and 11 pass no data. Types 4, 5, 6, 10 and 12 go through UIUtils helpers,
			// and types outside 0 to 12 do nothing.
			switch(taskType) {
				case 0:
					gotoData = new Dictionary<string, object>();
					gotoData["reinit"] = 0;
					SceneManager.Instance.BackToAndChangeToScene("HomeScene", "CampaignChooseChapterScene", null, gotoData);
					break;
				case 1:
					gotoData = new Dictionary<string, object>();
					gotoData["reinit"] = 0;
					SceneManager.Instance.BackToAndChangeToScene("HomeScene", "EquipmentListScene", null, gotoData);
					break;
				case 2:
					SceneManager.Instance.BackToAndChangeToScene("HomeScene", "FighterListScene", null, null);
					break;
				case 3:
					gotoData = new Dictionary<string, object>();
					gotoData["reinit"] = 0;
					SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, gotoData);
					break;
				case 4:
					UIUtils.EnterArena(m_scene, 1);
					break;
				case 5:
					UIUtils.EnterBloodWar(m_scene, 1);
					break;
				case 6:
					UIUtils.EnterWorldBoss(m_scene, 1);
					break;
				case 7:
					gotoData = new Dictionary<string, object>();
					// Types 7 and 8 open the market with reinit 1, while types 3 and 9 use 0.
					gotoData["reinit"] = 1;
					SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, gotoData);
					break;
				case 8:
					gotoData = new Dictionary<string, object>();
					gotoData["reinit"] = 1;
					SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, gotoData);
					break;
				case 9:
					gotoData = new Dictionary<string, object>();
					gotoData["reinit"] = 0;
					SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, gotoData);
					break;
				case 10:
					UIUtils.EnterLootFragment(m_scene, 1);
					break;
				case 11:
					SceneManager.Instance.BackToAndChangeToScene("HomeScene", "MissileListScene", null, null);
					break;
				case 12:
					UIUtils.EnterResearch(m_scene, 1);
					break;
			}
		});
	}
}
