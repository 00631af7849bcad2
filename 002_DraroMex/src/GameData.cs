/*
 * A lazily created singleton that holds two PlayerData objects, the local player's and an enemy's.
 * CurrentPlayerData points at whichever one callers switch to.
 */
using UnityEngine;

public class GameData
{
    private static GameData s_instance;

    private GameData()
	{
		ResetPlayerData();
	}
	
	public static GameData Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new GameData();
			}
			return s_instance;
		}
	}

    public PlayerData CurrentPlayerData { get; private set; }
    public PlayerData MyPlayerData;
    public PlayerData EnemyPlayerData;
	
	public void UseMyPlayerData()
	{
		CurrentPlayerData = MyPlayerData;
	}
	
	public void UseEnemyPlayerData()
	{
		CurrentPlayerData = EnemyPlayerData;
	}
	
	public bool IsUseMyPlayerData()
	{
		// This is a reference comparison, so it stays true only while CurrentPlayerData is the
		// same object that MyPlayerData holds.
		return CurrentPlayerData == MyPlayerData;
	}

    /// <summary>
    /// Replaces both players with fresh objects and points the current player back at the local
    /// one. References taken before the reset keep pointing at the old objects.
    /// </summary>
    public void ResetPlayerData()
    {
        MyPlayerData = new PlayerData();
        EnemyPlayerData = new PlayerData();

        UseMyPlayerData();
    }
}
