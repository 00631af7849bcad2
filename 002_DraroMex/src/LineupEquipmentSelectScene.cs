/*
 * Lets the player pick a piece of equipment for one position of a lineup slot and sends the choice
 * to the server. Enter reads the slot and position index from data, and then picks the default
 * filter. Each filter sorts the player's equipment and calls FillEquipmentList, which keeps only
 * items that fit the position, pads the list with empty cells and lays them out in staggered
 * groups of eight across a horizontal scroll view. DynamicList builds the cells through
 * CreateEquipmentUICell. Tapping an item sends one of three HttpClient updates, merges the reply
 * into the player data and returns to LineupBaseScene; if the item is already used by a fighter, a
 * warning dialog comes first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using Britero;
using LitJson;

public class LineupEquipmentSelectScene : Scene {
    #region member variable
    /// <summary>
    /// Stores cell data and positions; cell objects come from CreateCellUIFunc, which is set in
    /// FillEquipmentList.
    /// </summary>
    DynamicList m_contentList = new DynamicList();

    private Text m_strDefault;
    private Text m_strRating;
    private Text m_strLevel;

    private ScrollRect m_scrollRect;
    private GameObject m_panDownIconRight;
    private GameObject m_panDownIconLeft;

    private LineupSlot m_linupSlot;
    /// <summary>
    /// 0, 1 and 2 select equipment type 2 (armor), 1 (coat) and 0 (cannon), and they also choose
    /// which update request is sent.
    /// </summary>
    private int m_slotIndex;
    #endregion

    public LineupEquipmentSelectScene () {
        CacheGroupName = "lineup";
    }

    static readonly Color defaultToggleTextColor = new Color(255f/255, 249f/255f, 186f/255f, 255f/255f);

    public override GameObject Create () {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Lineup/lineup_missile_select");

        Text strTitle = FindChildObject("str_select_missile").GetComponent<Text>();
        strTitle.text = TextData.Instance["select_equipment"];

        Toggle toggleDefault = FindChildObject("toggle_default").GetComponent<Toggle>();
        AddToggleAction(toggleDefault, OnToggleDefault);
        m_strDefault = FindChildObject("str_default").GetComponent<Text>();

        Toggle toggleRating = FindChildObject("toggle_rating").GetComponent<Toggle>();
        AddToggleAction(toggleRating, OnToggleRating);
        m_strRating = FindChildObject("str_rating").GetComponent<Text>();

        Toggle toggleLevel = FindChildObject("toggle_level").GetComponent<Toggle>();
        AddToggleAction(toggleLevel, OnToggleLevel);
        m_strLevel = FindChildObject("str_level").GetComponent<Text>();

        m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        m_contentList.SetScrollRect(m_scrollRect);
        
        m_panDownIconRight = FindChildObject("pan_downicon_right");
        m_panDownIconLeft = FindChildObject("pan_downicon_left");

        AddButtonAction("btn_back", () => {
            SceneManager.Instance.GoBack();
        }, true);

        return RootObject;
    }

    public override void Enter (string option, Dictionary<string, object> data) {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("TopBlackBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        // data must be non-null and hold "lineupSlot" and "slotIndex", or the lookups or casts
        // throw.
        m_linupSlot = (LineupSlot)data["lineupSlot"];
        m_slotIndex = (int)data["slotIndex"];

        ChangeFilter(FilterType.Default);
    }

    public override void Exit () {
        m_anim.SetTrigger("out");
    }

    /// <summary>
    /// Hides the scene and releases the list cells; the next Enter rebuilds them through
    /// ChangeFilter.
    /// </summary>
    public override void DidOut () {
        Hide();
        UnloadList();
    }

    void UnloadList () {
        m_contentList.UnloadList();
    }

    #region filter
    void FillEquipmentList () {
        m_contentList.CreateCellUIFunc = CreateEquipmentUICell;
        m_contentList.ClearList();

        RectTransform rtScrollView = m_scrollRect.transform as RectTransform;
        Rect rectScrollViewLocal = rtScrollView.rect;
        float scrollWidth = rectScrollViewLocal.width;

        GameObject goEquipment = Britero.PrefabManager.Instance.GetPrefab("UI/Missile/missile_cell") as GameObject;

        float cellWidth = goEquipment.GetComponent<RectTransform>().rect.width;
        float cellHeight = goEquipment.GetComponent<RectTransform>().rect.height;

        // setup arrangement
        PlayerEquipments playerEquipments = GameData.Instance.CurrentPlayerData.mPlayerEquipments;
        // Keeps items of the slot's type that are not already the one in this slot, in the current
        // order of Equipments.
        List<Equipment> oldEquipments = playerEquipments.Equipments;
        List<Equipment> equipments = new List<Equipment>();
        for(int i = 0; i < oldEquipments.Count; i++) {
            if(((m_slotIndex == 0 && (int)oldEquipments[i].StaticData["type"] == 2 && oldEquipments[i].Id != m_linupSlot.ArmorId)
                || (m_slotIndex == 1 && (int)oldEquipments[i].StaticData["type"] == 1 && oldEquipments[i].Id != m_linupSlot.CoatId)
                || (m_slotIndex == 2 && (int)oldEquipments[i].StaticData["type"] == 0 && oldEquipments[i].Id != m_linupSlot.CannonId))) {
                equipments.Add(oldEquipments[i]);
            }
        }

        int col = 8;
        int org_amount = equipments.Count;
        // Cells come in groups of 8, always with at least one extra group, and never fewer than 24
        // cells. For example, 5 items give (0+1)*8 = 8, raised to 24; 24 items give (3+1)*8 = 32.
        int amount = (org_amount / (col) + 1) * col;
        amount = (amount < 24) ? 24 : amount;
        // The test is width/height < 1.7. For example, 1280x800 gives 12800 < 13600, so groups are
        // half the view width apart; 1920x1080 gives 19200 < 18360, false, so they are a third
        // apart.
        float x_distance = (Screen.width*10 < Screen.height*17) ? scrollWidth/2 : scrollWidth/3;

        float x = 0f;
        float y = 0f;
        float width = (amount/col) * x_distance;

        for (int i = 0; i < amount; i++) {
            // Within a group, positions 0-7 fill rows of 3, 3 and 2. On the last row index 1
            // becomes 2, so its two cells sit left and right.
            int level = (i%col)/3;
            int index = (i%col)%3;
            if(level == 2 && index == 1) {
                index = 2;
            }

            // Centre of group i/8, offset by three quarters of a cell width to the left (index 0),
            // the middle (index 1) or the right (index 2).
            x = (i/col + 0.5f) * x_distance;
            x += (index - 1) * cellWidth * 0.75f;

            // The middle column drops half a cell. For example, level 0 gives y = cellHeight at
            // index 0 and cellHeight/2 at index 1, and level 2 index 2 gives -cellHeight.
            y = -((level - 1) * cellHeight + (index%2) * (cellHeight/2));
            
            // Slots past the real items get null data, which CreateEquipmentUICell draws as empty
            // cells.
            if(i < org_amount) {
                m_contentList.AddCell(equipments[i], x, y, cellWidth, cellHeight, 0, 0.5f);
            }
            else {
                m_contentList.AddCell(null, x, y, cellWidth, cellHeight, 0, 0.5f);
            }
        }

        // Content width is the number of groups times x_distance; the height keeps the current
        // content height.
        m_contentList.EndFillList(new Vector2(width, m_scrollRect.content.sizeDelta.y), -1);
        UIUtils.SetScrollRrectListener(m_scrollRect, m_panDownIconRight, m_panDownIconLeft, false);
    }

    GameObject CreateEquipmentUICell (GameObject parent, DynamicListCell cell) {
        float x = cell.x;
        float y = cell.y;
        GameObject cellObject = null;
        // Null cell data means a padding slot.
        if(cell.cellData != null) {
            Equipment equipment = cell.cellData as Equipment;

            EquipmentCellPan equipmentCellPan = new EquipmentCellPan();
            cellObject = equipmentCellPan.Create(this, parent);
            equipmentCellPan.RefreshData(equipment, () => {
                // Each request, when it answers, merges the JSON reply into the current player
                // data and returns to LineupBaseScene.
                UnityAction action = () => {
                    if(m_slotIndex == 2) {
                        HttpClient.UpdateLineupSlotCannon(m_linupSlot.Id, equipment.Id, (JsonData jsonData) => {
                            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                            SceneManager.Instance.BackToScene("LineupBaseScene");
                        });
                    }
                    else if(m_slotIndex == 1) {
                        HttpClient.UpdateLineupSlotCoat(m_linupSlot.Id, equipment.Id, (JsonData jsonData) => {
                            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                            SceneManager.Instance.BackToScene("LineupBaseScene");
                        });
                    }
                    else if(m_slotIndex == 0) {
                        HttpClient.UpdateLineupSlotArmor(m_linupSlot.Id, equipment.Id, (JsonData jsonData) => {
                            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                            SceneManager.Instance.BackToScene("LineupBaseScene");
                        });
                    }
                };
                // Any LineupSlotId other than an empty string counts as equipped. The owning
                // slot's fighter name goes into the warning, and the action is handed to the
                // two-button box instead of running at once.
                if(equipment.LineupSlotId != string.Empty) {
                    LineupSlot lineupSlot = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.GetLineupSlotByObjectId(equipment.LineupSlotId);
                    Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(lineupSlot.FighterId);
                    UIUtils.ShowMessageBoxTwoButton(String.Format(TextData.Instance["change_used_equipment_warning"], fighter.GetName()), action);
                }
                else {
                    action();
                }
            });
            cellObject.transform.localPosition = new Vector2(x, y);

            // Draws the cell unselected.
            equipmentCellPan.ChangeSelectState(false, equipment);
        }
        else {
            MissileCellEmptyPan missileCellEmptyPan = new MissileCellEmptyPan();
            cellObject = missileCellEmptyPan.Create(this, parent);
            missileCellEmptyPan.RefreshData(false);
            cellObject.transform.localPosition = new Vector2(x, y);
        }

        return cellObject;
    }

    enum FilterType {
        Default,
        Rating,
        Level
    }

    /// <summary>
    /// Only the handler that gets true sorts and fills, so the list is rebuilt once per change.
    /// </summary>
    void ChangeFilter (FilterType filterType) {
        OnToggleDefault(filterType == FilterType.Default);
        OnToggleRating(filterType == FilterType.Rating);
        OnToggleLevel(filterType == FilterType.Level);
    }

    void OnToggleDefault (bool isOn) {
        if(isOn) {
            m_strDefault.color = Color.black;
            PlayerEquipments playerEquipments = GameData.Instance.CurrentPlayerData.mPlayerEquipments;
            // Sorts the shared equipment list before the fill, so the filtered cells follow this
            // order; the rating and level handlers do the same with their own comparisons.
            playerEquipments.Sort(Equipment.SortByDefaultUpFunc);
            FillEquipmentList();
        }
        else {
            m_strDefault.color = defaultToggleTextColor;
        }
    }

    void OnToggleRating (bool isOn) {
        if(isOn) {
            m_strRating.color = Color.black;
            PlayerEquipments playerEquipments = GameData.Instance.CurrentPlayerData.mPlayerEquipments;
            playerEquipments.Sort(Equipment.SortByRatingFunc);
            FillEquipmentList();
        }
        else {
            m_strRating.color = defaultToggleTextColor;
        }
    }

    void OnToggleLevel (bool isOn) {
        if(isOn) {
            m_strLevel.color = Color.black;
            PlayerEquipments playerEquipments = GameData.Instance.CurrentPlayerData.mPlayerEquipments;
            playerEquipments.Sort(Equipment.SortByLevelFunc);
            FillEquipmentList();
        }
        else {
            m_strLevel.color = defaultToggleTextColor;
        }
    }
    #endregion
}
