/*
 * Relays UI animation callbacks: the anim-end callback fires AnimEndEvent, and the page or popup
 * in and out callbacks call DidIn or DidOut on Scene, doing nothing while Scene is null.
 */
using UnityEngine;
using Britero;

public class UIEventController : MonoBehaviour 
{
	public delegate void AnimEndHandler();
	public event AnimEndHandler AnimEndEvent;
	
	public Scene Scene {get; set;}
	
	private void OnAnimEnd()
	{
		if (AnimEndEvent != null)
		{
			AnimEndEvent();
		}
	}
	
	private void OnPageIn()
	{
		if (Scene != null)
		{
			Scene.DidIn();
		}
	}
	
	private void OnPageOut()
	{
		if (Scene != null)
		{
			// Clears the manager's exiting scene only when it is this one, before DidOut runs.
			if (Scene == SceneManager.Instance.ExitingScene)
			{
				SceneManager.Instance.ExitingScene = null;
			}
			Scene.DidOut();
		}
	}
	
	private void OnPopupIn()
	{
		OnPageIn();
	}
	
	private void OnPopupOut()
	{
		OnPageOut();
	}
}
