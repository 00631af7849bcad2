/*
 * Shows an empty fragment slot: the label is the localized fragment text followed by the slot
 * index, so index 3 reads as that text plus "3", and clicking the cell runs the action the caller
 * passes.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;

public class LootFragmentCellEmptyPan
{
    #region widgets
    Button m_btnCell;
    Text m_txtFragmentName;
    #endregion

    public GameObject ObjectInstance {get; set;}

    public GameObject Create(Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/LootFragment/loot_fragment_empty_cell");
        m_btnCell = ObjectInstance.GetComponent<Button>();
        m_txtFragmentName = Scene.FindChildObject(ObjectInstance, "txt_fragment_name").GetComponent<Text>();

        return ObjectInstance;
    }

    public void RefreshData(int index, UnityEngine.Events.UnityAction action)
    {
        m_txtFragmentName.text = TextData.Instance["fragment"] + index;

        Scene.AddButtonAction(m_btnCell, action, true);
    }
}
