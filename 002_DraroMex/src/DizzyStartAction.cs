/*
 * Waits 0.2 s, then starts the looping "eff_dizzy" effect on the fighter's "node_d", floats the
 * "dizzy" text there, and ends and advances; DizzyEndAction stops the same loop.
 */
using LitJson;
using UnityEngine;

public class DizzyStartAction : BattleAction {
	public BattleFighter m_fighter;

	public DizzyStartAction() {
	}

	public override void Play() {
		BattleScene scene = BattleManager.Instance.mBattleScene;
		scene.DelayCall(0.2f, (JsonData data) => {
			m_isPlaying = true;
			m_fighter.FighterPlayer.PlayEffectLoop("node_d", "eff_dizzy");
			GameObject shieldNode = m_fighter.FighterPlayer.GetAttachNode("node_d");
			ShowFloatText(m_fighter.Side, TextData.Instance["dizzy"], shieldNode.transform.position);
			
			OnEnd();
			Next();
		}, null);
	}

	public override void Stop() {
		if (m_isPlaying) {
			m_fighter.FighterPlayer.StopEffectLoop("node_d", "eff_dizzy");
		}
	}

	public override void Skip() {
		Stop();
	}
}
