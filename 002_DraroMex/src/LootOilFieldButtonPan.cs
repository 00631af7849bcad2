/*
 * Wraps one oil field button instantiated under a parent object of a scene. Create must run first,
 * because it caches the child widgets the other methods write to and sets ObjectInstance.
 * RefreshData fills the button from report JSON and the player's stored oil field info,
 * RefreshDataByType shows a generic label for a field type alone, and SetSelected swaps its
 * colours.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Britero;
using Britero.Core;
using LitJson;

public class LootOilFieldButtonPan
{
	// cache UI property
	private Button m_btnCell;
	private Image m_imgOilFieldIcon;
	private Image m_imgOilFieldBg;
	private Image m_imgPlayerNameBg;
	private Text m_txtPlayerLevel;
	private Text m_txtPlayerName;
	private Text m_txtOilFieldName;

	// create gameobject and generate all property info
	public GameObject Create(Scene scene, GameObject parent)
	{
		// instantiate ui
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/LootOilField/loot_oil_field_button");
		
		// cache UI property
		m_btnCell = ObjectInstance.GetComponent<Button>();
		m_imgOilFieldIcon = Scene.FindChildObject(ObjectInstance, "img_oil_field_icon").GetComponent<Image>();
		m_imgOilFieldBg = Scene.FindChildObject(ObjectInstance, "img_oil_field_bg").GetComponent<Image>();
		m_imgPlayerNameBg = Scene.FindChildObject(ObjectInstance, "img_player_name_bg").GetComponent<Image>();
		m_txtPlayerLevel = Scene.FindChildObject(ObjectInstance, "txt_player_level").GetComponent<Text>();
		m_txtPlayerName = Scene.FindChildObject(ObjectInstance, "txt_player_name").GetComponent<Text>();
		m_txtOilFieldName = Scene.FindChildObject(ObjectInstance, "txt_oil_field_name").GetComponent<Text>();

		return ObjectInstance;
	}

	/// <summary>
	/// Reads "id", "type" and "number" from jsonData and looks up the player's oil field info by
	/// that id; type picks both the icon and the name text key, and number is formatted into the
	/// name.
	/// </summary>
	public void RefreshData(JsonData jsonData, bool forceShowOilFieldName, UnityAction action = null)
	{
		string typeKey = (string)jsonData["id"];
		int type = (int)jsonData["type"];
		int number = (int)jsonData["number"];

		OilFieldInfos oilFieldInfos = GameData.Instance.CurrentPlayerData.mOilFieldInfos;
		OilFieldInfo oilFieldInfo = oilFieldInfos.GetOilFieldInfoByTypeKey(typeKey);

		// The field name replaces the holder's level and nickname when the holder id is "-1", when
		// forceShowOilFieldName is set, or when the field's end time is at or before the current
		// time.
		if(oilFieldInfo.PlayerId == "-1" || forceShowOilFieldName || oilFieldInfo.EndTime <= Watch.Instance.Now)
		{
			m_txtOilFieldName.gameObject.SetActive(true);
			m_imgPlayerNameBg.gameObject.SetActive(false);
			m_txtOilFieldName.text = string.Format(TextData.Instance["oil_filed_name" + type], number);
		}
		else
		{
			m_txtOilFieldName.gameObject.SetActive(false);
			m_imgPlayerNameBg.gameObject.SetActive(true);
			m_txtPlayerLevel.text = TextData.Instance["level_sign"] + oilFieldInfo.Level;
			m_txtPlayerName.text = oilFieldInfo.NickName;
		}
		
		m_imgOilFieldIcon.sprite = UIUtils.GetOilFieldIconSprite(type);

		// add button action
		if(action != null)
		{
			// With a null action no click handler is added here.
			Scene.AddButtonAction(m_btnCell, action);
		}
	}

	/// <summary>
	/// Same name and icon layout as RefreshData, but driven by the type only, with a text key that
	/// takes no number and no lookup of the player's oil field info.
	/// </summary>
	public void RefreshDataByType(int type, UnityAction action = null)
	{
		m_txtOilFieldName.gameObject.SetActive(true);
		m_imgPlayerNameBg.gameObject.SetActive(false);
		m_txtOilFieldName.text = TextData.Instance["oil_filed_name_no_num" + type];
		m_imgOilFieldIcon.sprite = UIUtils.GetOilFieldIconSprite(type);

		// add button action
		if(action != null)
		{
			Scene.AddButtonAction(m_btnCell, action);
		}
	}

	/// <summary>
	/// Selected gives a white background with black text; unselected gives a black background with
	/// white text.
	/// </summary>
	public void SetSelected(bool isSeleted)
	{
		if(isSeleted)
		{
			m_imgOilFieldBg.color = Color.white;
			m_txtOilFieldName.color = Color.black;
			m_txtPlayerLevel.color = Color.black;
			m_txtPlayerName.color = Color.black;
		}
		else
		{
			m_imgOilFieldBg.color = Color.black;
			m_txtOilFieldName.color = Color.white;
			m_txtPlayerLevel.color = Color.white;
			m_txtPlayerName.color = Color.white;
		}
	}

	/// <summary>
	/// Root of the instantiated button, set only by Create.
	/// </summary>
	public GameObject ObjectInstance {get; private set;}
}
