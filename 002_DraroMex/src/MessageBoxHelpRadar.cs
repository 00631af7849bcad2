/*
 * A fixed help popup whose only behaviour is a confirm button that pops the scene; Enter adds
 * nothing to the base class, and Exit fires the "out" trigger.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Britero;

public class MessageBoxHelpRadar : Britero.Scene
{
	private Button m_btnConfirm = null;

	public MessageBoxHelpRadar()
	{
		CacheGroupName = "global";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Common/message_radar_help");
		m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();

        Scene.AddButtonAction(m_btnConfirm, delegate()
        {
            Britero.SceneManager.Instance.PopScene();
        });

		return RootObject;
	}
		
	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
	}

	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}
}
