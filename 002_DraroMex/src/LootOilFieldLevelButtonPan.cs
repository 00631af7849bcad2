/*
 * Small level-selection button: Create instantiates the button prefab under a parent and caches
 * its image and label. RefreshData labels it from a one-based index and binds the click action,
 * and SetSelected switches between the selected and normal sprite and text colour. Create must be
 * called before either of the other two.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;
using Britero;

public class LootOilFieldLevelButtonPan {
	Button m_btnLootOilFieldLevel;
	Image m_imgLevelButton;
	Text m_txtLevelName;
	
	public LootOilFieldLevelButtonPan() {
	}
	
	public GameObject ObjectInstance {
		get; private set;
	}
	
	public GameObject Create(Scene scene, GameObject parent) {
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/LootOilField/loot_oil_level_button");
		m_btnLootOilFieldLevel = ObjectInstance.GetComponent<Button>();
		m_imgLevelButton = Scene.FindChildObject(ObjectInstance, "img_level_button").GetComponent<Image>();
		m_txtLevelName = Scene.FindChildObject(ObjectInstance, "txt_level_name").GetComponent<Text>();
		
		return ObjectInstance;
	}
	
	public void RefreshData(int index, UnityAction action = null) {
		JsonData chapterData = DataMgr.Instance.ChapterData;
		// The index is zero-based and shown one-based: index 0 is formatted with 1.
		m_txtLevelName.text = string.Format(TextData.Instance["oil_field_0"], (index + 1));
		
		Scene.AddButtonAction(m_btnLootOilFieldLevel, action);
	}
	
	public void SetSelected(bool isSelected) {
		if (isSelected) {
			// Selected buttons use the btn_level_2 sprite with black text; the other branch uses
			// btn_level_1 with white text.
			m_imgLevelButton.sprite = Resources.Load<Sprite>("img/ui/btn_level_2");
			m_btnLootOilFieldLevel.enabled = true;
			m_txtLevelName.color = Color.black;
		} else {
			m_imgLevelButton.sprite = Resources.Load<Sprite>("img/ui/btn_level_1");
			m_btnLootOilFieldLevel.enabled = true;
			m_txtLevelName.color = Color.white;
		}
	}
}
