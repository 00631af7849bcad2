/*
 * Makes the living enemy fighters of group 1 leave: each gets the engine and smoke effect and the
 * "premissile" animation, staggered by slot, and the chain advances after a fixed 1.5 s. Skip
 * instead plays "enter" on every fighter of both groups while m_isPlaying is false.
 */
using LitJson;
using UnityEngine;

public class CampaignEnemyFleeAction : BattleAction {
	public CampaignEnemyFleeAction() {
	}

	public override void Play() {
		m_isPlaying = true;
		BattleScene scene = BattleManager.Instance.mBattleScene;
		BattleFighterGroup group = BattleManager.Instance.BattleFighterGroups[1];
		int num = group.GetFighterCount();
		for (int i = 0; i < num; i++) {
			float delay = 0.1f;
			// Slot i starts at i*0.1 s, with 0.1 s more from slot 4 on: slot 3 at 0.3 s, slot 4 at
			// 0.5 s.
			delay = i * 0.1f;
			if (i > 3) {
				delay += 0.1f;
			}
			
			BattleFighter fighter = group.GetBattleFighter(i);
			if (fighter != null && fighter.FighterPlayer.HpDisplay > 0) {
				scene.DelayCallFunc(delay, () => {
					fighter.FighterPlayer.PlayEngineAndSmokeEffect(2f);
					fighter.FighterPlayer.PlayAnimation("premissile");
				});
			}
		}
		scene.DelayCallFunc(1.5f,() => {
			OnEnd();
			Next();
		});
	}
	
	public override void Skip() {
		for (int j = 0; j < 2; j++) {
			BattleFighterGroup group = BattleManager.Instance.BattleFighterGroups[j];
			int num = group.GetFighterCount();
			for (int i = 0; i < num; i++) {
				BattleFighter fighter = group.GetBattleFighter(i);
				if (fighter != null && !m_isPlaying) {
					fighter.FighterPlayer.PlayEngineAndSmokeEffect(2f);
					fighter.FighterPlayer.PlayAnimation("enter");
				}			
			}
		}
	}
}
