/*
 * Play schedules the win/lose scene for 2 seconds later and moves the chain on at once; Skip
 * schedules it for 4 seconds without ending. The result counts as a win when side 0 won.
 */
using LitJson;
using UnityEngine;
using System.Collections.Generic;

public class BattleResultAction : BattleAction {
	private BattleResult m_result;

	public BattleResultAction(BattleResult result) {
		m_result = result;
	}
	
	private void ShowResult() {
		Time.timeScale = 1f;
		
		var param = new Dictionary<string, object>();
		param["isWin"] = m_result.WinSide == 0;
		
		Britero.SceneManager.Instance.PushScene("BattleWinLose", null, param, false, false);
	}

	public override void Play() {
		BattleManager.Instance.mBattleScene.DelayCallFunc(2f, ShowResult);
		OnEnd();
		Next();
	}

	public override void Skip() {
		BattleManager.Instance.mBattleScene.DelayCallFunc(4f, ShowResult);
	}
}
