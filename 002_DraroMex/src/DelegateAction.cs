/*
 * Runs the stored delegate synchronously, then ends and advances; if the delegate throws, the
 * chain stops there.
 */
using LitJson;
using UnityEngine;

public class DelegateAction : BattleAction {
	private ActionDelegate m_delegate;

	public DelegateAction(ActionDelegate actionDelegate) {
		m_delegate = actionDelegate;
	}
	
	public override void Play() {
		m_delegate();
		OnEnd();
		Next();
	}
}
