/*
 * Pushes "CampaignWinLose" 0.1 s after Play, or 1 s after Skip, passing IsCampaignVictory as
 * isWin. ShowResult first sets Time.timeScale back to 1 so the new scene runs at normal speed.
 */
using LitJson;
using UnityEngine;
using System.Collections.Generic;

public class CampaignResultAction : BattleAction {
	private BattleResult m_result;

	public CampaignResultAction(BattleResult result) {
		m_result = result;
	}
	
	private void ShowResult() {
		Time.timeScale = 1f;
		
		var param = new Dictionary<string, object>();
		param["isWin"] = m_result.IsCampaignVictory;
		
		Britero.SceneManager.Instance.PushScene("CampaignWinLose", null, param, false, false);
	}

	public override void Play() {
		BattleManager.Instance.mBattleScene.DelayCallFunc(0.1f, ShowResult);
		OnEnd();
		Next();
	}

	public override void Skip() {
		BattleManager.Instance.mBattleScene.DelayCallFunc(1f, ShowResult);
	}
}
