/*
 * Drives the on-screen side of a BattleFighterGroup: each method walks the group's slots, skips
 * empty ones and works through each fighter's FighterPlayer. Init sums the fighters' display HP
 * into a running total and its maximum. SetupFighterMeshes picks each fighter's scene slot and
 * prefab path. SetupFighterUIs creates the HP bars that UpdateFighterUIs and SwitchFighterHpBars
 * use, so it must run first.
 */
using UnityEngine;
using LitJson;

public class FighterGroupPlayer
{
    public FighterGroupPlayer(BattleFighterGroup group)
    {
        m_group = group;
    }

    public int TotalDisplayHp { get; set; }
    public int TotalDisplayHpMax { get; private set; }

    public void Init()
    {
        TotalDisplayHp = 0;
        for (int i = 0; i < m_group.GetFighterCount(); ++i)
        {
            BattleFighter battleFighter = m_group.GetBattleFighter(i);
            if (battleFighter != null)
            {
                battleFighter.FighterPlayer.Init();
                TotalDisplayHp += battleFighter.FighterPlayer.HpDisplay;
            }
        }
        // The maximum is fixed at Init as the starting total, while TotalDisplayHp stays settable
        // for later changes.
        TotalDisplayHpMax = TotalDisplayHp;
    }

    public void SetupFighterMeshes(GameObject fighterGroupNode)
    {
        JsonData fighterTypes = DataMgr.Instance.FighterType;
        for (int i = 0; i < m_group.GetFighterCount(); ++i)
        {
            BattleFighter battleFighter = m_group.GetBattleFighter(i);
            if (battleFighter != null)
            {
                // Slot nodes are named from 1: LineupIndex 0 maps to fighter_node1.
                battleFighter.FighterPlayer.FighterSlot = Britero.Scene.FindChildObject(fighterGroupNode, "fighter_node" + (battleFighter.LineupIndex + 1));
                string fighterTypeId = battleFighter.FighterData.FighterTypeId;
                JsonData fighterTypeData = fighterTypes[fighterTypeId];
                string resId = (string)fighterTypeData["res_id"];
                // A res_id of -1 falls back to the type id itself, so the prefab path becomes
                // 3d/fighter/fighter_ followed by the type id.
                if(resId == "-1")
                {
                    resId = fighterTypeId;
                }

                string fighterResPath = "3d/fighter/fighter_" + resId;
                // Only the path is stored here; this method loads no prefab.
                battleFighter.FighterPlayer.FighterPrefabName = fighterResPath;
            }
        }
    }

    public void SetupFighterUIs()
    {
        for (int i = 0; i < m_group.GetFighterCount(); ++i)
        {
            BattleFighter battleFighter = m_group.GetBattleFighter(i);
            if (battleFighter != null)
            {
                battleFighter.FighterPlayer.CreateHpBar();
                battleFighter.FighterPlayer.UpdateHpBarPos();
            }
        }
    }

    public void UpdateFighterUIs()
    {
        for (int i = 0; i < m_group.GetFighterCount(); ++i)
        {
            BattleFighter battleFighter = m_group.GetBattleFighter(i);
            if (battleFighter != null)
            {
                battleFighter.FighterPlayer.UpdateHpBarPos();
            }
        }
    }

    public void SwitchFighterHpBars(bool isShow)
    {
        for (int i = 0; i < m_group.GetFighterCount(); ++i)
        {
            BattleFighter battleFighter = m_group.GetBattleFighter(i);
            if (battleFighter != null)
            {
                battleFighter.FighterPlayer.HpBar.SetActive(isShow);
            }
        }
    }

    private BattleFighterGroup m_group;
}
