/*
 * Lets the player pick a missile for one of a lineup slot's two selectable missile positions.
 * Create builds the prefab UI and wires up three sort toggles and a back button. Enter reads the
 * slot and the position from the scene data and applies the default sort. Each active toggle sorts
 * the player's missiles and calls FillMissileList, which drops missiles that cannot be picked and
 * places the rest in a scrolling list whose cell UI comes from CreateMissileUICell. Tapping a
 * missile checks for fire-round conflicts, may ask to confirm taking it from another slot, then
 * sends the update and returns to LineupBaseScene.
 */
using System.Collections.Generic;

using LitJson;
using Britero;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LineupMissileSelectScene : Britero.Scene
{
    private Text m_strDefault;
    private Text m_strRating;
    private Text m_strLevel;

    private ScrollRect m_scrollRect;
    private GameObject m_panDownIconRight;
    private GameObject m_panDownIconLeft;

    /// <summary>
    /// Holds the positioned cells added in FillMissileList; their UI comes from CreateCellUIFunc,
    /// which FillMissileList sets to CreateMissileUICell.
    /// </summary>
    private DynamicList m_contentList = new DynamicList();

    private LineupSlot m_linupSlot;
    /// <summary>
    /// Which missile position is being edited. 1 writes Missile2Id and 2 writes Missile3Id; with
    /// any other value a tap on a usable missile sends nothing.
    /// </summary>
    private int m_slotIndex;


    private enum FilterType
    {
        Default,
        Rating,
        Level
    }

    public LineupMissileSelectScene()
    {
        CacheGroupName = "lineup";
    }

    /// <summary>
    /// Label color for an unselected sort toggle; the selected toggle's label is drawn black.
    /// </summary>
    private readonly static Color defaultToggleTextColor = new Color(1.0f, 0.9764706f, 0.7294118f);

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Lineup/lineup_missile_select");

        Toggle defaultToggle = FindChildObject("toggle_default").GetComponent<Toggle>();
        AddToggleAction(defaultToggle, OnToggleDefault);
        m_strDefault = FindChildObject("str_default").GetComponent<Text>();

        Toggle ratingToggle = FindChildObject("toggle_rating").GetComponent<Toggle>();
        AddToggleAction(ratingToggle, OnToggleRating);
        m_strRating = FindChildObject("str_rating").GetComponent<Text>();

        Toggle toggleLevel = FindChildObject("toggle_level").GetComponent<Toggle>();
        AddToggleAction(toggleLevel, OnToggleLevel);
        m_strLevel = FindChildObject("str_level").GetComponent<Text>();

        m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        m_contentList.SetScrollRect(m_scrollRect);

        m_panDownIconRight = FindChildObject("pan_downicon_right");
        m_panDownIconLeft = FindChildObject("pan_downicon_left");

        AddButtonAction("btn_back", () =>
        {
            SceneManager.Instance.GoBack();

        }, true);

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("TopBlackBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        // Both keys must be present in data. They are stored before ChangeFilter because filling
        // the list and the usability check both read them.
        m_linupSlot = (LineupSlot)data["lineupSlot"];
        m_slotIndex = (int)data["slotIndex"];

        // Runs the default sort and the first fill of the list.
        ChangeFilter(FilterType.Default);
    }

    public override void Exit()
    {
        // Only starts the exit animation; hiding and unloading the list happen later in DidOut.
        m_anim.SetTrigger("out");
    }

    public override void DidOut()
    {
        Hide();

        UnloadList();
    }

    private void UnloadList()
    {
        m_contentList.UnloadList();
    }

    /// <summary>
    /// Rebuilds the list from scratch. It clears the cells, builds the list of candidate missiles,
    /// then adds cells in groups of eight and sets the content width so the list scrolls sideways.
    /// </summary>
    private void FillMissileList()
    {
        m_contentList.CreateCellUIFunc = CreateMissileUICell;

        m_contentList.ClearList();

        RectTransform rt = m_scrollRect.transform as RectTransform;
        Rect rect = rt.rect;
        float width = rect.width;
        GameObject cellPrefab = PrefabManager.Instance.GetPrefab("UI/Missile/missile_cell") as GameObject;
        float cellWidth = cellPrefab.GetComponent<RectTransform>().rect.width;
        float cellHight = cellPrefab.GetComponent<RectTransform>().rect.height;

        PlayerMissiles playerMissiles = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
        List<Missile> missifleList = playerMissiles.Missiles;
        List<Missile> missifleList2 = new List<Missile>();
        for (int j = 0; j < missifleList.Count; j++)
        {
            // Skips innate missiles and any missile already in this slot's second or third
            // position, so neither can be picked again here.
            if (missifleList[j].IsInnateMissile == 1 || missifleList[j].Id == m_linupSlot.Missile2Id || missifleList[j].Id == m_linupSlot.Missile3Id)
            {
                continue;
            }
            else
            {
                missifleList2.Add(missifleList[j]);
            }
        }

        int row = 8;
        int missileCount = missifleList2.Count;
        // Pads the cell count up to whole groups of eight, with at least 24. Example: 10 missiles
        // give (1+1)*8 = 16, raised to 24; 16 give 24. An exact multiple still gets one extra
        // empty group, so 24 missiles give 32.
        int totalCellCount = (missileCount / row + 1) * row;
        totalCellCount = totalCellCount < 24 ? 24 : totalCellCount;
        // Each group of eight takes half the view width when the screen is narrower than 17:10,
        // and a third of it otherwise.
        float widthOffset = Screen.width * 10 < Screen.height * 17 ? width / 2 : width / 3;
        float totalWidth = totalCellCount / row * widthOffset;

        float cellX = 0;
        float cellY = 0;
        int mod;
        int index;

        for (int i = 0; i < totalCellCount; i++)
        {
            // Within a group, mod is the row (0,0,0,1,1,1,2,2) and index is the column
            // (0,1,2,0,1,2,0,1). The last slot moves from the middle column to the right, so the
            // bottom row has only a left and a right cell.
            mod = i % row / 3;
            index = i % row % 3;
            if (mod == 2 && index == 1)
            {
                index = 2;
            }
            // Columns sit 0.75 cell widths apart around the group's center, and the middle column
            // drops half a cell, which staggers the pattern. Example: i = 4 (row 1, middle) lands
            // at x = 0.5*widthOffset, y = -cellHight/2, while i = 0 lands at x = 0.5*widthOffset -
            // 0.75*cellWidth, y = cellHight.
            cellX = (i / row + 0.5f) * widthOffset;
            cellX += (index - 1) * cellWidth * 0.75f;
            cellY = -((mod - 1) * cellHight + index % 2 * (cellHight / 2));
            // Positions past the real missiles get null data, which CreateMissileUICell turns into
            // empty placeholder cells.
            if (i < missileCount)
            {
                m_contentList.AddCell(missifleList2[i], cellX, cellY, cellWidth, cellHight, 0f, 0.5f);
            }
            else
            {
                m_contentList.AddCell(null, cellX, cellY, cellWidth, cellHight, 0f, 0.5f);
            }
        }
        m_contentList.EndFillList(new Vector2(totalWidth, m_scrollRect.content.sizeDelta.y));
        UIUtils.SetScrollRrectListener(m_scrollRect, m_panDownIconRight, m_panDownIconLeft, false);
    }

    /// <summary>
    /// Builds the UI for one list cell at the position FillMissileList gave it: a missile panel for
    /// real data, an empty panel otherwise.
    /// </summary>
    private GameObject CreateMissileUICell(GameObject parent, DynamicListCell cell)
    {
        float cellX = cell.x;
        float cellY = cell.y;
        GameObject cellObject = null;
        if (cell.cellData != null)
        {
            Missile missile = cell.cellData as Missile;
            // Usability is computed once, when the cell is built. The tap handler and the alpha
            // both use that captured value, so they reflect the slot's missiles at build time.
            bool usable = CheckMissileUsable(missile);
            MissileCellPan missileCellPan = new MissileCellPan();
            cellObject = missileCellPan.Create(this, parent);
            missileCellPan.RefreshData(missile, () =>
            {
                if (!usable)
                {
                    // The prompt is filled with the missile's fire_round, the value that clashes
                    // in CheckMissileUsable.
                    UIUtils.ShowPromptMessage(this, string.Format(TextData.Instance["can_not_use_this_missile"], (int)missile.StaticData["fire_round"]));
                    return;
                }
                // Sends the update for the position being edited. On the server's reply the player
                // data is updated and the scene returns to LineupBaseScene.
                UnityAction OnOk = () =>
                {
                    if (m_slotIndex == 1)
                    {
                        HttpClient.UpdateLineupSlotMissile2(m_linupSlot.Id, missile.Id, (JsonData jsonData) =>
                        {
                            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                            SceneManager.Instance.BackToScene("LineupBaseScene");
                        });
                    }
                    else if (m_slotIndex == 2)
                    {
                        HttpClient.UpdateLineupSlotMissile3(m_linupSlot.Id, missile.Id, (JsonData jsonData) =>
                        {
                            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                            SceneManager.Instance.BackToScene("LineupBaseScene");
                        });
                    }
                };

                // A missile already assigned to a slot needs a confirmation naming that slot's
                // fighter before OnOk runs; an unassigned missile is applied at once.
                if (missile.LineupSlotId != string.Empty)
                {
                    LineupSlot lineSlotTemp = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.GetLineupSlotByObjectId(missile.LineupSlotId);
                    Fighter fighterTemp = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(lineSlotTemp.FighterId);
                    UIUtils.ShowMessageBoxTwoButton(string.Format(TextData.Instance["change_used_missile_warning"], fighterTemp.GetName()), OnOk, true);
                }
                else
                {
                    OnOk();
                }
            });
            missileCellPan.SetAlpha(!usable);
            cellObject.transform.localPosition = new Vector2(cellX, cellY);
            missileCellPan.ChangeSelectState(false, missile);
        }
        else
        {
            MissileCellEmptyPan cellPan = new MissileCellEmptyPan();
            cellObject = cellPan.Create(this, parent);
            cellPan.RefreshData(false, null, null);
            cellObject.transform.localPosition = new Vector2(cellX, cellY);
        }
        return cellObject;
    }

    /// <summary>
    /// Calls all three handlers so the chosen label turns black and the other two reset; only the
    /// chosen handler sorts and refills the list.
    /// </summary>
    private void ChangeFilter(FilterType filterType)
    {
        OnToggleDefault(filterType == FilterType.Default);
        OnToggleRating(filterType == FilterType.Rating);
        OnToggleLevel(filterType == FilterType.Level);
    }

    /// <summary>
    /// A missile is unusable when its fire_round equals that of the slot's first missile, or that
    /// of the other selectable missile (Missile3 when editing position 1, Missile2 when editing
    /// position 2). A null other missile is skipped. Example: first missile fire_round 1 and
    /// candidate 1 give false; candidate 3 with Missile3 at 3 and slotIndex 1 also gives false.
    /// </summary>
    private bool CheckMissileUsable(Missile missile)
    {
        Missile innateMissile1 = GameData.Instance.CurrentPlayerData.mPlayerMissiles.GetMissileByObjectId(m_linupSlot.Missile1Id);
        Missile innateMissile2 = GameData.Instance.CurrentPlayerData.mPlayerMissiles.GetMissileByObjectId(m_linupSlot.Missile2Id);
        Missile innateMissile3 = GameData.Instance.CurrentPlayerData.mPlayerMissiles.GetMissileByObjectId(m_linupSlot.Missile3Id);

        int fireRound = (int)missile.StaticData["fire_round"];
        if (fireRound == (int)innateMissile1.StaticData["fire_round"])
        {
            return false;
        }
        if (m_slotIndex == 1 && innateMissile3 != null && fireRound == (int)innateMissile3.StaticData["fire_round"])
        {
            return false;
        }
        if (m_slotIndex == 2 && innateMissile2 != null && fireRound == (int)innateMissile2.StaticData["fire_round"])
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// When on, draws the label black, sorts with the default order and refills. FillMissileList
    /// reads playerMissiles.Missiles, so the sort must come first. When off, it only restores the
    /// label color.
    /// </summary>
    private void OnToggleDefault(bool isOn)
    {
        if (isOn)
        {
            m_strDefault.color = Color.black;
            PlayerMissiles playerMissiles = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
            playerMissiles.Sort(Missile.SortByDefaultFunc);
            FillMissileList();
        }
        else
        {
            m_strDefault.color = defaultToggleTextColor;
        }
    }

    /// <summary>
    /// Same pattern as OnToggleDefault, using Missile.SortByRatingUpFunc.
    /// </summary>
    private void OnToggleRating(bool isOn)
    {
        if (isOn)
        {
            m_strRating.color = Color.black;
            PlayerMissiles playerMissiles = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
            playerMissiles.Sort(Missile.SortByRatingUpFunc);
            FillMissileList();
        }
        else
        {
            m_strRating.color = defaultToggleTextColor;
        }
    }

    /// <summary>
    /// Same pattern as OnToggleDefault, using Missile.SortByLevelFunc.
    /// </summary>
    private void OnToggleLevel(bool isOn)
    {
        if (isOn)
        {
            m_strLevel.color = Color.black;
            PlayerMissiles playerMissiles = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
            playerMissiles.Sort(Missile.SortByLevelFunc);
            FillMissileList();
        }
        else
        {
            m_strLevel.color = defaultToggleTextColor;
        }
    }
}
