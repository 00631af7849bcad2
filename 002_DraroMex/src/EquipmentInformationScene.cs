/*
 * Shows a popup with the details of one equipment item and the actions a player can take on it.
 * Create builds the popup prefab, creates an EquipmentInformationPan inside it and places that
 * panel over a holder object. Enter then reads the equipment from its data dictionary, fills the
 * panel through RefreshData, and wires, shows and positions the action buttons. Create must run
 * before Enter, because Enter uses the panel and button fields that Create assigns. The button
 * callbacks pop this popup and change to other scenes, passing the equipment or slot values along
 * in new dictionaries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using Britero;
using UnityEngine.UI;

/// <summary>
/// Displays an equipment's name, icons, stats, stars and description. Call Create once before
/// RefreshData, since RefreshData uses the components Create caches and the heights Create
/// measures.
/// </summary>
public class EquipmentInformationPan  {
	private Image m_imgBg;
	private Text m_txtEquipmentName;
	private Image m_imgFlag;
	private Image m_imgEquipment;
	private GameObject m_panFighterName;
	private Text m_txtFighterName;
	
	private ScrollRect m_scrollEquipmentInformation;
	private Text m_txtAttrName;
	private Text m_txtAttrValue;
	private Text m_txtLevel;
	private Text m_txtTrait;
	
	private Text m_txtAlPercent;
	private Text m_txtMgPercent;
	private Text m_txtTiPercent;
	private Text m_txtEquipmentInfo;
	
	private GameObject m_panDownIcon;
	private List<Image> m_imgStarList;
	
	/// <summary>
	/// Height of the scroll content as the prefab lays it out, measured once in Create. It is the
	/// baseline that RefreshData adjusts.
	/// </summary>
	private float m_scrollEquipmentInformationHieght;
	/// <summary>
	/// Preferred height of the description text before any text is assigned, so RefreshData can
	/// tell how much a new description grows or shrinks.
	/// </summary>
	private float m_txtEquipmentInfoHeight;
	
	
	public GameObject ObjectInstance { get; set; }
	
	/// <summary>
	/// Every child is looked up by name under the new instance, so renaming one in the prefab makes
	/// the matching GetComponent call fail.
	/// </summary>
	public GameObject Create(Britero.Scene scene)
	{
		ObjectInstance = scene.InstantiatePrefab(scene.RootObject, "UI/Equipment/equipment_information_pan", true);
		
		m_imgBg = Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
		m_txtEquipmentName = Scene.FindChildObject(ObjectInstance, "txt_equipment_name").GetComponent<Text>();
		m_imgFlag = Scene.FindChildObject(ObjectInstance, "img_flag").GetComponent<Image>();
		m_imgEquipment = Scene.FindChildObject(ObjectInstance, "img_equipment").GetComponent<Image>();
		m_panFighterName = Scene.FindChildObject(ObjectInstance, "pan_fighter_name");
		m_txtFighterName = Scene.FindChildObject(ObjectInstance, "txt_fighter_name").GetComponent<Text>();
		
		m_scrollEquipmentInformation = Scene.FindChildObject(ObjectInstance, "scroll_equipment_information").GetComponent<ScrollRect>();
		m_txtAttrName = Scene.FindChildObject(ObjectInstance, "txt_attr_name").GetComponent<Text>();
		m_txtAttrValue = Scene.FindChildObject(ObjectInstance, "txt_attr_value").GetComponent<Text>();
		m_txtLevel = Scene.FindChildObject(ObjectInstance, "txt_level").GetComponent<Text>();
		m_txtTrait = Scene.FindChildObject(ObjectInstance, "txt_trait").GetComponent<Text>();
		
		m_txtAlPercent = Scene.FindChildObject(ObjectInstance, "txt_al_percent").GetComponent<Text>();
		m_txtMgPercent = Scene.FindChildObject(ObjectInstance, "txt_mg_percent").GetComponent<Text>();
		m_txtTiPercent = Scene.FindChildObject(ObjectInstance, "txt_ti_percent").GetComponent<Text>();
		m_txtEquipmentInfo = Scene.FindChildObject(ObjectInstance, "txt_equipment_info").GetComponent<Text>();
		
		
		m_panDownIcon = Scene.FindChildObject(ObjectInstance, "pan_down_icon");
		// Existing runtime listeners are removed first, so this is the only handler that toggles
		// the down icon.
		m_scrollEquipmentInformation.onValueChanged.RemoveAllListeners();
		m_scrollEquipmentInformation.onValueChanged.AddListener( (Vector2 data) => {
			// The normalized y value is 1 at the top and 0 at the bottom. The down icon stays
			// visible while more content lies below and hides once the view reaches the bottom.
			m_panDownIcon.SetActive(data.y>0);
		});
		
		
		// The six star images, kept in display order. RefreshData enables the first `rating` of
		// them.
		m_imgStarList = new List<Image>();
		m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star1").GetComponent<Image>());
		m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star2").GetComponent<Image>());
		m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star3").GetComponent<Image>());
		m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star4").GetComponent<Image>());
		m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star5").GetComponent<Image>());
		m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star6").GetComponent<Image>());
		
		// Both heights are read before any text is set, so they describe the untouched prefab
		// layout.
		m_scrollEquipmentInformationHieght = m_scrollEquipmentInformation.content.rect.height;
		m_txtEquipmentInfoHeight = m_txtEquipmentInfo.preferredHeight;
		
		return ObjectInstance;
	}
	
	/// <summary>
	/// Unboxes each static data field as Int64 before narrowing it to int, so these fields must be
	/// stored as Int64 or the cast throws.
	/// </summary>
	public void RefreshData(Equipment equipment)
	{
		int rating = (int)((Int64)equipment.StaticData["rating"]);
		int equipmentType = (int)((Int64)equipment.StaticData["type"]);
		int country = (int)((Int64)equipment.StaticData["country"]);
		int traitCount = (int)((Int64)equipment.StaticData["quality"]);
		
		m_imgBg.sprite = UIUtils.GetTitleSpriteByRating(rating);
		m_imgBg.SetNativeSize();
		//color
		m_txtEquipmentName.color = UIUtils.GetRatingColor(rating);
		m_txtEquipmentName.text = equipment.GetName();
		m_imgEquipment.sprite = UIUtils.GetEquipmentIconSprite(equipment);
		m_imgEquipment.SetNativeSize();
		
		// A country of -1 means no flag, and the flag image is hidden.
		if(country == -1)
		{
			m_imgFlag.gameObject.SetActive(false);
		}
		else
		{
			m_imgFlag.gameObject.SetActive(true);
			m_imgFlag.sprite = UIUtils.GetFlagSprite(country);
		}
		
		// An empty LineupSlotId means the item is not equipped. Otherwise the slot is resolved to
		// its fighter, whose name is shown.
		m_panFighterName.SetActive(equipment.LineupSlotId != string.Empty);
		if(equipment.LineupSlotId != string.Empty)
		{
			LineupSlot lineupSlot = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.GetLineupSlotByObjectId(equipment.LineupSlotId);
			Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(lineupSlot.FighterId);
			m_txtFighterName.text = fighter.GetName();
		}
		
		// The label key is built from the equipment type. For example, type 2 reads
		// "equipment_main_attr_full_2".
		m_txtAttrName.text = TextData.Instance["equipment_main_attr_full_" + equipmentType];
		m_txtAttrValue.text = "+" + equipment.BufValue;
		m_txtLevel.text = equipment.Level.ToString();
		m_txtTrait.text = traitCount.ToString();
		
		m_txtAlPercent.text = equipment.AlIncreasePercent + "%";
		m_txtMgPercent.text = equipment.MgIncreasePercent + "%";
		m_txtTiPercent.text = equipment.TiIncreasePercent + "%";
		m_txtEquipmentInfo.text = equipment.GetDescription();
		
		// With rating 3, stars 0 to 2 are enabled and stars 3 to 5 are disabled. Any rating of 6
		// or more shows all six.
		for (int i = 0; i < m_imgStarList.Count; i++) 
		{
			m_imgStarList[i].enabled = i < rating;
		}
		
		
		// Resizes the content by the change in the description's height. For example, a baseline
		// of 400 with a prefab text height of 60 and a new text height of 150 gives 400 + 150 − 60
		// = 490. The view then jumps back to the top.
		m_scrollEquipmentInformation.content.sizeDelta = new Vector2(m_scrollEquipmentInformation.content.sizeDelta.x, m_scrollEquipmentInformationHieght + m_txtEquipmentInfo.preferredHeight - m_txtEquipmentInfoHeight );
		m_scrollEquipmentInformation.verticalNormalizedPosition = 1;
	}
}

/// <summary>
/// Popup scene that shows one equipment and, depending on the Enter data, offers replace, enhance,
/// reforge or how-to-get actions.
/// </summary>
public class EquipmentInformationScene : Scene {

	private Button m_btnReplace;
	private Button m_btnEnhance;
	
	private Button m_btnReforge;			
	
	private Button m_btnHowToGet;
	private Button m_btnHowToGetGrey;
		
	private EquipmentInformationPan m_equipmentInformationPan;
	
	/// <summary>
	/// If a later Enter's data has no "equipment" key, this keeps the equipment from the previous
	/// entry.
	/// </summary>
	private Equipment m_equipment;
	
	public EquipmentInformationScene()
		:base()
	{
		CacheGroupName = "equipment";
	}
	
	/// <summary>
	/// Builds the popup on the popup canvas. The back button just pops this scene.
	/// </summary>
	public override GameObject Create()
	{	
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Equipment/equipment_information");
		
		AddButtonAction("btn_back", () => {
			SceneManager.Instance.PopScene(false);	
		}, true);
		
		m_btnReplace = FindChildObject("btn_replace").GetComponent<Button>();
		m_btnEnhance = FindChildObject("btn_enhance").GetComponent<Button>();
		m_btnReforge = FindChildObject("btn_reforge").GetComponent<Button>();
		
		m_btnHowToGet = FindChildObject("btn_how_to_get").GetComponent<Button>();
		m_btnHowToGetGrey = FindChildObject("btn_how_to_get2").GetComponent<Button>();
		
		m_equipmentInformationPan = new EquipmentInformationPan();
		GameObject objpan = m_equipmentInformationPan.Create(this);
		GameObject holder = FindChildObject("holder_equipment_information");
		
		// Copies the holder's position, rotation and scale onto the panel, so the prefab's holder
		// decides where the panel appears.
		objpan.transform.position = holder.transform.position;
		objpan.transform.rotation = holder.transform.rotation;
		objpan.transform.localScale = holder.transform.localScale;
		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		
		// Without an "equipment" entry, the previously stored equipment is shown again.
		if(data != null && data.ContainsKey("equipment"))
		{
			m_equipment = (Equipment)data["equipment"];
		}
		
		m_equipmentInformationPan.RefreshData(m_equipment);
		
		// Enhance and Reforge are shown only when IsUseMyPlayerData returns true.
		m_btnEnhance.gameObject.SetActive(GameData.Instance.IsUseMyPlayerData());
		
		// Closes this popup, then opens the enhance scene with a new dictionary that holds only
		// the equipment.
		AddButtonAction(m_btnEnhance, () => {
			SceneManager.Instance.PopScene(false);
			
			Dictionary<string, object> slotAndIndex = new Dictionary<string, object>();
			slotAndIndex["equipment"] = m_equipment;
			SceneManager.Instance.ChangeToScene("EquipmentEnhanceScene", null, slotAndIndex);
		}, true);
		
		m_btnReforge.gameObject.SetActive(GameData.Instance.IsUseMyPlayerData());
		
		// Reforge first checks the unlock level. Items rated below 4 get a prompt instead.
		// Otherwise the popup closes and the whole Enter data dictionary is forwarded.
		AddButtonAction(m_btnReforge, () => {
			if(!UIUtils.CheckLevelUnlocked(this, DataMgr.LevelUnlockType.Reforge))
			{
				return;
			}
			
			if(((int)((Int64)m_equipment.StaticData["rating"]) < 4))
			{
				GameObject prompt = this.InstantiatePrefab(this.RootObject, "UI/Common/prompt", true);
				prompt.SendMessage("init",TextData.Instance["can_not_reforge_equipment_rating_low_than_four"]);	
				return;
			}
			
			SceneManager.Instance.PopScene(false);
			
			SceneManager.Instance.ChangeToScene("EquipmentReforgeScene", null, data);
		}, true);
		
		// Replace is offered only when the caller supplies both a lineup slot and a slot index,
		// and both are forwarded to the select scene.
		if(data.ContainsKey("lineupSlot") && data.ContainsKey("slotIndex"))
		{
			AddButtonAction(m_btnReplace, () => {
				SceneManager.Instance.PopScene(false);
				
				Dictionary<string, object> slotAndIndex = new Dictionary<string, object>();
				slotAndIndex["lineupSlot"] = data["lineupSlot"];
				slotAndIndex["slotIndex"] = data["slotIndex"];
				SceneManager.Instance.ChangeToScene("LineupEquipmentSelectScene", null, slotAndIndex);
			}, true);
			
			m_btnReplace.gameObject.SetActive(GameData.Instance.IsUseMyPlayerData());
			
			// Three-button layout. The spacing is the gap from Replace to Enhance, and the buttons
			// are placed at −spacing, 0 and +spacing. For example, Replace at −300 and Enhance at
			// −100 give spacing 200, so the buttons land at −200, 0 and 200. Once Enhance sits at
			// 0, later entries skip this step.
			float positionX1 = m_btnReplace.transform.localPosition.x;
			float positionX2 = m_btnEnhance.transform.localPosition.x;
			
			float width = positionX2 - positionX1;
			if(positionX2 != 0)
			{
				m_btnReplace.transform.localPosition = new Vector3(-width, m_btnReplace.transform.localPosition.y, m_btnReplace.transform.localPosition.z);
				m_btnEnhance.transform.localPosition = new Vector3(0, m_btnEnhance.transform.localPosition.y, m_btnEnhance.transform.localPosition.z);
				m_btnReforge.transform.localPosition = new Vector3(width, m_btnReforge.transform.localPosition.y, m_btnReforge.transform.localPosition.z);	
			}
		}
		else
		{
			m_btnReplace.gameObject.SetActive(false);
			
			// Two-button layout. This runs only if Enhance is centred at 0, and it shifts every
			// button left by half the gap. For example, Replace at −200 gives a half-gap of 100,
			// so Enhance and Reforge move to −100 and 100.
			float positionX1 = m_btnReplace.transform.localPosition.x;
			float positionX2 = m_btnEnhance.transform.localPosition.x;
			
			float width = (positionX2 - positionX1)/2;
			if(positionX2 == 0)
			{
				m_btnReplace.transform.localPosition = new Vector3(positionX1 - width, m_btnReplace.transform.localPosition.y, m_btnReplace.transform.localPosition.z);
				m_btnEnhance.transform.localPosition = new Vector3(positionX2 - width, m_btnEnhance.transform.localPosition.y, m_btnEnhance.transform.localPosition.z);	
				m_btnReforge.transform.localPosition = new Vector3(m_btnReforge.transform.localPosition.x - width, m_btnReforge.transform.localPosition.y, m_btnReforge.transform.localPosition.z);	
			}
		}
		
		// Looks up the drop list by the equipment's static id and pushes the gallery scene on top
		// of this popup instead of closing it.
		Scene.AddButtonAction(m_btnHowToGet, () => {
			Dictionary<string, object> slotAndIndex = new Dictionary<string, object>();
			slotAndIndex["dropList"] = UIUtils.GetDropList((string)m_equipment.StaticData["id"]);
			SceneManager.Instance.PushScene("GalleryHowToGetScene", null, slotAndIndex , true, true);
		}, true);
		
		// The grey variant only shows a prompt saying the item cannot drop in a level.
		Scene.AddButtonAction(m_btnHowToGetGrey, () => {
			UIUtils.ShowPrompt(this, "can_not_drop_this_in_level");
		}, true);
		
		// These visibility rules run last, so they override the earlier SetActive calls.
		// "no_button" hides every button. "showHowToGet" hides the action buttons and picks the
		// active or grey how-to-get button by whether the drop list is null. With neither key,
		// both how-to-get buttons are hidden.
		if(data.ContainsKey("no_button"))
		{
			m_btnReplace.gameObject.SetActive(false);
			m_btnEnhance.gameObject.SetActive(false);
			m_btnReforge.gameObject.SetActive(false);
			m_btnHowToGet.gameObject.SetActive(false);
			m_btnHowToGetGrey.gameObject.SetActive(false);
		}
		else if(data.ContainsKey("showHowToGet"))
		{
			m_btnReplace.gameObject.SetActive(false);
			m_btnEnhance.gameObject.SetActive(false);
			m_btnReforge.gameObject.SetActive(false);
			
			List<string> dropList = UIUtils.GetDropList((string)m_equipment.StaticData["id"]);
			if(dropList != null)
			{
				m_btnHowToGet.gameObject.SetActive(true);
				m_btnHowToGetGrey.gameObject.SetActive(false);
			}
			else
			{
				m_btnHowToGet.gameObject.SetActive(false);
				m_btnHowToGetGrey.gameObject.SetActive(true);
				
			}
		}
		else
		{
			m_btnHowToGet.gameObject.SetActive(false);
			m_btnHowToGetGrey.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Leaving only fires the "out" trigger on the scene's animator.
	/// </summary>
	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}
	
	/// <summary>
	/// The root is hidden only when the caller asks for it. Otherwise the popup stays visible
	/// underneath the new top scene.
	/// </summary>
	public override void OnLostTop(bool isHide)
	{
		if(isHide)
		{
			RootObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// The root is shown again whenever the popup returns to the top. Its contents are not
	/// refreshed, whatever needRefresh says.
	/// </summary>
	public override void OnBecomeTop(bool needRefresh)
	{
		RootObject.SetActive(true);
	}
}
