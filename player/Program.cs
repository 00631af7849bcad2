// The start: builds the main scene's root objects as the Unity player does, then runs frames and reads typed commands.
using System;
using UnityEngine;

public static class Program
{
	// The main scene: canvases, camera, SDK callback root, and the objects holding the game's singletons.
	public static void BuildMainScene(string appCenterUrl)
	{
		Config.APPCENTER_URL = appCenterUrl;
		new GameObject("Main Camera", typeof(Camera), typeof(Blur)).tag = "MainCamera";
		new GameObject("Canvas", typeof(Canvas));
		new GameObject("PopupCanvas", typeof(Canvas)).GetComponent<Canvas>().sortingOrder = 1;
		new GameObject("UI Root", typeof(SDKCallback));
		new GameObject("Engine", typeof(Britero.Engine));
		new GameObject("AudioManager", typeof(AudioSource), typeof(AudioManager));
		var battleRoot = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("BattleScene"));
		battleRoot.name = "BattleScene";
		battleRoot.SetActive(false);
		var battle = new GameObject("BattleManager");
		battle.SetActive(false);
		battle.AddComponent<BattleManager>().m_battleSceneRoot = battleRoot;
		battle.SetActive(true);
		new GameObject("Game", typeof(Game));
	}

	public static void Main(string[] args)
	{
		BuildMainScene(args.Length > 0 ? args[0] : "http://127.0.0.1:5080/app/");
		Player.Settle();
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
			Console.Write(Player.Execute(line));
	}
}
