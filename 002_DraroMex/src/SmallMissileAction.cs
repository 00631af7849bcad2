/*
 * Plays a short missile attack without the full-screen scene. After optional lock markers and a
 * one-second wait, it plays the launch effect and sound and fires missiles at the locked slots.
 * Each defender then gets a miss or hit reaction with floating info, and the action ends one
 * second later. Next runs on its own timer without waiting for the hits. It fires after 2 seconds,
 * or 1 second when the next queued action is a same-side attack other than a MissileAction.
 */
using UnityEngine;

public class SmallMissileAction : AttackAction
{
    private int[] m_targetLocations;

    public SmallMissileAction(BattleMissileData missile, int[] targetLocations)
    {
        AttackMissile = missile;
        m_targetLocations = targetLocations;
    }

    public SmallMissileAction()
    {
    }

    public BattleMissileData AttackMissile { get; private set; }

    public void SetMissile(BattleMissileData missile)
    {
        AttackMissile = missile;
    }

    public override void Play()
    {
        m_isPlaying = true;
        BattleScene scene = BattleManager.Instance.mBattleScene;
        if (m_attacker.Side == 0) {
            scene.ShowMissileA(AttackMissile.MissileTypeId);
        }
        else {
            scene.ShowMissileB(AttackMissile.MissileTypeId);
        }
        float delay_time = 0;

        // Lifetime of each lock marker; each marker destroys itself after this time.
        float SKIP_TIME = 2;
        // lock effects
        if (m_targetLocations != null) {
            float LOCK_TIME = 1;
            delay_time += LOCK_TIME;

            var bm = BattleManager.Instance;
            // Markers go on the side opposite the attacker.
            int side = (m_attacker.Side == 0) ? 1 : 0;
            
            var slots = (side == 0) ? bm.m_groupMySlots : bm.m_groupEnemySlots;
            for (int i = 0; i < m_targetLocations.Length; ++i) {
                var lockIndex = m_targetLocations[i];
                var obj = bm.CreateSideUI(side, "UI/Battle/battle_boss_lock");
                var pos = slots[lockIndex].transform.position;
                bm.PlaceSideUIOnWorld(obj, side, pos);
                UnityEngine.Object.Destroy(obj, SKIP_TIME);
            }
        }

        scene.DelayCallFunc(delay_time, () => {
            m_attacker.FighterPlayer.PlayEffect("node_f", "eff_missiles_atc", 3, false);
            AudioManager.Instance.PlaySoundMissile();

            delay_time += 1.0f;
        });

        scene.DelayCallFunc(delay_time, () => {
            
            ShowSlotMissileAttack(m_targetLocations);

            for (int i = 0; i < m_defenders.Length; ++i) 
			{
                if (m_defenders[i] == null) 
				{
                    continue;
                }
                BattleFighter bf = m_defenders[i];
                GameObject node_d = bf.FighterPlayer.GetAttachNode("node_d");
                
                if (m_isEvades[i])
                {
                    bf.FighterPlayer.PlayHurtEffect("eff_missiles_miss", 2, false);

                    int ii = i;
                    // Misses react after 0.5 seconds, hits after 1 second with the explosion
                    // sound.
                    scene.DelayCall(0.5f, __d => {
                        bf.FighterPlayer.PlayAnimation("evade");
                        ShowFloatInfos(ii, bf, node_d);
                    });
                } 
				else 
				{
                    bf.FighterPlayer.PlayHurtEffect("eff_hurt_2");

                    int ii = i;
                    scene.DelayCall(1.0f, __d => {
                        bf.FighterPlayer.PlayAnimation("missile_hurt");
                        AudioManager.Instance.PlaySoundExplode();
                        ShowFloatInfos(ii, bf, node_d);
                    });
                }
            }

            scene.DelayCall(1.0f, __d => {
                OnEnd();
            });
        });

        float time = 2.0f;

        BattleAction a = m_director.PeekNextAction();
        AttackAction nextAttack = a as AttackAction;
        MissileAction missileAttack = a as MissileAction;
        // A MissileAction next keeps the full 2 seconds, while a gun or small missile from the
        // same side halves it.
        if (missileAttack == null && nextAttack != null) {
            if (nextAttack.m_attacker.Side == m_attacker.Side) {
                time = 1.0f;
            }
        }
        
        scene.DelayCall(time, data => {
            Next();
        });
    }
}
