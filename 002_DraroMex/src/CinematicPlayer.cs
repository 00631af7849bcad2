/*
 * Plays a cinematic by instantiating a motion prefab under the Game object and placing a fighter
 * model under its attacker child. The one shared instance keeps only the latest prefab and
 * attacker, so Stop applies to the last Play; it clears the attacker's children first and then
 * destroys the prefab. When no fighter type is given, one is picked at random from the player's
 * filled lineup slots, with a fixed type key used when none is filled.
 */
using System.Collections.Generic;
using UnityEngine;
using Britero;

public class CinematicPlayer
{
    private static CinematicPlayer s_instance = null;

    public static CinematicPlayer Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new CinematicPlayer();
            }
            return s_instance;
        }
    }

    private GameObject m_actionObj;

    private GameObject m_attacker;

    public void Play(Scene scene, string prefabName, string fighterType = null)
    {
        //从prefab中加载飞机运动轨迹
        m_actionObj = scene.InstantiatePrefab(Game.Instance.gameObject, prefabName, false);

        // 获取AcitonObj里面的Attacker节点，并且设置为false
        m_attacker = Scene.FindChildObject(m_actionObj, "attacker");

        AttachFighter(scene, fighterType);
    }

    public void Stop()
    {
        RemoveFighter();

        //销毁游戏物件
        Object.Destroy(m_actionObj);
    }

    private string GetRandomLineupFighterType()
    {
        var playerLineupSlots = GameData.Instance.MyPlayerData.mPlayerLineupSlots;
        var lineupSlots = playerLineupSlots.LineupSlots;
        List<int> nonNullLineupSlots = new List<int>();
        for (int i = 0; i < lineupSlots.Count; ++i)
        {
            // A slot counts as filled only when its FighterId is neither null nor empty.
            if ((lineupSlots[i].FighterId != null) && (lineupSlots[i].FighterId != string.Empty))
            {
                nonNullLineupSlots.Add(i);
            }
        }

        var count = nonNullLineupSlots.Count;
        if (count == 0)
        {
            return "15032";
        }

        // Range with int arguments excludes the upper bound, so with 3 filled slots the index is
        // 0, 1 or 2.
        int randomIndex = Random.Range(0, count);
        var fighterId = lineupSlots[nonNullLineupSlots[randomIndex]].FighterId;
        var fighter = GameData.Instance.MyPlayerData.mPlayerFighters.GetFighterByObjId(fighterId);
        return fighter.FighterKey;
    }

    private void AttachFighter(Scene scene, string fighterKey)
    {
        // With no attacker child, no fighter type is picked and nothing is placed.
        if (m_attacker != null)
        {
            string fighterTypeId;
            if (fighterKey == null)
            {
                fighterTypeId = GetRandomLineupFighterType();
            }
            else
            {
                fighterTypeId = fighterKey;
            }
            var resourceId = (string)DataMgr.Instance.FighterType[fighterTypeId]["res_id"];
            // A res_id of -1 means the type key itself names the model, giving the path
            // 3d/fighter/fighter_ followed by the type key.
            if (resourceId == "-1")
            {
                resourceId = fighterTypeId;
            }
            string resourceName = "3d/fighter/fighter_" + resourceId;

            //实例化飞机模型
            var fighterObj = scene.InstantiatePrefab(m_attacker, resourceName, false);
            // If the model cannot be instantiated, a fixed fallback model is placed instead.
            if (fighterObj == null)
            {
                fighterObj = scene.InstantiatePrefab(m_attacker, "3d/fighter/fighter_15032", false);
            }
        }
    }

    private void RemoveFighter()
    {
        if (m_attacker != null)
        {
            Scene.RemoveAllChildren(m_attacker);
        }
    }

    public void HideFighterParticles()
    {
        // Expects Play to have run and the attacker to hold all three particle children.
        GameObject fighterParticle1 = Scene.FindChildObject(m_attacker, "fighter_particle1");
        GameObject fighterParticle2 = Scene.FindChildObject(m_attacker, "fighter_particle2");
        GameObject fighterParticle3 = Scene.FindChildObject(m_attacker, "fighter_particle3");
        fighterParticle1.SetActive(false);
        fighterParticle2.SetActive(false);
        fighterParticle3.SetActive(false);
    }
}
