/*
 * Shows an empty wing position cell for one index and decides what a tap on it does. Create
 * instantiates the prefab and caches its two texts. RefreshData labels the position's buff
 * attribute and picks one of three states from the player's active and unlocked wing position
 * counts.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LineupWingPositionCellEmptyPan
{
    public GameObject ObjectInstance { get; private set; }

    private Text m_txtAttribute;
    private Text m_txtContent;

    private Britero.Scene m_scene;

    private int m_index;

    public GameObject Create(Britero.Scene scene, GameObject parent, int index)
    {
        m_scene = scene;
        m_index = index;
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Lineup/lineup_wing_position_cell_empty", true);
        m_txtAttribute = Britero.Scene.FindChildObject(ObjectInstance, "txt_attribute").GetComponent<Text>();
        m_txtContent = Britero.Scene.FindChildObject(ObjectInstance, "txt_content").GetComponent<Text>();
        return ObjectInstance;
    }

    /// <summary>
    /// Below the active count, a tap calls OnChooseFighter. Below the unlock count, a tap first
    /// activates the next wing position on the server, updates player data, then calls
    /// OnChooseFighter. Otherwise the cell shows the level needed and gets no tap action. Example:
    /// active 2 and unlock 4 give indexes 0–1 choose, 2–3 activate, and 4 and up the level text.
    /// </summary>
    public void RefreshData(UnityAction OnChooseFighter)
    {
        JsonData wingPositionStaticData = DataMgr.Instance.WingPositionData[m_index];
        int buffType = (int)wingPositionStaticData["buff_type"];
        m_txtAttribute.text = TextData.Instance["equipment_main_attr_" + buffType];

        int wingPositionActiveCount = GameData.Instance.CurrentPlayerData.mPlayerInfo.wingPositionActiveCount;
        int wingPositionUnlockCount = GameData.Instance.CurrentPlayerData.mPlayerInfo.wingPositionUnlockCount;

        if (m_index < wingPositionActiveCount)
        {
            m_txtContent.text = TextData.Instance["choose_fighter_to_lineup_slot"];
            Britero.Scene.AddButtonAction(ObjectInstance.GetComponent<Button>(), OnChooseFighter, true);
        }
        else if (m_index < wingPositionUnlockCount)
        {
            m_txtContent.text = TextData.Instance["choose_fighter_to_lineup_slot"];
            Britero.Scene.AddButtonAction(ObjectInstance.GetComponent<Button>(), () =>
            {
                // Activation is sent only while the player's own data is in use.
                if (!GameData.Instance.IsUseMyPlayerData())
                {
                    return;
                }
                HttpClient.ActiveNextWingPosition((JsonData jsonData) =>
                {
                    GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                    OnChooseFighter();
                });
            }, true);
        }
        else
        {
            int level = (int)wingPositionStaticData["level"];
            m_txtContent.text = level + TextData.Instance["level_to_unlock"];
        }
    }

    public void SetActive(bool isActive)
    {
        ObjectInstance.SetActive(isActive);
    }
}
