/*
 * Runs the oil-field home screen. Two toggles choose a zone, and that zone's field list from
 * BattleDataMgr.Instance.OilFieldZoneMap is split into levels of five. RefreshData builds a
 * horizontal bar of level buttons. RefreshOilField shows the five fields of the selected level in
 * fixed holder slots. RefreshMyInfo shows the player's still-running fields and rebinds the
 * quick-occupy and sell buttons. State shared across these methods is m_currentFilter plus the
 * selected level pan and index, which RefreshData sets before RefreshOilField reads them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Britero;
using Britero.Core;

using LitJson;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LootOilFieldHomePageScene : Britero.Scene
{
	/// <summary>
	/// Values double as keys into OilFieldZoneMap and are compared with a field's "zone" value, so
	/// they must match that data rather than be renumbered freely.
	/// </summary>
	public enum FilterType
	{
		Advanced = 1,
		Common = 2,
		
	}
	
	private Toggle m_toggleCommonOilField;
	private Text m_strCommonOilField;
	private Toggle m_toggleAdvancedOilField;
	private Text m_strAdvancedOilField;
	
	private GameObject m_panOccupyTip;
	private Text m_strOccupyDescriptionTitle;
    private Text m_strOccupyDescription; 
    private Button m_btnQuickOccupy;
    private Text m_strQuickOccupy;

    private Text m_strOilOwned;
    private Text m_txtOilValue;
    private Button m_btnSell;
    private Text m_strSell;
    
    private GameObject m_panLeftArrowIcon;
    private GameObject m_panRightArrowIcon;
    private ScrollRect m_scrollRect;
	private Button m_btnBattleMessage;
    private Text m_strBattleMessage;
	private Button m_btnBack;
	
    /// <summary>
    /// Text colour of an unselected toggle label; the selected label is switched to black in the
    /// toggle handlers.
    /// </summary>
    private static readonly Color defaultToggleTextColor = new Color(1.0f, 0.9764706f, 0.7294118f);
	/// <summary>
	/// Five placeholders, one per field on a level; field pans are placed at their local positions
	/// under the same parent.
	/// </summary>
	private List<GameObject> m_holderOilFieldButtonList;
	/// <summary>
	/// Two placeholders for the player's held-field pans.
	/// </summary>
	private List<GameObject> m_holderoOilFieldOccupiedList;
	
	/// <summary>
	/// Read at click time by the quick-occupy handler and callback, so it always reflects the zone
	/// currently shown.
	/// </summary>
	private FilterType m_currentFilter;
	
	// containers
    private List<LootOilFieldLevelButtonPan> m_lootOilFieldLevelButtonPanList;
    private LootOilFieldLevelButtonPan m_selectedLootOilFieldLevelButtonPan;
    /// <summary>
    /// Level shown by RefreshOilField; fields beginIndex = level * 5 through beginIndex + 4 are
    /// displayed.
    /// </summary>
    private int m_selectedLevelIndex;

    /// <summary>
    /// Created lazily and never cleared, so the same five pans are reused across levels and zones.
    /// </summary>
    private List<LootOilFieldButtonPan> m_lootOilFieldButtonPanList;
    
    private List<LootOilFieldOccupiedPan> m_lootOilFieldOccupiedPanList;
    
    public LootOilFieldHomePageScene()
    {
        CacheGroupName = "lootOilField";
    }

    /// <summary>
    /// Looks up every widget by child name once and wires the static buttons. It starts on the
    /// Common zone, but does not load data; Enter does that through ChangeFilter.
    /// </summary>
    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/LootOilField/loot_oil_field_home_page");
        
		m_toggleCommonOilField = this.FindChildObject("toggle_common_oil_field").GetComponent<Toggle>();
        m_strCommonOilField = this.FindChildObject("str_common_oil_field").GetComponent<Text>();

		m_toggleAdvancedOilField = this.FindChildObject("toggle_advanced_oil_field").GetComponent<Toggle>();
        m_strAdvancedOilField = this.FindChildObject("str_advanced_oil_field").GetComponent<Text>();
		
		m_panOccupyTip = this.FindChildObject ("pan_occupy_tip");
        m_strOccupyDescriptionTitle = this.FindChildObject("str_occupy_description_title").GetComponent<Text>();
        m_strOccupyDescription = this.FindChildObject("str_occupy_description").GetComponent<Text>();
        m_btnQuickOccupy = this.FindChildObject("btn_quick_occupy").GetComponent<Button>();
        m_strQuickOccupy = this.FindChildObject("str_quick_occupy").GetComponent<Text>();

        m_strOilOwned = this.FindChildObject("str_oil_owned").GetComponent<Text>();
        m_txtOilValue = this.FindChildObject("txt_oil_value").GetComponent<Text>();
        m_btnSell = this.FindChildObject("btn_sell").GetComponent<Button>();
        m_strSell = this.FindChildObject("str_sell").GetComponent<Text>();
        
        m_panLeftArrowIcon = this.FindChildObject("pan_left_arrow_icon");
        m_panRightArrowIcon = this.FindChildObject("pan_right_arrow_icon");
        m_scrollRect = this.FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        m_btnBattleMessage = this.FindChildObject("btn_battle_message").GetComponent<Button>();
        m_strBattleMessage = this.FindChildObject("str_battle_message").GetComponent<Text>();
        m_btnBack = this.FindChildObject ("btn_back").GetComponent<Button>();
		
        m_holderOilFieldButtonList = new List<GameObject>();
        m_holderOilFieldButtonList.Add(this.FindChildObject("holder_oil_field_button1"));
        m_holderOilFieldButtonList.Add(this.FindChildObject("holder_oil_field_button2"));
        m_holderOilFieldButtonList.Add(this.FindChildObject("holder_oil_field_button3"));
        m_holderOilFieldButtonList.Add(this.FindChildObject("holder_oil_field_button4"));
        m_holderOilFieldButtonList.Add(this.FindChildObject("holder_oil_field_button5"));
        
        m_holderoOilFieldOccupiedList = new List<GameObject>();
        m_holderoOilFieldOccupiedList.Add(this.FindChildObject("holder_oil_field_occupied1"));
        m_holderoOilFieldOccupiedList.Add(this.FindChildObject("holder_oil_field_occupied2"));
        
        AddToggleAction(m_toggleCommonOilField, OnToggleCommon);
        AddToggleAction(m_toggleAdvancedOilField, OnToggleAdvanced);
        	
		AddButtonAction (m_btnBack, delegate {
			SceneManager.Instance.GoBack();
		});
		
		AddButtonAction ("btn_help", delegate() {
			UIUtils.ShowHelp("help_occupy_oil_field");
		});
		
		// Only the initial value; Enter reapplies whatever filter is current, so re-entering keeps
		// the last chosen zone.
		m_currentFilter = FilterType.Common;
		
        m_lootOilFieldLevelButtonPanList = new List<LootOilFieldLevelButtonPan>();
        
        m_lootOilFieldButtonPanList = new List<LootOilFieldButtonPan>();
        
        m_lootOilFieldOccupiedPanList = new List<LootOilFieldOccupiedPan>();

        return RootObject;
    }
    
    /// <summary>
    /// The shared background and top bar scenes are added before the filter is applied, which
    /// rebuilds the level bar, field slots and held-field info.
    /// </summary>
    public override void Enter(string option, Dictionary<String, object> data)
    {
        base.Enter(option, data);
        SceneManager.Instance.AddSharedScene("LootOilFieldBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        ChangeFilter(m_currentFilter);
    }

    /// <summary>
    /// Only plays the prefab's "out" animation trigger on the root object.
    /// </summary>
    public override void Exit()
    {
        Animator outAnimator = RootObject.GetComponent<Animator>();
        outAnimator.SetTrigger("out");
    }

    /// <summary>
    /// Refreshes the field slots and held fields for the level already selected, without rebuilding
    /// the level bar or resetting the scroll position.
    /// </summary>
    public override void OnBecomeTop(bool needRefresh)
    {
        if (needRefresh)
        {
            UIUtils.ShowPrompt(this, "oil_field_refresh");
        }
        
        RefreshOilField();
        RefreshMyInfo();
    }

    // Private functions -------------------------------------------------------
    
    private void RefreshData()
    {
        Dictionary<int, List<JsonData>> m_oilFieldMap = BattleDataMgr.Instance.OilFieldZoneMap;
        List<JsonData> m_oilFieldList = m_oilFieldMap[(int)m_currentFilter];
        
        // Integer division: 12 fields give 2 levels covering indexes 0 to 9, so any remainder
        // beyond a multiple of five gets no level button.
        int levelsCnt = m_oilFieldList.Count / 5;
        
        // The old level buttons are destroyed and the list emptied, so every level below is built
        // as a new pan.
        Scene.RemoveAllChildren(m_scrollRect.content.gameObject);
        
        m_lootOilFieldLevelButtonPanList.Clear();
        
        float totalWidth = 0;
        for (int levelIndex = 0; levelIndex < levelsCnt; levelIndex++)
        {
            LootOilFieldLevelButtonPan pan;
            GameObject instance;
            if (levelIndex < m_lootOilFieldLevelButtonPanList.Count)
            {
                pan = m_lootOilFieldLevelButtonPanList[levelIndex];
                instance = pan.ObjectInstance;
            }
            else
            {
                pan = new LootOilFieldLevelButtonPan();
                instance = pan.Create(this, m_scrollRect.content.gameObject);
                // Pans are laid out left to right at the running width; with 200-wide pans they
                // sit at x = 0, 200 and 400, and the content becomes 600 wide.
                instance.transform.localPosition = new Vector3(totalWidth, 0, 0);
                m_lootOilFieldLevelButtonPanList.Add(pan);
            }
            totalWidth += instance.transform.GetComponent<RectTransform>().rect.width;
            
            // A per-iteration copy, so each click delegate records its own level rather than the
            // final loop value.
            int index = levelIndex;
            pan.RefreshData(levelIndex, delegate {
                // Clicking the already selected level does nothing; otherwise the previous
                // highlight is cleared before the new one is set and the fields reloaded.
                if (m_selectedLootOilFieldLevelButtonPan == pan)
                {
                    return;
                }
                if (m_selectedLootOilFieldLevelButtonPan != null)
                {
                    m_selectedLootOilFieldLevelButtonPan.SetSelected(false);
                }
                m_selectedLootOilFieldLevelButtonPan = pan;
                m_selectedLootOilFieldLevelButtonPan.SetSelected(true);
                
                m_selectedLevelIndex = index;
                
                RefreshOilField();
            });
            
            // Level 0 is selected by default after every rebuild, matching the scroll reset to the
            // left edge below.
            if (levelIndex == 0)
            {
                pan.SetSelected(true);
                m_selectedLootOilFieldLevelButtonPan = pan;
                m_selectedLevelIndex = levelIndex;
            }
        }
        m_scrollRect.content.sizeDelta = new Vector2(totalWidth, m_scrollRect.content.sizeDelta.y);
        m_scrollRect.horizontalNormalizedPosition = 0.0f;
        
        UIUtils.SetScrollRrectListener(m_scrollRect, m_panRightArrowIcon, m_panLeftArrowIcon, false);
        
        RefreshOilField();
        
        RefreshMyInfo();
    }
    
    // Common function -------------------------------------------------------
	private void RefreshOilField(int effIndex=-1)
    {
        Dictionary<int, List<JsonData>> m_oilFieldMap = BattleDataMgr.Instance.OilFieldZoneMap;
        List<JsonData> oilFieldList = m_oilFieldMap[(int)m_currentFilter];
        
        int beginIndex = m_selectedLevelIndex * 5;
        int endIndex = beginIndex + 5;
        for (int oilFieldEffIndex = beginIndex; oilFieldEffIndex < endIndex; oilFieldEffIndex++)
        {
            // The slot index is the offset inside the level: for level 2, field indexes 10 to 14
            // map to slots 0 to 4.
            GameObject holder = m_holderOilFieldButtonList[oilFieldEffIndex - beginIndex];
            
            LootOilFieldButtonPan pan;
            if (oilFieldEffIndex - beginIndex < m_lootOilFieldButtonPanList.Count)
            {
                pan = m_lootOilFieldButtonPanList[oilFieldEffIndex - beginIndex];
            }
            else
            {
                pan = new LootOilFieldButtonPan();
                GameObject instance = pan.Create(this, holder.transform.parent.gameObject);
                instance.transform.localPosition = holder.transform.localPosition;
                m_lootOilFieldButtonPanList.Add(pan);
            }
            GameObject effect = null;	
            if (effIndex == oilFieldEffIndex)
            {
            	effect = UIUtils.AddUIEffect(this,pan.ObjectInstance, "eff_oilfield_selected");
            }
            else
            {
            	// The effect instance is found by Unity's "(Clone)" suffix, so an effect left from
            	// an earlier highlight is destroyed when this slot is refreshed without one.
            	effect = Scene.FindChildObject(pan.ObjectInstance, "eff_oilfield_selected(Clone)");
            	if (effect != null)
            	{
            		UnityEngine.Object.Destroy(effect);
            		effect = null;
            	}
            }
            int index = oilFieldEffIndex;
            // Clicking a field first removes its highlight effect, then opens the information
            // scene with that field's JSON under "oilFieldData".
            pan.RefreshData(oilFieldList[oilFieldEffIndex], false, delegate {
            	if (effect != null)
            	{
            		UnityEngine.Object.Destroy(effect);
            	}
            	
                Dictionary<String, object> data = new Dictionary<string, object>();
                data["oilFieldData"] = oilFieldList[index];
                SceneManager.Instance.PushScene("LootOilFieldInformationScene", null, data);
            });
        }
        
        // The battle report button is rebound on every refresh; it fetches the report list over
        // HTTP and passes it to the progress scene.
        AddButtonAction (m_btnBattleMessage, delegate {
		    HttpClient.GetOilFieldReport(delegate(JsonData jsonData){
				Dictionary<String, object> data = new Dictionary<string, object>();
                data["oilFieldReportList"] = jsonData["oilFieldReportList"];
				SceneManager.Instance.PushScene("LootOilFieldBattleProgressScene",null, data);
            });
		}, true);
    }
    
    
    /// <summary>
    /// Shows the player's active fields, sets which occupy controls are visible, and rebinds the
    /// quick-occupy and sell buttons so their handlers capture the current count and list.
    /// </summary>
    private void RefreshMyInfo()
    {
        // Collects the player's fields whose EndTime is still in the future and shows them in the
        // held-field slots.
        List<OilFieldInfo> m_myOilFieldInfoList = GameData.Instance.CurrentPlayerData.mOilFieldInfos.MyOilFieldInfoList;
        
        List<OilFieldInfo> activeOilFieldInfoList = new List<OilFieldInfo>();
        for (int index = 0; index < m_myOilFieldInfoList.Count; index++)
        {
            if (m_myOilFieldInfoList[index].EndTime > Watch.Instance.Now)
            {
                activeOilFieldInfoList.Add(m_myOilFieldInfoList[index]);
            }
        }
        int occupyCnt = activeOilFieldInfoList.Count;

		// With no active fields both the tip and quick occupy are shown; with one only quick
		// occupy is shown; with two or more both are hidden.
		if (occupyCnt == 0)
		{
			m_panOccupyTip.SetActive (true);
            m_btnQuickOccupy.gameObject.SetActive(true);
		}
        else if (occupyCnt == 1)
        {
            m_panOccupyTip.SetActive(false);
            m_btnQuickOccupy.gameObject.SetActive(true);
        }
        else
		{
            m_panOccupyTip.SetActive(false);
            m_btnQuickOccupy.gameObject.SetActive(false);
		}

        // Pans left over from an earlier call are hidden when fewer fields are now active, for
        // example going from 2 held to 1 hides slot 1.
        for (int slotIndex = 0; slotIndex < 2; slotIndex++)
        {
            if (slotIndex < m_lootOilFieldOccupiedPanList.Count)
            {
                m_lootOilFieldOccupiedPanList[slotIndex].SetActive(slotIndex < occupyCnt);
            }
        }
        
        for (int occupyIndex = 0; occupyIndex < occupyCnt; occupyIndex++)
        {
            GameObject holder = m_holderoOilFieldOccupiedList[occupyIndex];
            
            LootOilFieldOccupiedPan pan;
            if (occupyIndex < m_lootOilFieldOccupiedPanList.Count)
            {
                pan = m_lootOilFieldOccupiedPanList[occupyIndex];
            }
            else
            {
                pan = new LootOilFieldOccupiedPan();
                GameObject instance = pan.Create(this, holder.transform.parent.gameObject);
                instance.transform.localPosition = holder.transform.localPosition;
                m_lootOilFieldOccupiedPanList.Add(pan);
            }
            int index = occupyIndex;
            // First callback opens the field's information scene, looking up its JSON by Id. The
            // second refreshes both the field slots and this panel.
            pan.RefreshData(activeOilFieldInfoList[occupyIndex], delegate {
                Dictionary<String, object> data = new Dictionary<string, object>();
                data["oilFieldData"] = BattleDataMgr.Instance.OilFieldData[activeOilFieldInfoList[index].Id];
                SceneManager.Instance.PushScene("LootOilFieldInformationScene", null, data);
            }, delegate {
                RefreshOilField();
                RefreshMyInfo();
            });
        }
        
        AddButtonAction (m_btnQuickOccupy, delegate {
            // With one field already held, the last active entry's Id is taken. If that field's
            // "zone" equals the shown zone, the player is stopped with a prompt, since only one
            // field of the same type may be held.
            if (occupyCnt == 1)
            {
                string oilFieldId = string.Empty;
                for (int index = 0; index < m_myOilFieldInfoList.Count; index++)
                {
                    if (m_myOilFieldInfoList[index].EndTime > Watch.Instance.Now)
                    {
                        oilFieldId = m_myOilFieldInfoList[index].Id;
                    }
                }
                if ((int)m_currentFilter == (int)BattleDataMgr.Instance.OilFieldData[oilFieldId]["zone"])
                {
                    UIUtils.ShowPrompt(this, "can_only_occupy_one_same_type_oil_field");
                    return;
                }
            }
            Dictionary<String, object> data = new Dictionary<string, object>();
            data["currentFilter"] = m_currentFilter;
            // Receives a field type chosen in the quick-occupy scene and jumps to the first field
            // of that type in the current zone whose info has PlayerId "-1".
            data["callback"] = new OnQuickOccupy(delegate(int type) {
                Dictionary<int, List<JsonData>> m_oilFieldMap = BattleDataMgr.Instance.OilFieldZoneMap;
                List<JsonData> m_oilFieldList = m_oilFieldMap[(int)m_currentFilter];
                OilFieldInfos oilFieldInfos = GameData.Instance.CurrentPlayerData.mOilFieldInfos;
                int index = -1;
                for (int i = 0; i < m_oilFieldList.Count; i++)
                {
                    if (type == (int)m_oilFieldList[i]["type"])
                    {
                        string oilFieldId = (string)m_oilFieldList[i]["id"];
                        OilFieldInfo info = oilFieldInfos.GetOilFieldInfoByTypeKey(oilFieldId);
                        if (info.PlayerId == "-1")
                        {
                            index = i;
                            break;
                        }
                    }
                }
                
                if (index == -1)
                {
                    UIUtils.ShowPrompt(this, "no_such_oil_field");
                    return;
                }
                
                int oilFieldEffIndex = index;
                
                // Converts the field index to its level: index 12 becomes level 2, while
                // oilFieldEffIndex keeps 12 for the highlight.
                index /= 5;
                
                m_selectedLootOilFieldLevelButtonPan.SetSelected(false);
                m_selectedLootOilFieldLevelButtonPan = m_lootOilFieldLevelButtonPanList[index];
                m_selectedLootOilFieldLevelButtonPan.SetSelected(true);
                
                m_selectedLevelIndex = index;
                
                // Scrolls so the chosen level button is at the left edge. With 200-wide buttons,
                // level 2 is at 400. With content 1000 and viewport 600, 400 / 400 gives 1.0;
                // values outside 0 to 1 are clamped.
                float position = (index * m_selectedLootOilFieldLevelButtonPan.ObjectInstance.transform.GetComponent<RectTransform>().rect.width);
                float normalizedPosition = position / (m_scrollRect.content.rect.width - m_scrollRect.transform.GetComponent<RectTransform>().rect.width);
                normalizedPosition = normalizedPosition > 1.0f ? 1.0f : normalizedPosition < 0.0f ? 0.0f : normalizedPosition;
                m_scrollRect.horizontalNormalizedPosition = normalizedPosition;
                
                // Shows the new level's fields and highlights the matched one.
                RefreshOilField(oilFieldEffIndex);
            });
            SceneManager.Instance.PushScene("LootOilFieldQuickOccupyScene", null, data);
        }, true);
		
        // The oil amount is refreshed along with the held fields, so OnBecomeTop and the
        // held-field refresh callback also update it.
        m_txtOilValue.text = GameData.Instance.CurrentPlayerData.mPlayerInfo.oil.ToString();
        // The sell button fetches the oil price history first and opens the oil information scene
        // with it.
        AddButtonAction (m_btnSell, delegate {
		    HttpClient.OilPriceHistory(delegate(JsonData jsonData){
				Dictionary<String, object> data = new Dictionary<string, object>();
                data["oilHistoryPrice"] = jsonData["oilHistoryPrice"];
				SceneManager.Instance.PushScene("LootOilFieldOilInformationScene",null, data);
            });
		},true);
    }
    
    /// <summary>
    /// Calls both handlers directly, so the chosen zone's handler sets m_currentFilter and
    /// rebuilds, while the other only resets its label colour. It does not change the Toggle
    /// components' own isOn state.
    /// </summary>
    private void ChangeFilter(FilterType filterType)
    {
        OnToggleCommon(filterType == FilterType.Common ? true : false);
        OnToggleAdvanced(filterType == FilterType.Advanced ? true : false);
    }
    
    /// <summary>
    /// Only the "on" call changes the filter and triggers a full RefreshData; an "off" call just
    /// restores the label colour.
    /// </summary>
    private void OnToggleCommon(bool isOn)
    {             
        if (isOn)
        {
            m_currentFilter = FilterType.Common;
            m_strCommonOilField.color = Color.black;
            RefreshData();
        }
        else
        {
            m_strCommonOilField.color = defaultToggleTextColor;
        }
    }

    private void OnToggleAdvanced(bool isOn)
    {
        if (isOn)
        {
            m_currentFilter = FilterType.Advanced;
            m_strAdvancedOilField.color = Color.black;
            RefreshData();
        }
        else
        {
            m_strAdvancedOilField.color = defaultToggleTextColor;
        }
    }
    
    /// <summary>
    /// Callback type passed to the quick-occupy scene under "callback", taking the selected field
    /// type.
    /// </summary>
    public delegate void OnQuickOccupy(int type);
}
