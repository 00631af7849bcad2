/*
 * Shows a scrolling list of store entries of one kind and handles selecting and buying them.
 * PanType decides whether FillItemList reads the player's item purchases or gift-package
 * purchases. Entries that have reached their total limit are filtered out, and the rest are laid
 * out top-down in a DynamicList. The DynamicList builds each row lazily through CreateItemUICell.
 * Tapping a row stores it as the selection, and OnInforamtion and OnBuy act on that shared
 * selection. A successful purchase goes through OnBuySuccess, which refreshes player data,
 * rebuilds the list, clears the selection and restores the scroll offset.
 */
using LitJson;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using Britero;

public class BlackmarketItemPan
{
	/// <summary>
	/// Picks the data source in FillItemList and is passed on to each row.
	/// </summary>
	public enum PanType
	{
		ITEM = 0,
		GIFTPACKAGE = 1,
	}
	
	private ScrollRect m_scrollRect;
	private GameObject m_panIconTop;
	private GameObject m_panIconDown;

	private Scene m_scene;
	private PanType m_panType;
	/// <summary>
	/// Selection shared between the row click handler and OnBuy/OnInforamtion. It is reset whenever
	/// the list is rebuilt, because the old row objects are discarded.
	/// </summary>
	private StoreItemBuy m_storeItemBuySelected = null;
	private BlackmarketItemCellPan m_blackmarketItemCellPanSelect = null;

	private DynamicList m_contentList = new DynamicList();
	
	private GameObject ObjectInstance {
		get;
		set;
	}
	
	/// <summary>
	/// Must be called before RefreshData, since it creates the scroll view and binds the
	/// DynamicList to it.
	/// </summary>
	public void Create(Scene scene, PanType panType)
	{
		m_scene = scene;
		m_panType = panType;
		
		ObjectInstance = scene.InstantiatePrefab(scene.RootObject, "UI/Blackmarket/blackmarket_scroll_rect");
		
		m_scrollRect = Scene.FindChildObject(ObjectInstance, "scroll_rect").GetComponent<ScrollRect>();
		
		m_panIconTop = Scene.FindChildObject(ObjectInstance, "pan_icon_top");
		m_panIconDown = Scene.FindChildObject(ObjectInstance, "pan_icon_down");
		
		m_contentList.SetScrollRect(m_scrollRect);
	}

	public void RefreshData()
	{
		m_storeItemBuySelected = null;
		m_blackmarketItemCellPanSelect = null;
		FillItemList();
	}

	public void SetActive(bool isActive)
	{
		ObjectInstance.SetActive(isActive);
	}

	/// <summary>
	/// Requires a selection, otherwise only a prompt is shown. The info scene receives the entry
	/// and OnBuySuccess, so a purchase made there refreshes this list.
	/// </summary>
	public void OnInforamtion()
	{
		if (m_storeItemBuySelected == null)
		{
			GameObject promptObject = m_scene.InstantiatePrefab(m_scene.RootObject, "UI/Common/prompt");
			promptObject.SendMessage("init", TextData.Instance["please_select_a_item"]);
			return;
		}
		
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["m_storeItemBuySelected"] = m_storeItemBuySelected;
		data["onSuccess"] = new HttpManager.SuccessHandler(OnBuySuccess);
		SceneManager.Instance.PushScene("BlackmarketGiftInfoScene", null, data);
	}

