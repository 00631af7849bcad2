/*
 * Lets the player choose missiles to consume while upgrading another missile. Enter reads the
 * target "missile" and the caller's "expendMissileList", then copies that list into a working
 * selection. Tapping a cell adds or removes it from the selection, up to
 * MissileUpgradeScene.MAX_EXPEND_MISSILE_NUMBER. Confirm writes the selection back into the
 * caller's own list object before going back. The plain back button leaves that list unchanged.
 * The grid layout and the toggle sorting work as in the missile list scene, but with two rating
 * filters.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

// 用于升级的导弹选择列表
public class MissileSelectScene : Scene
{
    Text m_strRatingDown;
    Text m_strRatingUp;
    ScrollRect m_scrollRect;
    GameObject m_panDownIconRight;
    GameObject m_panDownIconLeft;
    /// <summary>
    /// Rebuilt on every sort. Cell objects are made through CreateMissileUICell.
    /// </summary>
    DynamicList m_contentList = new DynamicList();

    //Do not delete the toggle color
    private static readonly UnityEngine.Color defaultToggleTextColor = new UnityEngine.Color(1f, 0.9764706f, 0.7294118f);

    // 升级导弹
    Missile m_missile;
    // 被消耗的导弹列表
    List<Missile> m_expendMissileList;
    // 选中要消耗的导弹
    List<Missile> m_selectedMissileList;

    // 构造函数
    public MissileSelectScene()
    {
        // Shares the "missile" cache group with the other missile scenes.
        CacheGroupName = "missile";
    }

    // 构建
    public override GameObject Create()
    {
        // 创建并缓存Prefab
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Missile/missile_select_list");

        Toggle ratingDownToggle = this.FindChildObject("toggle_rating_down").GetComponent<Toggle>();
        AddToggleAction(ratingDownToggle, OnToggleRatingDown);
        m_strRatingDown = this.FindChildObject("str_rating_down").GetComponent<Text>();

        Toggle ratingUpToggle = this.FindChildObject("toggle_rating_up").GetComponent<Toggle>();
        AddToggleAction(ratingUpToggle, OnToggleRatingUp);
        m_strRatingUp = this.FindChildObject("str_rating_up").GetComponent<Text>();

        m_scrollRect = this.FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        m_contentList.SetScrollRect(m_scrollRect);
        m_panDownIconRight = this.FindChildObject("pan_downicon_right");
        m_panDownIconLeft = this.FindChildObject("pan_downicon_left");

        this.AddButtonAction("btn_back", () => {
            // 返回场景
            SceneManager.Instance.GoBack();
        });

        // 选择
        this.AddButtonAction("btn_confirm", () => {
            
            // 将当前选择的导弹设置为带入的导弹列表
            m_expendMissileList.Clear();
            // The caller's list is cleared and refilled in place instead of replaced. Whoever
            // passed it in, such as the upgrade scene, holds the same object and sees the new
            // contents.
            for (int i = 0; i < m_selectedMissileList.Count; i++)
            {
                m_expendMissileList.Add(m_selectedMissileList[i]);
            }

            // 返回场景
            SceneManager.Instance.GoBack();
        });

        // Created once here, then cleared and reused by every Enter, so Create must run first.
        m_selectedMissileList = new List<Missile>();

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

        // 加载传入数据
        m_missile = (Missile)data["missile"];

        // Must be a List<Missile>. A missing key or another type throws here.
        m_expendMissileList = (List<Missile>)data["expendMissileList"];
        m_selectedMissileList.Clear();

        // Edits go to a copy, so leaving with back discards them.
        for (int i = 0; i < m_expendMissileList.Count; i++)
        {
            m_selectedMissileList.Add(m_expendMissileList[i]);
        }

        // Every visit starts with rating-down order, because no filter is remembered between
        // visits.
        ChangeFilter(FilterType.RatingDown);
    }

    // 离开场景
    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }

    /// <summary>
    /// The list is unloaded after the out animation, so each Enter fills it again.
    /// </summary>
    public override void DidOut()
    {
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
        // Innate missiles, the missile being upgraded (same Id), and missiles with any
        // LineupSlotId other than exactly the empty string are all left out. A null LineupSlotId
        // is left out too.
        for (int i = 0; i < indexMissileList.Count; i++)
        {
            // 既可以用于普通升级, 也可以用同名导弹; 阵容中的导弹不可消耗
            if (indexMissileList[i].IsInnateMissile == 0 && indexMissileList[i].Id != m_missile.Id && indexMissileList[i].LineupSlotId == string.Empty)
            {
                missileList.Add(indexMissileList[i]);
            }
        }

        int widthCell = 8;
        int count = missileList.Count;
        // Same grouping as the list scene. With no eligible missiles, 8 is raised to 24, giving
        // three groups of empty cells.
        int allCellCount = (count / widthCell + 1) * widthCell;
        allCellCount = allCellCount < 24 ? 24 : allCellCount;

        // Each group is half the scroll width when width/height < 1.7, otherwise one third.
        float paddingX = Screen.width * 10 < Screen.height * 17 ? autoWidth * 0.5f : autoWidth / 3;
        float allLengthX = allCellCount / widthCell * paddingX;

        float posx = 0;
        float posy = 0;

        // x2 is the row and y the column within each 8-cell group. The eighth cell moves to column
        // 2, so the rows hold 3, 3 and 2 cells.
        for (int i = 0; i < allCellCount; ++i)
        {
            int x2 = (i % widthCell) / 3;
            int y = (i % widthCell) % 3;
            if (x2 == 2 && y == 1)
            {
                y = 2;
            }

            posx = (i / widthCell + 0.5f) * paddingX;
            posx += (y - 1) * cellWidth * 0.75f;

            // Rows sit at +h, 0 and -h, and the middle column is lowered by half a cell.
            posy = -((x2 - 1) * cellHeight + (y % 2) * cellHeight / 2);

            // Slots beyond the eligible count hold null and become empty placeholders.
            if (i < count)
            {
                m_contentList.AddCell(missileList[i], posx, posy, cellWidth, cellHeight);
            }
            else
            {
                m_contentList.AddCell(null, posx, posy, cellWidth, cellHeight);
            }
        }

        m_contentList.EndFillList(new Vector2(allLengthX, m_scrollRect.content.sizeDelta.y));

        UIUtils.SetScrollRrectListener(m_scrollRect, m_panDownIconRight, m_panDownIconLeft, false);
    }

    /// <summary>
    /// Each real cell gets its own pan, and the click closure captures both that pan and the
    /// missile.
    /// </summary>
    private GameObject CreateMissileUICell(GameObject parent, DynamicListCell cell)
    {
        float x = cell.x;
        float y = cell.y;
        GameObject objPan = null;

        if (cell.cellData != null)
        {
            Missile missile = cell.cellData as Missile;
            var missilecellPan = new MissileCellPan();
            objPan = missilecellPan.Create(this, parent);
            // A tap removes a missile that is already selected, or adds one while the selection is
            // under the cap. At the cap, a tap on an unselected missile does nothing.
            missilecellPan.RefreshData(missile, ()=>{

                // 判断当前选择的导弹列表是否有该导弹
                if (m_selectedMissileList.Contains(missile))
                {
                    m_selectedMissileList.Remove(missile);
                    missilecellPan.ChangeSelectState(false, missile);
                }
                else if (m_selectedMissileList.Count < MissileUpgradeScene.MAX_EXPEND_MISSILE_NUMBER)
                {
                    m_selectedMissileList.Add(missile);
                    missilecellPan.ChangeSelectState(true, missile);
                }
            });
            // After positioning, the cell's mark is set from the working selection, so cells
            // rebuilt after a resort still show earlier picks.
            objPan.transform.localPosition = new Vector2(x, y);
            
            // 改变选中状态
            missilecellPan.ChangeSelectState(m_selectedMissileList.Contains(missile), missile);
        }
        else
        {
            // Placeholder cells have no missile and no click action.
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
        // Only the matching handler sorts and refills. The other one just resets its label colour.
        OnToggleRatingDown(filterType == FilterType.RatingDown);
        OnToggleRatingUp(filterType == FilterType.RatingUp);
    }

    // toggle
    private void OnToggleRatingDown(bool isOn)
    {
        if (isOn)
        {
            m_strRatingDown.color = Color.black;

            PlayerMissiles pds = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
            // Sorts the player's shared missile collection before the refill reads it.
            pds.Sort(Missile.SortByRatingDownFunc);

            FillMissileList();
        }
        else
        {
            m_strRatingDown.color = defaultToggleTextColor;
        }    
    }

    // toggle
    private void OnToggleRatingUp(bool isOn)
    {
        if (isOn)
        {
            m_strRatingUp.color = Color.black;

            PlayerMissiles pds = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
            // Rising rating order, then refill.
            pds.Sort(Missile.SortByRatingUpFunc);

            FillMissileList();
        }
        else
        {
            m_strRatingUp.color = defaultToggleTextColor;
        }
    }

    /// <summary>
    /// Each value matches one of the two toggles.
    /// </summary>
    enum FilterType
    {
        RatingDown,
        RatingUp
    }
}
