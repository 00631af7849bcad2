/*
 * Panel for one field the player occupies: Create instantiates it and places a
 * LootOilFieldButtonPan at the position of its placeholder holder. RefreshData looks up the
 * field's static data by id, refreshes the embedded button with the given click action, shows the
 * remaining time, and hands the label, field info and time-up callback to the label's SetParam
 * receiver. Create must run before RefreshData or SetActive, since both use the objects it builds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using LitJson;
using Britero;
using Britero.Core;

public class LootOilFieldOccupiedPan {
	Text m_txtRemainingTime;
	GameObject m_holderOilFieldButton;
	private LootOilFieldButtonPan m_lootOilFieldButtonPan;
	
	public LootOilFieldOccupiedPan() {
	}
	
	public GameObject ObjectInstance {
		get; private set;
	}
	
	public GameObject Create(Scene scene, GameObject parent) {
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/LootOilField/loot_oil_field_occupied");
		m_txtRemainingTime = Scene.FindChildObject(ObjectInstance, "txt_remaining_time").GetComponent<Text>();
		m_holderOilFieldButton = Scene.FindChildObject(ObjectInstance, "holder_oil_field_button");
		m_lootOilFieldButtonPan = new LootOilFieldButtonPan();
		// The button panel is created under the holder's parent rather than the holder itself,
		// then moved to the holder's local position.
		GameObject buttonPanObject = m_lootOilFieldButtonPan.Create(scene, m_holderOilFieldButton.transform.parent.gameObject);
		buttonPanObject.transform.localPosition = m_holderOilFieldButton.transform.localPosition;
		
		return ObjectInstance;
	}
	
	public void RefreshData(OilFieldInfo oilFieldInfo, UnityAction action = null, UnityAction timeUpCallback = null) {
		// The field id must be a key in the static field table.
		JsonData oilFieldData = BattleDataMgr.Instance.OilFieldData[oilFieldInfo.Id];
		// Passes true here, unlike the information popup, which passes false with no action.
		m_lootOilFieldButtonPan.RefreshData(oilFieldData, true, action);
		TimeSpan diffTime = oilFieldInfo.EndTime - Watch.Instance.Now;
		// Only hours, minutes and seconds of the remaining time are formatted.
		m_txtRemainingTime.text = string.Format(TextData.Instance["oil_field_remain_time"], diffTime.Hours, diffTime.Minutes, diffTime.Seconds);
		m_txtRemainingTime.gameObject.SendMessage("SetParam", new object[]{m_txtRemainingTime
		                                                                   , oilFieldInfo
		                                                                   , timeUpCallback}, SendMessageOptions.DontRequireReceiver);
	}
	
	public void SetActive(bool isActive) {
		ObjectInstance.SetActive(isActive);
	}
}
