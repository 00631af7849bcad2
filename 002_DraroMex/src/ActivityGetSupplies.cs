/*
 * Runs the daily supply page. Create wires up the widgets and fills the prompt with the energy
 * bonus read from server config. The static CheckActivityGetSupplyState uses the clock and the
 * player's claim count to decide whether supplies are claimed, claimable or pending, and SetState
 * draws that result. While pending, Update shows a countdown to the next claim time and asks the
 * ActivityBaseScene to refresh when it reaches zero. OnGetSupply sends the claim and, on success,
 * updates player data and triggers the same refresh. Create must run before any other member,
 * because every field is set there.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;
using Core = Britero.Core;

public class ActivityGetSupplies : IGameActivityPage {

	public GameObject RootObj { get; private set; }
	private Text m_txtPromptInformation;
	private Image m_imgSuppliesIconEffect;
	private Image m_imgSuppliesIcon;
	private GameObject m_panEffGetSupplies;
	private Text m_txtHasGet;

	/// <summary>
	/// These are the values CheckActivityGetSupplyState returns and SetState accepts.
	/// </summary>
	public const int kStateHasGet = 0;
	public const int kStateCanGet = 1;
	public const int kStateWait = 2;

	private Scene m_scene;

	private int m_pveEnergyGet;
	private int m_supplyState;

	private GetSupplyUpdater m_updater;

	public void Create(GameObject rootObj, Scene scene) {
		RootObj = rootObj;
		// The GetSupplyUpdater component on the root object is given a back-reference to this
		// page.
		m_updater = rootObj.GetComponent<GetSupplyUpdater>();
		m_updater.ActivityGetSupply = this;
		m_scene = scene;
		// This bonus amount is shown in the prompt text and appended to the success message.
		m_pveEnergyGet = (int)DataMgr.Instance.GameServerConfig["daily_energy_bonus"];

		m_txtPromptInformation = Scene.FindChildObject(rootObj, "txt_prompt_information").GetComponent<Text>();
		m_imgSuppliesIconEffect = Scene.FindChildObject(rootObj, "img_supplies_icon_effect").GetComponent<Image>();
		m_imgSuppliesIcon = Scene.FindChildObject(rootObj, "img_supplies_icon").GetComponent<Image>();
		m_panEffGetSupplies = Scene.FindChildObject(rootObj, "eff_get_supplies");
		m_txtHasGet = Scene.FindChildObject(rootObj, "txt_has_get").GetComponent<Text>();

		string strPromptInformation = TextData.Instance["get_supply_condition"];
		m_txtPromptInformation.text = string.Format(strPromptInformation, m_pveEnergyGet);
	}

	public void Enter() {
    }

	public void Exit() {
	}

	public void Show() {
		RootObj.SetActive(true);
	}

	public void Hide() {
		RootObj.SetActive(false);
	}


	public void OnGetSupply() {
		HttpManager.SuccessHandler successHandle = (JsonData data) => {
			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			UIUtils.ShowPromptMessage(m_scene, TextData.Instance["get_supply_success"] + m_pveEnergyGet);
			((ActivityBaseScene)m_scene).RefreshGetSupplies();
		};

		// errorCode is ignored, so every failure shows the same message box.
		HttpManager.FailHandler failHandle = (int errorCode) => {
			UIUtils.ShowMessageBox(TextData.Instance["get_supply_fail"], "OK", null);
		};

		HttpClient.GetPveEnergy(successHandle, failHandle);
	}

	public void SetState(int state) {
		m_supplyState = state;
		// Each call first resets to the dimmed look with no text, so each state only turns on what
		// it needs. A value outside the three constants keeps that reset look.
		m_imgSuppliesIconEffect.gameObject.SetActive(false);
		m_imgSuppliesIcon.color = new Color(0f, 0f, 0f, 0.7058824f);
		m_panEffGetSupplies.SetActive(false);
		m_txtHasGet.gameObject.SetActive(false);

		if (state == kStateHasGet) {
			m_txtHasGet.gameObject.SetActive(true);
			m_txtHasGet.text = TextData.Instance["already_receive_award"];
		} else if (state == kStateCanGet) {
			m_imgSuppliesIconEffect.gameObject.SetActive(true);
			m_imgSuppliesIcon.color = Color.white;
			m_panEffGetSupplies.SetActive(true);
		} else if (state == kStateWait) {
			m_txtHasGet.gameObject.SetActive(true);
			// The text starts empty here, and Update fills it with the countdown on its next call.
			m_txtHasGet.text = "";
		}
	}

	public void Update() {
		// Only the wait state reads the clock, so the countdown stops once the state changes.
		if (m_supplyState == kStateWait) {
			PlayerActivity myActivity = GameData.Instance.MyPlayerData.mPlayerActivity;
			Core.Watch watch = Core.Watch.Instance;
			long remainingTime = watch.GetRemainingTime(myActivity.nextPveEnergyGetTime);
			m_txtHasGet.text = watch.GetFormattedTime(remainingTime);
			// At zero the scene is asked to refresh, which is how the page leaves the wait state.
			if (remainingTime == 0) {
				((ActivityBaseScene)m_scene).RefreshGetSupplies();
			}
		}
	}

	public static int CheckActivityGetSupplyState() {
		int ret = ActivityGetSupplies.kStateWait;
		// Claim windows open at hours 12 and 18 and last two hours each, covering hours 12–13 and
		// 18–19. getSupplyValue counts claims made, and window i expects i+1 once claimed. For
		// example, at hour 19 a value of 1 gives CanGet and 2 gives HasGet. Outside both windows,
		// or with a value above i+1, the result stays Wait.
		int[] timeArray = new int[] { 12, 18 };
		PlayerActivity myActivity = GameData.Instance.MyPlayerData.mPlayerActivity;
		int getSupplyValue = myActivity.GetSupplyValue();
		Core.Watch watch = Core.Watch.Instance;
		int nowHour = watch.Now.Hour;
		for (int i = 0; i < timeArray.Length; i++) {
			int time = timeArray[i];
			if (nowHour >= time && nowHour < time + 2) {
				if (getSupplyValue == (i + 1)) {
					ret = ActivityGetSupplies.kStateHasGet;
					break;
				}
				else if (getSupplyValue < (i + 1)) {
					ret = ActivityGetSupplies.kStateCanGet;
					break;
				}
			}
		}
		return ret;
	}
}
