/*
 * Plays a gun attack: a muzzle effect and sound on the attacker, then one second later each
 * defender's miss or hurt reaction with floating info. How it advances depends on IsPlayNextSoon.
 * When true, a separate timer calls Next without waiting for the hits; when false, Next follows
 * the action's end one second after the hits.
 */
using UnityEngine;

public class GunAction : AttackAction
{
    public GunAction()
    {
        IsPlayNextSoon = true;
    }

    /// <summary>
    /// Defaults to true; BattleDirector clears it for counter attacks.
    /// </summary>
    public bool IsPlayNextSoon { get; set; }

    public override void Play()
    {
        m_isPlaying = true;

        BattleScene scene = BattleManager.Instance.mBattleScene;

        string nodeId = "node_a1";
        // Side 1 fires from node_a2, side 0 from node_a1.
        if (m_attacker.Side == 1) 
		{
            nodeId = "node_a2";
        }
        m_attacker.FighterPlayer.PlayEffect(nodeId, "eff_shoot", 1, false);
        AudioManager.Instance.PlaySoundGun();

        scene.DelayCallFunc(1.0f, () => {
            for (int i = 0; i < m_defenders.Length; ++i) 
			{
                if (m_defenders[i] == null) 
				{
                    continue;
                }
                BattleFighter bf = m_defenders[i];
                GameObject node_d = bf.FighterPlayer.GetAttachNode("node_d");

                ShowFloatInfos(i, bf, node_d);

                if (m_isEvades[i]) 
				{
                    bf.FighterPlayer.PlayHurtEffect("eff_miss", 2, true);
                    bf.FighterPlayer.PlayAnimation("evade");
                } 
				else 
				{
                    bf.FighterPlayer.PlayHurtEffect("eff_hurt_1");
                    bf.FighterPlayer.PlayAnimation("hurt");
                    AudioManager.Instance.PlaySoundBullet();
                }
            }

            scene.DelayCallFunc(1.0f, () => {
                OnEnd();
                if (!IsPlayNextSoon) {
                    Next();
                }
            });
        }) ;

        if (IsPlayNextSoon) {
            float t = 1.5f;
            BattleAction a = m_director.PeekNextAction();
            AttackAction nextAttack = a as AttackAction;
            MissileAction missileAttack = a as MissileAction;
            if (missileAttack == null && nextAttack != null) {
                if (nextAttack.m_attacker.Side == m_attacker.Side) {
                    // The integer range excludes 5, so a following gun or small missile from the
                    // same side starts 0.1 to 0.4 seconds later instead of 1.5.
                    t = UnityEngine.Random.Range(1, 5) / 10.0f;
                }
            }
            scene.DelayCall(t, (data) => {
                Next();
            });
        }
    }
}
