/*
 * Stops the looping "eff_antihurt" effect on the fighter's "node_d", then ends and advances the
 * chain.
 */
using LitJson;
using UnityEngine;

public class AntihurtEndAction : BattleAction {
	public BattleFighter m_fighter;
	
	public AntihurtEndAction() {
	}
	
	public override void Play() {
		m_fighter.FighterPlayer.StopEffectLoop("node_d", "eff_antihurt");
		OnEnd();
		Next();
	}

}
