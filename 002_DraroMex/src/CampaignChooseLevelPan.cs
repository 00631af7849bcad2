/*
 * Builds the campaign level-selection panel for one chapter. Create instantiates the prefab, looks
 * up its child widgets and records the starting heights of the level list and the award list, so
 * it must run before any other call. RefreshData rebuilds a column of level buttons from the
 * chapter's level JSON, adds an energy-reward button at the end, and picks which entry is
 * selected. It then sizes and scrolls the list and fills the detail pane through
 * RefreshLevelInformationPan. The click delegates share selection state through
 * m_currentCampaignLevelButtonPan and m_currentLevelIndex, and each selection change is reported
 * to the registered ButtonCallBack, with a level id or null for the energy button.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;
using UnityEngine.Events;

public class CampaignChooseLevelPan {
	public CampaignChooseLevelPan() {}
	/// <summary>
	/// Receives the id of the selected level, or null when the energy-reward button holds the
	/// selection.
	/// </summary>
	public delegate void ButtonCallBack (string levelKey);
	/// <summary>
	/// Lets the owner track the level index that this panel currently treats as selected.
	/// </summary>
	public delegate void SetCurrentLevelIndex(int levelIndex);
	
	private GameObject m_panRightUpIcon;
	private GameObject m_panRightDownIcon;
	
	private ScrollRect m_scrollRect;
	private GameObject m_holderLevelButton;
	private Text m_txtLevelName;
	private Text m_txtLevelDescription;
	private Text m_txtEnergyUsed;
	private Text m_txtAdviseLevel;
	
	private ScrollRect m_scrollAward;
	private Text m_txtBonus;
	private Text m_txtExp;
	private GameObject m_strExtraAward;
	private GameObject m_holderAward;
	private GameObject m_panDownIcon;
	
	private Britero.Scene m_scene;
	/// <summary>
	/// Button shown as selected; null when none is, or when the energy button holds the selection.
	/// </summary>
	private CampaignLevelButtonPan m_currentCampaignLevelButtonPan = null;
	private int m_currentChapterIndex = 0;
	private int m_currentLevelIndex = 0;
	/// <summary>
	/// Content heights are read once in Create and serve as minimum heights whenever the lists are
	/// resized.
	/// </summary>
	private float m_scrollAwardContentHeight;
	private List<GameObject> m_scrollAwardContentCellList;
	private float m_scrollRectContentHeight;
	private List<GameObject> m_scrollRectContentCellList;
	private CampaignPveEnergyButtonPan m_campaignPveEnergyButtonPan = null;
	private GameObject m_campaignPveEnergyButton = null;
	/// <summary>
	/// RefreshData invokes this unconditionally, so SetButtonCallback must be called first or the
	/// invoke throws NullReferenceException.
	/// </summary>
	private ButtonCallBack m_buttonCallback;
	
	public GameObject ObjectInstance { get; private set; }

	public GameObject Create(Britero.Scene scene, GameObject parent) {		
		m_scene = scene;		
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/Campaign/campaign_choose_level" , true);		
		m_panRightUpIcon = Britero.Scene.FindChildObject(ObjectInstance, "pan_right_up_icon");
		m_panRightDownIcon = Britero.Scene.FindChildObject(ObjectInstance, "pan_right_down_icon");
		m_scrollRect = Britero.Scene.FindChildObject(ObjectInstance, "scroll_rect").GetComponent<ScrollRect>();
		m_holderLevelButton = Britero.Scene.FindChildObject(ObjectInstance, "holder_level_button");
		m_txtLevelName = Britero.Scene.FindChildObject(ObjectInstance, "txt_level_name").GetComponent<Text>();
		m_txtLevelDescription = Britero.Scene.FindChildObject(ObjectInstance, "txt_level_description").GetComponent<Text>();
		m_txtEnergyUsed = Britero.Scene.FindChildObject(ObjectInstance, "txt_energy_used").GetComponent<Text>();
		m_txtAdviseLevel = Britero.Scene.FindChildObject(ObjectInstance, "txt_advise_level").GetComponent<Text>();
		m_scrollAward = Britero.Scene.FindChildObject(ObjectInstance, "scroll_award").GetComponent<ScrollRect>();
		m_txtBonus = Britero.Scene.FindChildObject(ObjectInstance, "txt_bonus").GetComponent<Text>();
		m_txtExp = Britero.Scene.FindChildObject(ObjectInstance, "txt_exp").GetComponent<Text>();
		m_strExtraAward = Britero.Scene.FindChildObject(ObjectInstance, "str_extra_award");
		m_holderAward = Britero.Scene.FindChildObject(ObjectInstance, "holder_award");
		m_panDownIcon = Britero.Scene.FindChildObject(ObjectInstance, "pan_down_icon");

		m_scrollAwardContentHeight = m_scrollAward.content.rect.height;
		m_scrollAwardContentCellList = new List<GameObject>();
		m_scrollRectContentHeight = m_scrollRect.content.rect.height;
		m_scrollRectContentCellList = new List<GameObject>();
		
		return ObjectInstance;
	}
	
	public void SetButtonCallback(ButtonCallBack buttonCallBack) {
		m_buttonCallback = buttonCallBack;
	}
	
	public void RefreshData(int index, bool forceLevel, bool forceGetEnergy, SetCurrentLevelIndex setCurrentLevelIndex) {
		// Maps the flag to the sentinels of the int overload: true (-1) loads the player's level
		// index for the chapter, and false (-2) keeps whatever level index was selected before.
		RefreshData(index, forceLevel ? -1 : -2, forceGetEnergy, setCurrentLevelIndex);
	}
	
	public void RefreshData(int index, int levelIndex, bool forceGetEnergy, SetCurrentLevelIndex setCurrentLevelIndex) {
		m_currentChapterIndex = index; // the index of chapter list (current chapter).
		m_currentCampaignLevelButtonPan = null;
		
		// The chapter index must be in range of the player's chapter list; its chapter key then
		// selects the array of level entries.
		ChapterData chapterData = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas[m_currentChapterIndex];
		JsonData chapterLevelJsonData = DataMgr.Instance.LevelData[chapterData.ChapterKey];

		if (levelIndex == -1) {
			// the max level index of player data.
			m_currentLevelIndex = GameData.Instance.CurrentPlayerData.mPlayerLevelDatas.GetLevelIndexByChapterKey(chapterData.ChapterKey);
		} else if (levelIndex != -2) {
			// the clicked level.
			m_currentLevelIndex = levelIndex;
		}
		// Any levelIndex other than the two sentinels is taken as is and not range checked, yet it
		// later indexes the level JSON.
		setCurrentLevelIndex(m_currentLevelIndex);
		
		// Buttons run downward from the holder's y with a step of offset - startPos. For example,
		// startPos -50 gives a step of 201 and buttons at -50, -251 and -452, and for three levels
		// counter = 3*201 + 50 = 653.
		float startPos = m_holderLevelButton.transform.localPosition.y;
		float offset = 151.0f;
		float counter = chapterLevelJsonData.Count * (-startPos+offset) + (-startPos);
		
		// Destroys the previous refresh's buttons and energy button before new ones are created.
		ClearScrollRect();
		
		for (int i = 0; i < chapterLevelJsonData.Count; i++) {
			CampaignLevelButtonPan campaignLevelButtonPan = new CampaignLevelButtonPan();
			GameObject campaignLevelButton = campaignLevelButtonPan.Create(m_scene, m_scrollRect.content.gameObject);
			// Per-iteration copy, because the delegate would otherwise capture the single loop
			// variable i and see its final value when clicked.
			int tempIndex = i;
			campaignLevelButtonPan.RefreshData(m_currentChapterIndex, i, delegate() {		
				// Clicking the already-selected button does nothing, so neither the callback nor
				// the detail pane fires again.
				if (m_currentCampaignLevelButtonPan == campaignLevelButtonPan) {
					return;
				}
				
				if (m_currentCampaignLevelButtonPan != null) {
					m_currentCampaignLevelButtonPan.SetSelected(false);
				}	
				if (m_campaignPveEnergyButtonPan != null) {
					m_campaignPveEnergyButtonPan.SetSelected(false);
				}
				m_buttonCallback((string) chapterLevelJsonData[tempIndex]["id"]);
				m_currentLevelIndex = tempIndex;
				setCurrentLevelIndex(m_currentLevelIndex);
				
				m_currentCampaignLevelButtonPan = campaignLevelButtonPan;
				m_currentCampaignLevelButtonPan.SetSelected(true);
				
				RefreshLevelInformationPan();
			});
			campaignLevelButton.transform.localPosition = new Vector3(m_holderLevelButton.transform.localPosition.x, startPos - i* (offset-startPos), 0);
			m_scrollRectContentCellList.Add(campaignLevelButton);
			
			// With forceGetEnergy set, the level at the current index stays unselected and the
			// energy button takes the selection further down.
			if (i == m_currentLevelIndex) {
				if(!forceGetEnergy) {
					m_currentCampaignLevelButtonPan = campaignLevelButtonPan;
					m_currentCampaignLevelButtonPan.SetSelected(true);
				} else {
					campaignLevelButtonPan.SetSelected(false);
				}
			} else {
				campaignLevelButtonPan.SetSelected(false);
			}		
		}
		
		m_campaignPveEnergyButtonPan = new CampaignPveEnergyButtonPan();
		m_campaignPveEnergyButton = m_campaignPveEnergyButtonPan.Create(m_scene, m_scrollRect.content.gameObject);
		// Passes whether the chapter's EnergyRewardState is 0; a click reports null to the
		// callback and drops the level selection.
		m_campaignPveEnergyButtonPan.RefreshData(chapterData.EnergyRewardState == 0, delegate() {				

			m_campaignPveEnergyButtonPan.SetSelected(true);		
			m_buttonCallback(null);
			if (m_currentCampaignLevelButtonPan != null) {
				m_currentCampaignLevelButtonPan.SetSelected(false);
				m_currentCampaignLevelButtonPan = null;
			}
		});
		// Placed 85 below counter at a fixed x of -80, so a counter of 653 puts it at y -738.
		m_campaignPveEnergyButton.transform.localPosition = new Vector3(-80, -counter - 85, 0);
		m_campaignPveEnergyButtonPan.SetSelected(forceGetEnergy);
		m_buttonCallback(forceGetEnergy ? null : (string) chapterLevelJsonData[m_currentLevelIndex]["id"]);
		
		// Scaled height of the energy button, added so the content extends past its bottom edge.
		float levelHeight = ((RectTransform) m_campaignPveEnergyButton.transform).rect.height * m_campaignPveEnergyButton.transform.localScale.y;
		counter += levelHeight ;
		
		// Content is never made shorter than its starting height.
		counter = counter > m_scrollRectContentHeight ? counter : m_scrollRectContentHeight; 
		m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, counter);
		// Only when the list overflows, scrolls so the selected level sits mid-view. With counter
		// 753, starting height 400, startPos -50 and index 2, y = 753 - (402 + 50 + 75.5 + 200) =
		// 25.5, giving 25.5 / 353 ≈ 0.07 after clamping to 0..1, where 1 is the top.
		if (counter > m_scrollRectContentHeight) {
			float y = counter - (m_currentLevelIndex * (offset-startPos) - startPos + offset / 2 + m_scrollRectContentHeight / 2);
			float range = y / (counter - m_scrollRectContentHeight);
			range = range > 1 ? 1 : range < 0 ? 0 : range;
			m_scrollRect.verticalNormalizedPosition = range;
		}
		// Hooks the level list to its up and down indicator icons.
		UIUtils.SetScrollRrectListener(m_scrollRect, m_panRightUpIcon, m_panRightDownIcon, true);
		
		RefreshLevelInformationPan();
	}
	
	/// <summary>
	/// Fills the detail pane for m_currentLevelIndex in the current chapter. Name and description
	/// come from text keys built from the level id, energy cost from the server config, and
	/// suggested level, money and exp bonuses from the level entry.
	/// </summary>
	private void RefreshLevelInformationPan() {
		ClearScrollAward();
		ChapterData chapterData = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas[m_currentChapterIndex];
		JsonData levelJson = DataMgr.Instance.LevelData[chapterData.ChapterKey][m_currentLevelIndex];
		
		m_txtLevelName.text = TextData.Instance["name_" + (string) levelJson["id"]];
		m_txtLevelDescription.text = TextData.Instance["desc_" + (string) levelJson["id"]];
		m_txtEnergyUsed.text = ((int) DataMgr.Instance.GameServerConfig["energy_cost_per_battle"]).ToString();
		m_txtAdviseLevel.text = ((int) levelJson["suggest_level"]).ToString();
		m_txtBonus.text = "+" + (int) levelJson["money_bonus"];
		m_txtExp.text = "+" + (int) levelJson["exp_bonus"];
		
		// An item_drop of "-1" hides the extra-award area; otherwise the string is split on ','
		// into entries and each entry on ':' into type key and count.
		string bonusString = (string) levelJson["item_drop"];
		if(bonusString == "-1"){
			m_strExtraAward.SetActive(false);
		} else {
			m_strExtraAward.SetActive(true);
			
			string[] itemlist = bonusString.Split(',');			
			float offset = 160.0f;
			float height = m_scrollAwardContentHeight;
			// Awards sit two per row, 160 apart, and the base height covers the first row. For
			// example, 5 items add (4/2)*160 = 320 for rows two and three, 3 items add 160, and 2
			// or fewer add nothing.
			if (itemlist.Length > 2) {
				height += ((itemlist.Length-1)/2) * offset;
			}
			m_scrollAward.content.sizeDelta = new Vector2(m_scrollAward.content.sizeDelta.x, height);
			for (int i = 0; i < itemlist.Length; i++) {				
				string[] item = itemlist[i].Split(':');
				string itemKey = item[0];
				// int.Parse throws FormatException when the count part is not an integer.
				int count = int.Parse(item[1]);
				int typeIndex = int.Parse(itemKey.Substring(0, itemKey.Length - 4));
				
				GameObject itemCell = UIUtils.CreateCellByType(m_scene, m_holderAward.transform.parent.gameObject, itemKey, count, true);
				m_scrollAwardContentCellList.Add(itemCell);
				// Even indices use the holder's x and odd indices its mirror -x, giving two
				// symmetric columns; the row drops by offset every two items.
				Vector3 pos = new Vector3(m_holderAward.transform.localPosition.x * -( i % 2 * 2 - 1)
						, m_holderAward.transform.localPosition.y - offset * (i / 2), 0);
				itemCell.transform.localPosition = pos;
				itemCell.transform.localScale = m_holderAward.transform.localScale;
				itemCell.transform.localRotation = m_holderAward.transform.localRotation;
			}
			// Hooks the award list to its down indicator only, with no up icon.
			UIUtils.SetScrollRrectListener(m_scrollAward, null, m_panDownIcon, true);
		}
	}
	
	/// <summary>
	/// Destroys the award cells created by earlier fills before new ones are added.
	/// </summary>
	private void ClearScrollAward() {
		for (int i = 0; i < m_scrollAwardContentCellList.Count; i++) {
			GameObject gameObject = m_scrollAwardContentCellList[i];
			GameObject.Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Destroys the level buttons and the energy button, then drops the energy pan reference so
	/// that old click delegates see null.
	/// </summary>
	private void ClearScrollRect() {
		for(int i = 0; i < m_scrollRectContentCellList.Count; i++) {
			GameObject gameObject = m_scrollRectContentCellList[i];
			GameObject.Destroy(gameObject);
		}
		GameObject.Destroy(m_campaignPveEnergyButton);
		m_campaignPveEnergyButtonPan = null;
	}
}
