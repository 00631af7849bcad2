/*
 * Holds the player's blood war state as sent by the server. PlayerBloodWarState.Parse overwrites
 * every scalar field, turns the reset time from epoch milliseconds into local time, and rebuilds
 * the two attribute lists and the enemy list in place. EnemyBloodWar.Parse builds each enemy
 * entry. Every key in both Parse methods is read without a presence check, unlike the partial
 * parsers that test keys first.
 */
using System.Collections.Generic;
using LitJson;
using System;
using Britero.Core;

public class EnemyBloodWar
{
	public EnemyBloodWar()
	{
		Id = String.Empty;
		EnemyCount = 0;
		PlayerCount = 0;
		Key = String.Empty;
	}

	public string Id { get; set; }
	public int EnemyCount { get; set; }
	public int PlayerCount { get; set; }
	public string Key { get; set; }
	
	/// <summary>
	/// All four keys are read without presence checks.
	/// </summary>
	public void Parse(JsonData data)
	{
		Id = (string)data["id"];
		EnemyCount = (int)data["enemyCount"];
		PlayerCount = (int)data["playerCount"];
		Key = (string)data["key"];
	}
}

public class PlayerBloodWarState
{
	public PlayerBloodWarState()
	{
		Id = String.Empty;
		Type = 0;
		TypeLast = 0;
		ScoreMaxToday = 0;
		ScoreMaxLastDay = 0;
		ScoreCurrent = 0;
		ScoreUsed = 0;
		ScoreRewardGroup = 0;
		ScoreMaxRewardGroup = 0;
		BattleLevelMax = 0;
		BattleLevelCurrent = 0;
		RankingCurrent = 0;
		BloodWarStartFlag = 0;
		FirstUpgradeFlag = 0;
		UpgradeFlag = 0;
		RewardFlag = 0;
		BattleTimes = 0;
		// Starts at the current clock value until Parse replaces it with the server's reset time.
		NextBattleTimesResetTime = Watch.Instance.Now;
		AttributeUpgradePercentList = new List<Int32>();
		AttributeChooseList = new List<Int32>();
		EnemyIdList = new List<EnemyBloodWar>();
		LevelSkip = 0;
	}

	public string Id { get; set; }
	public int Type { get; set; }
	public int TypeLast { get; set; }
	public int ScoreMaxToday { get; set; }
	public int ScoreMaxLastDay { get; set; }
	public int ScoreCurrent { get; set; }
	public int ScoreUsed { get; set; }
	public int ScoreRewardGroup { get; set; }
	public int ScoreMaxRewardGroup { get; set; }
	public int BattleLevelMax { get; set; }
	public int BattleLevelCurrent { get; set; }
	public int RankingCurrent { get; set; }
	public int BloodWarStartFlag { get; set; }
	public int FirstUpgradeFlag { get; set; }
	public int UpgradeFlag { get; set; }
	public int RewardFlag { get; set; }
	public int BattleTimes { get; set; }
	public DateTime NextBattleTimesResetTime { get; set; }	
	public List<int> AttributeUpgradePercentList { get; set; }
	public List<int> AttributeChooseList { get; set; }
	public List<EnemyBloodWar> EnemyIdList { get; set; }
	public int LevelSkip { get; set; }

	public void Parse(JsonData data)
	{
		Id = (string)data["id"];
		Type = (int)data["type"];
		TypeLast = (int)data["typeLast"];
		ScoreMaxToday = (int)data["scoreMaxToday"];
		ScoreMaxLastDay = (int)data["scoreMaxLastDay"];
		ScoreCurrent = (int)data["scoreCurrent"];
		ScoreUsed = (int)data["scoreUsed"];
		ScoreRewardGroup = (int)data["scoreRewardGroup"];
		ScoreMaxRewardGroup = (int)data["scoreMaxRewardGroup"];
		BattleLevelMax = (int)data["battleLevelMax"];
		BattleLevelCurrent = (int)data["battleLevelCurrent"];
		RankingCurrent = (int)data["rankingCurrent"];
		BloodWarStartFlag = (int)data["bloodWarStartFlag"];
		FirstUpgradeFlag = (int)data["firstUpgradeFlag"];
		UpgradeFlag = (int)data["upgradeFlag"];
		RewardFlag = (int)data["rewardFlag"];
		BattleTimes = (int)data["battleTimes"];
		LevelSkip = (int)data["levelSkip"];
		// The Unix epoch is taken as UTC, converted to local time, and then the server's
		// millisecond offset is added. Example: 86,400,000 ms gives one day after the epoch, shown
		// in local time.
		NextBattleTimesResetTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		NextBattleTimesResetTime = NextBattleTimesResetTime.AddMilliseconds((Int64)data["nextBattleTimesResetTime"]);

        // The lists are cleared and refilled rather than replaced, so any reference to them held
        // elsewhere sees the new contents.
        AttributeUpgradePercentList.Clear();
		JsonData jsonAttributeUpgradePercentList = data["attributeUpgradePercentList"];
		for (int i = 0; i < jsonAttributeUpgradePercentList.Count; i++)
		{
			AttributeUpgradePercentList.Add((int)jsonAttributeUpgradePercentList[i]);
		}

		AttributeChooseList.Clear();
		JsonData jsonAttributeChooseList = data["attributeChooseList"];
		for (int i = 0; i < jsonAttributeChooseList.Count; i++)
		{
			AttributeChooseList.Add((int)jsonAttributeChooseList[i]);
		}

        EnemyIdList.Clear();
		// Each element is a full EnemyBloodWar record, built fresh on every Parse.
		JsonData jsonEnemyIdList = data["enemyIdList"];
		for (int i = 0; i < jsonEnemyIdList.Count; i++)
		{
			EnemyBloodWar info = new EnemyBloodWar();
			info.Parse(jsonEnemyIdList[i]);
			EnemyIdList.Add(info);
		}
	}
}
