/*
 * Popup scene that shows the details of one sign-in reward and, when the reward can be claimed,
 * sends the sign-in request. Enter takes the bonus from the data dictionary and fills the icon,
 * name, day condition and VIP text, and the three buttons then either close the popup or claim the
 * reward. Exit only starts the out animation and DidOut hides the scene. OnLostTop and OnBecomeTop
 * toggle the root as other scenes cover it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;
using LitJson;

using static HttpManager;

public class ActivitySignInDetail : Britero.Scene {
	
	private GameObject 				m_panIcon;
	private Text					m_txtItemName;
	private Text					m_txtItemGetCondition;
	private Text					m_txtVipDouble;
	private Button					m_btnConfirm;
	private Button					m_btnGet;
	private Button					m_btnCancel;
	private ActSignInBonusData		m_bonus;

	public ActivitySignInDetail() {
		CacheGroupName = "activity";
	}

	public override GameObject Create() {
		CreateFromPrefab(Game.Instance.PopupCanvasObject,"UI/activity/activity_everday_check_gift_infor");
		
		m_panIcon =  FindChildObject("pan_icon");
		m_txtItemName =  FindChildObject("txt_item_name").GetComponent<Text>();
		m_txtItemGetCondition =  FindChildObject("txt_item_get_condition").GetComponent<Text>();
		m_txtVipDouble =  FindChildObject("txt_vip_double").GetComponent<Text>();
		m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
		m_btnGet = FindChildObject("btn_get").GetComponent<Button>();
		m_btnCancel = FindChildObject("btn_cancel").GetComponent<Button>();
		AddButtonAction(m_btnCancel,delegate() {
			SceneManager.Instance.PopScene();
		});
		AddButtonAction(m_btnConfirm, OnConfirm);
		AddButtonAction(m_btnGet, OnGet);
		
		return RootObject;
	}
	
	public override void Enter(string option, Dictionary<string, object> data) {
		base.Enter (option, data);
		// Moves the popup to the end of its parent's children so it draws above earlier siblings.
		RootObject.transform.SetAsLastSibling();
		
		// Without a bonus key the previously stored bonus is reused. The first Enter must pass
		// one, or RefreshData throws on the null bonus.
		if (data.ContainsKey("bonus")) {
			m_bonus = (ActSignInBonusData)data["bonus"];
		}
		
		RefreshData(m_bonus);
	}
	
	public override void Exit() {
		m_anim.SetTrigger("out");
	}
	
	public override void DidIn() {
		
	}
	
	public override void DidOut() {
		Hide();
	}
	
	public override void OnLostTop(bool isHide) {
		if (isHide) {
			RootObject.SetActive(false);
		}
	}
	
	public override void OnBecomeTop(bool needRefresh) {
		RootObject.SetActive(true);
	}
	
	private void RefreshData(ActSignInBonusData bonus) {
		Scene.RemoveAllChildren(m_panIcon);
		ActivityItem item = new ActivityItem();
		item.Create(this, m_panIcon);
		item.Refresh(bonus, true);
		
		m_txtItemName.text = GameUtils.GetNameByTypeId(bonus.bonusId);
		
		m_txtItemGetCondition.text = string.Format(TextData.Instance["signin_award_condition"], bonus.needDay);
		// A VIP level of zero or below clears the doubling text.
		if (bonus.bonusVipLevel > 0) {
			m_txtVipDouble.text = string.Format(TextData.Instance["vip_double_condition"], bonus.bonusVipLevel);
		} else {
			m_txtVipDouble.text = string.Empty;
		}
		// A claimable reward shows Get and Cancel; otherwise only Confirm shows, and it just
		// closes the popup.
		if (bonus.canGet) {
			m_btnCancel.gameObject.SetActive(true);
			m_btnGet.gameObject.SetActive(true);
			m_btnConfirm.gameObject.SetActive(false);
		} else {
			m_btnConfirm.gameObject.SetActive(true);
			m_btnCancel.gameObject.SetActive(false);
			m_btnGet.gameObject.SetActive(false);
		}
	}
	
	public void OnConfirm() {
		SceneManager.Instance.PopScene();
	}
	
	public void OnGet() {
		// The request carries no day or item; the stored bonus only decides whether it is sent. On
		// failure the popup stays open and shows a message.
		if (m_bonus.canGet) {
			SuccessHandler successHandler = delegate (JsonData data) {
				TalkingGameManager.OnReward(data, "signIn");
				GameData.Instance.CurrentPlayerData.UpdateAll(data);
				SceneManager.Instance.PopScene(true);
			};
			
			FailHandler failHandler = delegate (int errorCode) {
				UIUtils.ShowMessageBox(TextData.Instance["receive_fail"], "OK", null);
			};
			
			HttpClient.SignIn(successHandler, failHandler);
		}
	}
}
