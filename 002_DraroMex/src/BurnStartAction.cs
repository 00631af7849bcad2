/*
 * Waits 0.1 s, then starts the looping "eff_burn" effect on the fighter's "node_d", floats the
 * "burn" text there, and ends and advances; BurnEndAction stops the same loop.
 */
using LitJson;
using UnityEngine;

public class BurnStartAction : BattleAction {
	public BattleFighter m_fighter;

	public BurnStartAction() {
	}

	public override void Play() {
		BattleScene scene = BattleManager.Instance.mBattleScene;
		scene.DelayCall(0.1f, (JsonData data) => {
			m_isPlaying = true;
			m_fighter.FighterPlayer.PlayEffectLoop("node_d", "eff_burn");
			GameObject shieldNode = m_fighter.FighterPlayer.GetAttachNode("node_d");
			ShowFloatText(m_fighter.Side, TextData.Instance["burn"], shieldNode.transform.position);
			
			OnEnd();
			Next();
		}, null);
	}

	public override void Stop() {
		if (m_isPlaying) {
			m_fighter.FighterPlayer.StopEffectLoop("node_d", "eff_burn");
		}
	}

	public override void Skip() {
		Stop();
	}
}
