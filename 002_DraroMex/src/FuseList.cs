/*
 * Lists the player's fighters that can be fused into a destination fighter, sorted by experience
 * ascending or descending through two toggles. FillFighterList only records cell data and
 * positions in a DynamicList; CreateFighterUICell builds each cell's objects when the list asks
 * for them. Picking a cell goes back to FighterFuse with the chosen fighter, and DidOut hides the
 * scene and unloads the list.
 */
using Britero;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FuseList : Scene
{
	private DynamicList m_contentList = new DynamicList();

	private Toggle m_toggleAscending;
	private Toggle m_toggleDescending;
	private Text m_strExpAscending;
	private Text m_strExpDescending;
	private ScrollRect m_scrollRect;

	private enum FilterType
	{
		UnInit,
		ExpAscending,
		ExpDescending,
	};
	private FilterType m_currentFilter;
	private Fighter m_destFighter;

	public FuseList()
	{
		CacheGroupName = "fighter";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Fighter/fuse_list");

		m_toggleAscending = FindChildObject("toggle_ascending").GetComponent<Toggle>();
		Scene.AddToggleAction(m_toggleAscending, OnToggleAscending);
		m_strExpAscending = FindChildObject("str_exp_ascending").GetComponent<Text>();
		m_toggleDescending = FindChildObject("toggle_descending").GetComponent<Toggle>();
		Scene.AddToggleAction(m_toggleDescending, OnToggleDescending);
		m_strExpDescending = FindChildObject("str_exp_descending").GetComponent<Text>();
		m_scrollRect = FindChildObject("scroll_view").GetComponent<ScrollRect>();
		m_contentList.SetScrollRect(m_scrollRect);

		AddButtonAction("btn_back", () => { SceneManager.Instance.GoBack(); }, true);

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		// Add shared scenes
		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");

		// Without a "dest_fighter" entry the previous destination is kept; FillFighterList needs
		// one to query fuseable fighters.
		if (data.ContainsKey("dest_fighter"))
			m_destFighter = (Fighter)data["dest_fighter"];

		// Resetting to UnInit makes the next ChangeFilter rebuild even if ascending was used last
		// time. If setting isOn runs the toggle handler, that handler builds the list and the
		// explicit call below is skipped as a same-filter change, so the list is built once either
		// way.
		m_currentFilter = FilterType.UnInit;
		m_toggleAscending.isOn = true;
		m_strExpAscending.color = Color.black;
		ChangeFilter(FilterType.ExpAscending);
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

	/// <summary>
	/// A toggle turned off only gets its pale yellow text back; only turning one on changes the
	/// filter.
	/// </summary>
	private void OnToggleAscending(bool isOn)
	{
		if (isOn) {
			m_strExpAscending.color = Color.black;
			ChangeFilter(FilterType.ExpAscending);
		} else {
			m_strExpAscending.color = new Color(255.0f / 255, 249.0f / 255, 186.0f / 255);
		}
	}

	private void OnToggleDescending(bool isOn)
	{
		if (isOn) {
			m_strExpDescending.color = Color.black;
			ChangeFilter(FilterType.ExpDescending);
		} else {
			m_strExpDescending.color = new Color(255.0f / 255, 249.0f / 255, 186.0f / 255);
		}
	}

	private void UnloadList()
	{
		m_contentList.UnloadList();
	}

	/// <summary>
	/// Rebuilds only when the filter actually changes, so repeated events for the same toggle do
	/// nothing.
	/// </summary>
	private void ChangeFilter(FilterType filter)
	{
		if (m_currentFilter != filter) {
			m_currentFilter = filter;
			FillFighterList(m_currentFilter);
		}
	}

	private GameObject CreateFighterUICell(GameObject parent, DynamicListCell cell)
	{
		GameObject obj = InstantiatePrefab(parent, "UI/Fighter/fuse_list_cell", true);

		Fighter fighter = cell.cellData as Fighter;
		float x = cell.x;
		float y = cell.y;
		float width = cell.width;

		FighterButton fighterButton = new FighterButton();
		fighterButton.Create(InstantiatePrefab(obj, "UI/Fighter/pan_btn_fighter", true));
		fighterButton.RefreshData(fighter);
		fighterButton.ShowExp();
		fighterButton.SetButtonAction(() => { OnSelectFighter(fighter); });

		// set position
		RectTransform rect = obj.GetComponent<RectTransform>();
		// The stored x is shifted by half the cell width before becoming the anchored position.
		rect.anchoredPosition = new Vector2(x + width / 2, y);

		return obj;
	}

	private void FillFighterList(FilterType filter)
	{
		// Add cells
		m_contentList.CreateCellUIFunc = CreateFighterUICell;

		m_contentList.ClearList();

		Rect cliping = m_scrollRect.content.rect;	// Current clipping area
		float clipWidth = cliping.height;
		float startY = 0;

		// Cell width and height come from this prefab's RectTransform.
		GameObject prefab = Britero.PrefabManager.Instance.GetPrefab("UI/Fighter/fighter_list_cell") as GameObject;
		float cellWidth = prefab.GetComponent<RectTransform>().rect.width;
		float cellHeight = prefab.GetComponent<RectTransform>().rect.height;

		// Add fighter list
		PlayerFighters playerFighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;
		List<Fighter> fighters = playerFighters.GetFuseableFighters(m_destFighter.Id);
		if (filter == FilterType.ExpDescending) {
			fighters.Sort(Fighter.SortByExpDescendingFunc);
		} else {
			fighters.Sort(Fighter.SortByExpAscendingFunc);
		}

		int count = fighters.Count;
		// Cells go in groups of three: the first gets +itemOffset, the second 0 and the third
		// -itemOffset as the second AddCell coordinate. With clipWidth 340, itemOffset is 100,
		// giving 100, 0 and -100.
		float itemOffset = (clipWidth - 40) / 3;
		for (int i = 0; i < count; i++) {
			int loc = i % 3;
			float totalOffset = 0;
			if (loc == 0) {
				totalOffset += itemOffset;
			} else if (loc == 2) {
				totalOffset -= itemOffset;
			}

			m_contentList.AddCell(fighters[i], startY, totalOffset, cellWidth, cellHeight);
			// The first coordinate advances by cellWidth after each full group; a final partial
			// group advances it by cellWidth plus 10, so 4 fighters end at 2 * cellWidth + 10
			// while 3 end at cellWidth.
			if (loc == 2) {
				startY += cellWidth;
			} else if (i == count - 1) {
				startY += cellWidth;
				startY += 10;
			}

		}
		// The accumulated first coordinate becomes the first component of the content size; the
		// second is kept from the current content.
		m_contentList.EndFillList(new Vector2(startY, m_scrollRect.content.sizeDelta.y));
	}

	private void OnSelectFighter(Fighter fighter)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["fused_fighter"] = fighter;
		SceneManager.Instance.BackToScene("FighterFuse", null, data);
	}
}
