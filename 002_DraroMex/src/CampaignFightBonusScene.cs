/*
 * Popup scene that shows battle rewards one at a time. Enter takes a queue of reward JSON objects
 * and a levelUp flag from its data dictionary, dequeues the first reward and renders it with
 * RefreshData. The Continue button dequeues the next reward until the queue is empty, then pops
 * the scene and pushes the unlock message if there was a level-up. Each reward's type id is its
 * typeKey without the last four characters, parsed as an integer and matched against DataMgr type
 * ids to choose the cell, rating art, stars and visible buttons. The Check button opens an
 * information scene for missiles, equipment and fighter materials.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;
using UnityEngine.Events;

public class CampaignFightBonusScene : Britero.Scene {
	private Image m_imgBg;
	private Text m_txtSearchedResult;
	private Text m_txtFighterName;
	private GameObject m_holderItem;
	private GameObject m_panMaterial;
	private Text m_txtMaterialAmount;
	private Text m_txtItemInformation;
	private Image m_imgFighter;
	
	private Button m_btnConfirm;
	private Button m_btnCheck;
	private Button m_btnContinue;
	
	private GameObject m_panEff3starFighter;
	private GameObject m_panEff4starFighter;
	private GameObject m_panEff5starFighter;
	
	private List<Image> m_imgStarList;
	/// <summary>
	/// Rewards still to show; the one on screen is kept in m_currentBonus.
	/// </summary>
	private Queue<JsonData> m_bonusQueue;
	private JsonData m_currentBonus;
	/// <summary>
	/// Reward cell from the last render, destroyed before the next one is built.
	/// </summary>
	private GameObject m_currentObject;
	
	public CampaignFightBonusScene() {
		CacheGroupName = "campaign";
	}

	public override GameObject Create() {		
		// Reuses the black-market fighter result prefab, parented to the popup canvas.
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Blackmarket/blackmarket_fighter_result");
		
		m_imgBg = FindChildObject("img_bg").GetComponent<Image>();
		m_txtSearchedResult = FindChildObject("txt_searched_result").GetComponent<Text>();
		m_txtFighterName = FindChildObject("txt_fighter_name").GetComponent<Text>();
		m_holderItem = FindChildObject("holder_item");
		m_panMaterial = FindChildObject("pan_material");
		m_txtMaterialAmount = FindChildObject("txt_material_amount").GetComponent<Text>();
		m_txtItemInformation = FindChildObject("txt_item_information").GetComponent<Text>();
		m_imgFighter = FindChildObject("img_fighter").GetComponent<Image>();
		
		m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
		m_btnCheck = FindChildObject("btn_check").GetComponent<Button>();
		m_btnContinue = FindChildObject("btn_continue").GetComponent<Button>();
		
		m_panEff3starFighter = FindChildObject("eff_3star_fighter");
		m_panEff4starFighter = FindChildObject("eff_4star_fighter");
		m_panEff5starFighter = FindChildObject("eff_5star_fighter");
		m_imgStarList = new List<Image>();
		m_imgStarList.Add(FindChildObject("img_star1").GetComponent<Image>());
		m_imgStarList.Add(FindChildObject("img_star2").GetComponent<Image>());
		m_imgStarList.Add(FindChildObject("img_star3").GetComponent<Image>());
		m_imgStarList.Add(FindChildObject("img_star4").GetComponent<Image>());
		m_imgStarList.Add(FindChildObject("img_star5").GetComponent<Image>());
		// Six star images, of which RefreshData enables the first rating ones.
		m_imgStarList.Add(FindChildObject("img_star6").GetComponent<Image>());
		
		Britero.Scene.AddButtonAction(m_btnCheck, delegate() {
			ShowInformation();
		}, true);
		// The Confirm button from the shared prefab is hidden and given no action here.
		m_btnConfirm.gameObject.SetActive(false);

		return RootObject;
	}
	
	public override void Enter(string option, Dictionary<string, object> data) {
		base.Enter(option, data);
		
		// data must carry bonusQueue and levelUp, and the queue needs at least one entry, since
		// Dequeue on an empty Queue throws InvalidOperationException.
		m_bonusQueue = (Queue<JsonData>)data["bonusQueue"];
		bool levelUp = (bool)data["levelUp"];
		m_currentBonus = m_bonusQueue.Dequeue();
	
		RefreshData();
		
		
		// levelUp is captured so the unlock message appears only after the last reward is
		// dismissed.
		Britero.Scene.AddButtonAction(m_btnContinue, delegate() {
			if (m_bonusQueue.Count == 0) {
				Britero.SceneManager.Instance.PopScene(false);
				if(levelUp) {
					Britero.SceneManager.Instance.PushScene("MessageUnlock", null, null, true, false);
				}
			} else {				
				m_currentBonus = m_bonusQueue.Dequeue();
				RefreshData();
			}
		}, true);
	}
	
	public override void Exit() {
		// Only fires the out animation trigger; RootObject is not deactivated here.
		m_anim.SetTrigger("out");
	}

	public override void OnLostTop(bool isHide) {
		// Hidden only when isHide is true; OnBecomeTop shows it again.
		RootObject.SetActive(!isHide);
	}
	
	public override void OnBecomeTop(bool needRefresh) {
		RootObject.SetActive(true);
	}	
	
	private void RefreshData() {
		if (m_currentObject != null) {
			GameObject.Destroy(m_currentObject);
		}
		
		// Substring and int.Parse throw when typeKey is shorter than four characters or its prefix
		// is not numeric.
		string typeKey = (string)m_currentBonus["typeKey"];
		int count = (int)m_currentBonus["count"];
		
		int typeIndex = int.Parse(typeKey.Substring(0, typeKey.Length-4));
		
		int rating = 0;
		bool showMaterial = false;
		bool showImage = false;
		string name = string.Empty;
		
		// Generic reward types get a standard cell placed and scaled like the holder. Fighter
		// materials use the fighter icon, material name and amount fields instead, and other types
		// create no cell.
		if (typeIndex == (int) DataMgr.Instance.TypeData["missile"] || 
				typeIndex == (int) DataMgr.Instance.TypeData["equipment_cannon"] || 
				typeIndex == (int) DataMgr.Instance.TypeData["equipment_coat"] || 
				typeIndex == (int) DataMgr.Instance.TypeData["equipment_armor"] ||
				typeIndex == (int) DataMgr.Instance.TypeData["missile_fragment"] ||
				typeIndex == (int) DataMgr.Instance.TypeData["equipment_armor_fragment"] ||
				typeIndex == (int) DataMgr.Instance.TypeData["item"] ||
				typeIndex == (int) DataMgr.Instance.TypeData["gold"] ||
				typeIndex == (int) DataMgr.Instance.TypeData["money"]) {
			m_currentObject = UIUtils.CreateCellByType(this, m_holderItem.transform.parent.gameObject, typeKey, count, false);
			m_currentObject.transform.localPosition = m_holderItem.transform.localPosition;
			m_currentObject.transform.localScale = m_holderItem.transform.localScale;
		} else if(typeIndex == (int) DataMgr.Instance.TypeData["fighter_material"]) {
			showMaterial = true;
			showImage = true;
			FighterMaterial fighterMaterial = GameData.Instance.CurrentPlayerData.mPlayerFighterMaterials.GetFighterMaterialByTypeKey(typeKey);
			// Name and rating come from the material's dummy fighter and its static data.
			Fighter dummyFighter = fighterMaterial.DummyFighter;
			m_imgFighter.sprite = UIUtils.GetFighterIconSprite(dummyFighter);
			name = dummyFighter.GetMaterialName();
			rating = (int) dummyFighter.StaticData["rating"];
			m_txtMaterialAmount.text = "X" + count;
		}
		
		
		// This second pass only reads the rating; fragment types look up their id_missile field
		// and build a dummy missile or equipment from it.
		if(typeIndex == (int) DataMgr.Instance.TypeData["missile"]) {
			Missile missile = Missile.MakeDummyMissile(typeKey);
			rating = (int) missile.StaticData["rating"];
		} else if(typeIndex == (int) DataMgr.Instance.TypeData["equipment_cannon"] ||
				typeIndex == (int) DataMgr.Instance.TypeData["equipment_coat"] ||  
				typeIndex == (int) DataMgr.Instance.TypeData["equipment_armor"]) {
			Equipment equipment = Equipment.MakeDummyEquipment(typeKey);
			rating = (int) equipment.StaticData["rating"];
		} else if(typeIndex == (int) DataMgr.Instance.TypeData["missile_fragment"]) {
			JsonData fragmentDataTypeData = DataMgr.Instance.FragmentType;
			JsonData fragmentData = fragmentDataTypeData[typeKey];
			string idMissile = (string) fragmentData["id_missile"];
			Missile missile = Missile.MakeDummyMissile(idMissile);
			rating = (int) missile.StaticData["rating"];
		} else if(typeIndex == (int) DataMgr.Instance.TypeData["equipment_armor_fragment"]) {
			JsonData fragmentDataTypeData = DataMgr.Instance.FragmentType;
			JsonData fragmentData = fragmentDataTypeData[typeKey];
			string idEquipment = (string) fragmentData["id_missile"];
			Equipment missile = Equipment.MakeDummyEquipment(idEquipment);
			rating = (int) missile.StaticData["rating"];
		}
		
		// Ratings of 2 and up pick ImageBgList[rating - 2], so rating 4 uses index 2; lower
		// ratings fall back to index 0 and the rating-2 color.
		if (rating >= 2) {
			m_imgBg.sprite = UIUtils.GetUISprite(BlackmarketFighterResultScene.ImageBgList[rating - 2]);
			m_txtFighterName.color = UIUtils.GetRatingColor(rating);
		} else {
			m_imgBg.sprite = UIUtils.GetUISprite(BlackmarketFighterResultScene.ImageBgList[0]);
			m_txtFighterName.color = UIUtils.GetRatingColor(2);
		}
		
		m_txtSearchedResult.text = TextData.Instance["current_fight_award"];
		// name stays empty for every type except fighter materials.
		m_txtFighterName.text = name;
		m_panMaterial.SetActive(showMaterial);
		m_imgFighter.gameObject.SetActive(showImage);
		
		m_panEff3starFighter.SetActive(false);
		m_panEff4starFighter.SetActive(false);
		m_panEff5starFighter.SetActive(false);
		
		// Effects exist only for ratings 3 to 5, so any other rating shows none.
		m_panEff3starFighter.SetActive(rating == 3);
		m_panEff4starFighter.SetActive(rating == 4);
		m_panEff5starFighter.SetActive(rating == 5);
		// For example, rating 4 enables stars 1 to 4 of 6, and rating 0 enables none.
		for(int ii = 0; ii < m_imgStarList.Count; ii++) {
			m_imgStarList[ii].enabled = ii < rating;
		}
		
		
		// Items show their description without a Check button, with Continue centered. Check moves
		// to -x so the gap is kept and the last branch can restore it: with Continue at 150 and
		// Check at -150, x = 300, so Continue goes to 0 and Check to -300.
		if(typeIndex == (int) DataMgr.Instance.TypeData["item"]) {
			m_txtItemInformation.gameObject.SetActive(true);
			m_btnCheck.gameObject.SetActive(false);
			Item item = Item.MakeDummyItem(typeKey);
			m_txtItemInformation.text = item.GetDescription();
			Vector3 positionA = m_btnContinue.transform.localPosition;
			// Shifts only while Continue is off center, so repeated renders do not move the
			// buttons again.
			if(positionA.x != 0) {	
				Vector3 positionB = m_btnCheck.transform.localPosition;
				float x = positionA.x - positionB.x;
				m_btnContinue.transform.localPosition = new Vector3(0, positionA.y, positionA.z);
				m_btnCheck.transform.localPosition = new Vector3(-x, positionB.y, positionB.z);
			}
		} else if(typeIndex == (int) DataMgr.Instance.TypeData["missile_fragment"] ||
				typeIndex == (int) DataMgr.Instance.TypeData["equipment_armor_fragment"] ||
				typeIndex == (int) DataMgr.Instance.TypeData["gold"] ||
				typeIndex == (int) DataMgr.Instance.TypeData["money"]) {
			// Fragments, gold and money show neither a description nor Check, with the same
			// centering as items.
			m_txtItemInformation.gameObject.SetActive(false);
			m_btnCheck.gameObject.SetActive(false);
			Vector3 positionA = m_btnContinue.transform.localPosition;
			if(positionA.x != 0) {	
				Vector3 positionB = m_btnCheck.transform.localPosition;
				float x = positionA.x - positionB.x;
				m_btnContinue.transform.localPosition = new Vector3(0, positionA.y, positionA.z);
				m_btnCheck.transform.localPosition = new Vector3(-x, positionB.y, positionB.z);
			}
		} else {
			// All other types, including missiles, equipment and fighter materials, show Check.
			m_txtItemInformation.gameObject.SetActive(false);
			m_btnCheck.gameObject.SetActive(true);
			Vector3 positionA = m_btnContinue.transform.localPosition;
			// Reverses the centering: with Continue at 0 and Check at -300, x = 300, so Continue
			// returns to 150 and Check to -150.
			if(positionA.x == 0) {	
				Vector3 positionB = m_btnCheck.transform.localPosition;
				float x = positionA.x - positionB.x;
				m_btnContinue.transform.localPosition = new Vector3(x/2, positionA.y, positionA.z);
				m_btnCheck.transform.localPosition = new Vector3(-x/2, positionB.y, positionB.z);
			}
		}
	}
	
	/// <summary>
	/// Opens CampaignAwardInformationScene with the player's missile, the player's equipment or the
	/// material's dummy fighter under a type-specific key; other types push nothing.
	/// </summary>
	private void ShowInformation() {
		string typeKey = (string)m_currentBonus["typeKey"];
		int typeIndex = int.Parse(typeKey.Substring(0, typeKey.Length - 4));
		if(typeIndex == (int) DataMgr.Instance.TypeData["missile"]) {
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["missile"] = GameData.Instance.CurrentPlayerData.mPlayerMissiles.GetMissileByTypeKey(typeKey);
			Britero.SceneManager.Instance.PushScene("CampaignAwardInformationScene",null ,  data, true, true);
		} else if(typeIndex == (int) DataMgr.Instance.TypeData["equipment_cannon"] ||
				typeIndex == (int) DataMgr.Instance.TypeData["equipment_coat"] ||  
				typeIndex == (int) DataMgr.Instance.TypeData["equipment_armor"]) {
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["equipment"] = GameData.Instance.CurrentPlayerData.mPlayerEquipments.GetEquipmentByTypeKey(typeKey);
			Britero.SceneManager.Instance.PushScene("CampaignAwardInformationScene", null, data, true, true);
		} else if(typeIndex == (int) DataMgr.Instance.TypeData["fighter_material"]) {
			FighterMaterial fighterMaterial = GameData.Instance.CurrentPlayerData.mPlayerFighterMaterials.GetFighterMaterialByTypeKey(typeKey);
			Fighter dummyFighter = fighterMaterial.DummyFighter;
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["fighterMaterial"] = dummyFighter;
			Britero.SceneManager.Instance.PushScene("CampaignAwardInformationScene", null, data, true, true);
		}
	}
}
