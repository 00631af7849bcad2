/*
 * Popup that shows the rewards of one daily-mission chest and claims it. Create reuses the
 * gift-info prefab, leaves only Get and Back visible, and places a DailyMissionAwardPan at the
 * holder's position. Enter reads the chest index, the award table and the calling mission panel,
 * then wires Get to compare the player's score with the chest's requirement.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;
using LitJson;

using static HttpManager;

public class DailyMissionAwardScene : Britero.Scene {

	private Button m_btnGet;

	private DailyMissionAwardPan m_dailyMissionAwardPan;

	public DailyMissionAwardScene() {
		CacheGroupName = "activity";
	}
	
	public override GameObject Create () {
		
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Blackmarket/blackmarket_gift_info");
		
		m_btnGet = FindChildObject("btn_get").GetComponent<Button>();
		m_btnGet.gameObject.SetActive(true);

		GameObject btnConfirm = FindChildObject("btn_confirm");
		GameObject btnBuy = FindChildObject("btn_buy");

		btnConfirm.SetActive(false);
		btnBuy.SetActive(false);

		Button btnBack = FindChildObject("btn_back").GetComponent<Button>();
		btnBack.gameObject.SetActive(true);
		
		GameObject giftInfoPanHolder = FindChildObject("holder_gift_info_pan");
		
		m_dailyMissionAwardPan = new DailyMissionAwardPan();
		GameObject dailyMissionAwardPanInst = m_dailyMissionAwardPan.Create(this);
		dailyMissionAwardPanInst.transform.localPosition = giftInfoPanHolder.transform.localPosition;

		AddButtonAction(btnBack, delegate(){
			SceneManager.Instance.PopScene();
		});
		
		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data) {
		base.Enter(option, data);

		// Enter needs awardData, index and dailyMissionPan in the data; a missing key or a wrong
		// type throws.
		JsonData dailyTaskAward = (JsonData)data["awardData"];
		int index = (int)data["index"];//当前第几个宝箱
		DailyMissionPan dailyMissionPan = (DailyMissionPan)data["dailyMissionPan"];

		m_dailyMissionAwardPan.RefreshData((string)dailyTaskAward[index]["award"]);

		AddButtonAction(m_btnGet, delegate() {
			PlayerDailyTask pdt = GameData.Instance.CurrentPlayerData.mPlayerDailyTask;
			// With enough score, Get sends the claim and, on success, updates the player,
			// refreshes the mission panel and closes. With too little score it just closes and
			// shows a prompt.
			if (pdt.Score >= (int)dailyTaskAward[index]["score_need"]) {
				HttpClient.GetTaskAward(index, delegate (JsonData jsonData) {
					GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
					dailyMissionPan.RefreshData();
					SceneManager.Instance.PopScene();
					UIUtils.ShowPrompt(null, "receive_successful");

				});
			} else {
				SceneManager.Instance.PopScene();
				UIUtils.ShowPrompt(null, "need_more_score");
			}
		});
	}
	
	public override void Exit() {
		m_anim.SetTrigger("out");
	}

	public override void OnLostTop(bool isHide)
	{
		// Only a hiding cover deactivates the root; OnBecomeTop shows it again.
		if (isHide) {
			RootObject.SetActive(false);
		}
	}
	
	public override void OnBecomeTop(bool needRefresh)
	{
		RootObject.SetActive(true);
	}
}
