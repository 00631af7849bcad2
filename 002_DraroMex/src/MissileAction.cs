/*
 * Plays a full-screen missile attack. Play picks the action prefab and shows the missile banner
 * and lock markers. A chain of delayed calls then runs the fly-out and builds the action scene,
 * moving the fighters' meshes and new missile models into it, and waits for the prefab's
 * AnimHelper to signal the end. OnAnimEnd returns the meshes, plays the fly-back and staggered hit
 * results, and two seconds later ends and advances. m_crEnterAnim holds whichever delayed call is
 * pending, and a set m_actionObj tells Stop the scene must be torn down.
 */
using UnityEngine;

public class MissileAction : AttackAction
{
    /// <summary>
    /// Resolved in Play and read when the action scene is instantiated.
    /// </summary>
    private string m_actionPrefabName;
	/// <summary>
	/// The attacker's mesh while it is parented into the action scene; ExitMissileAnimation moves
	/// it back to its slot.
	/// </summary>
	private GameObject m_attackerFighter;
	/// <summary>
	/// Set only when the prefab has a "defender" node and the first defender exists.
	/// </summary>
	private GameObject m_defenderFighter;

	private BattleScene m_battleScene;
	private GameObject m_actionObj;
	private AnimHelper m_actionAnimHelper;
	private Coroutine m_crEnterAnim;

	/// <summary>
	/// Slot indexes on the defending side; null skips the lock markers and their one-second delay.
	/// </summary>
	private int[] m_targetLocations;
	/// <summary>
	/// Kept so OnAnimEnd can destroy the markers in sequence and Stop can remove any that are left.
	/// </summary>
	private GameObject[] m_locks;

    public MissileAction(BattleMissileData missile, int[] targetLocations)
    {
        AttackMissile = missile;
		// m_crEnterAnim stays null until Play schedules the fly-out; Stop relies on this
		// to know what to cancel.
		m_crEnterAnim = null;
        ForceUseActionPrefabName = null;
        m_targetLocations = targetLocations;
    }

    public MissileAction()
    {
		m_crEnterAnim = null;
        ForceUseActionPrefabName = null;
    }

    public BattleMissileData AttackMissile { get; private set; }

    /// <summary>
    /// When set, overrides both the final and the random prefab choice in Play.
    /// </summary>
    public string ForceUseActionPrefabName { get; set; }

    public void SetMissile(BattleMissileData missile)
    {
        AttackMissile = missile;
    }

    public override void Play()
    {
        // Prefab order: the forced name first, then the final prefab for the battle's last attack,
        // then a random one.
        if (ForceUseActionPrefabName != null) {
            m_actionPrefabName = ForceUseActionPrefabName;
        } else {
            if (IsLastAttack) {
                m_actionPrefabName = "3d/missile_actions/action_final_1/action_final_1";
            } else {
                int idx = 4;
                if (AttackMissile.Rating == 5) {
                    // The integer range excludes its upper bound, so rating 5 picks action_4 to
                    // action_13 and any other rating action_14 to action_23. For example, 7 gives
                    // "3d/missile_actions/action_7/action_7".
                    idx = UnityEngine.Random.Range(4, 14);
                } else {
                    idx = UnityEngine.Random.Range(14, 24);
                }
                m_actionPrefabName = "3d/missile_actions/action_" + idx + "/action_" + idx;
            }
        }

        m_isPlaying = true;
        m_battleScene = BattleManager.Instance.mBattleScene;

        if (m_attacker.Side == 0) {
            m_battleScene.ShowMissileA(AttackMissile.MissileTypeId);
        }
        else {
            m_battleScene.ShowMissileB(AttackMissile.MissileTypeId);
        }

        float time = 0;

        // lock effects
        if (m_targetLocations != null) {
            float lock_time = 1f;
			time += lock_time;

			// prepare lock
            var bm = BattleManager.Instance;
            // Markers go on the side opposite the attacker, at that side's slot positions.
            int side = (m_attacker.Side == 0) ? 1 : 0;
            
            var slots = (side == 0) ? bm.m_groupMySlots : bm.m_groupEnemySlots;
            m_locks = new GameObject[m_targetLocations.Length];
            for (int i = 0; i < m_targetLocations.Length; ++i) {
                var lockIndex = m_targetLocations[i];
                var obj = bm.CreateSideUI(side, "UI/Battle/battle_boss_lock");
                // Each target index must be a valid slot on the defending side.
                var pos = slots[lockIndex].transform.position;
                bm.PlaceSideUIOnWorld(obj, side, pos);
                m_locks[i] = obj;
            }
        }

		BattleScene scene = BattleManager.Instance.mBattleScene;
		// The fly-out starts after the lock time: 1 second with targets, 0 without.
		m_crEnterAnim = scene.DelayCallFunc(time, () => {
            ShowAttackerFlyOut();
        });
    }

