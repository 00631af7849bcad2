/*
 * Shows the player's fighters that sit in neither a lineup slot nor a wing position, three to a
 * column in a horizontally scrolling list, and sends the tapped fighter to the server for
 * whichever target the caller passed. Create binds the three sort toggles and the scroll view
 * once. Enter resets to the default sort, which re-sorts the fighters and rebuilds the list, then
 * reads the target from the data dictionary. Each toggle handler recolours its label and, when
 * turned on, re-sorts and refills. Exit starts the out animation, and DidOut hides the scene and
 * unloads the cells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Britero;
using LitJson;

public class LineupFighterSelectScene : Scene
{
    /// <summary>
    /// Label colour for a toggle that is off; the toggle that is on gets a black label instead.
    /// </summary>
    private static readonly Color defaultToggleTextColor = new Color(255.0f / 255.0f, 249.0f / 255.0f, 186.0f / 255.0f, 255.0f / 255.0f); //fff9ba
    
    private Toggle m_toggleDefault = null;
    private Toggle m_toggleRating = null;
    private Toggle m_toggleLevel = null;

    private Text m_strDefault = null;
    private Text m_strRating = null;
    private Text m_strLevel = null;

    private ScrollRect m_scrollRect = null;
    /// <summary>
    /// Set by whichever toggle handler last turned on; Create and Enter both reset it to Default.
    /// </summary>
    private FilterType m_currentFilter = FilterType.Default;

    /// <summary>
    /// Holds each cell's data and position; the cell objects themselves are built through
    /// CreateCellUIFunc.
    /// </summary>
    private DynamicList m_contentList = new DynamicList();

    private string m_lineupSlotId = null;
    /// <summary>
    /// -1 means no wing position was given; it is only read when m_isWingPosition is true.
    /// </summary>
    private int m_wingPositionIndex = -1;

    /// <summary>
    /// The click handler tests m_isLineup before m_isWingPosition, so if both keys were passed the
    /// lineup request is sent.
    /// </summary>
    private bool m_isLineup = false;
    private bool m_isWingPosition = false;

    public LineupFighterSelectScene()
    {
        CacheGroupName = "lineup";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Lineup/lineup_fighter_select");

        m_toggleDefault = FindChildObject("toggle_default").GetComponent<Toggle>();
        m_toggleRating = FindChildObject("toggle_rating").GetComponent<Toggle>();
        m_toggleLevel = FindChildObject("toggle_level").GetComponent<Toggle>();

        m_strDefault = FindChildObject("str_default").GetComponent<Text>();
        m_strRating = FindChildObject("str_rating").GetComponent<Text>();
        m_strLevel = FindChildObject("str_level").GetComponent<Text>();

        m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();

        AddToggleAction(m_toggleDefault, OnToggleDefault);
        AddToggleAction(m_toggleRating, OnToggleRating);
        AddToggleAction(m_toggleLevel, OnToggleLevel);

        m_contentList.SetScrollRect(m_scrollRect);

        AddButtonAction(
            "btn_back",
            () => SceneManager.Instance.GoBack()
            );

        m_currentFilter = FilterType.Default;

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("TopBlackBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        // Refilling on every entry keeps the list in step with fighters assigned since the last
        // visit. The target fields set below are only read when a cell is clicked, so setting them
        // after the fill is fine.
        m_currentFilter = FilterType.Default;
        ChangeFilter(m_currentFilter);

        if (data.ContainsKey("lineupSlotId"))
        {
            // When the key is missing, m_lineupSlotId keeps its old value, but m_isLineup is
            // false, so that value is not sent.
            m_lineupSlotId = ((String)data["lineupSlotId"]);
            m_isLineup = true;
        }
        else
        {
            m_isLineup = false;
        }

        if (data.ContainsKey("wingPositionIndex"))
        {
            // An unboxing cast, so the stored value must be a boxed int or the cast throws.
            m_wingPositionIndex = ((int)data["wingPositionIndex"]);
            m_isWingPosition = true;
        }
        else
        {
            m_isWingPosition = false;
        }
    }

    public override void Exit()
    {
        // Only the animation starts here; hiding and releasing the cells happen in DidOut.
        m_anim.SetTrigger("out");
    }

    public override void DidOut()
    {
        Hide();

        // Cells are released on leaving; the next Enter rebuilds them.
        UnloadList();
    }


    private void UnloadList()
    {
        m_contentList.UnloadList();
    }

    private void FillFighterList()
    {
        m_contentList.CreateCellUIFunc = CreateFighterUICell;
        m_contentList.ClearList();

        RectTransform scrollRectTransform = m_scrollRect.transform as RectTransform;
        Rect scrollRect = scrollRectTransform.rect;
        // The viewport height places the first row at the top: each cell's y is measured down from
        // half this height.
        float fPanelHeight = scrollRect.height;

        GameObject prefab = PrefabManager.Instance.GetPrefab("UI/Fighter/pan_btn_fighter") as GameObject;

        RectTransform prefabRectTransform = prefab.GetComponent<RectTransform>();
        float fPrefabWidth = prefabRectTransform.rect.width;
        float fPrefabHeight = prefabRectTransform.rect.height;
        // The anchor midpoint is what is passed as the cell pivot.
        float fPivotX = (prefabRectTransform.anchorMin.x + prefabRectTransform.anchorMax.x) / 2.0f;
        float fPivotY = (prefabRectTransform.anchorMin.y + prefabRectTransform.anchorMax.y) / 2.0f;

        PlayerFighters playerFighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;
        List<Fighter> fighters = playerFighters.Fighters;
        List<Fighter> fightersForDisplay = new List<Fighter>();

        for (int i = 0; i < fighters.Count; ++i )
        {
            // Only free fighters are listed: no lineup slot id (null or empty) and wing position
            // index -1.
            if (fighters[i].LineupSlotId == null || fighters[i].LineupSlotId == string.Empty)
            {
                if (fighters[i].WingPositionIndex == -1)
                {
                    fightersForDisplay.Add(fighters[i]);
                }
            }
        }

        int fighterCount = fightersForDisplay.Count;
        // Number of columns at three fighters each; for example, 7 fighters give ceil(7 / 3) = 3
        // columns.
        int col = Mathf.CeilToInt((float)fighterCount / 3.0f);

        float paddingX = 10.0f;
        float paddingY = 15.0f;

        // Each column takes its width plus padding, with one extra padding at the end; for
        // example, a width of 200 and 3 columns give 3 * 210 + 10 = 640.
        float tempContentWidth = col * (fPrefabWidth + paddingX) + paddingX;
        float positionX = 0.0f;
        float positionY = 0.0f;
        for (int fighterIndex = 0; fighterIndex < fighterCount; ++fighterIndex)
        {
            // Cells fill column by column. Example with width 200, height 100 and viewport height
            // 400: index 4 is column 1, row 1, so x = 100 + 1 * 210 = 310 and y = 200 - (50 + 1 *
            // 115) = 35.
            int tempColIndex = fighterIndex / 3;
            int tempRowIndex = fighterIndex % 3;

            positionX = fPrefabWidth / 2.0f + tempColIndex * (fPrefabWidth + paddingX);
            positionY = fPanelHeight / 2.0f - (fPrefabHeight / 2.0f + tempRowIndex * (fPrefabHeight + paddingY));

            m_contentList.AddCell(
                fightersForDisplay[fighterIndex],
                positionX,
                positionY,
                fPrefabWidth,
                fPrefabHeight,
                fPivotX,
                fPivotY
                );
        }

        float minDisplayWidth = ((RectTransform)m_scrollRect.transform).rect.width;
        // The content is never narrower than the viewport, so a short list is not shrunk below the
        // visible area.
        tempContentWidth = tempContentWidth < minDisplayWidth ? minDisplayWidth : tempContentWidth;

        // Only the width changes; the content keeps its current height.
        m_contentList.EndFillList(
            new Vector2(tempContentWidth, m_scrollRect.content.sizeDelta.y)
            );
    }

    private GameObject CreateFighterUICell(GameObject parent, DynamicListCell cell)
    {
        float positionX = cell.x;
        float positionY = cell.y;

        Fighter fighter = cell.cellData as Fighter;

        // This prefab is only used as the source of the rotation copied below; the instance itself
        // comes from a different prefab path.
        GameObject prefab = PrefabManager.Instance.GetPrefab("UI/Fighter/fighter_list_cell") as GameObject;

        /*
         * 关于物体属性设置的顺序 和 生成方式
         * 属性设置的顺序按照代码的书写顺序, 没有写的就直接取默认值
         * 虽然Transform是类的默认属性, 但这里是直接通过设置物体的属性生成物体的
         * 所以设置的顺序应该为: localRotation => localScale => localPosition
         * 这样设置的localPosition才会正确
         * 
         * 但是当通过父级参数, 设置父物体的方式生成物体时(如下面的代码)
         * 生成的物体则会跟随父物体的属性变化
         * */
        GameObject gameObject = InstantiatePrefab(m_scrollRect.content.gameObject, "UI/Fighter/pan_btn_fighter");
        gameObject.transform.localRotation = new Quaternion(prefab.transform.localRotation.x, prefab.transform.localRotation.y, prefab.transform.localRotation.z, prefab.transform.localRotation.w);

        // create fighter button
        FighterButton fighterButton = new FighterButton();
        fighterButton.Create(gameObject);
        fighterButton.RefreshData(fighter);
        // The handler captures this cell's fighter and reads the target flags at click time. If
        // neither flag is set, the click sends nothing.
        fighterButton.SetButtonAction(() =>
        {
            if (m_isLineup)
            {
                HttpClient.UpdateLineupSlotFighter(m_lineupSlotId, fighter.Id, (JsonData jsonData) =>
                {
                    // The slot's Missile2Id is read before and after UpdateAll on the same slot
                    // object; the prompt appears only when the two values differ.
                    LineupSlot slot = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.GetLineupSlotByObjectId(m_lineupSlotId);

                    String last2MissileId = slot.Missile2Id;

                    GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

                    String curr2MissileId = slot.Missile2Id;

                    SceneManager.Instance.GoBack();

                    if (!last2MissileId.Equals(curr2MissileId))
                    {
                        UIUtils.ShowPrompt(null, "same_round_missile_be_removed");
                    }
                });
            }
            else if (m_isWingPosition)
            {
                HttpClient.UpdateWingPosition(fighter.Id, m_wingPositionIndex, (JsonData jsonData) =>
                {
                    GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

                    SceneManager.Instance.GoBack();
                });
            }
        });

        // The position computed in FillFighterList is applied last, after the button is set up.
        gameObject.transform.localPosition = new Vector2(positionX, positionY);

        return gameObject;
    }

    /// <summary>
    /// Exactly one handler gets true, so the list is sorted and filled once and the other two
    /// labels are recoloured. This does not change the Toggle components' isOn state.
    /// </summary>
    private void ChangeFilter(FilterType filterType)
    {
        OnToggleDefault(filterType == FilterType.Default);
        OnToggleRating(filterType == FilterType.Rating);
        OnToggleLevel(filterType == FilterType.Level);
    }

    /// <summary>
    /// When on, sorts the player's fighter collection with the default comparison and refills;
    /// FillFighterList keeps that order while filtering.
    /// </summary>
    private void OnToggleDefault(bool isOn)
    {
        if (isOn)
        {
            m_currentFilter = FilterType.Default;

            m_strDefault.color = Color.black;
            PlayerFighters playerFighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;
            playerFighters.Sort(Fighter.SortFunc);

            FillFighterList();
        }
        else
        {
            m_strDefault.color = defaultToggleTextColor;
        }
    }

    private void OnToggleRating(bool isOn)
    {
        if (isOn)
        {
            m_currentFilter = FilterType.Rating;
            m_strRating.color = Color.black;
            PlayerFighters playerFighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;
            playerFighters.Sort(Fighter.SortByRatingFunc);

            FillFighterList();
        }
        else
        {
            m_strRating.color = defaultToggleTextColor;
        }
    }

    private void OnToggleLevel(bool isOn)
    {
        if (isOn)
        {
            m_currentFilter = FilterType.Level;
            m_strLevel.color = Color.black;
            PlayerFighters playerFighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;
            playerFighters.Sort(Fighter.SortByLevelFunc);

            FillFighterList();
        }
        else
        {
            m_strLevel.color = defaultToggleTextColor;
        }
    }

    #region Sub In Scene Types

    /// <summary>
    /// Sort modes, one per toggle.
    /// </summary>
    enum FilterType
    {
        Default,
        Rating,
        Level
    }

    #endregion
}
