/*
 * Declares activity kinds, a selection callback, a page interface with create, enter, exit, show
 * and hide steps, and a record pairing a scene class name with an option string.
 */
using UnityEngine;
using LitJson;
using DraroMex;

public enum GameActivityType
{
	GetSupplies,
	EverdaySign,
	LevelUpAward,
	NewServerAward,
	DailyMission
}

public delegate void OnSelectActivity( GameActivity activity );

public interface IGameActivityPage
{
	void Create( GameObject rootObj, Britero.Scene scene );
	
	void Enter();
	
	void Exit();	
	
	void Show();
	
	void Hide();
}

namespace Britero
{
	struct SceneHistroy
	{
		public string sceneClassName;
		public string option;
	}
}
