/*
 * Builds one row of the level-up reward list. Create instantiates the prefab, caches four bonus
 * slots and wires the get button to OnGet. Refresh fills the slots and the level condition from an
 * ActLevelUpBonusData. OnGet sends the claim only when the player's level meets the bonus and it
 * is the next one in order. It then updates player data and asks the ActivityBaseScene to refresh
 * the level-up list.
 */
using UnityEngine;
using Britero;
using UnityEngine.UI;
using LitJson;

public class ActivityLevelUpAwardCell {

	private Scene m_scene;

	private Text m_txtLevelsGet;
	private GameObject[] m_panBonus = new GameObject[4];
	private Button m_btnGet;
	private Text m_strReceive;

	private ActLevelUpBonusData m_bonus;

	public GameObject Create(Scene scene, GameObject parent) {
		m_scene = scene;

		GameObject obj = scene.InstantiatePrefab(parent, "UI/activity/activity_levelup_award_list_cell");
		m_txtLevelsGet = Scene.FindChildObject(obj, "txt_levels_get").GetComponent<Text>();
		m_panBonus[0] = Scene.FindChildObject(obj, "pan_bonus1");
		m_panBonus[1] = Scene.FindChildObject(obj, "pan_bonus2");
		m_panBonus[2] = Scene.FindChildObject(obj, "pan_bonus3");
		m_panBonus[3] = Scene.FindChildObject(obj, "pan_bonus4");
		m_btnGet = Scene.FindChildObject(obj, "btn_get").GetComponent<Button>();
		m_strReceive = Scene.FindChildObject(obj, "str_award_receive").GetComponent<Text>();

		Scene.AddButtonAction(m_btnGet, OnGet);

		return obj;
	}

	/// <summary>
	/// Reads the size from the prefab asset without instantiating it, so rows can be laid out
	/// before they exist.
	/// </summary>
	public static Rect GetCellRect() {
		GameObject obj = PrefabManager.Instance.GetPrefab("UI/activity/activity_new_server_award_list_cell") as GameObject;
		return obj.GetComponent<RectTransform>().rect;
	}


	public void Refresh(ActLevelUpBonusData bonus) {
		m_bonus = bonus;
		// All four slots are cleared each time, and only the first bonusCount are refilled, so at
		// most four bonuses are shown.
		for (int i = 0; i < 4; i++) {
			Scene.RemoveAllChildren(m_panBonus[i]);
			if (i < bonus.bonusCount) {
				ActivityItem item = new ActivityItem();
				item.Create(m_scene, m_panBonus[i]);
				// Each bonus becomes an ActivityItem with detail actions turned on, so tapping it
				// opens the matching information scene.
				item.Refresh(bonus.bonusIds[i], bonus.bonusNums[i], true);
			}
		}

		string promptInformation = TextData.Instance["lvup_award_condition"];
		m_txtLevelsGet.text = string.Format(promptInformation, bonus.needLevel);

		int id = GameData.Instance.MyPlayerData.mPlayerInfo.level;
		// Below the required level the button stops responding and its label drops to half
		// opacity. Refresh never turns these back on, so they hold for the life of this row.
		if (bonus.needLevel > id) {
			m_btnGet.interactable = false;
			Color color = m_strReceive.color;
			m_strReceive.color = new Color(color.r, color.g, color.b, 0.5f);
		}
	}

	public void OnGet() {
		int id = GameData.Instance.MyPlayerData.mPlayerInfo.level;
		// Checked again here as well as in Refresh, so OnGet does nothing below the level however
		// it is called.
		if (m_bonus.needLevel > id) {
			return;
		}

		// IsFirstCanGet enforces claiming in order; any other row shows a message box instead of
		// sending a request.
		if (!m_bonus.IsFirstCanGet) {
			UIUtils.ShowMessageBox(TextData.Instance["pls_receive_award_inorder"], "OK", null);
			return;
		}

		HttpManager.SuccessHandler successHandle = (JsonData data) => {
			// The raw response goes to TalkingGameManager.OnReward with the levelUpActivity tag
			// before local data is updated.
			TalkingGameManager.OnReward(data, "levelUpActivity");

			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			((ActivityBaseScene)m_scene).RefreshLevelUpAward(true);
			UIUtils.ShowPrompt(m_scene, "receive_successful");
		};

		HttpManager.FailHandler failHandle = (int errorCode) => {
			UIUtils.ShowMessageBox(TextData.Instance["receive_fail"], "OK", null);
		};

		// The request receives only the two handlers and no id from m_bonus.
		HttpClient.GetLevelUpBonus(successHandle, failHandle);
	}
}
