/*
 * Drives the gallery screen, where fighter, missile and equipment tabs fill one horizontally
 * scrolling DynamicList. The same four filter toggles mean fighter series on the fighter tab and
 * all/cannon/coat/armour on the equipment tab, and are hidden on the missile tab. m_currentTab and
 * m_currentFilter hold the choice. Picking a tab runs InitTabAndFilter, which resets the filter to
 * that tab's default, and each filter handler refills the list. Each Fill method swaps the list's
 * cell callback, clears it, computes every cell's position and data, and ends the fill. The
 * matching Create...UICell turns one cell into UI and wires its click to a detail scene.
 */
using UnityEngine;
using System.Collections.Generic;
using Britero;
using UnityEngine.UI;
using LitJson;

public class GalleryScene : global::Britero.Scene
{
    /// <summary>
    /// One list object serves all three tabs; each Fill method swaps its cell-building callback
    /// before clearing it.
    /// </summary>
    private DynamicList m_contentList = new DynamicList();

    enum TabType
    {
        Fighter = 0,
        Missile = 1,
        Equipment = 2,
    }
    
    /// <summary>
    /// Values 1–4 are fighter filters and 5–8 are equipment filters. The Fill methods turn them
    /// into data codes by subtracting 1 (fighter series 0–3) or 6 (equipment type 0–2), and All
    /// skips the type check. None is used on the missile tab.
    /// </summary>
    enum FilterType
    {
        None = 0,
        China = 1,
        Usa = 2,
        Russia = 3,
        United = 4,
        All = 5,
        Cannon = 6,
        Coat = 7,
        Armour = 8,
    }
    
    /// <summary>
    /// Text colour of an unselected tab or filter label, built from 0–255 components; the selected
    /// label is set to black.
    /// </summary>
    private static readonly Color defaultToggleTextColor = new Color(0xff/255f, 0xf9/255f, 0xba/255f);
    
    private Toggle                  m_toggleFighter;
    private Toggle                  m_toggleMissile;
    private Toggle                  m_toggleEquipment;
    private Text                    m_strFighter;
    private Text                    m_strMissile;
    private Text                    m_strEquipment;
    
    /// <summary>
    /// These four toggles and their labels are shared by the fighter and equipment tabs. On the
    /// fighter tab they stand, in order, for China, Usa, Russia and United.
    /// </summary>
    private Toggle                  m_toggleAll;
    private Toggle                  m_toggleCannon;
    private Toggle                  m_toggleCoat;
    private Toggle                  m_toggleArmour;
    private Text                    m_strAll;
    private Text                    m_strCannon;
    private Text                    m_strCoat;
    private Text                    m_strArmour;
    
    private ScrollRect              m_scrollRect;
    private GameObject              m_panDownIconLeft;
    private GameObject              m_panDownIconRight;
    
    private TabType                 m_currentTab;
    private FilterType              m_currentFilter;
    
    /// <summary>
    /// Set in Enter from the shared "LoginBg" scene and shown or hidden together with this scene's
    /// root, so OnLostTop and OnBecomeTop rely on Enter having run first.
    /// </summary>
    private Scene                   m_bgScene;
        
    public GalleryScene()
    {
        CacheGroupName = "gallery";
    }
    
