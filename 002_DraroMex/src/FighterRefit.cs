/*
 * Shows one fighter's stats and lets the player spend refit items, plus coins for the advanced
 * options, to request a server-side refit preview, then confirm it, give it up or hand off to the
 * FighterAutoRefit scene. Control moves between two states through SetState: choosing (refit and
 * auto buttons, option toggles active) and confirming (confirm and give-up buttons, stat change
 * labels). Toggles write m_refitType and m_refitCountType, which CheckMetalGold, the preview
 * request and the auto-refit hand-off all read. RefreshData redraws counts and stats from GameData
 * after every state change, and m_lastPreviewFighterId lets a later Enter for the same fighter
 * reopen the pending preview.
 */
using UnityEngine;
using Britero;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;

public class FighterRefit : Scene
{
	private GameObject m_panButtonFighter;
	private FighterButton m_fighterButtonObj;
	private GameObject m_panMetalNotEnough;
	private GameObject m_panRefitMetal;
	private Image m_imgReiftMetal;
	private Text m_txtRefitMetal;
	private Text m_txtRefitMetalNum;
	private Text m_txtPotential;
	private Text m_txtPotentialChange;
	private Text m_txtHp;
	private Text m_txtHpChange;
	private Text m_txtEnergy;
	private Text m_txtEnergyChange;
	private Text m_txtAttack;
	private Text m_txtAttackChange;
	private Text m_txtDefence;
	private Text m_txtDefenceChange;
	private CanvasGroup m_toggleCanvasGroup;
	private Toggle m_toggleOnce;
	private Toggle m_toggle10Times;
	private Toggle m_toggleAdvanceOnce;
	private Text m_txtAdvanceRefitOnceGold;
	private Toggle m_toggleAdvance10Times;
	private Text m_txtAdvanceRefit10TimesGold;
	private Button m_btnRefit;
	private Button m_btnConfirm;
	private Button m_btnGiveup;
	private Button m_btnAutoRefit;
	private Button m_btnBack;

	/// <summary>
	/// Id of the fighter whose preview the server accepted but which is not yet confirmed or given
	/// up; set only in the preview success handler and emptied on confirm or give-up, so Enter can
	/// restore the confirming state.
	/// </summary>
	private string m_lastPreviewFighterId;

	private Fighter m_fighter;
	private RefitState m_state = RefitState.State_choose_refit;
	/// <summary>
	/// 0 for the plain refit toggles, 1 for the advanced ones, which CheckMetalGold also requires
	/// coins for.
	/// </summary>
	private int m_refitType;
	/// <summary>
	/// 0 for a single refit costing 5 items, 1 for ten costing 50.
	/// </summary>
	private int m_refitCountType;
	/// <summary>
	/// Owned item count cached by RefreshData; the toggle handlers print it without rereading
	/// GameData.
	/// </summary>
	private int m_refitMetalNum;

	private enum RefitState
	{
		State_choose_refit,
		State_confirm_or_giveup,
	}

