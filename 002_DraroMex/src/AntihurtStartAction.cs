/*
 * After a one-second scene delay, starts the looping "eff_antihurt" effect on the fighter's
 * "node_d" and floats the "energy_field" text there, then ends and advances; AntihurtEndAction
 * stops the same loop.
 */
using LitJson;
using UnityEngine;

public class AntihurtStartAction : BattleAction {
	public BattleFighter m_fighter;
	
	public AntihurtStartAction() {
	}
	
	public override void Play() {
		BattleScene scene = BattleManager.Instance.mBattleScene;
		scene.DelayCall(1f, (JsonData data) => {
			m_isPlaying = true;
			m_fighter.FighterPlayer.PlayEffectLoop("node_d", "eff_antihurt");
			GameObject shieldNode = m_fighter.FighterPlayer.GetAttachNode("node_d");
			ShowFloatText(m_fighter.Side, TextData.Instance["energy_field"], shieldNode.transform.position);

			OnEnd();
			Next();
		}, null);
	}
	
	public override void Stop() {
		if (m_isPlaying) {
			m_fighter.FighterPlayer.StopEffectLoop("node_d", "eff_antihurt");
		}
	}

	public override void Skip() {
		Stop();
	}
}