    public override GameObject Create()
    {
        CreateFromPrefab( Game.Instance.CanvasObject, "UI/Gallery/Gallery_list" );
        
        m_toggleFighter     = FindChildObject("toggle_fighter").GetComponent<Toggle>();
        m_toggleMissile     = FindChildObject("toggle_missile").GetComponent<Toggle>();
        m_toggleEquipment   = FindChildObject("toggle_equipment").GetComponent<Toggle>();
        m_strFighter        = FindChildObject("str_fighter").GetComponent<Text>();
        m_strMissile        = FindChildObject("str_missile").GetComponent<Text>();
        m_strEquipment      = FindChildObject("str_equipment").GetComponent<Text>();
        
        m_toggleAll         = FindChildObject("toggle_all").GetComponent<Toggle>();
        m_toggleCannon      = FindChildObject("toggle_cannon").GetComponent<Toggle>();
        m_toggleCoat        = FindChildObject("toggle_coat").GetComponent<Toggle>();
        m_toggleArmour      = FindChildObject("toggle_armour").GetComponent<Toggle>();
        m_strAll            = FindChildObject("str_all").GetComponent<Text>();
        m_strCannon         = FindChildObject("str_cannon").GetComponent<Text>();
        m_strCoat           = FindChildObject("str_coat").GetComponent<Text>();
        m_strArmour         = FindChildObject("str_armour").GetComponent<Text>();
        
        m_scrollRect        = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        m_panDownIconLeft   = FindChildObject("pan_downicon_left");
        m_panDownIconRight  = FindChildObject("pan_downicon_right");

        // The list must have its scroll rect before any Fill method adds cells.
        m_contentList.SetScrollRect(m_scrollRect);
        
        AddToggleAction(m_toggleFighter, OnTabFighter);
        AddToggleAction(m_toggleMissile, OnTabMissile);
        AddToggleAction(m_toggleEquipment, OnTabEquipment);
        
        AddButtonAction("btn_back", new UnityEngine.Events.UnityAction( () => {
            SceneManager.Instance.GoBack();
        }), true );
        
        // Sets up the fighter tab's filter labels and handlers at creation; no list is filled
        // until Enter.
        InitTabAndFilter(TabType.Fighter);
        
        return RootObject;
    }
    
    public override void Enter(string option, Dictionary<string,object> data)
    {
        base.Enter(option, data);
        
        // The black backdrop and the top bar are shared scenes. Only the background is kept, so it
        // can be shown and hidden with this scene.
        SceneManager.Instance.AddSharedScene("TopBlackBg");
        m_bgScene = SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");
        // "reinit" sends the screen back to the fighter tab; without it the tab from the last
        // visit stays. The filter still returns to the tab's default, because ChangeTab reruns
        // InitTabAndFilter.
        if(data != null && data.ContainsKey("reinit"))
        {
            InitTabAndFilter(TabType.Fighter);
        }
        // ChangeTab already fills the current tab's list. ChangeFilter then runs the matching
        // filter handler again, which refills fighters or equipment and does nothing for missiles.
        ChangeTab();
        ChangeFilter();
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
        // Leaving hides the root and unloads the list's cells; the next Enter rebuilds them
        // through ChangeTab.
        Hide();

        UnloadList();
    }
    public override void OnLostTop(bool isHide)
    {
        // When covered without hiding, the gallery and its background stay active underneath.
        if( isHide )
        {
            RootObject.SetActive(false);
            m_bgScene.RootObject.SetActive(false);
        }
    }

    public override void OnBecomeTop(bool needRefresh)
    {
        // Always reactivates, whatever needRefresh says; the list is not rebuilt here.
        RootObject.SetActive(true);
        m_bgScene.RootObject.SetActive(true);
    }

    private void UnloadList()
    {
        m_contentList.UnloadList();
    }
    
