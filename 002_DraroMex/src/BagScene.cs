/*
 * Shows the player's items as a vertically stacked, centred list inside a scroll view, built
 * through a DynamicList whose cells are made on demand by CreateListCell. Create wires the scroll
 * callback and the back button once. Enter adds the shared background scenes and fills the list,
 * OnBecomeTop refills it while keeping the scroll position, and DidOut hides the scene and unloads
 * the cells.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;
using LitJson;

public class BagScene : Scene
{
	DynamicList m_contentList = new DynamicList();

	ScrollRect m_scrollRect;

	Text m_strBag;

	GameObject m_pan_down_icon_top;
	GameObject m_pan_down_icon_down;

	public BagScene()
	{
		CacheGroupName = "fighter";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Other/bag_list");

		m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();

		m_strBag = FindChildObject("str_bag").GetComponent<Text>();

		m_pan_down_icon_top = FindChildObject("_pan_icon_top");
		m_pan_down_icon_down = FindChildObject("_pan_icon_down");

		RectTransform srt = m_scrollRect.transform as RectTransform;

		m_contentList.SetScrollRect(m_scrollRect);
		// When the content fits the viewport, both arrows are hidden. Otherwise the top arrow
		// shows until y reaches 0.999 (the top) and the bottom arrow shows while y stays above
		// 0.001, meaning while more content lies in that direction.
		m_contentList.ValueChangedFunc = delegate(Vector2 data) {
			if(m_scrollRect.content.rect.height <= srt.rect.height) {
				m_pan_down_icon_top.SetActive(false);
				m_pan_down_icon_down.SetActive(false);
			}
			else {
				m_pan_down_icon_top.SetActive(data.y < 0.999);
				m_pan_down_icon_down.SetActive(data.y > 0.001);
			}
		};

		m_strBag.color = Color.black;

		AddButtonAction("btn_back", () =>
		{
			SceneManager.Instance.GoBack();
		});
		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");
		RefreshList();
	}

	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}

	public override void DidIn()
	{

	}

	public override void DidOut()
	{
		Hide();
		UnloadList();
	}

	public override void OnBecomeTop(bool needRefresh)
	{
		if (needRefresh)
		{
			RefreshList(true);
		}
	}

	void UnloadList()
	{
		m_contentList.UnloadList();
	}

	/// <summary>
	/// DynamicList calls this to build a cell's view. cellData is the Item handed to AddCell in
	/// RefreshList, and the view is placed at the cell's stored x and y.
	/// </summary>
	GameObject CreateListCell(GameObject parent, DynamicListCell cell)
	{
		Item item = cell.cellData as Item;
		float x = cell.x;
		float y = cell.y;

		BagListCell listCell = new BagListCell ();
		GameObject listCellView = listCell.Create(this, parent);
		listCell.Refresh(item);

		RectTransform listCellViewTransform = listCellView.GetComponent<RectTransform>();
		listCellViewTransform.localPosition = new Vector3(x, y, 0);

		return listCellView;
	}

	public void RefreshList(bool keepScrollPos = false)
	{
		float scrollPos = -1;

		if (keepScrollPos)
		{
			// When the position is not kept, -1 is passed through to EndFillList instead.
			scrollPos = m_scrollRect.verticalNormalizedPosition;
		}

		List<Item> items = GameData.Instance.MyPlayerData.mPlayerItems.Items;

		m_contentList.UnloadList();
		m_contentList.CreateCellUIFunc = CreateListCell;

		Rect contentRect = m_scrollRect.content.rect;

		float widht = contentRect.width;
		float height = 0;

		Rect blackmarketFighterRect = BagListCell.GetCellRect();
		float fighterCellWidht = blackmarketFighterRect.width;
		float fighterCellHeight = blackmarketFighterRect.height;
		int colCount = items.Count;

		// Each row takes the cell height plus a 15-unit gap, and the last cell gets the gap too.
		height = colCount * (fighterCellHeight + 15);

		float startPosX = (widht - fighterCellWidht) / 2;
		float startPosY = height - fighterCellHeight;

		for (int i = 0; i < colCount; i++)
		{
			// This reduces to 0, so every cell is centred horizontally. Vertically, with 2 items
			// and a cell height of 100, height is 230 and the cell centres land at -50 and -165,
			// 115 apart.
			float xPos = startPosX + (fighterCellWidht / 2) - (widht / 2);
			float yPos = startPosY + (fighterCellHeight / 2) - height;
			m_contentList.AddCell(items[i], xPos, yPos, fighterCellWidht, fighterCellHeight, 0, 0.5f);
			startPosY -= fighterCellHeight;
			startPosY -= 15;
		}

		m_contentList.EndFillList(new Vector2(m_scrollRect.content.sizeDelta.x, height), scrollPos);
	}
}