	private void ShowAttackerFlyOut()
    {
        HideAttackerEffects();

        if (BattleManager.Instance.IsShowFighterHpBar) {
            m_attacker.FighterPlayer.HpBar.SetActive(false);
        }

        BattleScene battleScene = BattleManager.Instance.mBattleScene;

        m_attacker.FighterPlayer.PlayEngineAndSmokeEffect(25.0f / 30.0f);
        m_attacker.FighterPlayer.PlayAnimation("premissile");

        // Fighters at lineup index above 3 wait 1.5 seconds instead of 1.2. This call replaces the
        // pending one held for Stop.
        m_crEnterAnim = battleScene.DelayCallFunc(m_attacker.LineupIndex > 3 ? 1.5f : 1.2f, () => {
			EnterMissileAnimation();
		});
    }

	private void EnterMissileAnimation()
    {
        HideDefendersEffects();

        BattleManager.Instance.mBattleScene.ChangeState(BattleScene.UIState.State_Action);

        // create action
        var parent = BattleManager.Instance.BattleSceneRoot;
		m_actionObj = m_battleScene.InstantiatePrefab(parent, m_actionPrefabName);
		m_actionAnimHelper = m_actionObj.GetComponent<AnimHelper>();
        // 设置飞机型号到AnimHelper脚本
        m_actionAnimHelper.FighterRating = m_attacker.FighterData.Rating;
        // The prefab's animation end drives the rest of the action; ExitMissileAnimation
        // unsubscribes.
        m_actionAnimHelper.AnimEndEvent += OnAnimEnd;

        // Mirroring flips a prefab made for one side when the attacker is on the other: a
        // right-facing prefab is mirrored for side 0, a left-facing one for side 1.
        if (m_actionAnimHelper.m_enableMirror) {
            if (m_actionAnimHelper.m_isRight) {
                if (m_attacker.Side == 0) {
                    m_actionAnimHelper.UseMirror = true;
                }
            } else {
                if (m_attacker.Side == 1) {
                    m_actionAnimHelper.UseMirror = true;
                }
            }
        }

        // remove "EditorOnly" tag node
        Britero.Scene.RemoveChildrenWithTag(m_actionObj, "EditorOnly");

		// fill attacker mesh
		var attacker = Britero.Scene.FindChildObject(m_actionObj, "attacker");
		if (attacker != null) {
			// Moves the live mesh into the prefab rather than copying it, so ExitMissileAnimation
			// must return it.
			m_attackerFighter = m_attacker.FighterPlayer.FighterMesh;
			m_attackerFighter.transform.SetParent(attacker.transform, false);
            AdjustFighterAttachNodes(attacker, m_attacker);
            AttachMissiles(m_attacker);

            BattleManager.Instance.SetFighterLayerAction(m_attacker);
        }

		// fill defender mesh
        var defender = Britero.Scene.FindChildObject(m_actionObj, "defender");
		// Only the first defender appears in the action scene.
		if (defender != null && m_defenders[0] != null) {
			m_defenderFighter = m_defenders[0].FighterPlayer.FighterMesh;
			m_defenderFighter.transform.SetParent(defender.transform, false);
            AdjustFighterAttachNodes(defender, m_defenders[0]);

            BattleManager.Instance.SetFighterLayerAction(m_defenders[0]);
        }

        // fill missiles
        var scene = BattleManager.Instance.mBattleScene;
        Missile missile = Missile.MakeDummyMissile(AttackMissile.MissileTypeId);
        string resId = (string)(missile.StaticData["res_id"]);
        string prefabName = "3d/missile/missile_" + resId;
        // For these two types the "missileB" node is hidden and excluded from the nodes that get
        // missile models.
        bool isThreeFirends = AttackMissile.Type == MissileAttackType.ThreeFriends || AttackMissile.Type == MissileAttackType.ThreeFriendsAll;
        if (isThreeFirends) {
            var missileB = Britero.Scene.FindChildObject(m_actionObj, "missileB");
            if (missileB != null) {
                missileB.SetActive(false);
            }
        }

        // Each node named "missile" gets a model instance, except under "missileB" in the
        // three-friends case.
        var missileNodes = Britero.Scene.FindAllChildrenWithName(m_actionObj, "missile", isThreeFirends ? "missileB" : null);
        for (int i = 0; i < missileNodes.Count; ++i) {
            var node = missileNodes[i];
            var missileObj = scene.InstantiatePrefab(node, prefabName);

            BattleManager.Instance.SetMissileLayerAction(missileObj);
        }

        BattleManager.Instance.SetSceneMode(BattleManager.SceneMode.Mode_FullScreenAction);
    }

