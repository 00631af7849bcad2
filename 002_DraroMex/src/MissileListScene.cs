/*
 * Lists the player's non-innate missiles in a horizontally scrolling grid, sorted by one of three
 * toggles. Create wires the toggles, the scroll view and the back button, and sets the starting
 * filter. Enter adds shared background scenes and reapplies the remembered filter through
 * ChangeFilter. The active toggle handler sorts the player's PlayerMissiles and rebuilds the
 * DynamicList in FillMissileList. That list creates cell objects through CreateMissileUICell, and
 * tapping a filled cell pushes MissileInformationScene with that missile. DidOut hides the scene
 * and unloads the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

// 导弹列表. 显示现有导弹
public class MissileListScene : Scene
{
    Text m_strDefault;
    Text m_strRating;
    Text m_strLevel;
    ScrollRect m_scrollRect;
    GameObject m_panDownIconRight;
    GameObject m_panDownIconLeft;
    /// <summary>
    /// Holds the cell data and positions. Cell objects come from CreateCellUIFunc, which
    /// FillMissileList sets.
    /// </summary>
    DynamicList m_contentList = new DynamicList();
    /// <summary>
    /// Kept between visits, so a later Enter restores the last chosen sort.
    /// </summary>
    FilterType m_currentFilter;

    //Do not delete the toggle color
    private static readonly UnityEngine.Color defaultToggleTextColor = new UnityEngine.Color(1f, 0.9764706f, 0.7294118f);

    // 构造函数
    public MissileListScene()
    {
        CacheGroupName = "missile";
    }

    // 构建
    public override GameObject Create()
    {
        // 创建并缓存Prefab
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Missile/missile_list");

        Toggle defaultToggle = this.FindChildObject("toggle_default").GetComponent<Toggle>();
        AddToggleAction(defaultToggle, OnToggleDefault);
        m_strDefault = this.FindChildObject("str_default").GetComponent<Text>();

        Toggle ratingToggle = this.FindChildObject("toggle_rating").GetComponent<Toggle>();
        AddToggleAction(ratingToggle, OnToggleRating);
        m_strRating = this.FindChildObject("str_rating").GetComponent<Text>();

        Toggle levelToggle = this.FindChildObject("toggle_level").GetComponent<Toggle>();
        AddToggleAction(levelToggle, OnToggleLevel);
        m_strLevel = this.FindChildObject("str_level").GetComponent<Text>();

        m_scrollRect = this.FindChildObject("scroll_view").GetComponent<ScrollRect>();
        m_panDownIconRight = this.FindChildObject("pan_downicon_right");
        m_panDownIconLeft = this.FindChildObject("pan_downicon_left");
        m_contentList.SetScrollRect(m_scrollRect);

        this.AddButtonAction("btn_back", () => {
            // 返回场景
            SceneManager.Instance.GoBack();
        });

        // Set only in Create, so the first visit sorts by the default order.
        m_currentFilter = FilterType.Default;

        return RootObject;
    }

    // 进入场景
    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // 加入黑色背景公共Scene
        SceneManager.Instance.AddSharedScene("TopBlackBg", null, null);

        // 添加背景Scene
        SceneManager.Instance.AddSharedScene("LoginBg", null, null);

        // 添加TopInfoBar的Scene
        SceneManager.Instance.AddSharedScene("TopInfoBar", null, null);

        // Rebuilds the list on every entry, because DidOut unloads it.
        ChangeFilter(m_currentFilter);
    }

    // 离开场景
    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }

    public override void DidOut()
    {
        // Hides the scene and unloads the list once the out animation is done, so the next Enter
        // must refill it.
        Hide();
        UnloadList();
    }

    private void UnloadList()
    {
        m_contentList.UnloadList();
    }

    // 填充导弹列表
    private void FillMissileList()
    {
        // The factory is set before ClearList, so any cell built afterwards uses this scene's
        // layout.
        m_contentList.CreateCellUIFunc = CreateMissileUICell;
        m_contentList.ClearList();

        RectTransform scrollRectTransform = m_scrollRect.transform as RectTransform;
        Rect scrollRect = scrollRectTransform.rect;
        float autoWidth = scrollRect.width;

        GameObject cellPrefab = PrefabManager.Instance.GetPrefab("UI/Missile/missile_cell") as GameObject; ;
        float cellWidth = cellPrefab.GetComponent<RectTransform>().rect.width;
        float cellHeight = cellPrefab.GetComponent<RectTransform>().rect.height;

        PlayerMissiles pm = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
        List<Missile> indexMissileList = pm.Missiles;

        List<Missile> missileList = new List<Missile>();
        for(int i = 0; i < indexMissileList.Count; i++)
        {
            if (indexMissileList[i].IsInnateMissile == 0)
            {
                missileList.Add(indexMissileList[i]);
            }
        }

        // Each group of 8 cells fills one column block. The total is count/8 + 1 whole groups, so
        // an exact multiple still gets one more group (16 gives 24). There are never fewer than 24
        // cells: 0 to 15 missiles all give 24.
        int widthCell = 8;
        int count = missileList.Count;
        int allCellCount = (count/widthCell + 1) * widthCell;
        allCellCount = allCellCount < 24 ? 24 : allCellCount;
        
        // The aspect check tests width/height < 1.7. For example, 1600x1200 gives 16000 < 20400,
        // so each group is half the scroll view wide. Wider screens use one third.
        float paddingX = Screen.width*10 < Screen.height * 17 ? autoWidth*0.5f: autoWidth / 3;
        // The content width is groups × group width. For example, 24 cells make 3 groups, which is
        // 1.5 scroll widths at half-width spacing.
        float allLengthX = allCellCount / widthCell * paddingX;
        float posx = 0;
        float posy = 0;
        
        for (int i = 0; i < allCellCount; ++i)
        {
            // Within a group k = i % 8, x2 picks the row (0,0,0,1,1,1,2,2) and y picks the column
            // (0,1,2,0,1,2,0,1). The last cell is moved from column 1 to column 2, so the third
            // row has only the outer two columns.
            int x2 = (i % widthCell) / 3;
            int y = (i % widthCell) % 3;
            if (x2 == 2 && y == 1)
            {
                y = 2;
            }

            // Columns sit 0.75 of a cell width left of, on, or right of the group centre. For
            // example, i = 9 is group 1, column 1, so posx = 1.5 × paddingX.
            posx = (i / widthCell + 0.5f) * paddingX;
            posx += (y - 1) * cellWidth * 0.75f;

            // Rows are at +h, 0 and -h, and the middle column drops by half a cell, which gives a
            // staggered pattern. For example, i = 4 (row 1, column 1) gives posy = -h/2, and i = 9
            // gives +h/2.
            posy = -((x2 - 1) * cellHeight + (y % 2) * cellHeight / 2);
            // The first count slots carry missiles. The rest carry null and are drawn as empty
            // cells.
            if (i < count)
            {
                m_contentList.AddCell(missileList[i], posx, posy, cellWidth, cellHeight);
            }
            else
            {
                m_contentList.AddCell(null, posx, posy, cellWidth, cellHeight);
            }

        }

        // Only the content width is set. The existing content height is kept.
        m_contentList.EndFillList(new Vector2(allLengthX, m_scrollRect.content.sizeDelta.y));

        UIUtils.SetScrollRrectListener(m_scrollRect, m_panDownIconRight, m_panDownIconLeft, false);
    }

    /// <summary>
    /// Called by DynamicList for each cell it shows. A null cellData makes an empty placeholder.
    /// Otherwise cellData is cast to Missile with as.
    /// </summary>
    private GameObject CreateMissileUICell(GameObject parent, DynamicListCell cell)
    {
        float x = cell.x;
        float y = cell.y;
        GameObject objPan = null;

        if (cell.cellData != null)
        {
            Missile m = cell.cellData as Missile;
            var missilecellPan = new MissileCellPan();

            objPan = missilecellPan.Create(this, parent);
            missilecellPan.RefreshData(m, ()=>{
                Dictionary<string, object> sceneData = new Dictionary<string, object>();
                sceneData["missile"] = m;
                SceneManager.Instance.PushScene("MissileInformationScene", null, sceneData, true, false);
            });
            objPan.transform.localPosition = new Vector2(x, y);
        }
        else
        {
            // Placeholders get no missile and no click action.
            var missilecellPan = new MissileCellEmptyPan(); 
            objPan = missilecellPan.Create(this, parent);
            missilecellPan.RefreshData(false, null, null);
            objPan.transform.localPosition = new Vector2(x, y);
        }

        return objPan;
    }

    // 切换过滤器
    private void ChangeFilter(FilterType filterType)
    {
        // All three handlers run, but only the one for filterType receives true. That one sorts
        // and refills once, and the other two only reset their label colours.
        OnToggleDefault(filterType == FilterType.Default);
        OnToggleRating(filterType == FilterType.Rating);
        OnToggleLevel(filterType == FilterType.Level);
    }

    // toggle
    private void OnToggleDefault(bool isOn)
    {
        if (isOn)
        {
            m_currentFilter = FilterType.Default;
            m_strDefault.color = Color.black;

            PlayerMissiles pds = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
            // FillMissileList reads pm.Missiles in its current order, so the sort must come before
            // the refill.
            pds.Sort(Missile.SortByDefaultFunc);

            FillMissileList();
        }
        else
        {
            m_strDefault.color = defaultToggleTextColor;
        } 
    }

    // toggle
    private void OnToggleRating(bool isOn)
    {
        if (isOn)
        {
            m_currentFilter = FilterType.Rating;
            m_strRating.color = Color.black;

            PlayerMissiles pds = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
            // Rating sort, then refill. The false branch below only restores the label colour.
            pds.Sort(Missile.SortByRatingUpFunc);

            FillMissileList();
        }
        else
        {
            m_strRating.color = defaultToggleTextColor;
        }
    }

    // toggle
    private void OnToggleLevel(bool isOn)
    {
        if (isOn)
        {
            m_currentFilter = FilterType.Level;
            m_strLevel.color = Color.black;

            PlayerMissiles pds = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
            // Level sort, then refill.
            pds.Sort(Missile.SortByLevelFunc);

            FillMissileList();
        }
        else
        {
            m_strLevel.color = defaultToggleTextColor;
        }
    }

    // 过滤器类型
    enum FilterType
    {
        /// <summary>
        /// Each value matches one toggle.
        /// </summary>
        Default,
        Rating,
        Level
    }
}