    //------------------fill cell list-------------
    void FillFighterList()
    {
        // Set before ClearList, so from here on the list builds fighter cells.
        m_contentList.CreateCellUIFunc = CreateFighterUICell;
        m_contentList.ClearList();

        Rect viewRect = m_scrollRect.content.rect;
        // Named as a width but read from the content's height; it sets the vertical spacing of the
        // three rows below.
        float viewWidth = viewRect.height;
        float x = 0;
        GameObject cellPrefab = PrefabManager.Instance.GetPrefab("UI/Fighter/fighter_list_cell") as GameObject;
        float cellWidth = cellPrefab.GetComponent<RectTransform>().rect.width;
        float cellHeight = cellPrefab.GetComponent<RectTransform>().rect.height;

        JsonData fighterDataList = DataMgr.Instance.FighterType;

        List<Fighter> fighters = new List<Fighter>();

        for(int ii=0; ii<fighterDataList.Count; ++ii)
        {
            JsonData fighterData = fighterDataList[ii];
            // Keeps only entries flagged gallery == 1 whose series equals the filter minus one, so
            // China (1) shows series 0 and United (4) shows series 3.
            if( (int)fighterData["gallery"] != 1 )
            {
                continue;
            }

            if ((int)fighterData["series"] != (int)(m_currentFilter - 1))
            {
                continue;
            }

            string staticId = (string)fighterData["id"];
            Fighter fighter = Fighter.MakeDummyFighter(staticId);
            fighters.Add(fighter);
        }

        // Sorting happens after filtering, so grid order follows GallerySortFunc rather than the
        // data table.
        fighters.Sort(Fighter.GallerySortFunc);

        // Row spacing: a content height of 340 gives (340 − 40) / 3 = 100.
        float offsetX = (viewWidth - 40) / 3;
        int totalCount = fighters.Count;

        for(int ii = 0; ii < totalCount; ++ii)
        {
            // Cells fill columns of three from top to bottom: index mod 3 of 0, 1 or 2 sits at y
            // +spacing, 0 or −spacing.
            int modIndex = ii % 3;
            float y = 0;
            if (modIndex == 0)
            {
                y += offsetX;
            }
            else if (modIndex == 2)
            {
                y -= offsetX;
            }

            m_contentList.AddCell(fighters[ii], x, y, cellWidth, cellHeight, 0, 0.5f);

            // x moves one cell width after each full column, and after a last, partial column it
            // moves one width plus 10. With 7 fighters the columns start at 0, w and 2w, and the
            // content ends at 3w + 10; with 6 it ends at 2w.
            if (modIndex == 2)
            {
                x += cellWidth;
            }
            else if (ii == totalCount - 1)
            {
                x += cellWidth;
                x += 10;
            }

        }
        
        // The final x becomes the content width; the height is kept.
        m_contentList.EndFillList(new Vector2(x, m_scrollRect.content.sizeDelta.y), -1);
        
        UIUtils.SetScrollRrectListener(m_scrollRect, m_panDownIconRight, m_panDownIconLeft);
    }

    GameObject CreateFighterUICell(GameObject parent, DynamicListCell cell)
    {
        GameObject obj = InstantiatePrefab(parent, "UI/Fighter/fighter_list_cell", true);
        Fighter fighter = cell.cellData as Fighter;
        
        float x = cell.x, y = cell.y, width = cell.width;
        
        FighterButton button = new FighterButton();
        button.SetInGallery(true);
        button.Create(InstantiatePrefab(obj, "UI/Fighter/pan_btn_fighter", true));
        button.RefreshData(fighter);
        // A click opens FighterInfo for this fighter with the gallery operation type.
        button.SetButtonAction(delegate ()
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data["fighter"] = fighter;
                data["op"] = GameOpType.Op_Gallery;
                SceneManager.Instance.PushScene("FighterInfo", null, data, true, false);
            });

        RectTransform tr = obj.GetComponent<RectTransform>();
        // Cell x is the column's left edge, so adding half the width centres the cell: x 0 with
        // width 120 gives 60.
        tr.anchoredPosition = new Vector2(x + width / 2, y);