    private void AdjustFighterAttachNodes(GameObject fighterNode, BattleFighter bf)
    {
        // Each listed node in the action prefab is aligned to the fighter's node of the same name.
        // If the fighter lacks that node, the prefab node's children are removed so their effects
        // do not appear.
        string[] attachNodes = { "node_a1", "node_a2", "node_b1", "node_b2", "node_c1", "node_c2", "node_d", "node_e1", "node_e2", "node_f" };
        for (int i = 0; i < attachNodes.Length; ++i)
        {
            GameObject nodeObj = Britero.Scene.FindChildObject(fighterNode, attachNodes[i]);
            if (nodeObj == null)
                continue;

            GameObject fNodeObj = bf.FighterPlayer.GetAttachNode(attachNodes[i]);
            if (fNodeObj != null)
            {
                nodeObj.transform.localPosition = fNodeObj.transform.localPosition;
                nodeObj.transform.localRotation = fNodeObj.transform.localRotation;
            }
            else
            {
                Britero.Scene.RemoveAllChildren(nodeObj);
            }
        }
    }

    private void AttachMissiles(BattleFighter bf)
    {
        if (AttackMissile == null)
            return;

        Missile missile = Missile.MakeDummyMissile(AttackMissile.MissileTypeId);
        string resId = (string)(missile.StaticData["res_id"]);
        string prefabName = "3d/missile/missile_" + resId;

        var scene = BattleManager.Instance.mBattleScene;
        // Puts a model in each of the fighter's missile slots; RemoveMissiles clears them again.
        foreach (var slot in bf.FighterPlayer.MissileSlots)
        {
            if (slot != null)
            {
                var missileObj = scene.InstantiatePrefab(slot, prefabName);
                BattleManager.Instance.SetMissileLayerAction(missileObj);
            }
        }
    }

    private void RemoveMissiles(BattleFighter bf)
    {
        if (AttackMissile == null)
            return;

        foreach (var slot in bf.FighterPlayer.MissileSlots)
        {
            if (slot != null)
                Britero.Scene.RemoveAllChildren(slot);
        }
    }

    #region Anim End

    private void OnAnimEnd()
    {
        ExitMissileAnimation();
        ShowAttackerFlyBack();
        // The scene is torn down and the meshes returned first, so the fly-back and hit results
        // play in the normal view.
        ShowSlotMissileAttack(m_targetLocations);

		float time = 0;
		if (m_locks != null) {
            for (int i = 0; i < m_locks.Length; ++i) {
				// Markers disappear one by one: the first after 1 second, then at 1.2, 1.4 and so
				// on.
				UnityEngine.Object.Destroy(m_locks[i], time + 1);
				time += 0.2f;
			}
		}
        ShowMissileAttackResult();
        BattleScene battleScene = BattleManager.Instance.mBattleScene;
        // Two seconds leaves room for the staggered hit results before the action ends.
        battleScene.DelayCallFunc(2.0f, () => {
            if (BattleManager.Instance.IsShowFighterHpBar) {
                m_attacker.FighterPlayer.HpBar.SetActive(true);
            }
            OnEnd();
            Next();
        });
    }

    private void ExitMissileAnimation()
    {
        BattleManager.Instance.mBattleScene.ChangeState(BattleScene.UIState.State_VS);

        // remove missiles
        RemoveMissiles(m_attacker);

		if (m_attackerFighter != null) {
			// Returns the meshes to their own slots and restores their layers.
			m_attackerFighter.transform.SetParent(m_attacker.FighterPlayer.FighterSlot.transform, false);
			BattleManager.Instance.ResetFighterLayer(m_attacker);
		}

        if (m_defenderFighter != null) {
            m_defenderFighter.transform.SetParent(m_defenders[0].FighterPlayer.FighterSlot.transform, false);
            BattleManager.Instance.ResetFighterLayer(m_defenders[0]);
        }

        // destroy action
        m_actionObj.SetActive(false);
        UnityEngine.Object.Destroy(m_actionObj);
        // Cleared so a later Stop does not tear the scene down twice.
        m_actionObj = null;

        m_crEnterAnim = null;
        // Unsubscribed so the destroyed prefab's helper no longer calls into this action.
        m_actionAnimHelper.AnimEndEvent -= OnAnimEnd;
        BattleManager.Instance.SetSceneMode(BattleManager.SceneMode.Mode_VS);
    }
    #endregion

