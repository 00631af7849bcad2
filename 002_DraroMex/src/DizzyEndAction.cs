/*
 * Stops the looping "eff_dizzy" effect on "node_d", then ends and advances immediately.
 */
using LitJson;
using UnityEngine;

public class DizzyEndAction : BattleAction {
	public BattleFighter m_fighter;
	
	public DizzyEndAction() {
	}
	
	public override void Play() {
		m_fighter.FighterPlayer.StopEffectLoop("node_d", "eff_dizzy");
		OnEnd();
		Next();
	}

}
