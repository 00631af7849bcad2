/*
 * Restores normal time scale and opens the tutorial dialog prefab on the popup canvas. It hands
 * the dialog the close callback, text, avatar name and side flag through an Init message. The
 * chain advances only when the dialog invokes that callback.
 */
using LitJson;
using UnityEngine;

public class DialogAction : BattleAction {
	private string m_text;
	private bool m_isRight;
	
	public DialogAction(string text, bool isRight) {
		m_text = text;
		m_isRight = isRight;
	}
	
	private void ShowDialog() {
		BattleScene scene = BattleManager.Instance.mBattleScene;

        UnityEngine.Events.UnityAction closeAction = () => {
			OnEnd();
	        Next();
		};
				
		object[] param = {
			closeAction, m_text, "avatar_npc_1",
			m_isRight ? 1 : 0, 1, 1
		};
		GameObject page = scene.InstantiatePrefab(Game.Instance.PopupCanvasObject, "UI/Tutorial/tutorial_dialog", true);
		page.SendMessage("Init", param, SendMessageOptions.DontRequireReceiver);		
	}
	
	public override void Play() {
		Time.timeScale = 1f;
		ShowDialog();
	}
}
