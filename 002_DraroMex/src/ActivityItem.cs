/*
 * Builds one reward cell from the activity_element_cell prefab and fills it from a typeId and an
 * amount. Create must be called first: it instantiates the prefab under a parent and caches the
 * child widgets that Refresh sets later. Refresh reduces the typeId to its category, then picks
 * the sprites and rating colour for that category. When asked, it also makes the cell clickable to
 * push a detail scene for a dummy object built from the typeId. The ActSignInBonusData overload
 * reuses that path and fades out bonuses already taken.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;
using Britero;

public class ActivityItem {
	
	
	private CanvasGroup m_canvsGroup;
	private Image m_imgBg;
	private Image m_imgIcon;
	private Text m_txtItemName;
	private Text m_txtItemPart;
	private Image m_imgBlackSmall;
	private Image m_imgMaterialIcon;
	private Button m_btnItem;
	private Text m_txtValue;
	private Image m_imgNumberBg;
	private Text m_txtAmount;

	/// <summary>
	/// Reads the size from the prefab asset without instantiating it, so a list can lay out cells
	/// before building any.
	/// </summary>
	public static Rect GetItemCellRect() {
		GameObject obj = PrefabManager.Instance.GetPrefab("UI/activity/activity_element_cell") as GameObject;
		return obj.GetComponent<RectTransform>().rect;
	}

	public GameObject Create(Scene scene, GameObject parent) {
		GameObject obj = scene.InstantiatePrefab(parent, "UI/activity/activity_element_cell");
		m_canvsGroup = obj.GetComponent<CanvasGroup>();
		m_imgBg = Scene.FindChildObject(obj, "img_bg").GetComponent<Image>();
		m_imgIcon = Scene.FindChildObject(obj, "img_icon").GetComponent<Image>();
		m_txtItemName = Scene.FindChildObject(obj, "txt_item_name").GetComponent<Text>();
		m_txtItemPart = Scene.FindChildObject(obj, "txt_item_part").GetComponent<Text>();
		m_imgBlackSmall = Scene.FindChildObject(obj, "img_black_small").GetComponent<Image>();
		m_imgMaterialIcon = Scene.FindChildObject(obj, "img_material_icon").GetComponent<Image>();
		m_btnItem = Scene.FindChildObject(obj, "btn_item").GetComponent<Button>();
		m_txtValue = Scene.FindChildObject(obj, "txt_value").GetComponent<Text>();
		m_imgNumberBg = Scene.FindChildObject(obj, "img_number_bg").GetComponent<Image>();
		m_txtAmount = Scene.FindChildObject(obj, "txt_amount").GetComponent<Text>();
		return obj;
	}

	/// <summary>
	/// Amounts below 1000 go into m_txtAmount over its number background, and m_txtValue is hidden.
	/// Amounts of 1000 and above go into m_txtValue and the background is hidden, so 999 and 1000
	/// appear in different widgets.
	/// </summary>
	public void Refresh(string typeId, int amount, bool addShowDetailAction = false) {
		m_txtItemName.text = GameUtils.GetNameByTypeId(typeId);
		if (amount < 1000) {
			m_txtAmount.text = "" + amount;
			m_txtValue.gameObject.SetActive(false);
		} else {
			m_txtValue.text = "" + amount;
			m_imgNumberBg.gameObject.SetActive(false);
		}
		// The part label and the button start off. Only the fragment branches show the label, and
		// only branches that call SetButtonAction turn the button back on, so plain items and
		// currencies are never clickable.
		m_txtItemPart.gameObject.SetActive(false);
		DisableButton();

		// Example: a seven-character typeId keeps its first three characters. Substring throws if
		// the id has fewer than four characters, and int.Parse throws if what remains is empty or
		// not numeric.
		int typeIdValue = int.Parse(typeId.Substring(0, typeId.Length - 4)); // 去掉后面4位等级影响，获取实际typeId
		// Each branch compares against a numeric category from DataMgr.TypeData. A typeId that
		// matches none keeps the prefab's sprites and name colour.
		if (typeIdValue == (int)DataMgr.Instance.TypeData["missile"]) {
			Missile missile = Missile.MakeDummyMissile(typeId);
			m_imgBg.sprite = UIUtils.GetMissileBgSprite(missile);
			m_imgIcon.sprite = UIUtils.GetMissileIconSprite(missile);
			m_txtItemName.color = UIUtils.GetRatingColor((int)missile.StaticData["rating"]);
			// The missile is built once, above, and captured, so every click reuses the same dummy
			// instance.
			if (addShowDetailAction) {
				SetButtonAction(() => {
					Dictionary<string, object> dictData = new Dictionary<string, object>();
					dictData["missile"] = missile;
					dictData["no_button"] = 1;
					SceneManager.Instance.PushScene("MissileInformationScene", null, dictData, true);
				});
			}
		} else if (typeIdValue == (int)DataMgr.Instance.TypeData["equipment_cannon"]
			|| typeIdValue == (int)DataMgr.Instance.TypeData["equipment_coat"]
			|| typeIdValue == (int)DataMgr.Instance.TypeData["equipment_armor"]) {
			Equipment equipment = Equipment.MakeDummyEquipment(typeId);
			m_imgBg.sprite = UIUtils.GetEquipmentBgSprite(equipment);
			m_imgIcon.sprite = UIUtils.GetEquipmentIconSprite(equipment);
			m_txtItemName.color = UIUtils.GetRatingColor((int)equipment.StaticData["rating"]);
			if (addShowDetailAction) {
				SetButtonAction(() => {
					Dictionary<string, object> dictData = new Dictionary<string, object>();
					dictData["equipment"] = equipment;
					dictData["no_button"] = 1;
					SceneManager.Instance.PushScene("EquipmentInformationScene", null, dictData, true);
				});
			}
		} else if (typeIdValue == (int)DataMgr.Instance.TypeData["fighter"]) {
			Fighter fighter = Fighter.MakeDummyFighter(typeId);
			int rating = (int)fighter.StaticData["rating"];
			m_imgBg.sprite = UIUtils.GetIconBgSpriteByRating(rating);
			m_imgIcon.sprite = UIUtils.GetFighterIconSprite(fighter);
			m_txtItemName.color = UIUtils.GetRatingColor(rating);
			if (addShowDetailAction) {
				SetButtonAction(() => {
					Dictionary<string, object> dictData = new Dictionary<string, object>();
					dictData["fighter"] = fighter;
					// Fighter detail opens in show-only mode instead of using the no_button flag
					// that missiles and equipment use.
					dictData["op"] = GameOpType.Op_ShowDetail_Only;
					SceneManager.Instance.PushScene("FighterInfo", null, dictData, true);
				});
			}
		} else if (typeIdValue == (int)DataMgr.Instance.TypeData["fighter_material"]) {
			// A fighter material shows the fighter it belongs to, marked by the dark overlay and
			// the material icon.
			FighterMaterial fighterMaterial = FighterMaterial.MakeDummyFighterMaterial(typeId);
			Fighter fighter = fighterMaterial.DummyFighter;
			int rating = (int)fighter.StaticData["rating"];
			m_imgBg.sprite = UIUtils.GetIconBgSpriteByRating(rating);
			m_imgIcon.sprite = UIUtils.GetFighterIconSprite(fighter);
			m_txtItemName.color = UIUtils.GetRatingColor(rating);
			// This class only ever switches these two widgets on, never off.
			m_imgBlackSmall.gameObject.SetActive(true);
			m_imgMaterialIcon.gameObject.SetActive(true);
			if (addShowDetailAction) {
				SetButtonAction(() => {
					Dictionary<string, object> dictData = new Dictionary<string, object>();
					dictData["fighter"] = fighter;
					dictData["op"] = GameOpType.Op_ShowDetail_Only;
					SceneManager.Instance.PushScene("FighterInfo", null, dictData, true);
				});
			}
		} else if (typeIdValue == (int)DataMgr.Instance.TypeData["item"]) {
			// Plain items get sprites only, with no rating colour and no detail action.
			Item item = Item.MakeDummyItem(typeId);
			m_imgBg.sprite = UIUtils.GetItemBgSprite(item);
			m_imgIcon.sprite = UIUtils.GetItemIconSprite(item);
		} else if (typeIdValue == (int)DataMgr.Instance.TypeData["gift_package"]) {
			Item item = Item.MakeDummyItem(typeId);
			m_imgBg.sprite = UIUtils.GetItemBgSprite(item);
			m_imgIcon.sprite = UIUtils.GetItemIconSprite(item);
			if (addShowDetailAction) {
				SetButtonAction(() => {
					Dictionary<string, object> dictData = new Dictionary<string, object>();
					// The gift's content string from static data is passed to ItemPackScene along
					// with a localized title.
					dictData["content"] = (string)item.StaticData["content"];
					dictData["title"] = TextData.Instance["gift_information"];
					SceneManager.Instance.PushScene("ItemPackScene", null, dictData, true);
				});
			}
		} else if (typeIdValue == (int)DataMgr.Instance.TypeData["gold"]
			|| typeIdValue == (int)DataMgr.Instance.TypeData["gold_vip"]
			|| typeIdValue == (int)DataMgr.Instance.TypeData["money"]
			|| typeIdValue == (int)DataMgr.Instance.TypeData["pvp_point"]) {
			// Currencies have no dummy object, so their sprites are looked up directly from the
			// typeId.
			m_imgBg.sprite = UIUtils.GetItemBgSprite(typeId);
			m_imgIcon.sprite = UIUtils.GetItemIconSprite(typeId);
		} else if (typeIdValue == (int)DataMgr.Instance.TypeData["missile_fragment"]) {
			// A fragment is looked up in FragmentType by its full typeId to find the item it
			// completes. The cell shows that item's sprites and rating, plus the fragment's part
			// number.
			JsonData missileFragmentType = DataMgr.Instance.FragmentType;
			JsonData missileFragmentTypeData = missileFragmentType[typeId];
			string missileTypeId = (string)missileFragmentTypeData["id_missile"];
			Missile missile = Missile.MakeDummyMissile(missileTypeId);
			m_imgBg.sprite = UIUtils.GetMissileBgSprite(missile);
			m_imgIcon.sprite = UIUtils.GetMissileIconSprite(missile);
			m_txtItemName.color = UIUtils.GetRatingColor((int)missile.StaticData["rating"]);
			m_txtItemPart.text = TextData.Instance["fragment"] + (int)missileFragmentTypeData["part"];
			m_txtItemPart.gameObject.SetActive(true);
			if (addShowDetailAction) {
				SetButtonAction(() => {
					Dictionary<string, object> dictData = new Dictionary<string, object>();
					dictData["missile"] = missile;
					dictData["no_button"] = 1;
					SceneManager.Instance.PushScene("MissileInformationScene", null, dictData, true);
				});
			}
		} else if (typeIdValue == (int)DataMgr.Instance.TypeData["equipment_armor_fragment"]) {
			JsonData equipmentFragmentType = DataMgr.Instance.FragmentType;
			JsonData equipmentFragmentTypeData = equipmentFragmentType[typeId];
			// The equipment fragment also reads the id_missile field to find its target equipment.
			string equipmentTypeId = (string)equipmentFragmentTypeData["id_missile"];
			Equipment equipment = Equipment.MakeDummyEquipment(equipmentTypeId);
			m_imgBg.sprite = UIUtils.GetEquipmentBgSprite(equipment);
			m_imgIcon.sprite = UIUtils.GetEquipmentIconSprite(equipment);
			m_txtItemName.color = UIUtils.GetRatingColor((int)equipment.StaticData["rating"]);
			m_txtItemPart.text = TextData.Instance["fragment"] + (int)equipmentFragmentTypeData["part"];
			m_txtItemPart.gameObject.SetActive(true);
			if (addShowDetailAction) {
				SetButtonAction(() => {
					Dictionary<string, object> dictData = new Dictionary<string, object>();
					dictData["equipment"] = equipment;
					dictData["no_button"] = 1;
					SceneManager.Instance.PushScene("EquipmentInformationScene", null, dictData, true);
				});
			}
		}
		// Resizes both images to their newly assigned sprites, so the cell's art follows the
		// sprite size.
		m_imgBg.SetNativeSize();
		m_imgIcon.SetNativeSize();
	}

	/// <summary>
	/// The full typeId refresh runs first, so a taken bonus is disabled after any detail action
	/// that refresh turned on. The whole cell is then shown at half opacity.
	/// </summary>
	public void Refresh(ActSignInBonusData signInBonus, bool addShowDetailAction = false) {
		Refresh(signInBonus.bonusId, signInBonus.bonusNum, addShowDetailAction);
		if (signInBonus.hasGet) {
			DisableButton();
			m_canvsGroup.alpha = 0.5f;
		}
	}

	public void SetButtonAction(UnityAction action) {
		m_btnItem.enabled = true;
		// Scene.AddButtonAction attaches the callback. DisableButton only clears enabled and
		// leaves the attached action in place.
		Scene.AddButtonAction(m_btnItem, action);
	}

	public void DisableButton() {
		m_btnItem.enabled = false;
	}
}
