/*
 * Shows a popup for advancing one fighter: its current advance count and stats beside the next
 * count, the stat gains, and the cost in money and material. Create builds the widgets from a
 * prefab and wires the two buttons. Enter takes the FighterMaterial from the data dictionary under
 * "material" and calls RefreshData. OnAdvance first checks material count, cash and fighter level
 * on the client, then calls HttpClient.advanceFighter. Its success handler applies the response to
 * player data and redraws through RefreshData. m_material is the state that Enter sets and that
 * RefreshData and OnAdvance read.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using LitJson;
using Britero;

public class FighterAdvance : Scene {
	FighterButton m_fighterButtonObj;
	#region widget
	GameObject m_panFighter;
	Text m_txtAdvanceTime;
	Image m_imgArrow;
	Text m_txtAdvanceTimeNext;
	
	Text m_txtAttack;
	Text m_txtAttackAdd;
	
	Text m_txtEnergy;
	Text m_txtEnergyAdd;
	
	Text m_txtHp;
	Text m_txtHpAdd;
	
	Text m_txtDefence;
	Text m_txtDefenceAdd;
	
	Image m_imgAdvanceAbility;
	Text m_txtAdvanceGain;
	Text m_txtNeedMoney;
	Text m_txtMaterialNeed;
	
	Button m_btnAdvance;
	Button m_btnBack;
	
	Text m_strHasMaxAdvanceLevel;
	
	Image m_imgNeedMoney;
	Image m_imgNeedMaterial;

	#endregion

	/// <summary>
	/// Reset on every Enter. It stays null when the data has no "material" key, and then
	/// RefreshData leaves the widgets as they are.
	/// </summary>
	FighterMaterial m_material = null;
	/// <summary>
	/// Holds the gain in PotentialCount from the last successful advance. For example, 3 before and
	/// 5 after gives 2.
	/// </summary>
	int m_potentialAdd = 0;

	public FighterAdvance() {
		CacheGroupName = "fighter";
	}
	
	public override GameObject Create () {
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Fighter/fighter_advance");
		
		m_panFighter = FindChildObject("pan_fighter");
		
		m_txtAdvanceTime = this.FindChildObject("txt_advance_time").GetComponent<Text>();
		
		m_imgArrow = this.FindChildObject("img_arrow").GetComponent<Image>();
		
		m_txtAdvanceTimeNext = this.FindChildObject("txt_advance_time_next").GetComponent<Text>();
		
		m_txtAttack = this.FindChildObject("txt_attack").GetComponent<Text>();
		
		m_txtAttackAdd = this.FindChildObject("txt_attack_add").GetComponent<Text>();
		
		m_txtEnergy = this.FindChildObject("txt_energy").GetComponent<Text>();
		
		m_txtEnergyAdd = this.FindChildObject("txt_energy_add").GetComponent<Text>();
		
		m_txtHp = this.FindChildObject("txt_hp").GetComponent<Text>();
		
		m_txtHpAdd = this.FindChildObject("txt_hp_add").GetComponent<Text>();
		
		m_txtDefence = this.FindChildObject("txt_defence").GetComponent<Text>();
		
		m_txtDefenceAdd = this.FindChildObject("txt_defence_add").GetComponent<Text>();
		
		m_imgAdvanceAbility = this.FindChildObject("img_advance_ability").GetComponent<Image>();
		
		m_txtAdvanceGain = this.FindChildObject("txt_advance_gain").GetComponent<Text>();
		
		m_txtNeedMoney = this.FindChildObject("txt_need_money").GetComponent<Text>();
		
		m_txtMaterialNeed = this.FindChildObject("txt_material_need").GetComponent<Text>();
		
		m_btnAdvance = this.FindChildObject("btn_advance").GetComponent<Button>();
		
		m_btnBack = this.FindChildObject("btn_back").GetComponent<Button>();
		
		m_strHasMaxAdvanceLevel = this.FindChildObject("str_has_max_advance_level").GetComponent<Text>();
		
		m_imgNeedMoney = this.FindChildObject("img_need_money").GetComponent<Image>();
		
		m_imgNeedMaterial = this.FindChildObject("img_need_material").GetComponent<Image>();
		
		m_panFighter = this.FindChildObject("pan_fighter");
		
		// The fighter portrait button is created once per Create under pan_fighter and redrawn by
		// each RefreshData.
		m_fighterButtonObj = new FighterButton();
		m_fighterButtonObj.Create(InstantiatePrefab(m_panFighter, "UI/Fighter/pan_btn_fighter", true));
		
		
		AddButtonAction(m_btnAdvance, delegate() {
			OnAdvance();
		}, true);
		
		AddButtonAction(m_btnBack, delegate() {
			SceneManager.Instance.PopScene(true);
		}, true);
		
		return RootObject;
	}
	
	public override void Enter(string option, Dictionary<string, object> data) {
		base.Enter(option, data);

		// Moves the popup to the end of its parent's children so it draws above the other popups
		// on that canvas.
		RootObject.transform.SetAsLastSibling();

		// Cleared first so a material from an earlier Enter is not reused when this call's data
		// lacks the key.
		m_material = null;
		if (data.ContainsKey("material")) {
			m_material = (FighterMaterial)data["material"];
		}

		RefreshData();
	}
	
	public override void Exit () {
		// Exit only starts the "out" animation. Hiding happens later in DidOut.
		m_anim.SetTrigger("out");
	}
	
	public override void DidIn () {
		
	}
	
	public override void DidOut () {
		Hide();
	}

	private void RefreshData() {
		if (m_material == null) {
			return;
		}
		// The advance cap comes from server config as JsonData and is cast to int.
		int maxAdvanceLevel = (int)DataMgr.Instance.GameServerConfig["max_advance_level"];
		Fighter fighter = m_material.OwnedFighter;
		// time2 is the advance count the next advance would reach. For example, AdvanceTime 3
		// gives 4.
		int time2 = fighter.AdvanceTime + 1;
		
		m_fighterButtonObj.RefreshData(fighter);
		m_fighterButtonObj.SetMaterialCount(m_material.Count, m_material.NextAdvanceNeedCount);

		m_txtAdvanceTime.text = "" + fighter.AdvanceTime;
		m_txtAdvanceTimeNext.text = "" + time2;
		
		m_txtNeedMoney.text =  "x" + m_material.NextAdvanceMoneyNeed;
		m_txtMaterialNeed.text = "x" + m_material.NextAdvanceNeedCount;
		
		m_txtHp.text = "" + fighter.Hp;
		m_txtDefence.text = "" + fighter.Defence;
		m_txtAttack.text = "" + fighter.Attack;
		m_txtEnergy.text = "" + fighter.Energy;
		
		// The popup treats the fighter as maxed only when the next count would exceed the cap.
		// With a cap of 5, AdvanceTime 4 still allows advancing, while AdvanceTime 5 gives time2 6
		// and hides every next-step widget.
		if (time2 > maxAdvanceLevel) {
			m_imgArrow.gameObject.SetActive(false);
			m_txtAdvanceTimeNext.gameObject.SetActive(false);
			m_imgNeedMoney.gameObject.SetActive(false);
			m_imgNeedMaterial.gameObject.SetActive(false);
			m_btnAdvance.gameObject.SetActive(false);
			m_strHasMaxAdvanceLevel.gameObject.SetActive(true);
			
			m_txtAttackAdd.text = "";
			m_txtDefenceAdd.text = "";
			m_txtHpAdd.text = "";
			m_txtEnergyAdd.text = "";
			m_txtMaterialNeed.text = "";
			m_imgAdvanceAbility.gameObject.SetActive(false);
			return;
		}
		else {

			// These widgets are re-enabled explicitly because the same popup instance may have
			// been hidden by an earlier refresh for a maxed fighter.
			m_imgArrow.gameObject.SetActive(true);
			m_txtAdvanceTimeNext.gameObject.SetActive(true);
			m_imgNeedMoney.gameObject.SetActive(true);
			m_imgNeedMaterial.gameObject.SetActive(true);
			m_btnAdvance.gameObject.SetActive(true);
			m_strHasMaxAdvanceLevel.gameObject.SetActive(false);

			int attack, defence, hp, energy;
			// Base attributes are computed at the current level but at advance count time2. Each
			// gain is the difference from the current basic value, so an attack of 120 against a
			// BasicAttack of 100 shows "+20".
			Fighter.ComputeFighterBaseAttributes(fighter, fighter.Level, time2, out attack, out defence, out hp, out energy);
			
			m_txtAttackAdd.text = "+" + (attack - fighter.BasicAttack);
			m_txtDefenceAdd.text = "+" + (defence - fighter.BasicDefence);
			m_txtHpAdd.text = "+" + (hp - fighter.BasicHp);
			m_txtEnergyAdd.text = "+" + (energy - fighter.BasicEnergy);

			// Advance count 2 unlocks ability entry 0, and count 1 unlocks none. The range 1 <
			// time2 < length+2 keeps the index time2-2 within 0..length-1. With 3 entries, time2 4
			// reads index 2 and time2 5 hides the panel. A non-array list counts as length 0, so
			// the panel stays hidden.
			JsonData advanceAbilities = fighter.StaticData["_ability_list"];
			int advanceLength = advanceAbilities.IsArray? advanceAbilities.Count : 0;
			if (time2 > 1 && time2 < advanceLength+2) {
				m_imgAdvanceAbility.gameObject.SetActive(true);
				int abilityIndex = time2 - 2;
				m_txtAdvanceGain.text = FighterInfo.GetAbilityDesp(advanceAbilities[abilityIndex]);
			}
			else {
				m_imgAdvanceAbility.gameObject.SetActive(false);
			}
		}
	}
	
	private void OnAdvance() {
		// Three local checks run in order: material, then cash, then level. The first one that
		// fails shows its prompt and stops before any request is sent.
		if (m_material.Count < m_material.NextAdvanceNeedCount) {
			UIUtils.ShowPromptMessage(this, TextData.Instance["material_not_enough"]);
			return;
		}

		if (GameData.Instance.MyPlayerData.mPlayerInfo.cash < m_material.NextAdvanceMoneyNeed) {
			UIUtils.ShowPromptMessage(this, TextData.Instance["not_enough_cash"]);
			return;
		}
		
		int levelNeed = m_material.NextAdvanceLevelNeed;
		if (m_material.OwnedFighter.Level < levelNeed) {
			string strTip = string.Format(TextData.Instance["advance_need_level_tip"], levelNeed);
			UIUtils.ShowPromptMessage(this, strTip);
			return;
		}

		// PotentialCount is read before the request so the handler can compute the gain after
		// UpdateAll has applied the response.
		int potentialOld = m_material.OwnedFighter.PotentialCount;
		HttpManager.SuccessHandler handler = delegate(JsonData data) {
			UIUtils.ShowPrompt(this, "advance_success");
			UIUtils.AddUIEffect(this, RootObject, "eff_equipment_enhance");

			// Player data must be updated before RefreshData so the redraw reads the post-advance
			// values.
			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			m_potentialAdd = m_material.OwnedFighter.PotentialCount - potentialOld;
			RefreshData();
		};
		
		HttpClient.advanceFighter(m_material.Id, handler);
	}
}
