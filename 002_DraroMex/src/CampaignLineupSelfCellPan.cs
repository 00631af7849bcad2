/*
 * Drives one of the player's own fighter cells in the campaign lineup, which can be dragged onto
 * another slot to swap the two. Create instantiates the prefab, caches its parts and binds the
 * drag-and-drop handlers. RefreshData stores the slot, scene and callback and shows the fighter's
 * name plus icons for its strongest attributes. The handlers share drag state through the scene's
 * DragedLineupSlot and OriginalPosition. BeginDrag sets that state, Drag moves the cell with the
 * pointer, and Drop on a target cell requests a server swap. EndDrag clears the drag and returns
 * the cell unless a drop has zeroed OriginalPosition.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;
using System;

/// <summary>
/// Pairs an attribute code (0 attack, 1 defence, 2 hp, 3 energy, as assigned in RefreshData) with
/// its percentage, so the list can be ranked and the code turned into an icon_skill_ sprite name.
/// </summary>
public class FighterAttribute{
    public int m_type;
    public float m_value;
    public FighterAttribute ( int type, float value ){
        m_type = type;
        m_value = value;
    }

    //static method
    public static int Sort(FighterAttribute a, FighterAttribute b){
        // Sorts in descending order of value: a larger m_value returns -1 and comes first, so 0.4
        // is placed before 0.2.
        if ( a.m_value < b.m_value ){
            return 1;
        } else if ( a.m_value > b.m_value) {
            return -1;
        }else{
            return 0;
        }
    }
}

public class CampaignLineupSelfCellPan{
    public GameObject ObjectInstance { get; private set; }
	CanvasGroup m_canvasGroup;
	Text m_fighterName;
    Image m_imgIcon1;
    Image m_imgIcon2;


    LineupSlot m_lineupSlot;
    CampaignChangeLineupBaseScene m_campaignChangeLineupBaseScene;
    UnityEngine.Events.UnityAction m_callback;
    Vector3 m_originalPosition;

    public GameObject Create(Britero.Scene scene, GameObject parent){
        ObjectInstance = scene.InstantiatePrefab(
            parent,
            "UI/Campaign/campaign_fighter_self_cell",
            true);


        m_canvasGroup = ObjectInstance.GetComponent <CanvasGroup>();
        m_fighterName = Britero.Scene.FindChildObject (ObjectInstance, "txt_fight_name").GetComponent<Text>();
        m_imgIcon1 = Britero.Scene.FindChildObject (ObjectInstance, "img_icon1").GetComponent<Image> ();
        m_imgIcon2 = Britero.Scene.FindChildObject (ObjectInstance, "img_icon2").GetComponent<Image> ();

        UnityEngine.EventSystems.EventTrigger trigger = ObjectInstance.GetComponent<UnityEngine.EventSystems.EventTrigger>();

        for (int i=0;i<trigger.delegates.Count;i++){
            UnityEngine.EventSystems.EventTrigger.Entry entry = trigger.delegates [i];

            switch (entry.eventID) {
            case UnityEngine.EventSystems.EventTriggerType.Drop:
                entry.callback.AddListener ( OnDrop );
                break;
            case UnityEngine.EventSystems.EventTriggerType.BeginDrag:
                entry.callback.AddListener ( OnBeginDrag );
                break;
            case UnityEngine.EventSystems.EventTriggerType.Drag:
                entry.callback.AddListener ( OnDrag );
                break;
            case UnityEngine.EventSystems.EventTriggerType.EndDrag:
                entry.callback.AddListener ( OnEndDrag );
                break;
            }
        }

        return ObjectInstance;
    }

    public void RefreshData (LineupSlot lineupSlot, CampaignChangeLineupBaseScene scene, UnityEngine.Events.UnityAction callback)
    {
        m_lineupSlot = lineupSlot;

        m_campaignChangeLineupBaseScene = scene;

        m_callback = callback;

        // The slot's FighterId is looked up among the current player's fighters, so RefreshData
        // expects it to name one of them.
        Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId (
                              lineupSlot.FighterId );

        m_fighterName.text = fighter.GetName ();
            
        m_fighterName.color = UIUtils.GetRatingColor((int)fighter.StaticData ["rating"]);

        List<FighterAttribute> attributes = new List<FighterAttribute> ();

        attributes.Add (new FighterAttribute (0, fighter.GetAttackPercent ()));
        attributes.Add (new FighterAttribute (1, fighter.GetDefencePercent ()));
        attributes.Add (new FighterAttribute (2, fighter.GetHpPercent ()));
        attributes.Add (new FighterAttribute (3, fighter.GetEnergyPercent ()));

        attributes.Sort (FighterAttribute.Sort);

        // When all four values are equal, no attribute stands out and both icons are hidden.
        // Otherwise icon1 shows the top attribute, and icon2 shows the runner-up only when it ties
        // the top one. For example, attack 0.3, defence 0.3, hp 0.2 and energy 0.1 show
        // icon_skill_0 and icon_skill_1. A three-way tie at the top still shows just two icons.
        if (attributes [0].m_value == attributes [1].m_value &&
            attributes [1].m_value == attributes [2].m_value &&
            attributes [2].m_value == attributes [3].m_value) {
            m_imgIcon1.gameObject.SetActive (false);
            m_imgIcon2.gameObject.SetActive (false);
        } else {
            m_imgIcon1.gameObject.SetActive (true);
            m_imgIcon1.sprite = UIUtils.GetUISprite ("icon_skill_" + attributes [0].m_type);
            if (attributes [0].m_value == attributes [1].m_value) {
                m_imgIcon2.gameObject.SetActive (true);
                m_imgIcon2.sprite = UIUtils.GetUISprite ("icon_skill_" + attributes [1].m_type);
            } else {
                m_imgIcon2.gameObject.SetActive (false);
            }
        }
    }

    public void SetActive(bool isActive){
        ObjectInstance.gameObject.SetActive (isActive);
    }

	public void OnDrop(UnityEngine.EventSystems.BaseEventData data){
        if (m_campaignChangeLineupBaseScene.DragedLineupSlot != null) {
            // Dropping a cell onto itself sends no swap request.
            if (!m_campaignChangeLineupBaseScene.DragedLineupSlot.Equals (m_lineupSlot)) {
                // Zeroing OriginalPosition marks the drag as dropped, so the dragged cell's
                // OnEndDrag leaves it where the redraw puts it instead of snapping it back.
                m_campaignChangeLineupBaseScene.OriginalPosition = Vector3.zero;

                HttpClient.SwapLineupSlot (
                    m_campaignChangeLineupBaseScene.DragedLineupSlot.Id,
                    m_lineupSlot.Id,
                    (JsonData jsonData) => {
                        GameData.Instance.CurrentPlayerData.UpdateAll (jsonData);
                        m_callback ();
                        m_campaignChangeLineupBaseScene.DragedLineupSlot = null;
                    }
                );
            }
        }
	}

	public void OnBeginDrag(UnityEngine.EventSystems.BaseEventData data){
        m_campaignChangeLineupBaseScene.DragedLineupSlot = m_lineupSlot;
        m_campaignChangeLineupBaseScene.OriginalPosition = this.ObjectInstance.transform.position;
		// Turning off raycast blocking lets the pointer reach the cell underneath, so that cell
		// receives the Drop event.
		m_canvasGroup.blocksRaycasts = false;
	}

	public void OnDrag(UnityEngine.EventSystems.BaseEventData data){
		UnityEngine.Camera cam = GameObject.FindWithTag("MainCamera").GetComponent<UnityEngine.Camera> ();

		// The mouse position is projected to a world point 100 units in front of the
		// MainCamera-tagged camera, and the cell follows that point.
		Vector3 position = cam.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 100));

		this.ObjectInstance.transform.position = position;
	}

	public void OnEndDrag(UnityEngine.EventSystems.BaseEventData data){
        m_campaignChangeLineupBaseScene.DragedLineupSlot = null;
        // Vector3.zero here means a drop has already handled the swap; any other value is the
        // position saved in OnBeginDrag.
        if (m_campaignChangeLineupBaseScene.OriginalPosition != Vector3.zero) {
            this.ObjectInstance.transform.position = m_campaignChangeLineupBaseScene.OriginalPosition;
        }
        
		// Restoring raycast blocking lets the cell act as a drop target and drag source again.
		m_canvasGroup.blocksRaycasts = true;
	}
}
