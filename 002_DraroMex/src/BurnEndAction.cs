/*
 * Waits 0.2 s, then stops the looping "eff_burn" effect on the fighter's "node_d" and ends and
 * advances the chain.
 */
using LitJson;
using UnityEngine;

public class BurnEndAction : BattleAction {
	public BattleFighter m_fighter;
	
	public BurnEndAction() {
	}
	
	public override void Play() {
		BattleScene scene = BattleManager.Instance.mBattleScene;
		scene.DelayCall(0.2f, (JsonData data) => {
			m_fighter.FighterPlayer.StopEffectLoop("node_d", "eff_burn");
			OnEnd();
			Next();
		}, null);
	}

}
