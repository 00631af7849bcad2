/*
 * Builds an eight-slot lineup panel whose occupied slots can be dragged onto another slot to swap
 * fighters on the server. LineupFighterSwapPan creates a filled cell and an empty cell at the same
 * spot for each index, and on RefreshData it shows whichever one matches that slot. The pan is
 * shared by all cells: pointer-down on a filled cell stores its slot in DragedLineupSlot and
 * spawns a floating highlight with a copy of the fighter icon that follows the pointer, and
 * pointer-up destroys it. A drop on another cell requests the swap; after the reply the player
 * data is updated, all cells are redrawn through the callback, and the dragged slot is cleared.
 * Every input handler does nothing unless the game is using the player's own data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Britero;
using LitJson;

public class LineupFighterSwapCellPan
{
    /// <summary>
    /// Slot-number colour for the unselected state; ChangeSelectState restores it after release.
    /// </summary>
    private static readonly Color defaultBlueTextColor = new Color(84.0f / 255.0f, 242.0f / 255.0f, 232.0f / 255.0f, 255.0f / 255.0f); //54f2e8

    private Image m_imgBoard = null;
    private Image m_imgFormationColor = null;
    private Text m_txtIndex = null;
    private Text m_txtFighterName = null;
    private Text m_txtFighterNickname = null;
    private Image m_imgTriangleBoard = null;
    private Text m_strLevelSign = null;
    private Text m_txtLevel = null;
    private Image m_imgFlag = null;
    private Image m_imgFighter = null;
    private List<Image> m_imgStarList = null;

    /// <summary>
    /// Used to instantiate the drag effect and to move the drag object under the scene root.
    /// </summary>
    private Scene m_scene;
    private int m_index;
    private LineupFighterSwapPan m_lineupFighterSwapPan;
    private LineupSlot m_lineupSlot;
    /// <summary>
    /// Supplied by the pan on each RefreshData; it redraws the whole panel after a successful swap.
    /// </summary>
    private UnityAction m_onSwapFighter;

    /// <summary>
    /// Drag visual: created on pointer-down, moved by OnDrag and destroyed on pointer-up. OnDrag
    /// relies on pointer-down having run first.
    /// </summary>
    private GameObject m_tempObject = null;

    public GameObject ObjectInstance { get; private set; }

    public GameObject Create(Scene scene, GameObject parent, int index, LineupFighterSwapPan lineupFighterSwapPan)
    {
        m_scene = scene;
        m_index = index;
        m_lineupFighterSwapPan = lineupFighterSwapPan;

        // The cell's root Image serves as the board that ChangeSelectState recolours.
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Lineup/lineup_fighter_swap_cell");

        m_imgBoard = ObjectInstance.GetComponent<Image>();
        m_imgFormationColor = Scene.FindChildObject(ObjectInstance, "img_formation_color").GetComponent<Image>();
        m_txtIndex = Scene.FindChildObject(ObjectInstance, "txt_index").GetComponent<Text>();
        m_txtFighterName = Scene.FindChildObject(ObjectInstance, "txt_fighter_name").GetComponent<Text>();
        m_txtFighterNickname = Scene.FindChildObject(ObjectInstance, "txt_fighter_nickname").GetComponent<Text>();
        m_imgTriangleBoard = Scene.FindChildObject(ObjectInstance, "img_triangle_board").GetComponent<Image>();
        m_strLevelSign = Scene.FindChildObject(ObjectInstance, "str_level_sign").GetComponent<Text>();
        m_txtLevel = Scene.FindChildObject(ObjectInstance, "txt_level").GetComponent<Text>();
        m_imgFlag = Scene.FindChildObject(ObjectInstance, "img_flag").GetComponent<Image>();
        m_imgFighter = Scene.FindChildObject(ObjectInstance, "img_fighter").GetComponent<Image>();


        // Listeners are added only to entries that already exist in the prefab's EventTrigger on
        // the fighter image; an event type with no entry gets no handler.
        EventTrigger fighterTrigger = Scene.FindChildObject(ObjectInstance, "img_fighter").GetComponent<EventTrigger>();
        for (int i = 0; i < fighterTrigger.delegates.Count; ++i)
        {
            EventTrigger.Entry entry = fighterTrigger.delegates[i];

            switch (entry.eventID)
            {
                case EventTriggerType.BeginDrag:
                    entry.callback.AddListener(OnBeginDrag);
                    break;
                case EventTriggerType.Drag:
                    entry.callback.AddListener(OnDrag);
                    break;
                case EventTriggerType.EndDrag:
                    entry.callback.AddListener(OnEndDrag);
                    break;
                case EventTriggerType.Drop:
                    entry.callback.AddListener(OnDrop);
                    break;
                case EventTriggerType.PointerDown:
                    entry.callback.AddListener(OnPointerDown);
                    break;
                case EventTriggerType.PointerUp:
                    entry.callback.AddListener(OnPointerUp);
                    break;
                default:
                    break;
            }
        }

        // The cell root only handles Drop, so a drop anywhere on the cell counts, not just on the
        // icon.
        EventTrigger trigger = ObjectInstance.GetComponent<EventTrigger>();
        for (int i = 0; i < trigger.delegates.Count; ++i)
        {
            EventTrigger.Entry entry = trigger.delegates[i];

            EventTriggerType eType = entry.eventID;

            switch (eType)
            {
                case EventTriggerType.Drop:
                    entry.callback.AddListener(OnDrop);
                    break;
                default:
                    break;
            }
        }

        // Six star images; RefreshData turns on as many as the fighter's rating.
        m_imgStarList = new List<Image>();
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star1").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star2").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star3").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star4").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star5").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star6").GetComponent<Image>());

        return ObjectInstance;
    }

    /// <summary>
    /// The slot's FighterId must resolve to a fighter, since its static data is read right away.
    /// </summary>
    public void RefreshData(LineupSlot lineupSlot, UnityAction OnSwapFighter)
    {
        m_lineupSlot = lineupSlot;
        m_onSwapFighter = OnSwapFighter;

        String fighterId = lineupSlot.FighterId;

        Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(fighterId);

        // Rating and country come from the fighter's static data as boxed Int32 values.
        int fighterRating = (Int32)fighter.StaticData["rating"];

        int fighterCountry = (Int32)fighter.StaticData["country"];

        m_imgFormationColor.sprite = UIUtils.GetRatingFormationEdgeSprite(fighterRating);

        // Slot numbers are shown starting from 1.
        m_txtIndex.text = (m_index + 1).ToString();
        m_txtFighterName.text = fighter.GetName();
        m_txtFighterName.color = UIUtils.GetRatingColor(fighterRating);
        m_txtFighterNickname.text = fighter.GetNickName();
        m_txtFighterNickname.color = UIUtils.GetRatingColor(fighterRating);
        m_txtLevel.text = fighter.Level.ToString();
        m_imgFlag.sprite = UIUtils.GetFlagSprite(fighterCountry);
        m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);

        // For example, rating 4 enables stars 0 to 3 and disables stars 4 and 5.
        for (int i = 0; i < m_imgStarList.Count; ++i)
        {
            m_imgStarList[i].enabled = i < fighterRating;
        }
    }

    public void SetActive(bool isActive)
    {
        ObjectInstance.SetActive(isActive);
    }

    public void OnBeginDrag(BaseEventData data)
    {
        // Begin and end of a drag only check the guard; all drag work happens in pointer-down,
        // OnDrag and pointer-up.
        if (!GameData.Instance.IsUseMyPlayerData())
        {
            return;
        }
    }

    public void OnDrag(BaseEventData data)
    {
        if (!GameData.Instance.IsUseMyPlayerData())
        {
            return;
        }

        // The camera is looked up by tag on every drag event; the pointer is turned into a world
        // point 100 units in front of the camera, and the drag object is moved there.
        Camera camera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
        Vector3 position = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 100.0f));
        m_tempObject.transform.position = position;
    }

    public void OnEndDrag(BaseEventData data)
    {
        if (!GameData.Instance.IsUseMyPlayerData())
        {
            return;
        }
    }

    public void OnDrop(BaseEventData data)
    {
        if (!GameData.Instance.IsUseMyPlayerData())
        {
            return;
        }

        // A swap is sent only when a drag source exists and is not this cell's own slot; dropping
        // a cell on itself sends nothing and leaves DragedLineupSlot as it was.
        if (m_lineupFighterSwapPan.DragedLineupSlot != null && !m_lineupFighterSwapPan.DragedLineupSlot.Equals(m_lineupSlot))
        {
            HttpClient.SwapLineupSlot(m_lineupFighterSwapPan.DragedLineupSlot.Id, m_lineupSlot.Id, (JsonData jsonData) =>
            {
                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

                // The panel is redrawn from the updated data before the drag source is cleared.
                m_onSwapFighter();

                m_lineupFighterSwapPan.DragedLineupSlot = null;
            });
        }
    }

    public void OnPointerDown(BaseEventData data)
    {
        if (!GameData.Instance.IsUseMyPlayerData())
        {
            return;
        }

        // The pressed cell switches to its selected look at once, before any drag starts.
        ChangeSelectState(true);

        // Recorded at press time so that the cell under the drop can read which slot is being
        // moved.
        m_lineupFighterSwapPan.DragedLineupSlot = m_lineupSlot;

        #region copied part

        // light board
        m_tempObject = new GameObject();
        // The selection effect becomes a child of the new drag root.
        m_scene.InstantiatePrefab(m_tempObject, "UIEffects/eff_ui_fighter_selected");

        // the fighter image displyed when dragging
        GameObject tempFighterImgObj = new GameObject();
        // With blocksRaycasts off, the floating icon does not catch the pointer raycast, so the
        // drop reaches the cell underneath it.
        tempFighterImgObj.tag = "DragFighter";
        tempFighterImgObj.AddComponent<CanvasGroup>();
        CanvasGroup canvasGroup = tempFighterImgObj.GetComponent<CanvasGroup>();
        canvasGroup.blocksRaycasts = false;
        tempFighterImgObj.AddComponent<Image>();
        Image tempFighterImg = tempFighterImgObj.GetComponent<Image>();
        tempFighterImg.sprite = m_imgFighter.sprite;
        tempFighterImg.rectTransform.sizeDelta = new Vector2(m_imgFighter.rectTransform.sizeDelta.x, m_imgFighter.rectTransform.sizeDelta.y);
        tempFighterImgObj.transform.SetParent(m_tempObject.transform);

        // set parent of the light board the same parent as the fighter image, so the fighter image will always in front of the light board whenever in drag state or normal state
        m_tempObject.transform.SetParent(m_imgFighter.transform.parent);
        // Placing the drag root exactly over the fighter image, with the same scale, before it
        // moves to the scene root makes the drag start at the icon's own spot.
        m_tempObject.transform.localPosition = new Vector3(m_imgFighter.transform.localPosition.x, m_imgFighter.transform.localPosition.y, m_imgFighter.transform.localPosition.z);
        m_tempObject.transform.localScale = new Vector3(m_imgFighter.transform.localScale.x, m_imgFighter.transform.localScale.y, m_imgFighter.transform.localScale.z);

        // make the dragging object always appears at the top of the scene, so the drag fighter picture will overlay others
        m_tempObject.transform.SetParent(this.m_scene.RootObject.transform, true);

        #endregion
    }

    public void OnPointerUp(BaseEventData data)
    {
        if (!GameData.Instance.IsUseMyPlayerData())
        {
            return;
        }

        ChangeSelectState(false);

        #region copied part

        // Destroys the whole drag root, including the effect and the icon copy.
        UnityEngine.Object.Destroy(m_tempObject.gameObject);

        #endregion
    }

    /// <summary>
    /// The fighter is looked up again so that release can restore the rating-based name colours.
    /// </summary>
    public void ChangeSelectState(bool isSelect)
    {
        String fighterId = m_lineupSlot.FighterId;
        Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(fighterId);

        int fighterRating = (Int32)fighter.StaticData["rating"];

        int fighterCountry = (Int32)fighter.StaticData["country"];

        if (isSelect)
        {
            m_imgBoard.color = Color.white;
            m_txtIndex.color = Color.black;
            m_txtFighterName.color = Color.black;
            m_txtFighterNickname.color = Color.black;
            m_imgTriangleBoard.color = Color.white;
            m_strLevelSign.color = Color.black;
            m_txtLevel.color = Color.black;
            // The icon turns half transparent while pressed, as the floating copy stands in for
            // it.
            m_imgFighter.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);

            for (int i = 0; i < m_imgStarList.Count; ++i)
            {
                m_imgStarList[i].color = Color.black;
            }
        }
        else
        {
            // Restores the same colours RefreshData sets, with a black board and triangle.
            m_imgBoard.color = Color.black;
            m_txtIndex.color = defaultBlueTextColor;
            m_txtFighterName.color = UIUtils.GetRatingColor(fighterRating);
            m_txtFighterNickname.color = UIUtils.GetRatingColor(fighterRating);
            m_imgTriangleBoard.color = Color.black;
            m_strLevelSign.color = Color.white;
            m_txtLevel.color = Color.white;
            m_imgFighter.color = new Color(1.0f, 1.0f, 1.0f, 1.0f); // 0xffffffff

            for (int i = 0; i < m_imgStarList.Count; ++i)
            {
                m_imgStarList[i].color = Color.white;
            }
        }
    }
}

/// <summary>
/// A placeholder for a slot with no fighter; it has no drag handlers and only takes drops.
/// </summary>
public class LineupFighterSwapEmptyCellPan
{
    private Text m_txtIndex = null;
    private Text m_txtContent = null;

    private int m_index;
    private LineupFighterSwapPan m_lineupFighterSwapPan;
    private LineupSlot m_lineupSlot;
    private UnityAction m_onSwapFighter;

    public GameObject ObjectInstance { get; private set; }

    public GameObject Create(Scene scene, GameObject parent, int index, LineupFighterSwapPan lineupFighterSwapPan)
    {
        m_index = index;
        m_lineupFighterSwapPan = lineupFighterSwapPan;

        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Lineup/lineup_fighter_swap_empty_cell");

        m_txtIndex = Scene.FindChildObject(ObjectInstance, "txt_index").GetComponent<Text>();
        m_txtContent = Scene.FindChildObject(ObjectInstance, "txt_content").GetComponent<Text>();

        EventTrigger trigger = ObjectInstance.GetComponent<EventTrigger>();
        for (int i = 0; i < trigger.delegates.Count; ++i)
        {
            EventTrigger.Entry entry = trigger.delegates[i];

            switch (entry.eventID)
            {
                case EventTriggerType.Drop:
                    entry.callback.AddListener(OnDrop);
                    break;
                default:
                    break;
            }
        }

        return ObjectInstance;
    }

    public void RefreshData(LineupSlot lineupSlot, UnityAction OnSwapFighter)
    {
        m_lineupSlot = lineupSlot;
        m_onSwapFighter = OnSwapFighter;

        m_txtIndex.text = (m_index + 1).ToString();

        // The content text is cleared each time the cell is refreshed.
        m_txtContent.text = String.Empty;
    }

    public void SetActive(bool isActive)
    {
        ObjectInstance.SetActive(isActive);
    }

    public void OnDrop(BaseEventData data)
    {
        if (!GameData.Instance.IsUseMyPlayerData())
        {
            return;
        }

        // No self-check is needed: only filled cells set DragedLineupSlot, so the source can never
        // be this empty slot.
        if (m_lineupFighterSwapPan.DragedLineupSlot == null)
        {
            return;
        }

        HttpClient.SwapLineupSlot(m_lineupFighterSwapPan.DragedLineupSlot.Id, m_lineupSlot.Id, (JsonData jsonData) =>
        {
            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

            m_onSwapFighter();

            m_lineupFighterSwapPan.DragedLineupSlot = null;
        });
    }
}

public class LineupFighterSwapPan
{
    /// <summary>
    /// Fixed slot count; Create lays the slots out in two columns of four.
    /// </summary>
    private const int MAX_FIGHTER_SLOT_NUMBER = 8;

    private List<LineupFighterSwapCellPan> m_fighterSwapCellPanList;
    private List<LineupFighterSwapEmptyCellPan> m_fighterSwapCellEmptyPanList;

    private GameObject m_root;

    /// <summary>
    /// Shared by all cells: set on pointer-down on a filled cell, and cleared only after a swap
    /// reply comes back.
    /// </summary>
    public LineupSlot DragedLineupSlot { get; set; }

    public void Create(Scene scene, GameObject content)
    {
        m_root = new GameObject();
        // The panel root is made a sibling of the content object rather than its child.
        m_root.transform.SetParent(content.transform.parent, false);

        m_fighterSwapCellPanList = new List<LineupFighterSwapCellPan>();
        m_fighterSwapCellEmptyPanList = new List<LineupFighterSwapEmptyCellPan>();

        // Both cell kinds are created for every index and placed at the same position, and
        // RefreshData shows one of them.
        for (int i = 0; i < MAX_FIGHTER_SLOT_NUMBER; ++i)
        {
            LineupFighterSwapCellPan cellPan = new LineupFighterSwapCellPan();
            GameObject cellPanObj = cellPan.Create(scene, m_root, i, this);

            m_fighterSwapCellPanList.Add(cellPan);

            LineupFighterSwapEmptyCellPan emptyCellPan = new LineupFighterSwapEmptyCellPan();
            GameObject emptyCellPanObj = emptyCellPan.Create(scene, m_root, i, this);

            m_fighterSwapCellEmptyPanList.Add(emptyCellPan);

            RectTransform contentTransform = content.transform as RectTransform;

            // Indices 0 to 3 take column 1 and indices 4 to 7 take column 0. With content 800 by
            // 900, each cell is 200 by 100, so slot 0 sits at (150, 300) and slot 5 at (-250,
            // 100), with rows running from top to bottom.
            int rowIndex = i % 4;
            int colIndex = 1 - i / 4;

            float panelWidth = contentTransform.rect.width, panelHeight = contentTransform.rect.height;

            float cellPanWidth = panelWidth / 4.0f, cellPanHeight = panelHeight / 9.0f;

            cellPanObj.transform.localPosition = new Vector3((colIndex * 2 - 1) * cellPanWidth - 50.0f, -(rowIndex * 2 - 3) * cellPanHeight, 0.0f);
            emptyCellPanObj.transform.localPosition = new Vector3((colIndex * 2 - 1) * cellPanWidth - 50.0f, -(rowIndex * 2 - 3) * cellPanHeight, 0.0f);
        }
    }

    public void RefreshData()
    {
        PlayerLineupSlots playerLineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots;
        List<LineupSlot> lineupSlots = playerLineupSlots.LineupSlots;
        int lineupSlotCount = lineupSlots.Count;

        // Both cells at each index are set together, so exactly one of the two is visible
        // afterwards.
        for (int i = 0; i < MAX_FIGHTER_SLOT_NUMBER; ++i)
        {
            LineupFighterSwapCellPan cellPan = m_fighterSwapCellPanList[i];
            LineupFighterSwapEmptyCellPan emptyCellPan = m_fighterSwapCellEmptyPanList[i];

            // A slot counts as occupied when its index is within the slot count and its FighterId
            // is not the empty string.
            if (i < lineupSlotCount && lineupSlots[i].FighterId != String.Empty)
            {
                // The callback re-runs this method after a swap, so both the source cell and the
                // target cell redraw.
                cellPan.RefreshData(lineupSlots[i], () => this.RefreshData());
                cellPan.SetActive(true);

                emptyCellPan.SetActive(false);
            }
            else
            {
                emptyCellPan.RefreshData(lineupSlots[i], () => this.RefreshData());
                emptyCellPan.SetActive(true);

                cellPan.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows or hides all sixteen cells at once through the shared root.
    /// </summary>
    public void SetActive(bool isActive)
    {
        m_root.SetActive(isActive);
    }
}
