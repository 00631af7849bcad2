/*
 * Drives an empty lineup slot cell that serves only as a drop target for dragged lineup cells.
 * Create instantiates the prefab and hooks OnDrop to its EventTrigger. RefreshData must then
 * supply the slot, the owning scene and a refresh callback, because OnDrop reads the scene's drag
 * state and asks the server to swap the dragged slot with this one.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;

public class CampaignLineupEmptyCellPan{
    public GameObject ObjectInstance { get; private set; }
    LineupSlot m_lineupSlot;
    CampaignChangeLineupBaseScene m_campaignChangeLineupBaseScene;
    UnityEngine.Events.UnityAction m_callback;

    public GameObject Create(Britero.Scene scene, GameObject parent){
        ObjectInstance = scene.InstantiatePrefab(
            parent,
            "UI/Campaign/campaign_fighter_empty_cell",
            true);


        UnityEngine.EventSystems.EventTrigger trigger = ObjectInstance.GetComponent<UnityEngine.EventSystems.EventTrigger>();

        // Only Drop entries already present on the prefab's EventTrigger get the listener; entries
        // of other types are left as they are.
        for (int i=0;i<trigger.delegates.Count;i++){
            UnityEngine.EventSystems.EventTrigger.Entry entry = trigger.delegates [i];

            switch (entry.eventID) {
            case UnityEngine.EventSystems.EventTriggerType.Drop:
                entry.callback.AddListener ( OnDrop );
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
    }

    public void SetActive(bool isActive){
        ObjectInstance.gameObject.SetActive (isActive);
    }

    public void OnDrop(UnityEngine.EventSystems.BaseEventData data){
        if (m_campaignChangeLineupBaseScene.DragedLineupSlot != null) {
            // Dropping a slot onto itself sends no swap request.
            if (!m_campaignChangeLineupBaseScene.DragedLineupSlot.Equals (m_lineupSlot)) {
                // Zeroing OriginalPosition stops the dragged cell's OnEndDrag from snapping back.
                // After the swap response, the player data is reloaded, the callback redraws the
                // lineup and the drag state is cleared.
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
}
