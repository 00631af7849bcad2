/*
 * Builds and runs the arena exchange shop pane. Create instantiates the prefab and wires up the
 * scroll list, RefreshData shows the player's pvp score and rebuilds the item list, and
 * OnAcceptAward checks the selected item before asking the server to buy it. Items appear in the
 * order given by StorePvpDataOrder, and both the list rows and the selection use positions in that
 * order rather than raw indices into StorePvpData. After a purchase, the scroll position and
 * selected position are saved so the rebuilt list reopens where the player was, with the same item
 * highlighted.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

public class ArenaAcceptAwardPan
{
    private Text m_txtCurrentScore;

    private ScrollRect m_scrollRect;

    private GameObject m_panDownIconTop;

    private GameObject m_panDownIconDown;

    /// <summary>
    /// Lays out rows from cell descriptions and asks CreateItemUICell for each row's GameObject.
    /// </summary>
    private DynamicList m_contentList = new DynamicList();

    private Scene m_scene;
    public GameObject ObjectInstance;

    private ArenaShopCellPan m_currentArenaShopCellPan;

    /// <summary>
    /// Position in StorePvpDataOrder of the selected item, or -1 when nothing is selected;
    /// FillItemList resets it on every rebuild.
    /// </summary>
    private int m_currentIndex;

    private float m_scrollRectHeight;

    /// <summary>
    /// Scroll position passed to EndFillList on each rebuild; it starts at 1, the top, and is
    /// updated on selection and before a purchase refresh.
    /// </summary>
    private float m_verticalNormalizedPosition;

    /// <summary>
    /// Position that AddStoreItem reselects when the list is rebuilt; -1 means none, since no row
    /// has that position.
    /// </summary>
    private int m_oldIndex;
    public ArenaAcceptAwardPan()
    {
        
    }

    public GameObject Create(Scene scene, GameObject prent)
    {
        m_scene = scene;
        ObjectInstance = scene.InstantiatePrefab(prent, "UI/Arena/arena_accept_award");
        m_txtCurrentScore = Scene.FindChildObject(ObjectInstance, "txt_current_score").GetComponent<Text>();
        m_scrollRect = Scene.FindChildObject(ObjectInstance, "scroll_rect").GetComponent<ScrollRect>();
        m_panDownIconTop = Scene.FindChildObject(ObjectInstance, "pan_down_icon_top");
        m_panDownIconDown = Scene.FindChildObject(ObjectInstance, "pan_down_icon_down");

        // The scroll view height is read only once, at creation.
        m_scrollRectHeight = m_scrollRect.transform.GetComponent<RectTransform>().rect.height;
        m_contentList.SetScrollRect(m_scrollRect);
        m_verticalNormalizedPosition = 1;
        m_oldIndex = -1;

        return ObjectInstance;
    }

    public void UnloadList()
    {
        m_contentList.UnloadList();
    }

    public void RefreshData()
    {
        PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
        m_txtCurrentScore.text = playerInfo.pvpScore.ToString();
        FillItemList();
    }

    public void SetActive(bool isActive)
    {
        ObjectInstance.SetActive(isActive);
    }

    public void OnAcceptAward()
    {
        // Shows a prompt and stops when no row has been selected since the last list rebuild.
        if(m_currentIndex < 0)
        {
            GameObject prompt = m_scene.InstantiatePrefab(m_scene.RootObject, "UI/Common/prompt");
            prompt.SendMessage("init", TextData.Instance["please_select_item"]);
            return;
        }
        // Maps the selected position to the raw item index, which also indexes the player's daily
        // and total buy-count lists.
        int index = BattleDataMgr.Instance.StorePvpDataOrder[m_currentIndex];
        JsonData storePvpItem = BattleDataMgr.Instance.StorePvpData[index];
        int rankLimit = (int)storePvpItem["rank_limit"];
        int pointNeeded = (int)storePvpItem["point_needed"];
        PlayerPvpStoreState playerPvpStoreState = GameData.Instance.CurrentPlayerData.mPlayerPvpStoreState;
        // A rank_limit of -1 or lower turns off the rank check; otherwise a best rank whose number
        // is larger is refused, e.g. rank_limit 50 rejects MaxRank 80 and accepts MaxRank 30.
        if(rankLimit > -1)
        {
            int maxPvpRank = playerPvpStoreState.MaxRank;
            if(maxPvpRank > rankLimit)
            {
                GameObject prompt = m_scene.InstantiatePrefab(m_scene.RootObject, "UI/Common/prompt");
                prompt.SendMessage("init", TextData.Instance["ranking_low_than_request"]);
                return;
            }
        }
        // A negative daily_limit means no daily cap; with daily_limit 2, a purchase at count 1 is
        // allowed and one at count 2 is refused.
        if(playerPvpStoreState.DailyBuyCountList[index] >= (int)storePvpItem["daily_limit"] && (int)storePvpItem["daily_limit"] >= 0)
        {
            UIUtils.ShowPrompt(m_scene, "can_not_buy_anymore_today");
            return;
        }
        PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
        // The check uses <, so holding exactly point_needed is enough to buy the item.
        if(playerInfo.pvpScore < pointNeeded)
        {
            GameObject prompt = m_scene.InstantiatePrefab(m_scene.RootObject, "UI/Common/prompt");
            prompt.SendMessage("init", TextData.Instance["no_enough_score"]);
            return;
        }
        
		// The callback saves the scroll and selected positions before RefreshData, because
		// FillItemList clears the selection and rebuilds every row.
		HttpClient.BuyPvpItem((string)storePvpItem["id"], delegate (JsonData jsonData)
	    {
            m_verticalNormalizedPosition = m_scrollRect.verticalNormalizedPosition;
            m_oldIndex = m_currentIndex;
            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
            RefreshData();
            UIUtils.ShowPrompt(m_scene, "exchange_success");
        });
    }

    private void FillItemList()
    {
        // The selection is dropped before the rebuild; AddStoreItem restores it only for the row
        // matching m_oldIndex.
        m_currentArenaShopCellPan = null;
        m_currentIndex = -1;
        m_contentList.CreateCellUIFunc = CreateItemUICell;
        m_contentList.ClearList();

        PlayerPvpStoreState playerPvpStoreState = GameData.Instance.CurrentPlayerData.mPlayerPvpStoreState;
        JsonData storePvpData = BattleDataMgr.Instance.StorePvpData;

        float y = 0;

        // Row width and height are measured from this prefab.
        GameObject objectPrefab = PrefabManager.Instance.GetPrefab("UI/Blackmarket/blackmarket_gift_cell") as GameObject;
        RectTransform prefabRectTransform = objectPrefab.GetComponent<RectTransform>();
        float prefabWidth = prefabRectTransform.rect.width;
        float prefabHeight = prefabRectTransform.rect.height;
        float pivotX = .5f;
        // A pivot of (0.5, 1) anchors each row at its top centre, so y is the row's top edge.
        float pivotY = 1;

        for(int i = 0; i < storePvpData.Count; i++)
        {
            int index = BattleDataMgr.Instance.StorePvpDataOrder[i];
            int totalLimit = (int)storePvpData[index]["total_limit"];
            // Items that have reached total_limit are hidden, except when total_limit is -1;
            // hidden items still use up a loop position, so the positions given to AddCell can
            // skip numbers.
            if(totalLimit <= playerPvpStoreState.TotalBuyCountList[index] && totalLimit != -1)
            {
                continue;
            }
            m_contentList.AddCell(i, 0, y, prefabWidth, prefabHeight, pivotX, pivotY);
            // With rows 100 high and three shown, rows sit at y 0, -100 and -200 and y ends at
            // -300, so the content height passed below is 300.
            y -= prefabHeight;
        }
        m_contentList.EndFillList(new Vector2(m_scrollRect.content.sizeDelta.x, -y), m_verticalNormalizedPosition);
        
        UIUtils.SetScrollRrectListener(m_scrollRect, m_panDownIconTop, m_panDownIconDown);
    }

    private GameObject CreateItemUICell(GameObject parent, DynamicListCell cell)
    {
        PlayerPvpStoreState playerPvpStoreState = GameData.Instance.CurrentPlayerData.mPlayerPvpStoreState;
        JsonData storePvpData = BattleDataMgr.Instance.StorePvpData;
        
        // cellData is read as a position in StorePvpDataOrder, the same kind of value FillItemList
        // passes first to AddCell.
        int builtinIndex = (int)cell.cellData;
        int index = BattleDataMgr.Instance.StorePvpDataOrder[builtinIndex];
        
        return AddStoreItem(cell.y, storePvpData[index], playerPvpStoreState.DailyBuyCountList[index], playerPvpStoreState.TotalBuyCountList[index], builtinIndex);
    }

    private GameObject AddStoreItem(float y, JsonData storePvpItem, int dailyBuyCount, int totalBuyCount, int index)
    {
        ArenaShopCellPan arenaShopCellPan = new ArenaShopCellPan();
        GameObject ret = arenaShopCellPan.Create(m_scene, m_scrollRect.content.gameObject);
        // The click handler ignores a click on the row that is already selected; otherwise it
        // unhighlights the previous row, highlights this one and records the scroll position so a
        // later rebuild keeps it.
        arenaShopCellPan.RefreshData(storePvpItem, dailyBuyCount, totalBuyCount, delegate()
        {
            if(m_currentArenaShopCellPan == arenaShopCellPan)
            {
                return;
            }
            if(m_currentArenaShopCellPan != null)
            {
                m_currentArenaShopCellPan.SetSelected(false);
            }
            m_currentIndex = index;
            m_currentArenaShopCellPan = arenaShopCellPan;
            m_currentArenaShopCellPan.SetSelected(true);
            m_verticalNormalizedPosition = m_scrollRect.verticalNormalizedPosition;
        });
        ret.transform.localPosition = new Vector3(ret.transform.localPosition.x, y, 0);
        // Reselects the row that was selected before a purchase rebuilt the list.
        if(index == m_oldIndex)
        {
            m_currentIndex = index;
            m_currentArenaShopCellPan = arenaShopCellPan;
            m_currentArenaShopCellPan.SetSelected(true);
        }
        return ret;
    }
}