        return obj;
    }
    
    void FillMissileList()
    {
        m_contentList.CreateCellUIFunc = CreateMissileUICell;
        m_contentList.ClearList();
        
        // Unlike the fighter list, the width here comes from the scroll rect's own rect, not from
        // the content.
        RectTransform viewRect = m_scrollRect.transform as RectTransform;
        Rect rect = viewRect.rect;
        float viewWidth = rect.width;
        
        GameObject cellPrefab = PrefabManager.Instance.GetPrefab("UI/Missile/missile_cell") as GameObject;
        
        float cellWidth = cellPrefab.GetComponent<RectTransform>().rect.width;
        float cellHeight = cellPrefab.GetComponent<RectTransform>().rect.height;
        
        JsonData missileDataList = DataMgr.Instance.MissileType;
        List<Missile> missileList = new List<Missile>();
        for(int ii=0; ii<missileDataList.Count; ++ii)
        {
            JsonData missileData = missileDataList[ii];
            // Only entries flagged gallery == 1 are kept. The missile tab has no filter, so
            // m_currentFilter is not read.
            if( (int)missileData["gallery"] != 1 )
            {
                continue;
            }
            string staticId = (string)missileData["id"];
            Missile missile = Missile.MakeDummyMissile(staticId);
            missileList.Add(missile);
        }
        
        // Each page holds 8 slots, pages are count / 8 + 1, and there are never fewer than 3
        // pages. 5 missiles give 24 slots, 8 give 16 raised to 24, and 30 give 32. Slots past the
        // last missile get null data and show as empty cells.
        int cellPerPage = 8;
        int missileCounts = missileList.Count;
        int pageCounts = (missileCounts / cellPerPage + 1);
        int totalCounts = pageCounts * cellPerPage;
        totalCounts = totalCounts < 24 ? 24 : totalCounts;
        
        // Page width: on a screen narrower than 17:10, such as 1600×1000 (16000 < 17000), two
        // pages span the view; otherwise three.
        float offsetX = UnityEngine.Screen.width * 10 < UnityEngine.Screen.height*17 ? viewWidth / 2 : viewWidth / 3;
        // totalCounts is always a multiple of 8, so this is pages × page width.
        float contentWidth = totalCounts / cellPerPage * offsetX;
        
        float x = 0;
        float y = 0;
        for(int ii = 0; ii < totalCounts; ++ii)
        {
            // Within a page, slot = ii % 8. col = slot / 3 picks a vertical band and row = slot %
            // 3 a horizontal offset, so slots 0–2, 3–5 and 6–7 form three bands.
            int col = ii % cellPerPage / 3;
            int row = ii % cellPerPage % 3;
            // Slot 7 would be col 2, row 1, which falls half a cell below the lowest band. It
            // moves to row 2 instead, to the right of slot 6 at y −cellHeight.
            if(col == 2 && row == 1)
            {
                row = 2;
            }
            // Page centre plus −0.75, 0 or +0.75 cell widths by row; slot 4 of page 1 sits at 1.5
            // × page width.
            x = (ii / cellPerPage + 0.5f) * offsetX;
            x += (row-1) * cellWidth * 0.75f;
            
            // Bands 0, 1 and 2 give y +h, 0 and −h, and row 1 drops a further half cell, so slot 1
            // is at +h/2 and slot 4 at −h/2, a staggered pattern.
            y = -((col-1) * cellHeight + (row%2*cellHeight/2));
            
            if( ii < missileCounts )
            {
                m_contentList.AddCell(missileList[ii], x, y, cellWidth, cellHeight, 0, 0.5f);
            }
            else
            {
                m_contentList.AddCell(null, x, y, cellWidth, cellHeight, 0, 0.5f);
            }
        }
        
        m_contentList.EndFillList(new Vector2(contentWidth, m_scrollRect.content.sizeDelta.y), -1);
        
        UIUtils.SetScrollRrectListener(m_scrollRect, m_panDownIconRight, m_panDownIconLeft);
    }
    
    GameObject CreateMissileUICell(GameObject parent, DynamicListCell cell)
    {
        // Null cell data marks a padding slot added by the Fill method.
        Missile missile = cell.cellData as Missile;
        
        float x = cell.x, y = cell.y;
        
        GameObject obj = null;
        
        if(missile != null)
        {
            MissileCellPan pan = new MissileCellPan();
            obj = pan.Create(this, parent);
            pan.RefreshData(missile, ()=>
            {
                Dictionary<string,object> data = new Dictionary<string,object>();
                data["missile"] = missile;
                // showHowToGet is passed to the missile and equipment detail scenes opened from
                // here.
                data["showHowToGet"] = 1;
                SceneManager.Instance.PushScene("MissileInformationScene", null, data, true, false);
            });
            
            // The slot's x is used as it is, with no half-width shift as for fighter cells.
            obj.transform.localPosition = new Vector2(x, y);
        }
        else
        {
            MissileCellEmptyPan pan = new MissileCellEmptyPan();
            obj = pan.Create(this, parent);
            pan.RefreshData(false);
            
            obj.transform.localPosition = new Vector2(x, y);
        }
        
        return obj;
    }
    
    private void FillEquipmentList()
    {
        m_contentList.CreateCellUIFunc = CreateEquipmentUICell;
        m_contentList.ClearList();
        
        RectTransform viewRect = m_scrollRect.transform as RectTransform;
        Rect rect = viewRect.rect;
        float viewWidth = rect.width;
        
        // Cell size is read from the missile cell prefab, so equipment uses the same slot grid as
        // missiles.
        GameObject cellPrefab = PrefabManager.Instance.GetPrefab("UI/Missile/missile_cell") as GameObject;
        
        float cellWidth = cellPrefab.GetComponent<RectTransform>().rect.width;
        float cellHeight = cellPrefab.GetComponent<RectTransform>().rect.height;
        
        JsonData equipmentDataList = DataMgr.Instance.EquipmentType;
        
        List<Equipment> equipmentList = new List<Equipment>();
        for(int ii=0; ii<equipmentDataList.Count; ++ii)
        {
            JsonData missileData = equipmentDataList[ii];
            string staticId = (string)missileData["id"];
            Equipment equipment = Equipment.MakeDummyEquipment(staticId);
            // A dummy is built for every entry, and the filter reads its StaticData "type". All
            // keeps everything, Cannon (6) keeps type 0, Coat keeps 1 and Armour keeps 2. Unlike
            // fighters and missiles, there is no gallery-flag check.
            if(m_currentFilter == FilterType.All || (int)equipment.StaticData["type"] == (int)m_currentFilter-6)
            {
                equipmentList.Add(equipment);
            }
        }
        
        // Same 8-slot paging, 24-slot minimum and staggered layout as FillMissileList.
        int cellPerPage = 8;
        int equipmentCounts = equipmentList.Count;
        int pageCounts = (equipmentCounts / cellPerPage + 1);
        int totalCounts = pageCounts * cellPerPage;
        totalCounts = totalCounts < 24 ? 24 : totalCounts;
        
        float offsetX = UnityEngine.Screen.width * 10 < UnityEngine.Screen.height * 17 ? viewWidth / 2 : viewWidth / 3;
        float contentWidth = totalCounts / cellPerPage * offsetX;
        
        float x = 0;
        float y = 0;
        for(int ii = 0; ii < totalCounts; ++ii)
        {
            int col = ii % cellPerPage / 3;
            int row = ii % cellPerPage % 3;
            if(col == 2 && row == 1)
            {
                row = 2;
            }
            x = (ii / cellPerPage + 0.5f) * offsetX;
            x += (row-1) * cellWidth * 0.75f;
            
            y = -((col-1) * cellHeight + (row%2*cellHeight/2));
            
            if( ii < equipmentCounts )
            {
                m_contentList.AddCell(equipmentList[ii], x, y, cellWidth, cellHeight, 0, 0.5f);
            }
            else
            {
                m_contentList.AddCell(null, x, y, cellWidth, cellHeight, 0, 0.5f);
            }
        }
        m_contentList.EndFillList(new Vector2(contentWidth, m_scrollRect.content.sizeDelta.y), -1);
        
        UIUtils.SetScrollRrectListener(m_scrollRect, m_panDownIconRight, m_panDownIconLeft);
    }
    
    GameObject CreateEquipmentUICell(GameObject parent, DynamicListCell cell)
    {
        Equipment equipment = cell.cellData as Equipment;
        
        float x = cell.x, y = cell.y;
        
        GameObject obj = null;
        
        if(equipment != null)
        {
            EquipmentCellPan pan = new EquipmentCellPan();
            obj = pan.Create(this, parent);
            pan.RefreshData(equipment, ()=>
            {
                Dictionary<string,object> data = new Dictionary<string,object>();
                data["equipment"] = equipment;
                data["showHowToGet"] = 1;
                SceneManager.Instance.PushScene("EquipmentInformationScene", null, data, true, false);
            });
            
            obj.transform.localPosition = new Vector2(x, y);
        }
        else
        {
            // Empty equipment slots reuse the missile empty cell.
            MissileCellEmptyPan pan = new MissileCellEmptyPan();
            obj = pan.Create(this, parent);
            pan.RefreshData(false);
            
            obj.transform.localPosition = new Vector2(x, y);
        }
        
        return obj;
    }
    
    private void InitTabAndFilter(TabType type)
    {
        // Sets the tab, its default filter, and the filter toggles' visibility, labels and
        // handlers. It does not fill the list, so callers follow it with ChangeFilter or a Fill
        // method.
        m_currentTab = type;

        if(m_currentTab == TabType.Fighter)
        {
            m_currentFilter = FilterType.China;
            
            m_toggleAll.gameObject.SetActive(true);
            m_toggleCannon.gameObject.SetActive(true);
            m_toggleCoat.gameObject.SetActive(true);
            m_toggleArmour.gameObject.SetActive(true);
            
            m_strAll.text = TextData.Instance["china"];
            m_strCannon.text = TextData.Instance["usa"];
            m_strCoat.text = TextData.Instance["russia"];
            m_strArmour.text = TextData.Instance["united"];
            
            AddToggleAction(m_toggleAll, OnToggleChina);
            AddToggleAction(m_toggleCannon, OnToggleUsa);
            AddToggleAction(m_toggleCoat, OnToggleRussia);
            AddToggleAction(m_toggleArmour, OnToggleUnited);
        }
        else if(m_currentTab == TabType.Equipment)
        {
            m_currentFilter = FilterType.All;
            
            m_toggleAll.gameObject.SetActive(true);
            m_toggleCannon.gameObject.SetActive(true);
            m_toggleCoat.gameObject.SetActive(true);
            m_toggleArmour.gameObject.SetActive(true);
            
            m_strAll.text = TextData.Instance["all"];
            m_strCannon.text = TextData.Instance["cannon"];
            m_strCoat.text = TextData.Instance["coat"];
            m_strArmour.text = TextData.Instance["armour"];
            
            AddToggleAction(m_toggleAll, OnToggleAll);
            AddToggleAction(m_toggleCannon, OnToggleCannon);
            AddToggleAction(m_toggleCoat, OnToggleCoat);
            AddToggleAction(m_toggleArmour, OnToggleArmour);
        }
        else
        {
            // The missile tab hides the filters and sets None, so ChangeFilter skips it.
            m_currentFilter = FilterType.None;
            
            m_toggleAll.gameObject.SetActive(false);
            m_toggleCannon.gameObject.SetActive(false);
            m_toggleCoat.gameObject.SetActive(false);
            m_toggleArmour.gameObject.SetActive(false);
        }
    }
    
    void ChangeTab()
    {
        // The two inactive tabs get false and only recolour their labels. The single true call
        // reinitialises the tab and fills the list.
        OnTabFighter(m_currentTab == TabType.Fighter);
        OnTabMissile(m_currentTab == TabType.Missile);
        OnTabEquipment(m_currentTab == TabType.Equipment);
    }
    
    void ChangeFilter()
    {
        // The handlers that don't match the current filter get false and only recolour. The
        // matching one sets the filter and refills.
        if(m_currentTab == TabType.Fighter)
        {
            OnToggleChina(m_currentFilter == FilterType.China);
            OnToggleUsa(m_currentFilter == FilterType.Usa);
            OnToggleRussia(m_currentFilter == FilterType.Russia);
            OnToggleUnited(m_currentFilter == FilterType.United);
        }
        else if(m_currentTab == TabType.Equipment)
        {
            OnToggleAll(m_currentFilter == FilterType.All);
            OnToggleCannon(m_currentFilter == FilterType.Cannon);
            OnToggleCoat(m_currentFilter == FilterType.Coat);
            OnToggleArmour(m_currentFilter == FilterType.Armour);
        }
    }
    
    //--------tabs---------
    private void OnTabFighter(bool isOn)
    {
        if(isOn)
        {
            InitTabAndFilter(TabType.Fighter);
            // Setting isOn keeps the toggle in step when this handler is called from code instead
            // of by a click.
            m_toggleFighter.isOn = isOn;
            m_strFighter.color = Color.black;

            // Fighter and equipment lists are filled through their filter handler; the missile tab
            // fills directly.
            ChangeFilter();
        }
        else
        {
            m_strFighter.color = defaultToggleTextColor;
        }
    }
    
    private void OnTabMissile(bool isOn)
    {
        if(isOn)
        {
            InitTabAndFilter(TabType.Missile);
            m_toggleMissile.isOn = isOn;
            m_strMissile.color = Color.black;
            
            FillMissileList();
        }
        else
        {
            m_strMissile.color = defaultToggleTextColor;
        }
    }
    
    private void OnTabEquipment(bool isOn)
    {
        if(isOn)
        {
            InitTabAndFilter(TabType.Equipment);
            m_toggleEquipment.isOn = isOn;
            m_strEquipment.color = Color.black;

            ChangeFilter();
        }
        else
        {
            m_strEquipment.color = defaultToggleTextColor;
        }
    }
    
    //-------fighter filter-------
    private void OnToggleChina(bool isOn)
    {
        if(isOn)
        {
            m_currentFilter = FilterType.China;
            // On the fighter tab the first filter toggle stands for China.
            m_toggleAll.isOn = isOn;
            m_strAll.color = Color.black;
            
            FillFighterList();
        }
        else
        {
            m_strAll.color = defaultToggleTextColor;
        }
    }
    
    private void OnToggleUsa(bool isOn)
    {
        if(isOn)
        {
            m_currentFilter = FilterType.Usa;
            m_toggleCannon.isOn = isOn;
            m_strCannon.color = Color.black;

            FillFighterList();
        }
        else
        {
            m_strCannon.color = defaultToggleTextColor;
        }
    }
    
    private void OnToggleRussia(bool isOn)
    {
        if(isOn)
        {
            m_currentFilter = FilterType.Russia;
            m_toggleCoat.isOn = isOn;
            m_strCoat.color = Color.black;

            FillFighterList();
        }
        else
        {
            m_strCoat.color = defaultToggleTextColor;
        }
    }
    
    private void OnToggleUnited(bool isOn)
    {
        if(isOn)
        {
            m_currentFilter = FilterType.United;
            m_toggleArmour.isOn = isOn;
            m_strArmour.color = Color.black;

            FillFighterList();
        }
        else
        {
            m_strArmour.color = defaultToggleTextColor;
        }
    }
    
    //------equipment filter-------
    private void OnToggleAll(bool isOn)
    {
        if(isOn)
        {
            m_currentFilter = FilterType.All;
            // On the equipment tab the same first toggle means All.
            m_toggleAll.isOn = isOn;
            m_strAll.color = Color.black;
            
            FillEquipmentList();
        }
        else
        {
            m_strAll.color = defaultToggleTextColor;
        }
    }
    
    private void OnToggleCannon(bool isOn)
    {
        if(isOn)
        {
            m_currentFilter = FilterType.Cannon;
            m_toggleCannon.isOn = isOn;
            m_strCannon.color = Color.black;
        
            FillEquipmentList();
        }
        else
        {
            m_strCannon.color = defaultToggleTextColor;
        }
    }
    
    private void OnToggleCoat(bool isOn)
    {
        if(isOn)
        {
            m_currentFilter = FilterType.Coat;
            m_toggleCoat.isOn = isOn;
            m_strCoat.color = Color.black;
        
            FillEquipmentList();
        }
        else
        {
            m_strCoat.color = defaultToggleTextColor;
        }
    }
    
    private void OnToggleArmour(bool isOn)
    {
        if(isOn)
        {
            m_currentFilter = FilterType.Armour;
            m_toggleArmour.isOn = isOn;
            m_strArmour.color = Color.black;
        
            FillEquipmentList();
        }
        else
        {
            m_strArmour.color = defaultToggleTextColor;
        }
    }
}