	public FighterRefit()
	{
		CacheGroupName = "fighter";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Fighter/fighter_refit");

		m_panButtonFighter = FindChildObject("pan_button_fighter");
		GameObject objButton = InstantiatePrefab(m_panButtonFighter, "UI/Fighter/pan_btn_fighter", true);
		m_fighterButtonObj = new FighterButton();
		m_fighterButtonObj.Create(objButton);

		m_panMetalNotEnough = FindChildObject("pan_metal_not_enough");
		m_panRefitMetal = FindChildObject("pan_refit_metal");
		m_imgReiftMetal = FindChildObject("img_reift_metal").GetComponent<Image>();
		m_txtRefitMetal = FindChildObject("txt_refit_metal").GetComponent<Text>();
		m_txtRefitMetalNum = FindChildObject("txt_refit_metal_num").GetComponent<Text>();
		m_txtPotential = FindChildObject("txt_potential").GetComponent<Text>();
		m_txtPotentialChange = FindChildObject("txt_potential_change").GetComponent<Text>();
		m_txtHp = FindChildObject("txt_hp").GetComponent<Text>();
		m_txtHpChange = FindChildObject("txt_hp_change").GetComponent<Text>();
		m_txtEnergy = FindChildObject("txt_energy").GetComponent<Text>();
		m_txtEnergyChange = FindChildObject("txt_energy_change").GetComponent<Text>();
		m_txtAttack = FindChildObject("txt_attack").GetComponent<Text>();
		m_txtAttackChange = FindChildObject("txt_attack_change").GetComponent<Text>();
		m_txtDefence = FindChildObject("txt_defence").GetComponent<Text>();
		m_txtDefenceChange = FindChildObject("txt_defence_change").GetComponent<Text>();

		m_toggleCanvasGroup = FindChildObject("toggle_group").GetComponent<CanvasGroup>();
		m_toggleOnce = FindChildObject("toggle_once").GetComponent<Toggle>();
		Scene.AddToggleAction(m_toggleOnce, OnToggleOnce);
		m_toggle10Times = FindChildObject("toggle_10_times").GetComponent<Toggle>();
		Scene.AddToggleAction(m_toggle10Times, OnToggle10Times);
		m_toggleAdvanceOnce = FindChildObject("toggle_advance_once").GetComponent<Toggle>();
		Scene.AddToggleAction(m_toggleAdvanceOnce, OnToggleAdvanceOnce);
		m_txtAdvanceRefitOnceGold = FindChildObject("txt_advance_refit_once_gold").GetComponent<Text>();
		m_toggleAdvance10Times = FindChildObject("toggle_advance_10_times").GetComponent<Toggle>();
		Scene.AddToggleAction(m_toggleAdvance10Times, OnToggleAdvance10Times);
		m_txtAdvanceRefit10TimesGold = FindChildObject("txt_advance_refit_10_times_gold").GetComponent<Text>();

		m_btnRefit = FindChildObject("btn_refit").GetComponent<Button>();
		m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
		m_btnGiveup = FindChildObject("btn_giveup").GetComponent<Button>();
		m_btnAutoRefit = FindChildObject("btn_auto_refit").GetComponent<Button>();
		m_btnBack = FindChildObject("btn_back").GetComponent<Button>();

		m_txtRefitMetal.text = GameUtils.GetNameByTypeId("210012");
		m_imgReiftMetal.sprite = UIUtils.GetItemIconSprite("210012");
		m_imgReiftMetal.SetNativeSize();

		// SetState touches the change labels, buttons and toggle group, so it must run after all
		// of them are looked up above.
		SetState(RefitState.State_choose_refit);

		Scene.AddButtonAction(m_btnRefit, OnRefitPreview, true);
		Scene.AddButtonAction(m_btnConfirm, OnRefitConfirm, true);
		Scene.AddButtonAction(m_btnGiveup, OnRefitGiveup, true);
		Scene.AddButtonAction(m_btnAutoRefit, OnAutoRefit, true);
		Scene.AddButtonAction(m_btnBack, () => { SceneManager.Instance.GoBack(); }, true);

		AddButtonAction("btn_help", () => { UIUtils.ShowHelp("help_refit"); }, true);	// Static data string

		// Set default value
		m_refitType = 0;
		// These zeros select the single plain refit, the same values OnToggleOnce writes.
		m_refitCountType = 0;

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		RootObject.transform.SetAsLastSibling();

		// Add shared scenes
		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");

		// Parse data
		if (data != null && data.ContainsKey("fighter")) {
			// Without a "fighter" entry the fighter from the previous Enter is kept, so the check
			// below relies on one having been set at some point.
			m_fighter = (Fighter)data["fighter"];
		}

		// Re-entering for the fighter whose preview is still pending shows its confirm and give-up
		// controls again instead of the refit options.
		if (m_fighter.Id == m_lastPreviewFighterId) {
			SetState(RefitState.State_confirm_or_giveup);
		} else {
			SetState(RefitState.State_choose_refit);
		}

		RefreshData();
	}

	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}

	/// <summary>
	/// In the confirming state the toggles are made non-interactive and faded to alpha 0.3, so the
	/// refit options cannot change while a preview awaits an answer.
	/// </summary>
	private void SetState(RefitState state)
	{
		m_state = state;
		if (m_state == RefitState.State_choose_refit) {
			m_btnRefit.gameObject.SetActive(true);
			m_btnAutoRefit.gameObject.SetActive(true);
			m_btnConfirm.gameObject.SetActive(false);
			m_btnGiveup.gameObject.SetActive(false);
			m_txtPotentialChange.gameObject.SetActive(false);
			m_txtHpChange.gameObject.SetActive(false);
			m_txtEnergyChange.gameObject.SetActive(false);
			m_txtAttackChange.gameObject.SetActive(false);
			m_txtDefenceChange.gameObject.SetActive(false);
			m_toggleCanvasGroup.interactable = true;
			m_toggleCanvasGroup.alpha = 1.0f;
		} else {
			m_btnRefit.gameObject.SetActive(false);
			m_btnAutoRefit.gameObject.SetActive(false);
			m_btnConfirm.gameObject.SetActive(true);
			m_btnGiveup.gameObject.SetActive(true);
			m_txtPotentialChange.gameObject.SetActive(true);
			m_txtHpChange.gameObject.SetActive(true);
			m_txtEnergyChange.gameObject.SetActive(true);
			m_txtAttackChange.gameObject.SetActive(true);
			m_txtDefenceChange.gameObject.SetActive(true);
			m_toggleCanvasGroup.interactable = false;
			m_toggleCanvasGroup.alpha = 0.3f;
		}
	}

	/// <summary>
	/// Each of the four toggle handlers acts only when turned on, sets the type pair and shows the
	/// cost against the cached count, e.g. "5/12" for a single refit with 12 items owned.
	/// </summary>
	private void OnToggleOnce(bool isOn)
	{
		if (isOn) {
			m_refitType = 0;
			m_refitCountType = 0;
			m_txtRefitMetalNum.text = 5 + "/" + m_refitMetalNum;
		}
	}

	private void OnToggle10Times(bool isOn)
	{
		if (isOn) {
			m_refitType = 0;
			m_refitCountType = 1;
			m_txtRefitMetalNum.text = 50 + "/" + m_refitMetalNum;
		}
	}

	private void OnToggleAdvanceOnce(bool isOn)
	{
		if (isOn) {
			m_refitType = 1;
			m_refitCountType = 0;
			m_txtRefitMetalNum.text = 5 + "/" + m_refitMetalNum;
		}
	}

	private void OnToggleAdvance10Times(bool isOn)
	{
		if (isOn) {
			m_refitType = 1;
			m_refitCountType = 1;
			m_txtRefitMetalNum.text = 50 + "/" + m_refitMetalNum;
		}
	}

	/// <summary>
	/// Rereads the owned item count on each call; zero or fewer swaps the cost panel for the
	/// not-enough panel. Otherwise useNum is 5, times 10 for ten refits, so with m_refitCountType 1
	/// and 37 owned the label reads "50/37".
	/// </summary>
	private void RefreshData()
	{
		if (m_fighter == null)
			return;

		m_refitMetalNum = GameData.Instance.CurrentPlayerData.mPlayerItems.RefitMetalNum;
		if (m_refitMetalNum <= 0) {
			m_panMetalNotEnough.SetActive(true);
			m_panRefitMetal.SetActive(false);
		} else {
			m_panMetalNotEnough.SetActive(false);
			m_panRefitMetal.SetActive(true);

			int useNum = 5;
			if (m_refitCountType == 1)
				useNum *= 10;
			m_txtRefitMetalNum.text = useNum + "/" + m_refitMetalNum;
		}

		m_fighterButtonObj.RefreshData(m_fighter);

		// The advanced-refit labels format the same text entry with 1 and 10, the coin amounts
		// CheckMetalGold tests.
		m_txtAdvanceRefitOnceGold.text = string.Format(TextData.Instance["refit_use_xx_gold"], 1);	// Static data string
		m_txtAdvanceRefit10TimesGold.text = string.Format(TextData.Instance["refit_use_xx_gold"], 10);	// Static data string

		m_txtPotential.text = string.Empty + m_fighter.PotentialCount;
		m_txtHp.text = string.Empty + m_fighter.Hp;
		m_txtEnergy.text = string.Empty + m_fighter.Energy;
		m_txtAttack.text = string.Empty + m_fighter.Attack;
		m_txtDefence.text = string.Empty + m_fighter.Defence;

		// Runs last so the change labels follow the fighter just drawn; it does nothing outside
		// the confirming state.
		FillPreviewData();
	}

	/// <summary>
	/// Prefixes "+" only for positive values and hides the label at zero; zero and positive values
	/// get the light green color, negatives the pinkish red one. For -3 the label reads "-3" in red
	/// and stays visible.
	/// </summary>
	private void SetDiffData(Text text, int diffValue)
	{
		text.text = (diffValue > 0 ? "+" : string.Empty) + diffValue;
		if (diffValue >= 0) {
			text.color = new Color(170.0f / 255, 250.0f / 255, 165.0f / 255);	// Static GUI color
		} else {
			text.color = new Color(252.0f / 255, 91.0f / 255, 127.0f / 255);
		}
		text.gameObject.SetActive(diffValue != 0);
	}

	/// <summary>
	/// Each stat change is the preview value minus the basic value, and the potential change is the
	/// negated sum of the four: +4 hp, -1 energy, +2 attack and 0 defence sum to 5, shown as -5
	/// potential, with the defence label hidden at zero.
	/// </summary>
	private void FillPreviewData()
	{
		if (m_state == RefitState.State_confirm_or_giveup) {
			int diffHp = m_fighter.PreviewHp - m_fighter.BasicHp;
			SetDiffData(m_txtHpChange, diffHp);

			int diffEnergy = m_fighter.PreviewEnergy - m_fighter.BasicEnergy;
			SetDiffData(m_txtEnergyChange, diffEnergy);

			int diffAttack = m_fighter.PreviewAttack - m_fighter.BasicAttack;
			SetDiffData(m_txtAttackChange, diffAttack);

			int diffDefence = m_fighter.PreviewDefence - m_fighter.BasicDefence;
			SetDiffData(m_txtDefenceChange, diffDefence);

			int diffPotential = -(diffHp + diffEnergy + diffAttack + diffDefence);
			SetDiffData(m_txtPotentialChange, diffPotential);
		}
	}
	
	/// <summary>
	/// &amp;&amp; binds tighter than ||, so the item test reads (single and fewer than 5) or (ten
	/// and fewer than 50). Coins are checked only for advanced refits, needing 1 or 10. A failing
	/// test shows a message box and returns false before any request is sent.
	/// </summary>
	private bool CheckMetalGold()
	{
		PlayerItems playerItems = GameData.Instance.CurrentPlayerData.mPlayerItems;
		int metalNum = playerItems.RefitMetalNum;
		if (m_refitCountType == 0 && metalNum < 5 || m_refitCountType == 1 && metalNum < 5 * 10) {
			UIUtils.ShowMessageBox(TextData.Instance["refit_metal_not_enough"], "OK"); // Static data string
			return false;
		}

		if (m_refitType == 1) {
			PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
			long coin = playerInfo.coins;
			if (m_refitCountType == 0 && coin < 1 || m_refitCountType == 1 && coin < 10) {
				UIUtils.ShowMessageBox(TextData.Instance["gold_not_enough"], "OK");
				return false;
			}
		}

		return true;
	}

	private void OnRefitPreview()
	{
		// Check metal gold enough
		if (!CheckMetalGold())
			return;

		// Runs only when the server accepts; a failed request leaves the state and
		// m_lastPreviewFighterId unchanged.
		HttpManager.SuccessHandler success = (data) => {
			if (m_refitType == 1) {
				TalkingGameManager.OnPurchase("refit", 1, m_refitCountType == 0 ? 1 : 10);
			}
			// Player data is updated first so RefreshData shows the new item count and preview
			// values; the pending id is recorded after the redraw.
			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			SetState(RefitState.State_confirm_or_giveup);
			RefreshData();
			m_lastPreviewFighterId = m_fighter.Id;
		};
		HttpClient.RefitFighterPreview(m_fighter.Id, m_refitType, m_refitCountType, success, null);
	}

	private void OnRefitConfirm()
	{
		// On success the returned data replaces player data, the screen returns to choosing, the
		// pending id is cleared and a refit effect is added to the root object.
		HttpManager.SuccessHandler success = (data) => {
			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			SetState(RefitState.State_choose_refit);
			RefreshData();
			m_lastPreviewFighterId = string.Empty;
			UIUtils.AddUIEffect(this, RootObject, "eff_fighter_refit", 0, 0, 2); // Effect name
		};
		HttpClient.RefitFighterConfirm(m_fighter.Id, success, null);
	}

	/// <summary>
	/// Giving up sends no request; it only drops the pending id locally and redraws in the choosing
	/// state.
	/// </summary>
	private void OnRefitGiveup()
	{
		m_lastPreviewFighterId = string.Empty;
		SetState(RefitState.State_choose_refit);
		RefreshData();
	}

	/// <summary>
	/// The same checks run before handing off; the fighter and both option values travel to
	/// FighterAutoRefit in the data dictionary, and this scene is popped before the change.
	/// </summary>
	private void OnAutoRefit()
	{
		// Check metal gold enough
		if (!CheckMetalGold())
			return;

		Dictionary<string, object> data = new Dictionary<string, object>();
		data["fighter"] = m_fighter;
		data["refitType"] = m_refitType;
		data["refitCountType"] = m_refitCountType;

		SceneManager.Instance.PopScene(false);
		SceneManager.Instance.ChangeToScene("FighterAutoRefit", null, data);
	}
}
