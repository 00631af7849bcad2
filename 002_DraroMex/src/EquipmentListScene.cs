/*
 * Shows the player's equipment in a paged, swipeable grid with two tabs and a type filter. On the
 * equipment tab, tapping an item opens its detail scene. On the melt tab, the player picks items
 * that are not in a lineup slot and sends them to the server to be melted. The tab and filter
 * toggles store their choice in m_currentTab and m_currentFilter, then rebuild the grid through
 * FillEquipmentList, whose cells a DynamicList turns into objects via CreateEquipmentUICell. The
 * cell click handlers and the choose-ten and melt buttons all share the melt picks in
 * m_meltedEquipmentList, which Create builds, so Create must run before Enter.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class EquipmentListScene : Britero.Scene
{
	private Toggle m_toggleEquipment;
	private Toggle m_toggleMelt;

	private Text m_strEquipment;
	private Text m_strMelt;

	private Toggle m_toggleAll;
	private Toggle m_toggleCannon;
	private Toggle m_toggleCoat;
	private Toggle m_toggleArmour;

	private Text m_strAll;
	private Text m_strCannon;
	private Text m_strCoat;
	private Text m_strArmour;

	private ScrollRect m_scrollRect;
	private Button m_btnChooseTen;
    private Button m_btnMelt;
    private GameObject m_panIconLeft;
    private GameObject m_panIconRight;

	/// <summary>
	/// Receives one cell per grid slot from FillEquipmentList, which also sets its CreateCellUIFunc
	/// to CreateEquipmentUICell.
	/// </summary>
	private DynamicList m_contentList = new DynamicList ();
	
	private TabType m_currentTab;
	private FilterType m_currentFilter;
	/// <summary>
	/// Equipment picked for melting. It survives list rebuilds so cells can restore their selected
	/// look. It is cleared on switching to the equipment tab and after a melt response.
	/// </summary>
	private List<Equipment> m_meltedEquipmentList;

	private enum TabType
	{
		EQUIPMENT,
		MELT,
	}

	/// <summary>
	/// Each value is compared with the equipment's static "type" plus one, so type 0 matches CANNON
	/// (1), type 1 matches COAT and type 2 matches ARMOUR, while ALL (0) skips the check; keep this
	/// order.
	/// </summary>
	private enum FilterType
	{
		ALL,
		CANNON,
		COAT,
		ARMOUR,
	}

	public EquipmentListScene()
	{
		CacheGroupName = "equipment";
	}

	/// <summary>
	/// Label color for a tab or filter that is not selected; the selected label turns black.
	/// </summary>
	private static readonly Color defaultToggleTextColor = new Color (1.0f, 0.9764706f, 0.7294118f);

	public override GameObject Create ()
	{
		CreateFromPrefab (Game.Instance.CanvasObject, "UI/Equipment/equipment_list");

		m_toggleEquipment = FindChildObject ("toggle_equipment").GetComponent<Toggle> ();
		m_toggleMelt = FindChildObject ("toggle_melt").GetComponent<Toggle> ();
		m_strEquipment = FindChildObject ("str_equipment").GetComponent<Text> ();
		m_strMelt = FindChildObject ("str_melt").GetComponent<Text> ();
		m_toggleAll = FindChildObject ("toggle_all").GetComponent<Toggle> ();
		m_toggleCannon = FindChildObject ("toggle_cannon").GetComponent<Toggle> ();
		m_toggleCoat = FindChildObject ("toggle_coat").GetComponent<Toggle> ();
		m_toggleArmour = FindChildObject ("toggle_armour").GetComponent<Toggle> ();
		m_strAll = FindChildObject ("str_all").GetComponent<Text> ();
		m_strCannon = FindChildObject ("str_cannon").GetComponent<Text> ();
		m_strCoat = FindChildObject ("str_coat").GetComponent<Text> ();
		m_strArmour = FindChildObject ("str_armour").GetComponent<Text> ();
		m_scrollRect = FindChildObject ("scroll_rect").GetComponent<ScrollRect> ();
        m_panIconLeft = FindChildObject("pan_icon_left");
        m_panIconRight = FindChildObject("pan_icon_right");
		m_btnChooseTen = FindChildObject ("btn_choose_ten").GetComponent<Button> ();
        m_btnMelt = FindChildObject("btn_melt").GetComponent<Button>();

		m_contentList.SetScrollRect (m_scrollRect);

		Britero.Scene.AddToggleAction (m_toggleEquipment, OnTabEquipment);
		Britero.Scene.AddToggleAction (m_toggleMelt, OnTabMelt);
		Britero.Scene.AddToggleAction (m_toggleAll, OnToggleAll);
		Britero.Scene.AddToggleAction (m_toggleCannon, OnToggleCannon);
		Britero.Scene.AddToggleAction (m_toggleCoat, OnToggleCoat);
		Britero.Scene.AddToggleAction (m_toggleArmour, OnToggleArmour);
		// Tops the picks up to ten. With 4 already picked, needCount is 6, and the walk stops
		// after adding six items that match the filter, have no lineup slot and are not already
		// picked.
		Britero.Scene.AddButtonAction (m_btnChooseTen, delegate {
			// Adds nothing once ten or more are picked; cell clicks alone can take the count past
			// ten.
			if (m_meltedEquipmentList.Count >= 10) {
				return;
			}
			int needCount = 10 - m_meltedEquipmentList.Count;
			PlayerEquipments playerEquipments = GameData.Instance.CurrentPlayerData.mPlayerEquipments;
			List<Equipment> equipments = playerEquipments.Equipments;
			for (int i = 0; i < equipments.Count && needCount > 0; ++i) {
				int t = (int) equipments[i].StaticData["type"];
				if (m_currentFilter == FilterType.ALL || t + 1 == (int)m_currentFilter) {
					if (equipments[i].LineupSlotId == string.Empty && !m_meltedEquipmentList.Contains (equipments [i])) {
						m_meltedEquipmentList.Add (equipments [i]);
						--needCount;
					}
				}
			}
			// Rebuilds the grid so the newly picked cells show as selected.
			FillEquipmentList ();
		}, true);
        Britero.Scene.AddButtonAction(m_btnMelt, delegate
        {
			// An empty selection shows a prompt instead of calling the server.
			if (m_meltedEquipmentList.Count == 0) {
				var go = InstantiatePrefab (RootObject, "UI/Common/prompt", true);
				go.SendMessage ("init", TextData.Instance ["please_choose_equipment"]);
				return;
			}
			JsonData jEquipmentIds = new JsonData ();
			for (int i = 0; i < m_meltedEquipmentList.Count; ++i) {
				jEquipmentIds.Add (m_meltedEquipmentList [i].Id);
			}
			// On response, the picks are cleared before the grid is rebuilt from the updated
			// player data, so no cell is drawn as selected. The result popup is pushed only when
			// the response carries playerMeltEquipmentResults, which that scene reads.
			HttpClient.MeltEquipment (jEquipmentIds, delegate(JsonData data) {
				m_meltedEquipmentList.Clear();
				GameData.Instance.CurrentPlayerData.UpdateAll(data);
				FillEquipmentList();
				if (((IDictionary)data).Contains("playerMeltEquipmentResults")) {
					Dictionary<string, object> aData = new Dictionary<string, object>();
					aData["playerMeltEquipmentResults"] = data["playerMeltEquipmentResults"];
					Britero.SceneManager.Instance.PushScene("EquipmentMeltResultScene", null, aData, true, false);
				}
			});
        }, true);
		AddButtonAction ("btn_back", delegate {
			Britero.SceneManager.Instance.GoBack();
		}, true);

		// Defaults for the first Enter; later visits reuse the last tab and filter unless asked to
		// reinit.
		m_currentTab = TabType.EQUIPMENT;
		m_currentFilter = FilterType.ALL;
		m_meltedEquipmentList = new List<Equipment> ();

		return RootObject;
	}

	public override void Enter (string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);

		Britero.SceneManager.Instance.AddSharedScene ("TopBlackBg");
		Britero.SceneManager.Instance.AddSharedScene ("LoginBg");
		Britero.SceneManager.Instance.AddSharedScene ("TopInfoBar");

		// A "reinit" key in the incoming data resets to the equipment tab with no filter;
		// otherwise the previous tab and filter are restored.
		if (data != null && data.ContainsKey ("reinit")) {
			m_currentTab = TabType.EQUIPMENT;
			m_currentFilter = FilterType.ALL;
		}
		ChangeTabAndFilter (m_currentTab, m_currentFilter);
	}

	public override void Exit ()
	{
		m_anim.SetTrigger("out");
	}

	/// <summary>
	/// Hides the scene and unloads the list cells; the next Enter rebuilds them through
	/// ChangeTabAndFilter.
	/// </summary>
	public override void DidOut ()
	{
		Hide ();
		UnloadList();
	}

	private void UnloadList()
	{
		m_contentList.UnloadList();
	}

	/// <summary>
	/// Rebuilds every cell. It sorts the player's equipment (the Up function on the equipment tab,
	/// the Down one on melt), keeps items of the filtered type, and on the melt tab drops any item
	/// with a lineup slot. It then lays items out page by page, with empty placeholders in the
	/// remaining slots.
	/// </summary>
	private void FillEquipmentList()
	{
		m_contentList.CreateCellUIFunc = CreateEquipmentUICell;
		m_contentList.ClearList ();
		RectTransform scrollRectTransform = m_scrollRect.transform as RectTransform;
		Rect scrollRect = scrollRectTransform.rect;
		float w0 = scrollRect.width;
        
		// Width and height are read from the missile cell prefab and passed to every AddCell.
		GameObject go = Britero.PrefabManager.Instance.GetPrefab ("UI/Missile/missile_cell") as GameObject;
		float w = go.GetComponent<RectTransform> ().rect.width;
		float h = go.GetComponent<RectTransform> ().rect.height;
		
		PlayerEquipments playerEquipments = GameData.Instance.CurrentPlayerData.mPlayerEquipments;
		
		if (m_currentTab == TabType.EQUIPMENT) {
			playerEquipments.Sort (Equipment.SortByDefaultUpFunc);
		} else {
			playerEquipments.Sort (Equipment.SortByDefaultDownFunc);
		}

		List<Equipment> equipments = playerEquipments.Equipments;
		List<Equipment> filteredEquipements = new List<Equipment> ();
		for (int i = 0; i < equipments.Count; ++i) {
			int t = (int) equipments[i].StaticData["type"];
			if (m_currentFilter == FilterType.ALL || t + 1 == (int)m_currentFilter) {
				if (m_currentTab == TabType.EQUIPMENT || (m_currentTab == TabType.MELT && equipments[i].LineupSlotId == string.Empty)) {
					filteredEquipements.Add (equipments[i]);
				}
			}
		}
		
		// Eight cells per page. The page count cc / 8 + 1 always adds a page, even on an exact
		// multiple, so 16 items give 3 pages. At least 24 slots (3 pages) are made, so 5 items
		// give 24 slots, 19 of them empty.
		int cn = 8;
		int cc = filteredEquipements.Count; // cell count

		int nScroll = (cc / cn) + 1;
        int num = nScroll * cn;
        num = num < 24 ? 24 : num;

        // A page is half the scroll view wide when the screen aspect ratio is below 1.7 (width *
        // 10 < height * 17), otherwise a third. The content width is pages times page size.
        float pageSize = Screen.width * 10 < Screen.height * 17 ? w0 / 2 : w0 / 3;
        float scrollSize = (num/cn) * pageSize;

		float x = 0.0f;
		float y = 0.0f;
        for (int i = 0; i < num; ++i)
        {
            // Each page has three rows: row 0 holds slots 0-2, row 1 slots 3-5 and row 2 slots
            // 6-7. The last row has only two cells, so its second cell moves to column 2, leaving
            // that row's middle empty.
            int i0 = (i % cn) / 3;
            int i1 = (i % cn) % 3;
            if (i0 == 2 && i1 == 1)
                i1 = 2;

            // x centers on the page and shifts the side columns by three quarters of a cell width.
            // y puts rows at +h, 0 and -h and lowers the middle column by h/2, giving a staggered
            // layout. Example: i = 9 is page 1, slot 1, so x = 1.5 * pageSize and y = h - h/2 =
            // h/2.
            x = (i / cn + 0.5f) * pageSize;
            x += (i1 - 1) * w * 0.75f;
            y = -((i0 - 1) * h + (i1 % 2) * (h / 2));
            // Slots past the item count get null data, which CreateEquipmentUICell draws as an
            // empty cell.
            if (i < cc)
            {
                m_contentList.AddCell(filteredEquipements[i], x, y, w, h, 0.0f, 0.5f);
            }
            else
            {
                m_contentList.AddCell(null, x, y, w, h, 0.0f, 0.5f);
            }
        }
        // Sets the content width to the computed scroll size and keeps the current content height.
        m_contentList.EndFillList(new Vector2(scrollSize, m_scrollRect.content.sizeDelta.y), -1);

        UIUtils.SetScrollRrectListener(m_scrollRect, m_panIconRight, m_panIconLeft, false);
	}

	/// <summary>
	/// Called by the DynamicList for each cell. On the equipment tab, a tap opens the detail scene.
	/// On the melt tab, a tap toggles the item in m_meltedEquipmentList and updates the cell's
	/// selected look.
	/// </summary>
	private GameObject CreateEquipmentUICell(GameObject parent, DynamicListCell cell)
	{
		float x = cell.x;
		float y = cell.y;
		
		GameObject go = null;
		
		if (cell.cellData != null) {
			Equipment equipment = cell.cellData as Equipment;
			EquipmentCellPan equipmentCellPan = new EquipmentCellPan();
			go = equipmentCellPan.Create(this, parent);
			
			if (m_currentTab == TabType.EQUIPMENT) {
				equipmentCellPan.RefreshData(equipment, delegate {
					Dictionary<string, object> aData = new Dictionary<string, object>();
					aData["equipment"] = equipment;
					Britero.SceneManager.Instance.PushScene("EquipmentInformationScene", null, aData, true);
				});
			} else {
				equipmentCellPan.RefreshData(equipment, delegate {
                    if (m_meltedEquipmentList.Contains(equipment)) {
                        m_meltedEquipmentList.Remove(equipment);
                        equipmentCellPan.ChangeSelectState(false, equipment);
					} else {
						m_meltedEquipmentList.Add(equipment);
                        equipmentCellPan.ChangeSelectState(true, equipment);
					}
				});
                // Restores the selected look from the shared picks, since every refill recreates
                // the cells.
                equipmentCellPan.ChangeSelectState(m_meltedEquipmentList.Contains(equipment), equipment);
			}
			go.transform.localPosition = new Vector2(x, y);
		} else {
			MissileCellEmptyPan missileCellEmptyPan = new MissileCellEmptyPan();
			go = missileCellEmptyPan.Create(this, parent);
			missileCellEmptyPan.RefreshData(false, null);
			go.transform.localPosition = new Vector2(x, y);
		}
		
		return go;
	}

	/// <summary>
	/// Calls each handler with true for the chosen tab and filter and false for the rest, which
	/// sets all label colors. The true tab handler and the true filter handler each call
	/// FillEquipmentList, the tab first.
	/// </summary>
	private void ChangeTabAndFilter(TabType tabType, FilterType filterType)
	{
		OnTabEquipment(tabType == TabType.EQUIPMENT);
		OnTabMelt(tabType == TabType.MELT);
		OnToggleAll(filterType == FilterType.ALL);
		OnToggleCannon(filterType == FilterType.CANNON);
		OnToggleCoat(filterType == FilterType.COAT);
		OnToggleArmour(filterType == FilterType.ARMOUR);
	}

	/// <summary>
	/// Selecting this tab hides the melt buttons and drops any melt picks. The false branch only
	/// recolors the label and leaves the toggle alone.
	/// </summary>
	private void OnTabEquipment (bool isOn)
	{
		if (isOn) {
			m_currentTab = TabType.EQUIPMENT;
			m_toggleEquipment.isOn = isOn;
			m_strEquipment.color = Color.black;
            m_btnChooseTen.gameObject.SetActive(false);
            m_btnMelt.gameObject.SetActive(false);
			m_meltedEquipmentList.Clear();
			FillEquipmentList();
		} else {
			m_strEquipment.color = defaultToggleTextColor;
		}
	}

	/// <summary>
	/// Shows the choose-ten and melt buttons and keeps any existing picks.
	/// </summary>
	private void OnTabMelt(bool isOn)
	{
		if (isOn) {
			m_currentTab = TabType.MELT;
            m_toggleMelt.isOn = isOn;
			m_strMelt.color = Color.black;
            m_btnChooseTen.gameObject.SetActive(true);
            m_btnMelt.gameObject.SetActive(true);
			FillEquipmentList();
		} else {
			m_strMelt.color = defaultToggleTextColor;
		}
	}

	/// <summary>
	/// Each filter handler stores its filter, marks its toggle and label, and rebuilds the grid;
	/// being turned off only recolors the label.
	/// </summary>
	private void OnToggleAll(bool isOn)
	{
		if (isOn) {
			m_currentFilter = FilterType.ALL;
			m_toggleAll.isOn = isOn;
			m_strAll.color = Color.black;
			FillEquipmentList();
		} else {
			m_strAll.color = defaultToggleTextColor;
		}
	}

	private void OnToggleCannon(bool isOn)
	{
		if (isOn) {
			m_currentFilter = FilterType.CANNON;
			m_toggleCannon.isOn = isOn;
			m_strCannon.color = Color.black;
			FillEquipmentList();
		} else {
			m_strCannon.color = defaultToggleTextColor;
		}
	}

	private void OnToggleCoat(bool isOn)
	{
		if (isOn) {
			m_currentFilter = FilterType.COAT;
			m_toggleCoat.isOn = isOn;
			m_strCoat.color = Color.black;
			FillEquipmentList();
		} else {
			m_strCoat.color = defaultToggleTextColor;
		}
	}

	private void OnToggleArmour(bool isOn)
	{
		if (isOn) {
			m_currentFilter = FilterType.ARMOUR;
			m_toggleArmour.isOn = isOn;
			m_strArmour.color = Color.black;
			FillEquipmentList();
		} else {
			m_strArmour.color = defaultToggleTextColor;
		}
	}
}
