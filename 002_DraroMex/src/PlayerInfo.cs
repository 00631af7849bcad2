/*
 * Holds the player's account fields as read from one server JSON object. Parse overwrites every
 * field by key with an explicit cast. Three timestamps arrive as milliseconds since 1970 and
 * become local DateTime values. The daily PvP count reads as zero once the local date has moved
 * past the last PvP update.
 */
using System;
using UnityEngine;
using LitJson;
using Britero.Core;

public class PlayerInfo {
	#region property
	public string id  { get; private set; }
	public string userCenterId { get; private set; }
	public string nickName { get; private set; }
	public long coins { get; private set; }
	public long cash { get; private set; }
	public int level { get; private set; }
	public long exp { get; private set; }
	public int vip { get; private set; }
	public int momentum { get; private set; }
	public int lineupSlotCount { get; private set; }
	public int wingPositionUnlockCount { get; private set; }
	public int wingPositionActiveCount { get; private set; }
	public string lastLevelDataKey { get; private set; }
	public System.DateTime nextMultiAttackTime { get; private set; }
	public System.DateTime pvpUpdatedAt { get; private set; }
	public int pvpScore { get; private set; }
	public System.DateTime nextPvpScoreGetTime { get; private set; }
	/// <summary>
	/// Unlike most fields, the energy counts, oil and tutorialCheckPoint have public setters, so
	/// other code can change them between parses.
	/// </summary>
	public int pveEnergy { get; set; }
	public int maxPveEnergy { get; private set; }
	public long pveEnergyFullTime { get; private set; }
	public int pvpEnergy { get; set; }
	public int maxPvpEnergy { get; private set; }
	public long pvpEnergyFullTime { get; private set; }
	public int firstPayState { get; private set; }
	public long nextVipLevelCoinsNeeded { get; private set; }
	public long oil { get; set; }
	public int tutorialCheckPoint { get; set; }

	private int pvpDailyCount;
	/// <summary>
	/// Returns 0 when the date from Watch.Instance.Now is later than pvpUpdatedAt's date, so a
	/// count from an earlier day is not reported. The stored value is only replaced by Parse.
	/// </summary>
	public int PvpDailyCount {
		get {
			DateTime now = Watch.Instance.Now;
			if ( now.Date > pvpUpdatedAt.Date ) {
				return 0;
			}
			return pvpDailyCount;
		}
		private set {
			pvpDailyCount = value;
		}
	}
	#endregion
	
	#region method
	public PlayerInfo ( ) {
		id = null;
		// Starting at 1 gives a usable level to code that reads it before the first Parse.
		level = 1; // default value
		oil = 0L;
		tutorialCheckPoint = 0;
	}
	
	public void Parse( JsonData playerInfo ) {
		id = (string)playerInfo["id"];
		userCenterId = (string)playerInfo["userCenterId"];
		nickName = (string)playerInfo["nickName"];
		coins = (long)playerInfo["coins"];
		cash = (long)playerInfo["cash"];
		level = (int)playerInfo["level"];
		exp = (long)playerInfo["exp"];
		vip = (int)playerInfo["vip"];
		momentum = (int)playerInfo["momentum"];
		lineupSlotCount = (int)playerInfo["lineupSlotCount"];
		wingPositionUnlockCount = (int)playerInfo["wingPositionUnlockCount"];
		wingPositionActiveCount = (int)playerInfo["wingPositionActiveCount"];
		lastLevelDataKey = (string)playerInfo["lastLevelDataKey"];
		pvpDailyCount = (int)playerInfo["pvpDailyCount"];
		pvpScore = (int)playerInfo["pvpScore"];

		pveEnergy = (int)playerInfo["pveEnergy"];
		maxPveEnergy = (int)playerInfo["maxPveEnergy"];
		pveEnergyFullTime = (long)playerInfo["pveEnergyFullTime"];

		pvpEnergy = (int)playerInfo["pvpEnergy"];
		maxPvpEnergy = (int)playerInfo["maxPvpEnergy"];
		pvpEnergyFullTime = (long)playerInfo["pvpEnergyFullTime"];

		firstPayState = (int)playerInfo["firstPayState"];
		nextVipLevelCoinsNeeded = (long)playerInfo["nextVipLevelCoinsNeeded"];

		// Each timestamp is the Unix epoch converted to local time plus the server's millisecond
		// count, so 86400000 ms lands one day after that local epoch.
		nextMultiAttackTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		nextMultiAttackTime = nextMultiAttackTime.AddMilliseconds((long)playerInfo["nextMultiAttackTime"]);

		pvpUpdatedAt = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		pvpUpdatedAt = pvpUpdatedAt.AddMilliseconds((long)playerInfo["pvpUpdatedAt"]);

		nextPvpScoreGetTime = TimeZone.CurrentTimeZone.ToLocalTime( new DateTime(1970, 1, 1) );
		nextPvpScoreGetTime = nextPvpScoreGetTime.AddMilliseconds ( (long)playerInfo["nextPvpScoreGetTime"] );

		// The tutorial checkpoint is read from the "clientFlag" key.
		tutorialCheckPoint = (int)playerInfo["clientFlag"];
	}
	#endregion
}
