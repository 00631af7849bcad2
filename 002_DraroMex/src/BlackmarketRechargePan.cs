/*
 * Recharge tab listing the VIP progress line and the pay offers in a DynamicList. RefreshData
 * updates the VIP text, wires up the VIP-privilege button and calls FillRechargeList.
 * FillRechargeList stacks an optional first-recharge gift panel above one row per PayItem. Rows
 * are built lazily by CreateRechargeUICell. Every row's success callback calls RefreshData again,
 * so state such as firstPayState and VIP level is re-read after each purchase.
 */
using LitJson;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using Britero;

public class BlackmarketRechargePan {
	private Button m_btnVipPrivilege;
	private Text m_txtMyVip;
	private ScrollRect m_scrollRect;
	private GameObject m_panDownIconTop;
	private GameObject m_panDownIconDown;
	
	private Scene m_scene;

	private DynamicList m_contentList = new DynamicList();
	
	private GameObject ObjectInstance {
		get;
		set;
	}
	
	public void Create(Scene scene)
	{
		m_scene = scene;
		
		ObjectInstance = scene.InstantiatePrefab(scene.RootObject, "UI/Blackmarket/blackmarket_recharge_list");
		
		m_btnVipPrivilege = Scene.FindChildObject(ObjectInstance, "btn_vip_privilege").GetComponent<Button>();
		m_txtMyVip = Scene.FindChildObject(ObjectInstance, "txt_my_vip").GetComponent<Text>();
		m_scrollRect = Scene.FindChildObject(ObjectInstance, "scroll_rect").GetComponent<ScrollRect>();
		m_panDownIconTop = Scene.FindChildObject(ObjectInstance, "pan_down_icon_top");
		m_panDownIconDown = Scene.FindChildObject(ObjectInstance, "pan_down_icon_down");
		
		m_contentList.SetScrollRect(m_scrollRect);
	}

	public void RefreshData()
	{
		PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
		
		int vip = playerInfo.vip;
		
		JsonData vipJs = DataMgr.Instance.VipData;
		
		// The text shows the recharge still needed for the next level as the difference between
		// the two levels' recharge_gold values. For example, 300 at level 2 and 500 at level 3
		// give 200. At the last level there is no next level, so the text is hidden.
		if (vip < vipJs.Count - 1)
		{
			JsonData vipDataJs = vipJs[vip];
			JsonData vipDataJsNext = vipJs[vip + 1];
			m_txtMyVip.text = String.Format(TextData.Instance["my_vip"], vip, ((int)vipDataJsNext["recharge_gold"] - (int)vipDataJs["recharge_gold"]), (vip + 1));
			m_txtMyVip.gameObject.SetActive(true);
		} else {
			m_txtMyVip.gameObject.SetActive(false);
		}

		// The button relies on the owning scene being a BlackmarketBaseScene.
		Scene.AddButtonAction(m_btnVipPrivilege, () => {
			((BlackmarketBaseScene)m_scene).ChangeTab(BlackmarketBaseScene.TabType.VIP);
    	}, true);
    
    	FillRechargeList();
	}
	
	public void SetActive(bool isActive)
	{
		ObjectInstance.SetActive(isActive);
	}
	
	public void UnloadList()
	{
		m_contentList.UnloadList();
	}
	
