/*
 * Builds a background scene from its prefab under the game canvas, moves it behind its siblings on
 * each Enter, and only hides it on Exit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

public class LoginBg : Scene {

	public LoginBg() : base()
	{
		CacheGroupName = "global";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Background/Background_test");
		return RootObject;
	}
	
	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		// Moving it to the first sibling makes later canvas children draw over it, so it stays
		// behind the research and other scenes.
		RootObject.transform.SetAsFirstSibling();
	}
	
	public override void Exit()
	{
		Hide();
	}
}
