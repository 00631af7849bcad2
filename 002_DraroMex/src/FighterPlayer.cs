/*
 * Drives the visuals of one BattleFighter: its model, HP bar, attach nodes, one-shot and looping
 * effects, and animator triggers. The FighterSlot setter caches the slot's Animator, so
 * FighterSlot must be set before LoadFighterMesh; that method parents the model to the slot and
 * records missile and attach nodes by name. CreateHpBar builds the side-specific bar. Init copies
 * the fighter's full HP, so UpdateDisplayHp can subtract damage from both the shown value and the
 * group total. Looping effects are keyed by node and prefab, and they stay until StopEffectLoop or
 * Destroy removes them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Britero;

// BattleFighter组件，用于播放相关动画和特效
public class FighterPlayer
{
    /// <summary>
    /// The HP shown on the bar. It starts at full in Init, and UpdateDisplayHp never lets it go
    /// below 0.
    /// </summary>
    public int HpDisplay { get; set; }

    public string FighterPrefabName { get; set; }

    private BattleFighter m_battleFighter;

    private GameObject m_fighterSlotNode;

    public GameObject FighterSlot
    {
        get { return m_fighterSlotNode; }
        // Setting null also clears the cached Animator, which is how Destroy drops it.
        set
        {
            m_fighterSlotNode = value;
            m_fighterAnimator = m_fighterSlotNode == null ? null : 
                    m_fighterSlotNode.GetComponent<Animator>();
        }
    }

    public GameObject FighterMesh { get; set; }

    public GameObject HpBar { get; private set; }

    private Animator m_fighterAnimator;

    private Slider m_sliderHpBar;

    /// <summary>
    /// Always four entries, filled from node_g1 to node_g4 each time a model is loaded.
    /// </summary>
    public GameObject[] MissileSlots = new GameObject[4];

    private Dictionary<string, GameObject> m_attachNodes = new Dictionary<string, GameObject>();

    /// <summary>
    /// Maps the key node name, colon, prefab name to the live instance, so each pair has at most
    /// one instance.
    /// </summary>
    private Dictionary<string, GameObject> m_loopEffects = new Dictionary<string, GameObject>();

    public FighterPlayer(BattleFighter bf)
    {
        m_battleFighter = bf;
    }

    /// <summary>
    /// 加载飞机模型
    /// </summary>
    public void LoadFighterMesh()
    {
        // Returns early once a model exists, so repeated calls never place a second model.
        if (FighterMesh != null)
        {
            return;
        }

        var prefabData = PrefabManager.Instance.GetPrefab(FighterPrefabName);
        if (prefabData == null)
        {
            prefabData = PrefabManager.Instance.GetPrefab("3d/fighter/fighter_15032"); //如果没找到这个机型，换成雄鹰，目的是显示
        }

        var render = UnityEngine.Object.Instantiate(prefabData) as GameObject;
        render.SetActive(true);

        string typeId = m_battleFighter.FighterData.FighterTypeId;
        // A big value of 1 doubles the model's scale; any other value keeps the prefab's own
        // scale.
        int fighterBig = (int)DataMgr.Instance.FighterType[typeId]["big"];
        if (fighterBig == 1) //针对超大型的几个机种，要修改显示比例
        {
            render.transform.localScale = new Vector3(2f, 2f, 2f);
        }
        render.transform.SetParent(FighterSlot.transform, false);

        // Side 0 renders on layer 9 and the other side on layer 10; the effect methods use the
        // same mapping.
        Scene.SetLayer(render, m_battleFighter.Side == 0 ? 9 : 10);

        FighterMesh = render;

        // The slot is moved to z = -200 every time a model is loaded.
        FighterSlot.transform.localPosition = new Vector3(0, 0, -200);

        // 获取MissileSlots, 不要提前缓存 Transform， 不然会
        // 发生的“骨骼变形”问题
        for (int i = 0; i < 4; ++i)
        {
            var missileSlotName = "node_g" + (i + 1);
            var missileSlotObject = Scene.FindChildObject(render, missileSlotName);
            MissileSlots[i] = missileSlotObject;
        }

        // 获取attach节点
        m_attachNodes.Clear();
        var attachNodes = new String[]
        {
            "node_a1", "node_a2", "node_b1", "node_b2", "node_c1", "node_c2", "node_d", "node_e1", "node_e2", "node_f"
        };
        for (int i = 0; i < attachNodes.Length; ++i)
        {
            // The Clear above is needed because Add throws on a duplicate key, which would happen
            // when a model is reloaded after Destroy.
            m_attachNodes.Add(attachNodes[i], Scene.FindChildObject(render, attachNodes[i]));
        }
    }

    /// <summary>
    /// 创建飞机血条
    /// </summary>
    public void CreateHpBar()
    {
        // Returns early once a bar exists, so only one bar is created.
        if (HpBar != null)
        {
            return;
        }

        // Side 0 uses hp_bar and the other side uses the mirrored hp_bar_r.
        HpBar = BattleManager.Instance.CreateSideUI(m_battleFighter.Side,
                m_battleFighter.Side == 0 ? "UI/Battle/hp_bar" : "UI/Battle/hp_bar_r");
        m_sliderHpBar = HpBar.GetComponentInChildren<Slider>();
        HpBar.SetActive(true);

        string typeId = m_battleFighter.FighterData.FighterTypeId;
        int fighterBig = (int)DataMgr.Instance.FighterType[typeId]["big"];
        if (fighterBig == 1) //针对超大型的几个机种，要修改显示比例
        {
            HpBar.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        }
        var hpBarText = HpBar.GetComponentInChildren<Text>();
        hpBarText.text = GameUtils.GetNameByTypeId(m_battleFighter.FighterData.FighterTypeId);
        hpBarText.color = UIUtils.GetRatingColor(m_battleFighter.FighterData.Rating);
    }

    /// <summary>
    /// 更新飞机血条的位置，避免在链式攻击中飞机位置相同
    /// </summary>
    public void UpdateHpBarPos()
    {
        // Needs LoadFighterMesh to have run, since the bar is placed at node_d's current world
        // position.
        GameObject node = GetAttachNode("node_d");
        BattleManager.Instance.PlaceSideUIOnWorld(HpBar, 
                m_battleFighter.Side, node.transform.position);
    }

    #region 特效相关
    /// <summary>
    /// 获取节点
    /// </summary>
    /// <param name="nodeName">node_a1 | node_a2 | node_b1 | node_b2 | node_c1 |
    ///        node_c2 | node_d | node_e1 | node_e2 | node_f</param>
    /// <returns></returns>
    public GameObject GetAttachNode(string nodeName)
    {
        if (m_attachNodes.ContainsKey(nodeName))
        {
            return m_attachNodes[nodeName];
        }
        
        return null;
    }

    /// <summary>
    /// 载入攻击受伤打击时特效
    /// </summary>
    public void PlayHurtEffect(string effectPrefabName, float duration = 2f, 
            bool placeOnWorld = false)
    {
        // Plays only while layer 0 is in one of these four states; in any other state the call
        // does nothing. It needs FighterSlot to be set, because it reads the cached Animator.
        if (m_fighterAnimator.GetCurrentAnimatorStateInfo(0).IsName("fighter_flying")
                || m_fighterAnimator.GetCurrentAnimatorStateInfo(0).IsName("fighter_hurt")
                || m_fighterAnimator.GetCurrentAnimatorStateInfo(0).IsName("fighter_missile_hurt") 
                || m_fighterAnimator.GetCurrentAnimatorStateInfo(0).IsName("fighter_evade"))
        {
            // 不知为何node_d被修改了, 改为placeOnWorld==false有时候飞机会没有特效
            PlayEffect("node_d", effectPrefabName, duration, placeOnWorld); 
        }
    }

    public static void PlayEffect3D(int side, GameObject node, string effectPrefabName, float duration,
            bool placeOnWorld = false)
    {
        if (node == null)
        {
            return;
        }

        var scene = BattleManager.Instance.mBattleScene;
        GameObject effectRender = null;
        if (placeOnWorld) // 对于受击特效, 如果不加到世界坐标, 结果好像会相对于node_d父节点偏移
        {
            effectRender = scene.InstantiatePrefab(BattleManager.Instance.m_battleSceneRoot,
                    "3d/effects/" + effectPrefabName, false);
            // The effect is placed under the scene root and moved to the node's position once, so
            // it does not follow the node afterwards.
            effectRender.transform.position = node.transform.position;
        }
        else
        {
            effectRender = scene.InstantiatePrefab(node, "3d/effects/" + effectPrefabName, false);
        }
        
        Scene.SetLayer(effectRender, side == 0 ? 9 : 10);
        // The instance destroys itself after duration seconds, with no need to track it.
        UnityEngine.Object.Destroy(effectRender, duration);
    }

    /// <summary>
    /// 载入攻击受伤打击时特效
    /// </summary>
    public void PlayEffect(string attachNodeName, string effectPrefabName, 
            float duration, bool placeOnWorld = false)
    {
        GameObject node = GetAttachNode(attachNodeName);
        if (node == null)
        {
            return;
        }
        PlayEffect3D(m_battleFighter.Side, node, effectPrefabName, duration, 
                placeOnWorld);
    } 

    /// <summary>
    /// 播放结束后, 必须调用 一次StopEffectLoop销毁副本
    /// </summary>
    /// <param name="attachNodeName"></param>
    /// <param name="effectPrefabName"></param>
    public void PlayEffectLoop(string attachNodeName, string effectPrefabName)
    {
        string key = attachNodeName + ":" + effectPrefabName;
        // A second call with the same node and prefab does nothing until StopEffectLoop removes
        // the first instance.
        if (m_loopEffects.ContainsKey(key))
        {
            return;
        }

        GameObject node = GetAttachNode(attachNodeName);
        if (node == null)
        {
            return;
        }

        var scene = BattleManager.Instance.mBattleScene;
        GameObject effectRender = scene.InstantiatePrefab(node, "3d/effects/" + effectPrefabName,
                false);
        Scene.SetLayer(effectRender, m_battleFighter.Side == 0 ? 9 : 10);
        m_loopEffects.Add(key, effectRender);
    }

    public void StopEffectLoop(string attachNodeName, string effectPrefabName)
    {
        string key = attachNodeName + ":" + effectPrefabName;
        // An unknown pair is a no-op, so extra stop calls do no harm.
        if (m_loopEffects.ContainsKey(key))
        {
            UnityEngine.Object.Destroy(m_loopEffects[key]);
            m_loopEffects.Remove(key);
        }
    }

    /// <summary>
    /// Plays two engine flames and two smoke trails at the paired nodes, all for the same duration.
    /// </summary>
    public void PlayEngineAndSmokeEffect(float duration = 1.5f)
    {
        // 载入发动机火焰特效
        this.PlayEffect("node_e1", "eff_flame", duration);
        this.PlayEffect("node_e2", "eff_flame", duration);

        // 载入烟雾特效
        this.PlayEffect("node_c1", "eff_line", duration);
        this.PlayEffect("node_c2", "eff_line", duration);
    }

    #endregion

    public void PlayAnimation(string trigger)
    {
        if (m_fighterAnimator != null)
        {
            m_fighterAnimator.SetTrigger(trigger);
        }
    }

    public void SkipCurrentAnimation()
    {
        if (m_fighterAnimator != null)
        {
            var info = m_fighterAnimator.GetCurrentAnimatorStateInfo(0);
            // Jumps the current state to normalized time 1, its end, so it finishes at once; with
            // no animator nothing happens.
            m_fighterAnimator.Play(info.nameHash, -1, 1);
        }
    }

    public void Destroy()
    {
        if (FighterMesh != null)
        {
            // Unparenting first takes the model out of the slot at once, because Destroy only
            // takes effect later in the frame.
            FighterMesh.transform.SetParent(null);
            GameObject.Destroy(FighterMesh);
            FighterMesh = null;
        }
        // Clearing the slot also drops the cached Animator through the setter.
        FighterSlot = null;

        // 释放attach节点
        this.m_attachNodes.Clear();

        // 释放loop effect
        foreach (var effect in this.m_loopEffects.Values)
        {
            UnityEngine.Object.Destroy(effect);
        }
        this.m_loopEffects.Clear();
    }

    public void Init()
    {
        HpDisplay = m_battleFighter.FighterData.Hp;
    }

    public void UpdateDisplayHp(int damage)
    {
        HpDisplay -= damage;
        int realDamage = damage;
        // For example, with 30 shown and 50 damage, HpDisplay becomes -20 and realDamage becomes
        // 30, so the group total falls by 30 and the bar shows 0.
        if (HpDisplay <= 0)
        {
            realDamage += HpDisplay; // 总减小的血量要减去溢出本身血量的部分
            HpDisplay = 0;
        }
        m_battleFighter.FighterGroup.GroupPlayer.TotalDisplayHp -= realDamage;
        // Needs CreateHpBar to have run. The fill is shown HP over full HP, so 30 of 120 gives
        // 0.25.
        m_sliderHpBar.value = (float)HpDisplay / (float)m_battleFighter.FighterData.Hp;
        GameObject node = GetAttachNode("node_d");
        BattleManager.Instance.PlaceSideUIOnWorld(HpBar, 
                m_battleFighter.Side, node.transform.position);
    }
}
