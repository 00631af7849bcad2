/*
 * Shows one enemy in the loot-fragment list: the player's name, level, a loot-chance text chosen
 * by whether the enemy is an NPC, and up to three fighter cells. Fighter cells are created lazily
 * on first need, kept in a list, and reused or hidden on later refreshes. SetSelected swaps the
 * background and text colors between two palettes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Britero;

public class LootFragmentEnemyCellPan
{
    #region widgets
    Button m_btnCell;
    Image m_imgBg;
    Text m_txtPlayerName;
    Text m_strLevelSign;
    Text m_txtLevel;
    GameObject m_panEnemy;
    GameObject m_holderRankingFighterCell;
    Text m_txtLootPercent;
    #endregion
    Scene m_scene;

    /// <summary>
    /// Grows to at most three entries; index i maps to the cell placed at slot i.
    /// </summary>
    List<ArenaRankingFighterCellPan> m_fighterCellList;

    static readonly Color defaultYellowColor = new Color(1.0f, 0.9764706f, 0.7294118f, 1.0f);
    /// <summary>
    /// Translucent black background with white text for the unselected state; the translucent white
    /// background pairs with black text when selected.
    /// </summary>
    static readonly Color defaultBlackColor = new Color(0.0f, 0.0f, 0.0f, 0.7058824f);
    static readonly Color defaultWhiteColor = new Color(1.0f, 1.0f, 1.0f, 0.7058824f);
    public GameObject ObjectInstance {get; set;}

    public GameObject Create(Scene scene, GameObject parent)
    {
        m_scene = scene;
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/LootFragment/loot_fragment_enemy_cell");
        m_btnCell = ObjectInstance.GetComponent<Button>();
        m_imgBg = Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
        m_txtPlayerName = Scene.FindChildObject(ObjectInstance, "txt_player_name").GetComponent<Text>();
        m_strLevelSign = Scene.FindChildObject(ObjectInstance, "str_level_sign").GetComponent<Text>();
        m_txtLevel = Scene.FindChildObject(ObjectInstance, "txt_level").GetComponent<Text>();
        m_panEnemy = Scene.FindChildObject(ObjectInstance, "pan_enemy");
        m_holderRankingFighterCell = Scene.FindChildObject(ObjectInstance, "holder_ranking_fighter_cell");
        m_txtLootPercent = Scene.FindChildObject(ObjectInstance, "txt_loot_percent").GetComponent<Text>();

        m_fighterCellList = new List<ArenaRankingFighterCellPan>();


        return ObjectInstance;
    }

    public void RefreshData(LootFragmentEnemyCacheData lootFragmentEnemyCacheData, UnityEngine.Events.UnityAction action)
    {        
        m_txtPlayerName.text = lootFragmentEnemyCacheData.Name;
        m_txtLevel.text = lootFragmentEnemyCacheData.Level.ToString();
        // NPC enemies get the low loot-percent text and players the high one.
        m_txtLootPercent.text = TextData.Instance[lootFragmentEnemyCacheData.IsNpc ? "loot_low_percent" : "loot_high_percent"];

        // Fighters beyond the first three are ignored.
        int fighterCount = lootFragmentEnemyCacheData.FighterKeys.Count > 3 ? 3 : lootFragmentEnemyCacheData.FighterKeys.Count; // Max 3
        // Loops over all three slots so cells left from an earlier enemy with more fighters are
        // hidden.
        for (int i = 0; i < 3; i++)
        {
            if (i < fighterCount)
            {
                ArenaRankingFighterCellPan cell = null;
                if (i < m_fighterCellList.Count)
                {
                    cell = m_fighterCellList[i];
                    m_fighterCellList[i].SetActive(true);
                }
                else
                {
                    cell = new ArenaRankingFighterCellPan();
                    GameObject go = cell.Create(m_scene, m_panEnemy);
                    // Slot width is the holder's rect width times its x scale, and each new cell
                    // sits i widths to the right of the holder at y 0: width 100 with scale 0.8
                    // puts slot 2 at holder x + 160.
                    float holderWidth = (m_holderRankingFighterCell.transform as RectTransform).rect.width * m_holderRankingFighterCell.transform.localScale.x;
                    go.transform.localPosition = new Vector3(m_holderRankingFighterCell.transform.localPosition.x + holderWidth * i, 0.0f, 0.0f);
                    m_fighterCellList.Add(cell);
                }
                cell.RefreshData(lootFragmentEnemyCacheData.FighterKeys[i]);
            }
            else
            {
                if (i < m_fighterCellList.Count)
                    m_fighterCellList[i].SetActive(false);
            }
        }

        // What a click does is decided by the caller through the passed action.
        Scene.AddButtonAction(m_btnCell, action, true);
    }

    public void SetSelected(bool isSelected)
    {
        if (isSelected)
        {
            m_imgBg.color = defaultWhiteColor;
            m_txtPlayerName.color = Color.black;
            m_strLevelSign.color = Color.black;
            m_txtLevel.color = Color.black;
            m_txtLootPercent.color = Color.black;
        }
        else
        {
            m_imgBg.color = defaultBlackColor;
            m_txtPlayerName.color = Color.white;
            m_strLevelSign.color = Color.white;
            m_txtLevel.color = Color.white;
            m_txtLootPercent.color = defaultYellowColor;
        }
    }

}
