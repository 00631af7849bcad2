/*
 * Shows one row of the new-server login reward list. Create builds the row from its prefab and
 * wires the Get button. Refresh fills up to four reward slots and the required-day text for one
 * bonus entry, and OnGet asks the server for the reward. Refresh must run before OnGet, because
 * OnGet reads the bonus that Refresh stores, along with the player's login count and claim
 * progress.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;
using LitJson;

using static HttpManager;

public class ActivityNewServerAwardCell {

	private Britero.Scene		m_scene;
	private GameObject[] 		m_panBonus = new GameObject[4];
	private Text				m_txtDays;
	private Button				m_btnGet;
	private Text				m_strReceive;
	private ActUserRegisterBonusData m_bonus;
	
	public GameObject Create(Britero.Scene scene, GameObject parent) {
		m_scene = scene;
		GameObject root = scene.InstantiatePrefab(parent, "UI/activity/activity_new_server_award_list_cell");

		m_panBonus[0] = Scene.FindChildObject(root, "pan_bonus1");
		m_panBonus[1] = Scene.FindChildObject(root, "pan_bonus2");
		m_panBonus[2] = Scene.FindChildObject(root, "pan_bonus3");
		m_panBonus[3] = Scene.FindChildObject(root, "pan_bonus4");
		m_txtDays =  Scene.FindChildObject(root, "txt_days").GetComponent<Text>();
		m_btnGet =  Scene.FindChildObject(root, "btn_get").GetComponent<Button>();
		m_strReceive = Scene.FindChildObject(root, "str_award_receive").GetComponent<Text>();

		Scene.AddButtonAction(m_btnGet, OnGet);

		return root;
	}
	
	/// <summary>
	/// Reads the size from the prefab itself, so no cell instance is needed.
	/// </summary>
	public static Rect GetCellRect() {
		GameObject obj = PrefabManager.Instance.GetPrefab("UI/activity/activity_new_server_award_list_cell") as GameObject;
		RectTransform rt = obj.GetComponent<RectTransform>();
		return rt.rect;
	}
	
	public void Refresh(ActUserRegisterBonusData bonus) {
		m_bonus = bonus;
		
		// Every slot is cleared first, and only the first bonusCount slots get an item. Entries
		// beyond four are not shown, and unused slots stay blank.
		for (int i=0; i<4; i++) {
			Scene.RemoveAllChildren(m_panBonus[i]);
			if (i < bonus.bonusCount) {
				ActivityItem item = new ActivityItem();
				item.Create(m_scene, m_panBonus[i]);
				item.Refresh(bonus.bonusIds[i], bonus.bonusNums[i]);
			}
		}
		
		string str = TextData.Instance["newserver_award_condition"];
		m_txtDays.text = string.Format(str, bonus.needDay);
		
		PlayerActivity pa = GameData.Instance.MyPlayerData.mPlayerActivity;
		int loginCount = pa.loginCount;
		// When the player has logged in on fewer days than needDay, Get is disabled and its label
		// is drawn at half alpha.
		if (bonus.needDay > loginCount) {
			m_btnGet.interactable = false;
			Color color = m_strReceive.color;
			m_strReceive.color = new Color(color.r, color.g, color.b, 0.5f);
		}
	}
	
	public void OnGet() {
		PlayerActivity pa = GameData.Instance.MyPlayerData.mPlayerActivity;
		int loginCount = pa.loginCount;
		int maxGetDay = pa.userRegisterAwardStatus;
		if (m_bonus.needDay > loginCount) {
			return;
		}
		// Rewards are claimed in order. With userRegisterAwardStatus 2, needDay 3 goes through,
		// but needDay 4 (4 > 3) shows the in-order message.
		if (m_bonus.needDay > maxGetDay + 1) {
			UIUtils.ShowMessageBox(TextData.Instance["pls_receive_award_inorder"], "OK", null);
			return;
		}
		
		SuccessHandler successHandler = delegate (JsonData data) {
			TalkingGameManager.OnReward(data, "newServerActivity");
			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			((ActivityBaseScene)m_scene).RefreshNewServerAward(true);
			UIUtils.ShowPrompt(m_scene, "receive_successful");
		};
		
		FailHandler failHandler = delegate (int errorCode) {
			UIUtils.ShowMessageBox(TextData.Instance["receive_fail"], "OK", null);
		};
		
		HttpClient.GetUserRegisterBonus(successHandler, failHandler);
	}
}
