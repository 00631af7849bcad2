/*
 * Holds the player's record for one stage: daily attack count, stars earned and last update time,
 * all parsed from server JSON. Before Parse runs, every field holds an empty or zero default.
 */
using UnityEngine;

public class LevelData
{
	public LevelData()
	{
		this.Id = string.Empty;
		this.LevelKey = string.Empty;
		this.DailyAttackCount = 0;
		this.StarCount = 0;
		this.UpdatedAt = 0;
	}

	public string Id {get; set;}
	public string LevelKey {get; set;}
	public int DailyAttackCount {get; set;}
	public int StarCount {get; set;}
	public long UpdatedAt {get; set;}
	
	public void Parse(LitJson.JsonData data)
	{
		this.Id = (string)data["id"];
		this.LevelKey = (string)data["levelKey"];
		this.DailyAttackCount = (int)data["dailyAttackCount"];
		this.StarCount = (int)data["starCount"];
		this.UpdatedAt = (long)data["updatedAt"];
	}
}
