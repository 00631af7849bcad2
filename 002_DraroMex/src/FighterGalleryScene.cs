/*
 * Shows a gallery of fighters grouped by series, chosen with four toggles that map to series 0 to
 * 3. Turning a toggle on darkens its label and calls ChangeList, which rebuilds the scroll list
 * only when the series differs from the one on display. FillFighterList builds dummy fighters from
 * the FighterType JSON entries of that series, sorts them and lays them out in columns of three
 * along a horizontally growing content area. Enter resets the series to -1 so the first toggle
 * always fills the list, and DidOut unloads it. Tapping a cell pushes FighterInfo with that
 * fighter and a gallery op.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Britero;
using LitJson;

public class FighterGalleryScene : Scene
{	
	private Toggle m_toggleChina;
	private Toggle m_toggleUsa;
	private Toggle m_toggleRussia;
	private Toggle m_toggleUnited;
	private Text m_strChina;
	private Text m_strUsa;
	private Text m_strRussia;
	private Text m_strUnited;

	private DynamicList m_contentList = new DynamicList();
	private ScrollRect m_scrollRect;
	private GameObject m_panDowniconRight;
	private GameObject m_panDowniconLeft;

	/// <summary>
	/// Series of the list on display; -1 means none, so the next ChangeList call always rebuilds.
	/// </summary>
	private int m_currentListSeries;
	private Scene m_bgScene;

	public FighterGalleryScene()
	{
		CacheGroupName = "fighter";
	}

	override public GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Fighter/fighter_gallery_list");

		m_toggleChina = FindChildObject("toggle_china").GetComponent<Toggle>();
		AddToggleAction(m_toggleChina, OnToggleChina);
		m_strChina = FindChildObject("str_china").GetComponent<Text>();
		m_toggleUsa = FindChildObject("toggle_usa").GetComponent<Toggle>();
		AddToggleAction(m_toggleUsa, OnToggleUSA);
		m_strUsa = FindChildObject("str_usa").GetComponent<Text>();
		m_toggleRussia = FindChildObject("toggle_russia").GetComponent<Toggle>();
		AddToggleAction(m_toggleRussia, OnToggleRussia);
		m_strRussia = FindChildObject("str_russia").GetComponent<Text>();
		m_toggleUnited = FindChildObject("toggle_united").GetComponent<Toggle>();
		AddToggleAction(m_toggleUnited, OnToggleUN);
		m_strUnited = FindChildObject("str_united").GetComponent<Text>();

		m_panDowniconRight = FindChildObject("pan_downicon_right");
		m_panDowniconLeft = FindChildObject("pan_downicon_left");
		m_scrollRect = FindChildObject("scroll_view").GetComponent<ScrollRect>();

		m_contentList.SetScrollRect(m_scrollRect);
		// When the content is no wider than the viewport, both arrows hide. Otherwise the right
		// arrow shows until the scroll passes 0.999 and the left arrow shows once it passes 0.001.
		m_contentList.ValueChangedFunc = (Vector2 data) =>
		{
			RectTransform content = m_scrollRect.content;
			RectTransform rt = m_scrollRect.transform as RectTransform;

			if (content.rect.width <= rt.rect.width)
			{
				m_panDowniconRight.SetActive(false);
				m_panDowniconLeft.SetActive(false);
			}
			else
			{
				m_panDowniconRight.SetActive(data.x < 0.999);
				m_panDowniconLeft.SetActive(data.x > 0.001);
			}
		};

		AddButtonAction("btn_back", () =>
		{
			Britero.SceneManager.Instance.GoBack();
		}, true);

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		Britero.SceneManager.Instance.AddSharedScene("TopBlackBg", null, null);
		m_bgScene = Britero.SceneManager.Instance.AddSharedScene("LoginBg", null, null);
		Britero.SceneManager.Instance.AddSharedScene("TopInfoBar", null, null);

		m_currentListSeries = -1;

		// Invoking onValueChanged directly makes the China list fill even when the toggle is
		// already on, because assigning an unchanged isOn raises no event. If the toggle was off,
		// the isOn assignment fires again, and ChangeList skips it because series 0 is already
		// current.
		m_toggleChina.onValueChanged.Invoke(true);
		m_toggleChina.isOn = true;
	}
	
	public override void Exit()
	{
		// Only starts the "out" animation; hiding and unloading the list wait for DidOut.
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

	public override void OnLostTop(bool isHide)
	{
		// Both this scene and the shared background hide only when the covering scene asks for it.
		if (isHide)
		{
			RootObject.SetActive(false);

			m_bgScene.RootObject.SetActive(false);
		}
	}
	
	public override void OnBecomeTop(bool needRefresh)
	{
		RootObject.SetActive(true);

		m_bgScene.RootObject.SetActive(true);

		// A refresh rebuilds the same series without going through the toggles.
		if (needRefresh)
		{
			RefreshCurrentList();
		}
	}

	void OnToggleChina(bool isOn)
	{
		if (isOn)
		{
			m_strChina.color = Color.black;
			ChangeList(0);
		}
		else
		{
			m_strChina.color = Color.white;
		}
	}

	void OnToggleUSA(bool isOn)
	{
		if (isOn)
		{
			m_strUsa.color = Color.black;
			ChangeList(1);
		}
		else
		{
			m_strUsa.color = Color.white;
		}
	}

	void OnToggleRussia(bool isOn)
	{
		if (isOn)
		{
			m_strRussia.color = Color.black;
			ChangeList(2);
		}
		else
		{
			m_strRussia.color = Color.white;
		}
	}

	void OnToggleUN(bool isOn)
	{
		if (isOn)
		{
			m_strUnited.color = Color.black;
			ChangeList(3);
		}
		else
		{
			m_strUnited.color = Color.white;
		}
	}

	void UnloadList()
	{
		m_contentList.UnloadList();
	}

	void ChangeList(int series)
	{
		// Repeated or echoed toggle events for the same series cost nothing.
		if (m_currentListSeries != series)
		{
			m_currentListSeries = series;
			FillFighterList(m_currentListSeries);
		}
	}
	/// <summary>
	/// 刷新当前列表，不会改变滚动条
	/// </summary>
	void RefreshCurrentList()
	{
		int seriesOld = m_currentListSeries;
		// Setting -1 defeats ChangeList's equality check, so the same series is rebuilt.
		m_currentListSeries = -1;
		ChangeList(seriesOld);
	}

	/// <summary>
	/// The list calls this for each cell it needs to show. The cell is anchored at cell.x plus half
	/// the width, which is the cell's horizontal centre.
	/// </summary>
	GameObject CreateFighterUICell(GameObject parent, DynamicListCell cell)
	{
		GameObject panFighter = InstantiatePrefab(parent, "UI/Fighter/fighter_list_cell", true);
		Fighter fighter = cell.cellData as Fighter;
		float x = cell.x;
		float y = cell.y;
		float width = cell.width;

		FighterButton btnFighter = new FighterButton();
		btnFighter.SetInGallery(true);
		btnFighter.Create(InstantiatePrefab(panFighter, "UI/Fighter/pan_btn_fighter", true));
		btnFighter.RefreshData(fighter);
		btnFighter.SetButtonAction(() =>
			{
				Dictionary<string, object> data = new Dictionary<string, object>();
				data["fighter"] = fighter;
				data["op"] = GameOpType.Op_Gallery;
				SceneManager.Instance.PushScene("FighterInfo", null, data, true, false);
			});

		RectTransform rt = panFighter.GetComponent<RectTransform>();
		rt.anchoredPosition = new Vector2(x + width / 2f, y);

		return panFighter;
	}
	void FillFighterList(int series)
	{
		m_contentList.CreateCellUIFunc = CreateFighterUICell;
		m_contentList.ClearList();

		Rect rectContentOld = m_scrollRect.content.rect;
		// The content's height is the span across which each column's three cells are spread.
		float width = rectContentOld.height;

		float currentIndexY = 0f;

		GameObject panFighter = Britero.PrefabManager.Instance.GetPrefab("UI/Fighter/fighter_list_cell") as GameObject;
		RectTransform rtFighter = panFighter.GetComponent<RectTransform>();
		float cellWidth = rtFighter.rect.width;
		float cellHeight = rtFighter.rect.height;

		JsonData fighterListData = DataMgr.Instance.FighterType;
		List<Fighter> list = new List<Fighter>();

		for(int i = 0; i < fighterListData.Count; ++i)
		{
			JsonData one = fighterListData[i];
			// Only entries of the requested series are kept. If none match, the list ends empty
			// and the content width becomes 0.
			if((int)one["series"] != series)
				continue;
			string id = (string)one["id"];
			Fighter dummyFighter = Fighter.MakeDummyFighter(id);
			list.Add(dummyFighter);
		}

		list.Sort(Fighter.GallerySortFunc);

		// Example: a height of 640 gives offsetX 200, so items 0, 1 and 2 get offsets 200, 0 and
		// -200, and item 3 starts the next column.
		float offsetX = (width - 40) / 3f;
		for(int i = 0, iMax = list.Count; i < iMax; ++i)
		{
			int offsetRow = i % 3;
			float offset = 0f;
			if(offsetRow == 0)
			{
				offset = offset + offsetX;
			}
			else if(offsetRow == 2)
			{
				offset = offset - offsetX;
			}

			m_contentList.AddCell(list[i], currentIndexY, offset, cellWidth, cellHeight, 0f, 0.5f);

			// The run advances one cellWidth after each third item. A partial last column also
			// adds its width plus 10 of padding.
			if(offsetRow == 2)
			{
				currentIndexY = currentIndexY + cellWidth;
			}
			else if(i == iMax - 1)
			{
				currentIndexY = currentIndexY + cellWidth;
				currentIndexY = currentIndexY + 10f; //补了最后一行的高度
			}
		}

		// The accumulated column run becomes the content width, and the content keeps its existing
		// height.
		m_contentList.EndFillList(new Vector2(currentIndexY, m_scrollRect.content.sizeDelta.y), -1f);
	}
}
