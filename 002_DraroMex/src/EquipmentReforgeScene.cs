/*
 * Reforges one piece of equipment with three materials, Al, Mg and Ti, unlocked in that order.
 * UpdateReforgeState works out from the equipment's current percentages which stage is reached,
 * and UpdateButtonState shows the buttons up to it. RefreshData shows each material's name, owned
 * count, cost and percentage. OnReforge checks the owned count against the cost from the rating
 * table, asks for confirmation when an earlier material is reforged after a later one has
 * progress, and sends the request. The response updates player data; then the scene either reloads
 * m_equipment and redraws through UpdateData, or pops itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;

public class EquipmentReforgeScene : Britero.Scene
{
	private Text m_txtAlItem;
	private Text m_txtAlValue;
	private Text m_txtAlMaterial;
	private Text m_txtAlPercent;
	private Slider m_sliderAlReforge;
	private Button m_btnAlReforge;

	private Text m_txtMgItem;
	private Text m_txtMgValue;
	private Text m_txtMgMaterial;
	private Text m_txtMgPercent;
	private Slider m_sliderMgReforge;
	private Button m_btnMgReforge;

	private Text m_txtTiItem;
	private Text m_txtTiValue;
	private Text m_txtTiMaterial;
	private Text m_txtTiPercent;
	private Slider m_sliderTiReforge;
	private Button m_btnTiReforge;
	
	private EquipmentInformationPan m_equipmentInformationPan;
	private Equipment m_equipment;
	/// <summary>
	/// Highest stage currently open. The enum order Al, Mg, Ti is compared with &gt;= and sent to
	/// the server as an int (0, 1, 2), so it must not be reordered.
	/// </summary>
	private ReforgeState m_reforgeState;
	
	private enum ReforgeState
	{
		Al,
		Mg,
		Ti,
	}
	
	public EquipmentReforgeScene()
	{
		CacheGroupName = "equipment";
	}
	
	public override GameObject Create ()
	{
		CreateFromPrefab (Game.Instance.CanvasObject, "UI/Equipment/equipment_reforge");
		
		m_txtAlItem = FindChildObject ("txt_al_item").GetComponent<Text> ();
		m_txtAlValue = FindChildObject ("txt_al_value").GetComponent<Text> ();
		m_txtAlMaterial = FindChildObject ("txt_al_material").GetComponent<Text> ();
		m_txtAlPercent = FindChildObject ("txt_al_percent").GetComponent<Text> ();
		m_sliderAlReforge = FindChildObject ("slider_al_reforge").GetComponent<Slider> ();
		m_btnAlReforge = FindChildObject ("btn_al_reforge").GetComponent<Button> ();
		
		m_txtMgItem = FindChildObject ("txt_mg_item").GetComponent<Text> ();
		m_txtMgValue = FindChildObject ("txt_mg_value").GetComponent<Text> ();
		m_txtMgMaterial = FindChildObject ("txt_mg_material").GetComponent<Text> ();
		m_txtMgPercent = FindChildObject ("txt_mg_percent").GetComponent<Text> ();
		m_sliderMgReforge = FindChildObject ("slider_mg_reforge").GetComponent<Slider> ();
		m_btnMgReforge = FindChildObject ("btn_mg_reforge").GetComponent<Button> ();
		
		m_txtTiItem = FindChildObject ("txt_ti_item").GetComponent<Text> ();
		m_txtTiValue = FindChildObject ("txt_ti_value").GetComponent<Text> ();
		m_txtTiMaterial = FindChildObject ("txt_ti_material").GetComponent<Text> ();
		m_txtTiPercent = FindChildObject ("txt_ti_percent").GetComponent<Text> ();
		m_sliderTiReforge = FindChildObject ("slider_ti_reforge").GetComponent<Slider> ();
		m_btnTiReforge = FindChildObject ("btn_ti_reforge").GetComponent<Button> ();

		AddButtonAction ("btn_back", delegate {
			Britero.SceneManager.Instance.GoBack();
		}, true);

		AddButtonAction ("btn_help", delegate {
			UIUtils.ShowHelp("help_reforge_equipment");
		}, true);
		
		// Places the information panel at the holder object's position, rotation and scale.
		m_equipmentInformationPan = new EquipmentInformationPan ();
		GameObject equipmentInformation = m_equipmentInformationPan.Create (this);
		GameObject holder = FindChildObject ("holder_equipment_information");
		equipmentInformation.transform.position = holder.transform.position;
		equipmentInformation.transform.rotation = holder.transform.rotation;
		equipmentInformation.transform.localScale = holder.transform.localScale;
		
		return RootObject;
	}
	
	public override void Enter (string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);

		Britero.SceneManager.Instance.AddSharedScene ("TopBlackBg");
		Britero.SceneManager.Instance.AddSharedScene ("LoginBg");
		Britero.SceneManager.Instance.AddSharedScene ("TopInfoBar");

		// Without an "equipment" entry, the previously shown equipment is kept; UpdateData needs
		// m_equipment to be set.
		if (data != null && data.ContainsKey ("equipment")) {
			m_equipment = (Equipment) data ["equipment"];
		}
		UpdateData ();
	}
	
	public override void Exit ()
	{
		m_anim.SetTrigger("out");
	}
	
	/// <summary>
	/// Redraws when the scene returns to the top and the caller asks for a refresh.
	/// </summary>
	public override void OnBecomeTop (bool needRefresh)
	{
		if (needRefresh) {
			UpdateData();
		}
	}
	
	private void RefreshData()
	{
		int rating = (int) m_equipment.StaticData ["rating"];
		int type = (int) m_equipment.StaticData ["type"];
		
		PlayerItems playerItems = GameData.Instance.CurrentPlayerData.mPlayerItems;
		// If the player owns none of this material, a dummy of the same type id lets its name and
		// count still render.
		Item alItem = playerItems.GetItemByTypeId ("210031");
		if (alItem == null) {
			alItem = Item.MakeDummyItem("210031");
		}
		// The cost comes from EquipmentRatingData row rating - 2, whose field is a comma list
		// indexed by equipment type. Rating 3 and type 1 take the second entry of row 1.
		int alNeedCount = int.Parse(((string)DataMgr.Instance.EquipmentRatingData[rating - 2]["reforge_al_needed"]).Split(',')[type]);
		int alPercent = m_equipment.AlIncreasePercent;
		m_txtAlItem.text = alItem.GetName ();
		m_txtAlValue.text = alItem.Count.ToString ();
		m_txtAlMaterial.text = string.Format (TextData.Instance ["reforge_cost"], alNeedCount);
		m_txtAlPercent.text = alPercent + "%";
		var paramString = ((string)alItem.StaticData["param"]).Split(',');
		// Slider fill is the percent divided by the number after the colon in the last comma piece
		// of the item's param. With a last piece "k:20" and 10 percent, the value is 0.5; the
		// float cast stops the division truncating to 0.
		m_sliderAlReforge.value = (float)alPercent / int.Parse(paramString[paramString.Length - 1].Split(':')[1]);
		AddButtonAction (m_btnAlReforge, delegate {
			OnReforge(ReforgeState.Al);
		}, true);
		
		Item mgItem = playerItems.GetItemByTypeId ("210030");
		if (mgItem == null) {
			mgItem = Item.MakeDummyItem("210030");
		}
		int mgNeedCount = int.Parse(((string)DataMgr.Instance.EquipmentRatingData[rating - 2]["reforge_mg_needed"]).Split(',')[type]);
		int mgPercent = m_equipment.MgIncreasePercent;
		m_txtMgItem.text = mgItem.GetName ();
		m_txtMgValue.text = mgItem.Count.ToString ();
		m_txtMgMaterial.text = string.Format (TextData.Instance ["reforge_cost"], mgNeedCount);
		m_txtMgPercent.text = mgPercent + "%";
        paramString = ((string)mgItem.StaticData["param"]).Split(',');
        m_sliderMgReforge.value = (float)mgPercent / int.Parse(paramString[paramString.Length - 1].Split(':')[1]);
		AddButtonAction (m_btnMgReforge, delegate {
			OnReforge(ReforgeState.Mg);
		}, true);
		
		Item tiItem = playerItems.GetItemByTypeId ("210029");
		if (tiItem == null) {
			tiItem = Item.MakeDummyItem("210029");
		}
		int tiNeedCount = int.Parse(((string)DataMgr.Instance.EquipmentRatingData[rating - 2]["reforge_ti_needed"]).Split(',')[type]);
		int tiPercent = m_equipment.TiIncreasePercent;
		m_txtTiItem.text = tiItem.GetName ();
		m_txtTiValue.text = tiItem.Count.ToString ();
		m_txtTiMaterial.text = string.Format (TextData.Instance ["reforge_cost"], tiNeedCount);
		m_txtTiPercent.text = tiPercent + "%";
        paramString = ((string)tiItem.StaticData["param"]).Split(',');
        m_sliderTiReforge.value = (float)tiPercent / int.Parse(paramString[paramString.Length - 1].Split(':')[1]);
		AddButtonAction (m_btnTiReforge, delegate {
			OnReforge(ReforgeState.Ti);
		}, true);
	}
	
	/// <summary>
	/// The stage follows existing progress: any Mg percent opens Ti, otherwise any Al percent opens
	/// Mg, otherwise only Al is open. Example: Al 5 and Mg 0 give stage Mg.
	/// </summary>
	private void UpdateReforgeState()
	{
		m_reforgeState = m_equipment.MgIncreasePercent > 0 ? ReforgeState.Ti : m_equipment.AlIncreasePercent > 0 ? ReforgeState.Mg : ReforgeState.Al;
	}
	
	/// <summary>
	/// Al is always shown, Mg from stage Mg up, and Ti only at stage Ti.
	/// </summary>
	private void UpdateButtonState()
	{
		m_btnAlReforge.gameObject.SetActive (true);
		m_btnMgReforge.gameObject.SetActive (m_reforgeState >= ReforgeState.Mg);
		m_btnTiReforge.gameObject.SetActive (m_reforgeState == ReforgeState.Ti);
	}
	
	/// <summary>
	/// Stage and buttons are updated first; then both panels redraw from m_equipment.
	/// </summary>
	private void UpdateData()
	{
		UpdateReforgeState ();
		UpdateButtonState ();
		
		m_equipmentInformationPan.RefreshData (m_equipment);
		
		RefreshData ();
	}

	/// <summary>
	/// Reads the owned count (0 if the item is missing) and the same cost cell that RefreshData
	/// shows. If the count is short, it shows the matching not-enough prompt instead of sending.
	/// </summary>
	private void OnReforge(ReforgeState reforgeState)
	{
		int rating = (int) m_equipment.StaticData ["rating"];
		int type = (int) m_equipment.StaticData ["type"];
		PlayerItems playerItems = GameData.Instance.CurrentPlayerData.mPlayerItems;
		int needCount = 0;
		int count = 0;
		string errMsg = string.Empty;
		switch (reforgeState) {
		case ReforgeState.Al:
			Item alItem = playerItems.GetItemByTypeId ("210031");
			count = alItem == null ? 0 : alItem.Count;
			needCount = int.Parse(((string)DataMgr.Instance.EquipmentRatingData[rating - 2]["reforge_al_needed"]).Split(',')[type]);
			errMsg = "not_enough_al";
			break;
		case ReforgeState.Mg:
			Item mgItem = playerItems.GetItemByTypeId ("210030");
			count = mgItem == null ? 0 : mgItem.Count;
			needCount = int.Parse(((string)DataMgr.Instance.EquipmentRatingData[rating - 2]["reforge_mg_needed"]).Split(',')[type]);
			errMsg = "not_enough_mg";
			break;
		case ReforgeState.Ti:
			Item tiItem = playerItems.GetItemByTypeId ("210029");
			count = tiItem == null ? 0 : tiItem.Count;
			needCount = int.Parse(((string)DataMgr.Instance.EquipmentRatingData[rating - 2]["reforge_ti_needed"]).Split(',')[type]);
			errMsg = "not_enough_ti";
			break;
		}
		if (count < needCount) {
			var go = InstantiatePrefab (RootObject, "UI/Common/prompt", true);
			go.SendMessage ("init", TextData.Instance [errMsg]);
			return;
		}
		// Reforging Al while Mg has progress, or Mg while Ti has, first asks for confirmation.
		// After that request's response, the scene applies the data and pops itself instead of
		// redrawing.
		if (((reforgeState == ReforgeState.Al && m_equipment.MgIncreasePercent > 0) || (reforgeState == ReforgeState.Mg && m_equipment.TiIncreasePercent > 0))) {
			UIUtils.ShowMessageBoxTwoButton(TextData.Instance["reforge_warning"], delegate {
				HttpClient.ReforgeEquipment (m_equipment.Id, (int)reforgeState, delegate(JsonData jsonData) {
					GameData.Instance.CurrentPlayerData.UpdateAll (jsonData);
					Britero.SceneManager.Instance.PopScene (true);
				});
			}, true);
		} else {
			// A plain reforge plays the effect and sound and applies the response. It then looks
			// the equipment up again by id, so m_equipment is the object held in the player's
			// equipment collection before redrawing.
			HttpClient.ReforgeEquipment (m_equipment.Id, (int)reforgeState, delegate(JsonData data) {
				UIUtils.AddUIEffect(this, m_equipmentInformationPan.ObjectInstance, "eff_equipment_reforge", 0, 160, 2);
				AudioManager.Instance.PlaySoundEffect("ui/equip_reforge");
				GameData.Instance.CurrentPlayerData.UpdateAll (data);
				PlayerEquipments playerEquipments = GameData.Instance.CurrentPlayerData.mPlayerEquipments;
				m_equipment = playerEquipments.GetEquipmentByObjectId (m_equipment.Id);
				UpdateData ();
			});
		}
	}
}