	private void FillRechargeList()
    {
		m_contentList.CreateCellUIFunc = CreateRechargeUICell;
		m_contentList.ClearList();
		
		RectTransform rectTransformScrollRect = m_scrollRect.transform as RectTransform;
		Rect rectScrollRect = rectTransformScrollRect.rect;
		
		float fScrollRectHeight = rectScrollRect.height;
		
		// Running y offset. It starts at 0 and decreases by each added cell's height, so cells
		// stack downward from the top.
		float fPosTotalY = 0;

		PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
		int firstPayState = playerInfo.firstPayState;
		// The gift panel is listed only while firstPayState is below 2. Its key of -1 tells
		// CreateRechargeUICell to build the gift panel instead of a pay row.
		if (firstPayState < 2)
		{
			GameObject objectFirstRechargeGiftPrefab = PrefabManager.Instance.GetPrefab("UI/Blackmarket/blackmarket_first_recharge_gift") as GameObject;
			RectTransform rectTransformFirstRechargeGiftPrefab = objectFirstRechargeGiftPrefab.GetComponent<RectTransform>();
			float fFirstRechargeGiftWidth = rectTransformFirstRechargeGiftPrefab.rect.width;
			float fFirstRechargeGiftHeight = rectTransformFirstRechargeGiftPrefab.rect.height;
			// The pivot passed to the list is the midpoint of the prefab's anchors, not its
			// RectTransform pivot.
			float fFirstRechargeGiftPivotX = (rectTransformFirstRechargeGiftPrefab.anchorMin.x + rectTransformFirstRechargeGiftPrefab.anchorMax.x) / 2;
			float fFirstRechargeGiftPivotY = (rectTransformFirstRechargeGiftPrefab.anchorMin.y + rectTransformFirstRechargeGiftPrefab.anchorMax.y) / 2;
			int key = -1;
			m_contentList.AddCell(key, 0, fPosTotalY, fFirstRechargeGiftWidth, fFirstRechargeGiftHeight, fFirstRechargeGiftPivotX, fFirstRechargeGiftPivotY);

			fPosTotalY -= fFirstRechargeGiftHeight;
		}

		GameObject prefabRechargeCellPan = PrefabManager.Instance.GetPrefab("UI/Blackmarket/blackmarket_recharge_cell") as GameObject;
		RectTransform rectTransformRechargeCellPan = prefabRechargeCellPan.GetComponent<RectTransform>();
		float fCellWidth = rectTransformRechargeCellPan.rect.width;
		float fCellHeight = rectTransformRechargeCellPan.rect.height;
		float fCellPivotX = (rectTransformRechargeCellPan.anchorMin.x + rectTransformRechargeCellPan.anchorMax.x) / 2;
		float fCellPivotY = (rectTransformRechargeCellPan.anchorMin.y + rectTransformRechargeCellPan.anchorMax.y) / 2;
		List<DraroMex.PayItem> payItems = DraroMex.PayCenter.Instance.PayItems;
		for (int key = 0; key < payItems.Count; ++key)
		{
			// The cell key is the PayItem index that BlackmarketRechargeCellPan.RefreshData reads.
			m_contentList.AddCell(key, 0, fPosTotalY, fCellWidth, fCellHeight, fCellPivotX, fCellPivotY);

			fPosTotalY -= fCellHeight;
		}
		
		// Content height is the total stacked height and is not raised to the viewport height. For
		// example, a gift of 200 plus three rows of 100 gives 500.
		m_contentList.EndFillList(new Vector2(m_scrollRect.content.sizeDelta.x, -fPosTotalY), -1);
		UIUtils.SetScrollRrectListener(m_scrollRect,m_panDownIconTop, m_panDownIconDown, true);
    }
    
	private GameObject CreateRechargeUICell(GameObject parent, DynamicListCell cell)
	{
		float fPosX = cell.x;
		float fPosY = cell.y;

		GameObject go = null;
		// Negative keys mean the gift panel and other keys mean pay rows. Both kinds rebuild this
		// whole pan after a successful action, which drops the gift panel once firstPayState
		// reaches 2.
		int key = (int)cell.cellData;
		if (key < 0)
		{
			BlackmarketFirstRechargeGiftPan blackmarketFirstRechargeGiftPan = new BlackmarketFirstRechargeGiftPan();
			go = blackmarketFirstRechargeGiftPan.Create(m_scene, parent);
			blackmarketFirstRechargeGiftPan.RefreshData(() => {
				RefreshData();
			});
		} else {
			BlackmarketRechargeCellPan blackmarketRechargeCellPan = new BlackmarketRechargeCellPan();
			go = blackmarketRechargeCellPan.Create(m_scene, parent);
			blackmarketRechargeCellPan.RefreshData(key, () => {
				RefreshData();
			});
		}

		go.transform.localPosition = new Vector2(fPosX, fPosY);

		return go;
	}
}
