/*
 * Confirm and cancel popup configured on each Enter from data: "content" text, a required
 * "confirmCallback" and an optional "cancelCallback", all UnityActions. Cancel pops the scene and
 * then runs its callback, while confirm runs only the given action and does not pop here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MessageBoxTwoButton : Britero.Scene
{
	private Text m_content = null;

	public MessageBoxTwoButton()
	{
		CacheGroupName = "global";
	}
		
	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Common/message_box_two_button");

		m_content = FindChildObject("txt_content").GetComponent<Text>();
		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		m_content.text = (string)data["content"];
		// A missing "confirmCallback" key throws, because the dictionary indexer is used without a
		// check.
		UnityAction confirmAction = (UnityAction)data["confirmCallback"];

		UnityAction cancelAction = null;
		if (data.ContainsKey("cancelCallback"))
		{
			cancelAction = (UnityAction)data["cancelCallback"];
		}

		AddButtonAction("btn_confirm", confirmAction);
		AddButtonAction("btn_cancel", delegate ()
		{
			Britero.SceneManager.Instance.PopScene();
			if (cancelAction != null)
				cancelAction();
		});
	}

	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}
}
