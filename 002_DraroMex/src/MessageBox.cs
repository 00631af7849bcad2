/*
 * One-button popup. After Create, callers call Init to set the message, the button label and an
 * optional confirm callback. A click pops the scene and then runs the callback. Enter moves the
 * root to the last sibling so it draws above other popups, and DidOut hides it once the out
 * transition ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MessageBox : Britero.Scene
{
	private Text	m_txtContent = null;
	private Text	m_txtButton = null;
	private Button	m_btnOK = null;

	public MessageBox()
	{
		CacheGroupName = "global";
	}
		
	public override GameObject Create ()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Common/messageBox");

		m_txtContent	= FindChildObject("txt_content").GetComponent<Text>();
		m_btnOK			= FindChildObject("btn_confirm").GetComponent<Button>();
		m_txtButton		= FindChildObject("txt_button").GetComponent<Text>();

		return RootObject;
	}
	
	public void Init(string message, string buttonText, UnityAction confirmDelegate)
	{
		m_txtContent.text = message;
		m_txtButton.text = buttonText;

		if (m_btnOK != null)
		{
			// Clearing listeners first keeps a reused box from firing callbacks from earlier Init
			// calls.
			m_btnOK.onClick.RemoveAllListeners();
			m_btnOK.onClick.AddListener(delegate ()
			{
				Britero.SceneManager.Instance.PopScene();
				if (confirmDelegate != null)
					confirmDelegate();
			});
		}
	}

    public override void Enter (string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		RootObject.transform.SetAsLastSibling();
	}
		
	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}

	public override void DidIn()
	{
	}

	public override void DidOut()
	{
		Hide();
	}
}
