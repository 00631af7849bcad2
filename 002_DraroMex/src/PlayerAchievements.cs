/*
 * Parses a comma-separated string of integers into LevelList, replacing its previous contents. An
 * empty string leaves the list empty.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class PlayerAchievements
{
	public PlayerAchievements()
	{
		LevelList = new List<int>();
	}

	public List<int> LevelList { get; private set; }

	public void Parse(string levelList)
	{
		LevelList.Clear();
		if (levelList.Length == 0)
		{
			return;
		}
		string[] listString = levelList.Split(',');
        for (int i = 0; i < listString.Length; i++)
		{
			LevelList.Add(int.Parse(listString[i]));
		}
	}
}
