/*
 * Applies one burn tick. Play floats the damage at "node_d", subtracts it from the displayed HP
 * once and updates the side's slider, then ends 0.5 s later. m_displayHpUpdated makes Play and
 * Skip together subtract the damage only once.
 */
using LitJson;
using UnityEngine;

public class BurnAction : BattleAction {
	public BattleFighter m_fighter;
	public int m_damage;
	
	private bool m_displayHpUpdated;

	public BurnAction() {
		m_displayHpUpdated = false;
	}

	private void ShowDamage() {
		BattleScene scene = BattleManager.Instance.mBattleScene;
		GameObject attachNode = m_fighter.FighterPlayer.GetAttachNode("node_d");
		GameObject floatText= ShowFloatText(m_fighter.Side, "-" + m_damage, attachNode.transform.position);
		floatText.transform.localScale = new Vector3(0.8f,0.8f);	
		
		if (!m_displayHpUpdated) {
			m_fighter.FighterPlayer.UpdateDisplayHp(m_damage);
			// Death sequence: 1 s later the die animation plays with an explosion sound and
			// effect, and the mesh is hidden 1.5 s after that, 2.5 s in all.
			if (m_fighter.FighterPlayer.HpDisplay == 0) {
				scene.DelayCallFunc(1f, () => {
					m_fighter.FighterPlayer.PlayAnimation("die");
					AudioManager.Instance.PlaySoundExplode();
					m_fighter.FighterPlayer.PlayEffect("node_d", "explosion_rocket", 4f, true);

					scene.DelayCall(1.5f, data => {
						m_fighter.FighterPlayer.FighterMesh.SetActive(false);
					}, null);
				});
			}
			// The float casts keep the ratio from truncating: 300 of 1200 gives 0.25.
			scene.SetSliderValue(m_fighter.Side, (float)m_fighter.FighterGroup.GroupPlayer.TotalDisplayHp / (float)m_fighter.FighterGroup.GroupPlayer.TotalDisplayHpMax);
			
			m_displayHpUpdated = true;
		}
	}
	
	public override void Play() {
		BattleScene scene = BattleManager.Instance.mBattleScene;
		ShowDamage();
		scene.DelayCall(0.5f, (JsonData data) => {
			OnEnd();
			Next();
		}, null);
	}
	
	/// <summary>
	/// Skip applies pending damage without the float text. On death it plays the hurt effect after
	/// 1 s, die after another 1 s, and hides the mesh 1.5 s later; it does not end the action.
	/// </summary>
	public override void Skip() {
		BattleScene scene = BattleManager.Instance.mBattleScene;
		BattleFighter bf = m_fighter;
		FighterPlayer fp = bf.FighterPlayer;
		if (!m_displayHpUpdated) {
			m_displayHpUpdated = true;
			fp.UpdateDisplayHp(m_damage);
			scene.SetSliderValue(bf.Side, (float)bf.FighterGroup.GroupPlayer.TotalDisplayHp / (float)bf.FighterGroup.GroupPlayer.TotalDisplayHpMax);
			if (fp.HpDisplay == 0) {
				scene.DelayCallFunc(1f, () => {
					fp.PlayEffect("node_d", "eff_hurt_2", 5f, false);
					scene.DelayCallFunc(1f, () => {
						fp.PlayAnimation("die");
						scene.DelayCallFunc(1.5f, () => {
                            fp.FighterMesh.SetActive(false);
						});
					});
				});
			}
		}
	}
}