	public void OnBuy()
	{
		if (m_storeItemBuySelected == null)
		{
			GameObject promptObject = m_scene.InstantiatePrefab(m_scene.RootObject, "UI/Common/prompt");
			promptObject.SendMessage("init", TextData.Instance["please_select_a_item"]);
			return;
		}

		// 处理全次数限购
		int nPlayerVip = GameData.Instance.CurrentPlayerData.mPlayerInfo.vip;
		
		JsonData itemTypeJd = DataMgr.Instance.ItemType[m_storeItemBuySelected.TypeKey];
		
		Item item = Item.MakeDummyItem((string)itemTypeJd["id"]);

		// Defaults of -1 bought and 999 remaining stand for an item with no purchase limit, which
		// therefore always reaches the count-picker branch.
		int nHaveBuyCount = -1;
		int nBuyCountRemain = 999;
		if (item.HaveDailyBuyLimit())
		{
			nHaveBuyCount = m_storeItemBuySelected.DailyBuy;
			nBuyCountRemain = item.GetDailyLimitValueByVip(nPlayerVip) - nHaveBuyCount;
		} else if (item.HaveTotalBuyLimit())
		{
			nHaveBuyCount = m_storeItemBuySelected.TotalBuy;
			nBuyCountRemain = item.GetTotalLimitValueByVip(nPlayerVip) - nHaveBuyCount;
		}
		
		// Nothing remaining while nothing has been bought means the player's VIP level allows zero
		// purchases. For example, a limit of 0 and DailyBuy 0 give remaining 0, and the VIP prompt
		// is shown instead of the "no more today" prompt.
		if (nBuyCountRemain <= 0 && nHaveBuyCount == 0)
		{
			UIUtils.ShowPrompt(m_scene, "no_enough_vip_level");
			return;
		}
		
		if (nBuyCountRemain <= 0)
		{
			GameObject promptObject = m_scene.InstantiatePrefab(m_scene.RootObject, "UI/Common/prompt");
			promptObject.SendMessage("init", TextData.Instance["can_not_buy_anymore_today"]);
			return;
		}
		
		// With more than one purchase left, a quantity scene is pushed with the remaining cap and
		// the unit gold price. With exactly one left, a single unit is bought directly.
		if (nBuyCountRemain > 1)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["m_storeItemBuySelected"] = m_storeItemBuySelected;
			data["buyLimit"] = nBuyCountRemain;
			data["gold"] = (int)itemTypeJd["gold"];
			data["onSuccess"] = new HttpManager.SuccessHandler(OnBuySuccess);
			SceneManager.Instance.PushScene("BlackmarketBuyCountScene", null, data);
		} else {
			PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
			// The coin check uses the type's gold field, not the entry's Coins value.
			if (playerInfo.coins < (int)itemTypeJd["gold"])
			{
                UIUtils.ShowPrompt(m_scene, "no_enough_coins");
				return;
			}

			HttpClient.BuyStoreItem(
				m_storeItemBuySelected.TypeKey, 1, (JsonData data) => {
					//add talking data
					TalkingGameManager.OnPurchase(m_storeItemBuySelected.TypeKey, 1, (int)itemTypeJd["gold"]);
					OnBuySuccess(data);
				}
			);
		}
	}
	
	public void UnloadList()
	{
		m_contentList.UnloadList();
	}
	
	/// <summary>
	/// The scroll position is captured before RefreshData rebuilds the list and written back
	/// afterwards. onValueChanged is then invoked explicitly so its listeners see the restored
	/// position.
	/// </summary>
	private void OnBuySuccess(JsonData jsonData)
    {
		m_storeItemBuySelected = null;
		m_blackmarketItemCellPanSelect = null;
		
    	GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

		float fScrollRectPosX = m_scrollRect.horizontalNormalizedPosition;
		float fScrollRectPosY = m_scrollRect.verticalNormalizedPosition;

		RefreshData();

		m_scrollRect.horizontalNormalizedPosition = fScrollRectPosX;
		m_scrollRect.verticalNormalizedPosition = fScrollRectPosY;
		m_scrollRect.onValueChanged.Invoke(new Vector2(fScrollRectPosX, fScrollRectPosY));

		GameObject promptObject = m_scene.InstantiatePrefab(m_scene.RootObject, "UI/Common/prompt");
		promptObject.SendMessage("init", TextData.Instance["buy_success"]);
    }
    
    /// <summary>
    /// Sets the row factory and clears the old rows before adding new ones. Row size comes from the
    /// row prefab rather than a live instance.
    /// </summary>
    private void FillItemList()
    {
		m_contentList.CreateCellUIFunc = CreateItemUICell;
		m_contentList.ClearList();
		
		RectTransform rectTransformScrollRect = m_scrollRect.transform as RectTransform;
		Rect rectScrollRect = rectTransformScrollRect.rect;
		
		float fScrollRectHeight = rectScrollRect.height;

		GameObject prefabStoreItemBuy = PrefabManager.Instance.GetPrefab("UI/Blackmarket/blackmarket_gift_cell") as GameObject;
		RectTransform rectTransformStoreItemBuy = prefabStoreItemBuy.GetComponent<RectTransform>();
		
		float fCellWidth = rectTransformStoreItemBuy.rect.width;
		float fCellHeight = rectTransformStoreItemBuy.rect.height;
		
		PlayerItems playerItems = GameData.Instance.CurrentPlayerData.mPlayerItems;
        List<StoreItemBuy> storeItemBuyList;
        if (m_panType == PanType.ITEM)
        {
			PlayerStoreItemBuys playerStoreItemBuys = GameData.Instance.CurrentPlayerData.mPlayerStoreItemBuys;
			storeItemBuyList = playerStoreItemBuys.StoreItemBuys;
		} else {
			PlayerStoreGiftPackageBuys playerStoreGiftPackageBuys = GameData.Instance.CurrentPlayerData.mPlayerStoreGiftPackageBuys;
			storeItemBuyList = playerStoreGiftPackageBuys.StoreGiftPackageBuys;
		}

		List<StoreItemBuy> storeItemBuyListHaveStock = new List<StoreItemBuy>();

		int nPlayerVip = GameData.Instance.CurrentPlayerData.mPlayerInfo.vip;

		// 先跳过处理一下count==0的情况
		for (int i = 0; i < storeItemBuyList.Count; i++)
		{
			string typeKey = storeItemBuyList[i].TypeKey;
			
			// The last comma-separated value is the overall total limit, and -1 means unlimited.
			// For example, "0,1,3" with TotalBuy 3 gives numMax 3, and since 3 < 3 fails, the
			// entry is hidden.
			string vipBuyNumTotalLimit = (string)DataMgr.Instance.ItemType[typeKey]["vip_buy_num_total_limit"];
			string[] limitVipArray = vipBuyNumTotalLimit.Split(',');
			int numMax = int.Parse(limitVipArray[limitVipArray.Length-1]);
			int numNow = int.Parse(limitVipArray[nPlayerVip]);
			
			if (numMax == -1 || storeItemBuyList[i].TotalBuy < numMax)
			{
				storeItemBuyListHaveStock.Add(storeItemBuyList[i]);
			}
		}
        
        int nShowItemCount = storeItemBuyListHaveStock.Count;
		float fOffsetTotalY = 0;

		// The spacing is 0, so the content height is count × cell height, but never less than the
		// viewport. For example, 3 rows of 100 in a 400-high view give a height of 400.
		float fTotalHeight = nShowItemCount * (fCellHeight + fOffsetTotalY) + fOffsetTotalY;
		fTotalHeight = fTotalHeight > fScrollRectHeight ? fTotalHeight : fScrollRectHeight;

        float fPosX = 0;
        float fPosY = 0;
        for (int i = 0; i < nShowItemCount; ++i)
        {
	        fPosX = 0;
	        // Each row is centred vertically in its slot, so i = 2 with a height of 100 gives y =
	        // -250.
	        fPosY = -(i * (fCellHeight + fOffsetTotalY) + fOffsetTotalY + fCellHeight / 2);
	        
	        m_contentList.AddCell(storeItemBuyListHaveStock[i], fPosX, fPosY, fCellWidth, fCellHeight, 0, 0.5f);
		}
		
		m_contentList.EndFillList(new Vector2(m_scrollRect.content.sizeDelta.x, fTotalHeight), -1);
		UIUtils.SetScrollRrectListener(m_scrollRect, m_panIconTop, m_panIconDown, true);
    }
    
	/// <summary>
	/// Called by DynamicList with a cell's stored data. It builds the row, positions it at the
	/// cell's coordinates and wires up selection.
	/// </summary>
	private GameObject CreateItemUICell(GameObject parent, DynamicListCell cell)
	{
		float fPosX = cell.x;
		float fPosY = cell.y;
		
		GameObject go = null;
		StoreItemBuy storeItemBuy = cell.cellData as StoreItemBuy;

        BlackmarketItemCellPan blackmarketItemCellPan = new BlackmarketItemCellPan();
		go = blackmarketItemCellPan.Create(m_scene, parent);
		blackmarketItemCellPan.RefreshData(storeItemBuy, m_panType, () => {
        	// 选中状态响应
			if (m_blackmarketItemCellPanSelect == blackmarketItemCellPan)
			{
				return;
			}

			if (m_blackmarketItemCellPanSelect != null)
			{
				m_blackmarketItemCellPanSelect.ChangeSelectState(false);
				m_blackmarketItemCellPanSelect = blackmarketItemCellPan;
				m_blackmarketItemCellPanSelect.ChangeSelectState(true);
				m_storeItemBuySelected = storeItemBuy;
			} else {
				m_blackmarketItemCellPanSelect = blackmarketItemCellPan;
				m_blackmarketItemCellPanSelect.ChangeSelectState(true);
				m_storeItemBuySelected = storeItemBuy;
			}
		});
		
		go.transform.localPosition = new Vector2(fPosX, fPosY);
		
		return go;
	}
}
