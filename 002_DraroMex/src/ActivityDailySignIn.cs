/*
 * Shows the daily sign-in page: a header with the month's sign-in count and a scrolling grid of
 * reward cells, five per row. Create stores the UI parts and binds the DynamicList to the scroll
 * view, so it must run before RefreshData, which Enter calls. FillSignInList computes every cell's
 * position and adds the cell to the DynamicList, with CreateSignInUICell set as the function that
 * builds each cell's objects. Exit unloads the list again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

public class ActivityDailySignIn : IGameActivityPage
{
    private Scene m_scene;
    private Text m_txtCheckDay;
    private ScrollRect m_scrollRect;
    /// <summary>
    /// Holds cell data and positions; the cell objects are built through CreateCellUIFunc, which
    /// FillSignInList sets.
    /// </summary>
    private DynamicList m_contentList = new DynamicList();

    public ActivityDailySignIn()
    {
    }
    public GameObject RootObj
    {
        get;
        private set;
    }
    public void Create(GameObject rootObj, Scene scene)
    {
        RootObj = rootObj;
        m_scene = scene;
        m_txtCheckDay = Scene.FindChildObject(rootObj, "txt_check_day").GetComponent<Text>();
        m_scrollRect = Scene.FindChildObject(rootObj, "scroll_view").GetComponent<ScrollRect>();
        m_contentList.SetScrollRect(m_scrollRect);
    }
    public void RefreshData()
    {
        // The localized format string receives the player's sign-in count.
        m_txtCheckDay.text = string.Format(TextData.Instance["month_sign_in_days"], GameData.Instance.MyPlayerData.mPlayerActivity.signCount);
        FillSignInList();
    }

    public void Enter()
    {
        RefreshData();
    }

    public void Exit()
    {
        m_contentList.UnloadList();
    }
    public void Show()
    {
        RootObj.SetActive(true);
    }
    public void Hide()
    {
        RootObj.SetActive(false);
    }

    private GameObject CreateSignInUICell(GameObject parent, DynamicListCell cell)
    {
        // The cast uses "as", so cell data of another type gives null.
        ActSignInBonusData signInBonus = cell.cellData as ActSignInBonusData;
        float x = cell.x;
        float y = cell.y;

        ActivityItem item = new ActivityItem();
        var itemObj = item.Create(m_scene, parent);
        item.Refresh(signInBonus, false);
        // Clicking a cell pushes the detail scene with the bonus passed under "bonus".
        item.SetButtonAction(delegate()
        {
            var data = new Dictionary<string, object>();
            data["bonus"] = signInBonus;
            SceneManager.Instance.PushScene("ActivitySignInDetail", null, data);
        });

        //签到cell
        ActivitySignInCell activitySignIn = new ActivitySignInCell();
        activitySignIn.Create(m_scene, itemObj);
        activitySignIn.Refresh(signInBonus.hasGet, signInBonus.bonusVipLevel);

        RectTransform itemRect = itemObj.GetComponent<RectTransform>();
        itemRect.localPosition = new Vector3(x, y, 0);
        // The first cell of each row also places a separator centred horizontally, half a cell
        // height below the row's centre.
        if (cell.col == 0)
        {
            GameObject separate = m_scene.InstantiatePrefab(parent, "UI/activity/activity_everday_check_separate");
            RectTransform separateRect = separate.GetComponent<RectTransform>();
            separateRect.localPosition = new Vector3(0, y - cell.height / 2.0f, 0);
        }
        return itemObj;
    }

    private void FillSignInList()
    {
        // The previous cells are unloaded first so that refilling does not duplicate them.
        m_contentList.UnloadList();
        m_contentList.CreateCellUIFunc = CreateSignInUICell;
        Rect scrollRectRect = m_scrollRect.content.rect;
        float scrollRectWidth = scrollRectRect.width;
        float realListHeight = 0.0f;

        Rect actItemRect = ActivityItem.GetItemCellRect();
        float itemWidth = actItemRect.width;
        float itemHeight = actItemRect.height;
        List<ActSignInBonusData> bonusList = GameData.Instance.MyPlayerData.mPlayerActivity.signInBonusDataList;
        int totalNum = bonusList.Count;
        float itemOffsetMin = 15.0f;//cell间的距离
        // The row count is the ceiling of count / 5. Example: 31 rewards give 6 full rows plus 1,
        // so 7 rows and a height of 7 × (itemHeight + 15).
        int row = totalNum / 5;
        if (totalNum % 5 > 0)
        {
            ++row;
        }
        realListHeight = row * (itemHeight + 15.0f);
        // If five items and four 15-unit gaps exceed the content width, the gap shrinks to fit
        // exactly, and it is clamped at 0. Example: width 600 with 120-wide items needs 660, so
        // the gap becomes (600 − 600) / 4 = 0.
        if (5.0f * itemWidth + 4.0f * itemOffsetMin > scrollRectWidth)//总宽度超出屏幕，缩小间距
        {
            itemOffsetMin = (scrollRectWidth - 5.0f * itemWidth) / 4.0f;
            if (itemOffsetMin < 0)
            {
                itemOffsetMin = 0;
            }
        }

        // The left margin centres the row. Example: width 700, items 120 and gap 15 give (700 −
        // 600 − 60) / 2 = 20.
        float itemLocalPosLeft = (scrollRectWidth - 5.0f * itemWidth - 4.0f * itemOffsetMin) / 2.0f;
        if (itemLocalPosLeft < 0)
        {
            itemLocalPosLeft = 0;
        }
        float itemLocalPos = itemLocalPosLeft;

        //总偏移
        float totalOffset = realListHeight - itemHeight;

        //一行五个
        for (int i = 0; i < totalNum; ++i)
        {
            int itemNextNum = (i % 5);
            if (itemNextNum == 0)
            {
                //一行最小值
                itemLocalPos = itemLocalPosLeft;
            }
            // X is turned from a left-edge offset into one relative to the content centre. Y
            // starts at totalOffset = realListHeight − itemHeight, so the first row's centre lands
            // at −itemHeight/2, and each later row sits itemHeight + 15 lower.
            DynamicListCell cell = m_contentList.AddCell(bonusList[i],
                itemLocalPos + itemWidth / 2 - scrollRectWidth / 2,
                totalOffset + itemHeight / 2 - realListHeight,
                itemWidth,
                itemHeight,
                0,
                0.5f);
            cell.col = itemNextNum;
            // After the fifth cell of a row, the vertical offset moves down one row plus the
            // 15-unit spacing.
            if (itemNextNum == 4)//一行最后一个
            {
                totalOffset = totalOffset - itemHeight;
                totalOffset = totalOffset - 15.0f;
            }
            itemLocalPos = itemLocalPos + itemWidth;
            itemLocalPos = itemLocalPos + itemOffsetMin;
        }

        // Keeps the content width and sets its height to the computed grid height.
        m_contentList.EndFillList(new Vector2(m_scrollRect.content.sizeDelta.x, realListHeight));
    }
}