    private void ShowAttackerFlyBack()
    {
        m_attacker.FighterPlayer.PlayEngineAndSmokeEffect(1.5f);
        m_attacker.FighterPlayer.PlayAnimation("postmissile");
    }

    private void ShowMissileAttackResult()
    {
        BattleScene battleScene = BattleManager.Instance.mBattleScene;
        // Each defender starts 0.2 seconds after the previous one, whether it evaded or not, so
        // the third starts at 0.4.
        float multiShootDelay = 0;
        for (int i = 0; i < m_defenders.Length; ++i)
        {
            if (m_defenders[i] == null)
            {
                continue;
            }
            if (m_isEvades[i])
            {
                // A copy per iteration, because all closures share the loop variable, which would
                // hold its final value when they run.
                int ii = i;
                battleScene.DelayCallFunc(multiShootDelay, () => {
                    m_defenders[ii].FighterPlayer.PlayHurtEffect("eff_missiles_miss", 2.0f);
                });
                // Misses show floating info after 0.5 seconds, hits after 1 second with the
                // explosion sound.
                battleScene.DelayCallFunc(multiShootDelay + 0.5f, () => {
                    ShowFloatInfos(ii, m_defenders[ii], m_defenders[ii].FighterPlayer.GetAttachNode("node_d"));
                    // Reaction animations play only while the defender still shows health.
                    if (m_defenders[ii].FighterPlayer.HpDisplay > 0)
                    {
                        m_defenders[ii].FighterPlayer.PlayAnimation("evade");
                    }
                });
                multiShootDelay += 0.2f;
            }
            else
            {
                int ii = i;
                battleScene.DelayCallFunc(multiShootDelay, () => {
                    m_defenders[ii].FighterPlayer.PlayHurtEffect("eff_hurt_2");
                });
                battleScene.DelayCallFunc(multiShootDelay + 1.0f, () => {
                    AudioManager.Instance.PlaySoundExplode();
                    ShowFloatInfos(ii, m_defenders[ii], m_defenders[ii].FighterPlayer.GetAttachNode("node_d"));
                    if (m_defenders[ii].FighterPlayer.HpDisplay > 0)
                    {
                        m_defenders[ii].FighterPlayer.PlayAnimation("missile_hurt");
                    }
                });
                multiShootDelay += 0.2f;
            }
        }
    }

    private void HideAttackerEffects()
    {
        var node_d = m_attacker.FighterPlayer.GetAttachNode("node_d");
        for (int i = 0; i < node_d.transform.childCount; ++i)
        {
            Transform ef = node_d.transform.GetChild(i);
            // Ongoing status effects stay visible; every other child of node_d is hidden.
            if (ef.name.StartsWith("eff_antihurt")
                || ef.name.StartsWith("eff_dizzy")
                || ef.name.StartsWith("eff_burn"))
                continue;
            ef.gameObject.SetActive(false);
        }
    }

    private void HideDefendersEffects()
    {
        for (int i = 0; i < m_defenders.Length; ++i)
        {
            if (m_defenders[i] == null)
                continue;

            var node_d = m_defenders[i].FighterPlayer.GetAttachNode("node_d");
            for (int k = 0; k < node_d.transform.childCount; k++)
            {
                Transform ef = node_d.transform.GetChild(k);
                if (ef.name.StartsWith("eff_antihurt")
                    || ef.name.StartsWith("eff_dizzy")
                    || ef.name.StartsWith("eff_burn"))
                    continue;
                ef.gameObject.SetActive(false);
            }
        }
    }

    public override void Stop()
    {
        // Once the action scene exists, tearing it down is enough. Before that, only the pending
        // delayed call needs cancelling.
        if (m_actionObj != null) {
            ExitMissileAnimation();
        } else {
			if (m_crEnterAnim != null) {
				// The delayed calls run as coroutines on the scene's ScriptObject, so they are
				// stopped there.
				BattleManager.Instance.mBattleScene.ScriptObject.StopCoroutine(m_crEnterAnim);
			}
		}

        if (m_locks != null) {
            for (int i = 0; i < m_locks.Length; ++i) {
                if (m_locks[i] != null) {
                    GameObject.Destroy(m_locks[i]);
                }
            }
            m_locks = null;
        }
    }

    public override void Skip()
    {
        // An action that never started needs no cleanup, only the base skip.
        if (m_isPlaying) {
            Stop();
            ShowAttackerFlyBack();
        }
        base.Skip();
    }
}
