/*
 * Runs a popup scene that shows one fighter's details: portrait, flag, rating stars, level,
 * experience, stats, and a scrolling list of missile, battle traits, partnerships, advance bonuses
 * and intro text. Create builds the UI from a prefab, caches every widget and wires the buttons.
 * Enter then reads "op" and either "fighter" or "material" from the data dictionary, chooses which
 * action buttons show, and calls RefreshData. FillScrollView lays out the sections top to bottom
 * through a shared running height, so each section starts where the one before it ended. The
 * button handlers pop this popup and open another scene, passing m_fighter or m_material along.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using LitJson;

public class FighterInfo : Britero.Scene
{
	private Image m_imgTopBorder;
	private Image m_imgFighter;
	private Text m_txtFighterName;
	private Image m_imgFlag;
	private GameObject[] m_ratingImgs;
	private Text m_txtQuality;
	private Text m_txtLevel;
	private Text m_txtAdvanceTime;
	private Slider m_sliderExp;
	private Text m_txtExp;
	private Text m_txtHp;
	private Text m_txtDefence;
	private Text m_txtAttack;
	private Text m_txtEnergy;
	private Slider m_sliderAttack;
	private Slider m_sliderDefence;
	private Slider m_sliderHp;
	private Slider m_sliderEnergy;
	private ScrollRect m_scrollRect;
	private GameObject m_downIcon;
	private Button m_btnRefit;
	private Button m_btnFuse;
	private Button m_btnCombine;
	private Button m_btnAdvance;
	private Button m_btnLookFighter;
	private Button m_btnHowToGet;
	private Button m_btnHowToGetGrey;
	
	public FighterInfo()
	{
		CacheGroupName = "fighter";
	}
	
	public override GameObject Create()
	{
		// The prefab is parented under the popup canvas, and every FindChildObject name below must
		// exist in that prefab.
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Fighter/fighter_information");
		
		m_imgTopBorder = FindChildObject("img_top_border").GetComponent<Image>();
		m_imgFighter = FindChildObject ("img_fighter").GetComponent<Image>();
		m_txtFighterName = FindChildObject ("txt_fighter_name").GetComponent<Text>();
		m_imgFlag = FindChildObject ("img_flag").GetComponent<Image>();
		
		m_scrollRect = FindChildObject("scroll_view").GetComponent<ScrollRect>();
		m_downIcon = FindChildObject("img_down_icon");
		// Clearing the listeners first leaves exactly one handler on the scroll event, even if
		// Create runs again.
		m_scrollRect.onValueChanged.RemoveAllListeners();
		m_scrollRect.onValueChanged.AddListener((Vector2 data)=>{
			// data.y is the vertical normalized position, where 1 is the top and 0 is the bottom.
			// The down arrow hides once the view reaches the bottom and shows again anywhere above
			// it, hinting that more content lies below.
			if(data.y <= 0)
			{
				m_downIcon.SetActive(false);
			}else{
				m_downIcon.SetActive(true);
			}
		});
		
		// Six star objects are looked up as img_star01 to img_star06. The hardcoded "0" in the
		// format only yields valid names for single-digit indices.
		m_ratingImgs = new GameObject[6];
		for(int i=0; i<6; i++)
		{
			m_ratingImgs[i] = FindChildObject(string.Format("img_star0{0}", i+1));
		}
		
		m_txtQuality = FindChildObject ("txt_quality").GetComponent<Text>();
		m_txtLevel = FindChildObject ("txt_level").GetComponent<Text>();
		m_txtAdvanceTime = FindChildObject ("txt_advance_time").GetComponent<Text>();
		
		m_sliderExp = FindChildObject ("slider_exp").GetComponent<Slider>();
		m_txtExp = FindChildObject ("txt_exp").GetComponent<Text>();
		
		m_txtAttack = FindChildObject ("txt_attack").GetComponent<Text>();
		m_txtDefence = FindChildObject ("txt_defence").GetComponent<Text>();
		m_txtHp = FindChildObject ("txt_hp").GetComponent<Text>();
		m_txtEnergy = FindChildObject ("txt_energy").GetComponent<Text>();
		
		m_sliderAttack = FindChildObject ("slider_attack").GetComponent<Slider>();
		m_sliderDefence = FindChildObject ("slider_defence").GetComponent<Slider>();
		m_sliderHp = FindChildObject ("slider_hp").GetComponent<Slider>();
		m_sliderEnergy = FindChildObject ("slider_energy").GetComponent<Slider>();
		
		m_btnRefit = FindChildObject("btn_refit").GetComponent<Button>();
		m_btnFuse = FindChildObject("btn_fuse").GetComponent<Button>();
		m_btnCombine = FindChildObject("btn_combine").GetComponent<Button>();
		m_btnAdvance = FindChildObject("btn_advance").GetComponent<Button>();
		
		m_btnLookFighter = FindChildObject("btn_look").GetComponent<Button>();
		m_btnHowToGet = FindChildObject("btn_how_to_get").GetComponent<Button>();
		m_btnHowToGetGrey = FindChildObject("btn_how_to_get2").GetComponent<Button>();
		
		AddButtonAction(m_btnRefit, OnRefit, true);
		AddButtonAction(m_btnFuse, OnFuse, true);
		AddButtonAction(m_btnCombine, OnCombine, true);
		AddButtonAction(m_btnAdvance, OnAdvance, true);
		
		AddButtonAction(m_btnLookFighter, OnLookFighter, true);
		AddButtonAction(m_btnHowToGet, OnHowToGet, true);
		AddButtonAction(m_btnHowToGetGrey, OnHowToGetGrey, true);
		
		// The back button only pops this scene, passing false, and opens nothing else.
		AddButtonAction("btn_back",()=>{
			Britero.SceneManager.Instance.PopScene(false);
		},true);
		
		return RootObject;
	}
	
	/// <summary>
	/// Both fields are set in Enter and read later by the button handlers. m_material is assigned
	/// only when the data carries a "material" key.
	/// </summary>
	private Fighter m_fighter;
	private FighterMaterial m_material;
	
	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);
		// Moving the popup to the last sibling draws it above the other children of the canvas.
		RootObject.transform.SetAsLastSibling();
		
		if(data.ContainsKey("fighter"))
		{
			m_fighter = (Fighter)data["fighter"];
		}
		
		// The "op" key is required here. Without it the dictionary lookup throws before any UI is
		// updated.
		GameOpType op = (GameOpType)(int)data["op"];
		
		// The three gallery buttons start hidden on every Enter, and only the Op_Gallery branch
		// turns them back on.
		m_btnLookFighter.gameObject.SetActive(false);
		m_btnHowToGet.gameObject.SetActive(false);
		m_btnHowToGetGrey.gameObject.SetActive(false);
		
		// When the shown data is not the player's own, every action button is suppressed by
		// falling through to the detail-only branch.
		if (!GameData.Instance.IsUseMyPlayerData()) {
			op = GameOpType.Op_ShowDetail_Only;
		}
		
		// An op that matches none of these branches leaves the four action buttons in whatever
		// state the previous Enter set.
		if(op == GameOpType.Op_Fighter_Refit_Or_Fuse)
		{
			m_btnRefit.gameObject.SetActive(true);
			m_btnFuse.gameObject.SetActive(true);
			m_btnCombine.gameObject.SetActive(false);
			m_btnAdvance.gameObject.SetActive(false);
		}
		else if(op == GameOpType.Op_Material_Combine)
		{
			m_btnRefit.gameObject.SetActive(false);
			m_btnFuse.gameObject.SetActive(false);
			m_btnCombine.gameObject.SetActive(true);
			m_btnAdvance.gameObject.SetActive(false);
		}
		else if(op == GameOpType.Op_Material_Advance)
		{
			m_btnRefit.gameObject.SetActive(false);
			m_btnFuse.gameObject.SetActive(false);
			m_btnCombine.gameObject.SetActive(false);
			m_btnAdvance.gameObject.SetActive(true);
		}
		else if(op == GameOpType.Op_ShowDetail_Only || op == GameOpType.Op_Gallery)
		{
			m_btnRefit.gameObject.SetActive(false);
			m_btnFuse.gameObject.SetActive(false);
			m_btnCombine.gameObject.SetActive(false);
			m_btnAdvance.gameObject.SetActive(false);
			
			// The gallery branch runs before any "material" key is read, so it uses the fighter
			// given by the "fighter" key, or the one kept from an earlier Enter.
			if(op == GameOpType.Op_Gallery)
			{
				//解锁格斗机可查看「相關信息」
				if(GameData.Instance.MyPlayerData.mPlayerGallery.IsFighterInGallery(m_fighter.FighterKey))
				{
					m_btnLookFighter.gameObject.SetActive(true);
					
					// With the look button shown, the how-to-get buttons move to its mirrored x so
					// the two sit side by side. For example, a look button at x = 120 puts them at
					// x = -120. Otherwise they are centred at x = 0.
					m_btnHowToGet.transform.localPosition = new Vector2(-m_btnLookFighter.transform.localPosition.x, m_btnHowToGet.transform.localPosition.y);
					m_btnHowToGetGrey.transform.localPosition = new Vector2(-m_btnLookFighter.transform.localPosition.x, m_btnHowToGetGrey.transform.localPosition.y);
				}
				else{
					m_btnHowToGet.transform.localPosition = new Vector2(0, m_btnHowToGet.transform.localPosition.y);
					m_btnHowToGetGrey.transform.localPosition = new Vector2(0, m_btnHowToGetGrey.transform.localPosition.y);
				}
				
				// The drop-list key is "1" prepended to the static id, so an id of "305" becomes
				// "1305". A non-null list enables the active button; a null list shows the grey
				// one instead.
				string cloudyId = "1" + (string)m_fighter.StaticData["id"];
				List<string> rows = UIUtils.GetDropList(cloudyId);
				if(rows != null)
				{
					m_btnHowToGet.gameObject.SetActive(true);
					m_btnHowToGetGrey.gameObject.SetActive(false);
				}
				else{
					m_btnHowToGet.gameObject.SetActive(false);
					m_btnHowToGetGrey.gameObject.SetActive(true);
				}
			}
		}
		
		if(data.ContainsKey("material"))
		{
			m_material = (FighterMaterial)data["material"];
			// A material replaces whatever fighter was given. Its owned fighter is used when one
			// exists, otherwise its dummy fighter.
			m_fighter = m_material.OwnedFighter == null ? m_material.DummyFighter : m_material.OwnedFighter;
		}
		
		// If the data carries neither "fighter" nor "material", this refreshes with the fighter
		// kept from the previous Enter.
		RefreshData(m_fighter, op);
	}
	
	public override void Exit ()
	{
		// Exit only fires the "out" animation trigger; the popup is actually hidden in DidOut.
		m_anim.SetTrigger("out");
	}
	
	public override void DidIn()
	{
	}
	
	public override void DidOut()
	{
		Hide();
	}
	
	public override void OnLostTop(bool isHide)
	{
		// The root object is deactivated only when the scene losing the top asks for hiding.
		// OnBecomeTop always reactivates it.
		if(isHide)
		{
			RootObject.SetActive(false);
		}
	}
	
	public override void OnBecomeTop(bool needRefresh)
	{
		RootObject.SetActive(true);
	}
	
	private void RefreshData(Fighter fighter, GameOpType op)
	{
		// The static rating drives the border sprite, the name colour and the star count below.
		int rating = (int)fighter.StaticData["rating"];
		m_imgTopBorder.sprite = UIUtils.GetFighterRatingTopEdgeSprite(rating);
		m_imgTopBorder.SetNativeSize();
		
		Color color = m_imgFighter.color;
		// Alpha is reset to 1 on every refresh, because an earlier locked gallery view may have
		// left the portrait at 0.5.
		color.a = 1;
		if(op == GameOpType.Op_Gallery)
		{
			//解锁格斗机可查看「相關信息」
			if(GameData.Instance.MyPlayerData.mPlayerGallery.IsFighterInGallery(fighter.FighterKey))
			{
				m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
			}
			else{
				// A fighter not yet unlocked in the gallery shows a generic shadow sprite at half
				// alpha instead of its icon.
				m_imgFighter.sprite = Resources.Load<Sprite>("img/fighter/fighter_icon_shadow");
				color.a = 0.5f;
			}
		}
		else{
			m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
		}
		
		m_imgFighter.color = color;
		m_imgFighter.SetNativeSize();
		m_txtFighterName.text = fighter.GetName() + " " + fighter.GetNickName();
		m_txtFighterName.color = UIUtils.GetRatingColor(rating);
		m_imgFlag.sprite = UIUtils.GetFlagSprite((int)fighter.StaticData["country"]);
		m_imgFlag.SetNativeSize();
		UIUtils.ShowRating(m_ratingImgs, (int)fighter.StaticData["rating"]);
		
		m_txtQuality.text = "" + (int)fighter.StaticData["quality"];
		m_txtLevel.text = "" + fighter.Level;
		m_txtAdvanceTime.text = "" + fighter.AdvanceTime;
		// The slider shows the inverse of the experience percent, so a GetExpPercent of 0.3 sets
		// the slider to 0.7.
		m_sliderExp.value = 1-fighter.GetExpPercent();
		m_txtExp.text = string.Format("{0} / {1}", fighter.ExpInCurrentLevel, fighter.GetNextLevelNeedExp());
		m_txtAttack.text = "" + fighter.Attack;
		m_txtDefence.text = "" + fighter.Defence;
		m_txtHp.text = "" + fighter.Hp;
		m_txtEnergy.text = "" + fighter.Energy;
        m_sliderAttack.value = fighter.GetAttackPercent();
        m_sliderDefence.value = fighter.GetDefencePercent();
        m_sliderHp.value = fighter.GetHpPercent();
        m_sliderEnergy.value = fighter.GetEnergyPercent();

        FillScrollView(fighter);
	}
	
	private void FillScrollView(Fighter fighter)
	{
		// Old section items are destroyed and the view jumps to the top (normalized 1) before
		// rebuilding.
		RemoveAllChildren(m_scrollRect.content.gameObject);
		
		m_scrollRect.verticalNormalizedPosition = 1;
		
		float contentH = 0;
		
		// The call order fixes the vertical order of the sections, since each call places its item
		// at the current contentH and then increases it.
		AddTitle(TextData.Instance["take_missile"], ref contentH);
		FillMissile(fighter, ref contentH);
		
		AddTitle(TextData.Instance["fighter_tactics"], ref contentH);
		FillFighterBattleTrait(fighter, ref contentH);
		
		AddTitle(TextData.Instance["partnership"], ref contentH);
		FillPartnerShipList(fighter, ref contentH);
		
		AddTitle(TextData.Instance["advance_gain"], ref contentH);
		FillAbilityList(fighter, ref contentH);
		
		AddTitle(TextData.Instance["fighter_intro"], ref contentH);
		FillFighterIntro(fighter, ref contentH);
		
		// The content height is set to the accumulated total so the ScrollRect's scroll range
		// matches the stacked items.
		m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, contentH);
	}
	
	/// <summary>
	/// Places a section header at y = -contentH, since content grows downward from the top, then
	/// advances by the header's rect height plus a 20-unit gap. For example, contentH 0 and a
	/// 40-high title leave the next item at y -60.
	/// </summary>
	private void AddTitle(string title, ref float contentH)
	{
		GameObject go = InstantiatePrefab(m_scrollRect.content.gameObject, "UI/Fighter/fighter_info_title", true);
		Text txtTitle = FindChildObject(go, "txt_title").GetComponent<Text>();
		txtTitle.text = title;
		
		RectTransform trans = go.GetComponent<RectTransform>();
		trans.anchoredPosition = new Vector2(0, -contentH);
		
		contentH += trans.rect.height;
		contentH += 20;
	}
	
	/// <summary>
	/// Always yields one attack-range line, using type0 for range 0 and type1 for any other value.
	/// It then adds dizzy, anti-hurt and fire lines only when their round counts are positive. Note
	/// that dizzy and fire pass (odds, rounds), while anti-hurt passes (rounds, effect).
	/// </summary>
	public static List<string> GetFighterBattleTraitDesptions(Fighter fighter)
	{
		List<string> despts = new List<string>();
		int attackRange = (int)fighter.StaticData["attack_range"];
		if(attackRange == 0)
		{
			despts.Add(TextData.Instance["fighter_attack_type0"]);
		}
		else{
			despts.Add(TextData.Instance["fighter_attack_type1"]);
		}

		int dizzy = (int)fighter.StaticData["dizzy_round"];
		if(dizzy > 0)
		{
			int odds = (int)fighter.StaticData["dizzy_odds"];
			string newDesp = string.Format(TextData.Instance["fighter_attack_dizzy"], odds, dizzy);
			despts.Add(newDesp);
		}
		
		int antiHurt = (int)fighter.StaticData["antihurt_round"];
		if(antiHurt > 0)
		{
			int effect = (int)fighter.StaticData["antihurt_effect"];
			string newDesp = string.Format(TextData.Instance["fighter_attack_antihurt"], antiHurt, effect);
			despts.Add(newDesp);
		}			
		
		int fire = (int)fighter.StaticData["fire_round"];
		if(fire > 0)
		{
			int odds = (int)fighter.StaticData["fire_odds"];
			string newDesp = string.Format(TextData.Instance["fighter_attack_fire"], odds, fire);
			despts.Add(newDesp);
		}
		
		return despts;
	}

	private void FillFighterBattleTrait(Fighter fighter, ref float contentH)
	{
		List<string> despts = GetFighterBattleTraitDesptions(fighter);
		
		for(int i=0; i<despts.Count; i++)
		{
			GameObject go = InstantiatePrefab(m_scrollRect.content.gameObject, "UI/Fighter/fighter_gun_ability", true);
			Text txtDesp = FindChildObject(go, "txt_desp").GetComponent<Text>();
			txtDesp.text = despts[i];
			
			RectTransform trans = go.GetComponent<RectTransform>();
			trans.anchoredPosition = new Vector2(0, -contentH);
			
			// The spacing uses the text's preferred height rather than the prefab rect, so a
			// description that wraps onto several lines pushes later items further down.
			contentH += txtDesp.preferredHeight;
			contentH += 20;
		}
	}
	
	private void FillMissile(Fighter fighter, ref float contentH)
	{
		Missile missile = null;
		// Prefers the player's actual missile object when the fighter names one. When it doesn't,
		// or the lookup returns null, it falls back to a dummy built from the static innate
		// missile type.
		if(fighter.InnateMissileId != null && fighter.InnateMissileId != string.Empty)
		{
			missile = GameData.Instance.MyPlayerData.mPlayerMissiles.GetMissileByObjectId(fighter.InnateMissileId);
		}
		if(missile == null)
		{
			string typeId = (string)fighter.StaticData["id_innate_missile"];
			missile = Missile.MakeDummyMissile(typeId);
		}
		MissileCellPan cellPan = new MissileCellPan();
		GameObject go = cellPan.Create(this, m_scrollRect.content.gameObject);
		cellPan.RefreshData(missile, ()=>{
			Dictionary<string, object> d = new Dictionary<string, object>();
			d["missile"] = missile;
			d["no_button"] = 1;
			// Tapping the cell opens the missile details with a "no_button" flag set.
			Britero.SceneManager.Instance.PushScene("MissileInformationScene", null, d, true, true);
		});
		
		RectTransform trans = go.GetComponent<RectTransform>();
		
		//锚点
		trans.anchorMax = new Vector2(0.5f, 1);
		// Top-centre anchors and pivot make anchoredPosition (0, -contentH) put the cell's top
		// edge at the running height, centred horizontally.
		trans.anchorMin = new Vector2(0.5f, 1);
		trans.pivot = new Vector2(0.5f, 1);
		trans.anchoredPosition = new Vector2(0, -contentH);
		
		contentH += trans.rect.height;
		contentH += 20;
	}
	
	private void FillPartnerShipList(Fighter fighter, ref float contentH)
	{
		JsonData partnershipArray = fighter.StaticData["_partnerships"];
		
		// A missing or non-array _partnerships entry produces zero rows rather than an error.
		int count = partnershipArray.IsArray ? partnershipArray.Count : 0;
		for(int i=0; i<count; i++)
		{
			JsonData partnership = partnershipArray[i];
			int buffHp = (int)partnership["buff_hp_percent"];
			int buffAttack = (int)partnership["buff_attack_percent"];
			int buffDefence = (int)partnership["buff_defence_percent"];
			int buffEnergy = (int)partnership["buff_energy_percent"];
			
			GameObject go = InstantiatePrefab(m_scrollRect.content.gameObject, "UI/Fighter/fighter_info_partnership", true);
			Text txtPartnershipName = FindChildObject(go, "txt_partnership_name").GetComponent<Text>();
			txtPartnershipName.text = GameUtils.GetPartnershipCooperName(partnership);
			
			Text txtPartnershipDesp = FindChildObject(go, "txt_partnership_desp").GetComponent<Text>();
			// Type 0 lists every partner except this fighter itself, joined with a full-width
			// comma. Partners whose type is in the current lineup or wing are tinted gold. Each
			// positive buff is then appended in the order hp, defence, attack, energy.
			if((int)partnership["type"] == 0)
			{
				string desp = TextData.Instance["with"];
				bool withHave = false;
				JsonData pidJson = partnership["_partnerIds"];
				for(int j=0; j<pidJson.Count; j++)
				{
					string pid =  (string)pidJson[j];
					if(pid == (string)fighter.StaticData["id"])
					{
						continue;
					}
					
					string partnerName = GameUtils.GetNameByTypeId(pid);
					if(GameData.Instance.CurrentPlayerData.IsFighterTypeInLineupOrWing(pid))
					{
						partnerName = "<color=#ffc232>" + GameUtils.GetNameByTypeId(pid) + "</color>";
					}
					if(!withHave)
					{
						desp += partnerName;
						withHave = true;
					}else{
						desp = desp + "，" + partnerName;
					}
				}
				
				desp += TextData.Instance["lineup_at_same_time"];
				string fmt_str = TextData.Instance["partnership_fmt_str"];
				if(buffHp > 0)
				{
					desp += string.Format(fmt_str, TextData.Instance["hp"], buffHp);
				}
				if(buffDefence > 0)
				{
					desp += string.Format(fmt_str, TextData.Instance["defence"], buffDefence);
				}
				if(buffAttack > 0)
				{
					desp += string.Format(fmt_str, TextData.Instance["attack"], buffAttack);
				}
				if(buffEnergy > 0)
				{
					desp += string.Format(fmt_str, TextData.Instance["energy"], buffEnergy);
				}
				txtPartnershipDesp.text = desp;
			}
			else
			{
				// Other types read only the first partner id and show only the first positive
				// buff, checked in the order hp, attack, defence, energy. For example, hp 0,
				// attack 10, defence 5 shows only attack.
				string partnerType = (string)partnership["_partnerIds"][0];
				string partnerName = GameUtils.GetNameByTypeId(partnerType);
				string desp = string.Empty;
				string equip_fmt_str = TextData.Instance["equip_partnership_fmt_str"];
				if(buffHp > 0)
				{
					desp = string.Format(equip_fmt_str, partnerName, TextData.Instance["hp"], buffHp);
				}
				else if(buffAttack > 0)
				{
					desp = string.Format(equip_fmt_str, partnerName, TextData.Instance["attack"], buffAttack);;
				}
				else if(buffDefence > 0)
				{
					desp = string.Format(equip_fmt_str, partnerName, TextData.Instance["defence"], buffDefence);
				}
				else if(buffEnergy > 0)
				{
					desp = string.Format(equip_fmt_str, partnerName, TextData.Instance["energy"], buffEnergy);
				}
				txtPartnershipDesp.text = desp;
			}
			
			//只有出战时才变亮
			if((fighter.LineupSlotId != string.Empty || fighter.WingPositionIndex >= 0) && (int)fighter.PartnershipList[i] == 1)
			{
				txtPartnershipDesp.color = new Color(1.0f, 0.76078431372549019607843137254902f, 0.19607843137254901960784313725490f);
			}
			else{
				txtPartnershipDesp.color = new Color(1, 1, 1, 0.47843137254901960784313725490196f);
			}
			
			// The row height is the name plus the description preferred heights, so long
			// descriptions still space correctly.
			float height = txtPartnershipName.preferredHeight;
			height += txtPartnershipDesp.preferredHeight;
			
			RectTransform trans = go.GetComponent<RectTransform>();
			trans.anchoredPosition = new Vector2(0, -contentH);
			contentH += height;
			contentH += 20;
		}
	}
	
	/// <summary>
	/// Each effect is an [id, para] pair, and effects are joined with the semicolon text. Ids 4 and
	/// 7 with para above 100 use the "_1" key with no number, id 23 shows no value, and all others
	/// format para in. For example, [[4,150],[2,30]] gives ability_effect_4_1, a semicolon, then
	/// ability_effect_2 filled with 30.
	/// </summary>
	public static string GetAbilityDesp(JsonData ability)
	{
		string abilityDesp = string.Empty;
		JsonData effects = ability["_effects"];
		for(int k=0; k<effects.Count; k++)
		{
			JsonData effect = effects[k];
			if(k > 0)
			{
				abilityDesp += TextData.Instance["semicolon"];
			}
			int effectId = (int)effect[0];
			int para = (int)effect[1];
			string abilityKey = "ability_effect_" + effectId;
			if((effectId == 4 && para > 100) || (effectId == 7 && para > 100))
			{
				abilityKey = "ability_effect_" + effectId + "_1";
				abilityDesp += TextData.Instance[abilityKey];
			}
				
			//没有显示effect_value的类型
			else if(effectId == 23)
			{
				abilityDesp += TextData.Instance[abilityKey];
			}
			else{
				abilityDesp += string.Format(TextData.Instance[abilityKey], para);
			}
		}
		
		return abilityDesp;

	}
	
	private void FillAbilityList(Fighter fighter, ref float contentH)
	{
		JsonData abilityList = fighter.StaticData["_ability_list"];
		int count = abilityList.IsArray ? abilityList.Count : 0;
		for(int i=0; i<count; i++)
		{
			JsonData ability = abilityList[i]; 
			// This reuses the partnership row prefab and its child names for advance bonus rows.
			GameObject go = InstantiatePrefab(m_scrollRect.content.gameObject, "UI/Fighter/fighter_info_partnership", true);
			Text txtPartnershipName = FindChildObject(go, "txt_partnership_name").GetComponent<Text>();
			
			// The labels start at advance 2, so the ability at index 0 is shown as the gain from
			// the second advance.
			txtPartnershipName.text = string.Format(TextData.Instance["advance_add"], (i+2));
			
			Text txtDesp = FindChildObject(go, "txt_partnership_desp").GetComponent<Text>();
			txtDesp.text = GetAbilityDesp(ability);
			
			// An AdvanceTime of 2 lights only index 0 (labelled 2); an AdvanceTime of 1 lights
			// none.
			if(fighter.AdvanceTime > i+1)
			{
				txtDesp.color = new Color(1.0f, 0.76078431372549019607843137254902f, 0.19607843137254901960784313725490f);
			}
			else{
				txtDesp.color = new Color(1, 1, 1, 0.47843137254901960784313725490196f);
			}
			
			float height = txtPartnershipName.preferredHeight;
			height += txtDesp.preferredHeight;
			
			RectTransform trans = go.GetComponent<RectTransform>();
			trans.anchoredPosition = new Vector2(0, -contentH);
			contentH += height;
			contentH += 20;
		}
	}
	
	private void FillFighterIntro(Fighter fighter, ref float contentH)
	{
		GameObject go = InstantiatePrefab(m_scrollRect.content.gameObject, "UI/Fighter/fighter_intro", true);
		Text introText = go.GetComponent<Text>();
		introText.text = fighter.GetDescription();
		
		RectTransform trans = go.GetComponent<RectTransform>();
		trans.anchoredPosition = new Vector2(0, -contentH);
		
		// The intro is the last section, so no trailing gap is added after it.
		contentH += introText.preferredHeight;
	}
	
	public void OnRefit()
	{
		// Without a fighter the button does nothing. Otherwise the popup closes first and the
		// refit scene replaces the current scene with this fighter.
		if(m_fighter == null)
		{
			return;
		}
		
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["fighter"] = m_fighter;
		Britero.SceneManager.Instance.PopScene(false);
		Britero.SceneManager.Instance.ChangeToScene("FighterRefit", null, data);
	}
	public void OnFuse()
	{
		// Works the same way as OnRefit, but opens the fuse scene.
		if(m_fighter == null)
		{
			return;
		}
		
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["fighter"] = m_fighter;
		Britero.SceneManager.Instance.PopScene(false);
		Britero.SceneManager.Instance.ChangeToScene("FighterFuse", null, data);
	}
	public void OnCombine()
	{
		if(m_material == null)
		{
			return;
		}
		// Combining needs at least CombineNeedCount pieces; with fewer, a message box appears and
		// no request is sent.
		if(m_material.Count < m_material.CombineNeedCount)
		{
			UIUtils.ShowMessageBox(TextData.Instance["material_not_enough"], "OK", null);
			return;
		}
		
		// On success, the player data is updated from the response, the new fighter is found by
		// the material's id_fighter type, and this popup is replaced by the combine result scene.
		// No failure handler is given.
		HttpManager.SuccessHandler success = (JsonData data)=>{
			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			Dictionary<string, object> d = new Dictionary<string, object>();
			string type = (string)m_material.StaticData["id_fighter"];
			d["fighter"] = GameData.Instance.MyPlayerData.mPlayerFighters.GetFighterByTypeKey(type);
			Britero.SceneManager.Instance.PopScene(true);
			Britero.SceneManager.Instance.PushScene("FighterCombineResult", null, d, true, false);
		};
		HttpClient.combineFighter(m_material.Id, success, null);
	}
	public void OnAdvance()
	{
		if(m_material == null)
		{
			return;
		}
		// Passes the material itself, not the fighter, to the advance scene.
		Dictionary<string, object> d = new Dictionary<string, object>();
		d["material"] = m_material;
		Britero.SceneManager.Instance.PopScene(false);
		Britero.SceneManager.Instance.PushScene("FighterAdvance", null, d, true, false);
	}
	public void OnLookFighter()
	{
		// There is no null check here, because this button is shown only in gallery mode for an
		// unlocked fighter.
		Dictionary<string, object> d = new Dictionary<string, object>();
		d["fighter"] = m_fighter;
		Britero.SceneManager.Instance.PopScene(false);
		Britero.SceneManager.Instance.PushScene("LookFighterScene", null, d, false, true);
	}
	
	public void OnHowToGet()
	{
		// Rebuilds the same drop-list key used in Enter. This button is active only when that
		// lookup returned a non-null list.
		string cloudyId = "1" + (string)m_fighter.StaticData["id"];
		List<string> rows = UIUtils.GetDropList(cloudyId);
		Dictionary<string, object> d = new Dictionary<string, object>();
		d["dropList"] = rows;
		Britero.SceneManager.Instance.PushScene("GalleryHowToGetScene", null ,d, true, true);
	}
	
	public void OnHowToGetGrey()
	{
		// The grey variant only shows a prompt, since no drop source was found for this fighter.
		UIUtils.ShowPrompt(this, "can_not_drop_this_in_level");
	}

}
