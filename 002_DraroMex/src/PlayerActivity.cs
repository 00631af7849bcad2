/*
 * Holds the player's activity state: new-server login rewards, level-up rewards, daily sign-in
 * rewards, counters and a daily-times JSON object. PlayerActivity.Parse accepts a partial update
 * and replaces each bonus table or counter only when its key is present. It then recomputes
 * derived client state: the lowest unclaimed level-up tier and the hasGet and canGet flags of the
 * sign-in tiers. Each of the three bonus classes parses one JSON row, and the two reward-list
 * classes pair comma-separated id and count strings by position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ActUserRegisterBonusData
{
	public string[] bonusIds;
	public int[] bonusNums;
	
	public int needDay { get; set; }

	public int bonusCount { get; set; }

	public void Parse(JsonData data)
	{
		needDay = (int)data["needDay"];
		string bonusIdList = (string)data["bonusIdList"];
		string[] ids = bonusIdList.Split(',');
		string numList = (string)data["numList"];
		string[] nums = numList.Split(',');
		// The count comes from the id list and nums is indexed in step with it, so numList must
		// have at least as many entries or int.Parse or the index throws. Example: "a,b" with
		// "3,5" gives a×3 and b×5.
		bonusCount = ids.Length;
		bonusIds = new string[bonusCount];
		bonusNums = new int[bonusCount];
		for (int i = 0; i < bonusCount; i++)
		{
			bonusIds[i] = ids[i];
			bonusNums[i] = int.Parse(nums[i]);
		}
	}
}

public class ActLevelUpBonusData
{
	public string[] bonusIds;
	public int[] bonusNums;
    /// <summary>
    /// Client-side flag. PlayerActivity.Parse sets it only on the lowest tier above
    /// levelUpAwardStatus and clears it on every other tier.
    /// </summary>
    public Boolean IsFirstCanGet = false;
	
	public int needLevel { get; set; }

	public int bonusCount { get; set; }

	public void Parse(JsonData data)
	{
		needLevel = (int)data["needLevel"];
		string bonusIdList = (string)data["bonusIdList"];
		string[] ids = bonusIdList.Split(',');
		string numList = (string)data["numList"];
		string[] nums = numList.Split(',');
		// Uses the same positional pairing as ActUserRegisterBonusData: the count for each id is
		// taken from the same position in numList.
		bonusCount = ids.Length;
		bonusIds = new string[bonusCount];
		bonusNums = new int[bonusCount];
		for (int i = 0; i < bonusCount; i++)
		{
			bonusIds[i] = ids[i];
			bonusNums[i] = int.Parse(nums[i]);
		}
	}
}

public class ActSignInBonusData
{
	public bool hasGet = false;	// 客户端数据，不与服务器交换
	public bool canGet = false;	// 客户端数据，不与服务器交换
	public ActSignInBonusData()
	{
	}

	public int needDay { get; set; }
	public string bonusId { get; set; }
	public int bonusNum { get; set; }
	public int bonusVipLevel { get; set; }

	public void Parse(JsonData data)
	{
		needDay = (int)data["needDay"];
		bonusId = (string)data["bonusId"];
		bonusNum = (int)data["bonusNum"];
		bonusVipLevel = (int)data["bonusVipLevel"];
	}
}

public class PlayerActivity
{
	public List<ActUserRegisterBonusData> userRegisterBonusDataList = new List<ActUserRegisterBonusData>();
	public List<ActLevelUpBonusData> levelUpBonusDataList = new List<ActLevelUpBonusData>();
	public List<ActSignInBonusData> signInBonusDataList = new List<ActSignInBonusData>();

	public int signCount { get; private set; }
	public int loginCount { get; private set; }
	/// <summary>
	/// A raw JSON object keyed by string codes. Key "1" is read as the supply value and key "2" as
	/// the sign-in flag.
	/// </summary>
	public JsonData playerDailyTimes { get; private set; }
	public int userRegisterAwardStatus { get; private set; }
	public int levelUpAwardStatus { get; private set; }

    public long nextPveEnergyGetTime { get; private set; }
    
	/// <summary>
	/// Points to the tier with the lowest needLevel above levelUpAwardStatus, or is null when there
	/// is none. Recomputed by Parse.
	/// </summary>
	private ActLevelUpBonusData m_firstLevelUpBonusCanGet = null;

	public PlayerActivity()
	{
	}

	public int GetSupplyValue()
	{
		// A missing object or a missing key counts as 0.
		if (playerDailyTimes == null || ((IDictionary)playerDailyTimes).Contains("1") == false)
			return 0;

		return (int)playerDailyTimes["1"];
	}

	public bool HasSignIn()
	{
		if (playerDailyTimes == null || ((IDictionary)playerDailyTimes).Contains("2") == false)
			return false;
		int signIn = (int)playerDailyTimes["2"];
		// Only the value 1 counts as signed in today. Missing data counts as not signed in.
		return signIn == 1;
	}

	public bool CanGetNewServerAward()
	{
		// True while loginCount is ahead of the claimed status and the status is still below the
		// number of tiers. Example: loginCount 3, status 2, 7 tiers gives true; status 7 gives
		// false.
		if (loginCount > userRegisterAwardStatus&&userRegisterAwardStatus<userRegisterBonusDataList.Count )
		{
			return true;
		}
		return false;
	}

	public bool IsAllNewServerAwardFinish() 
	{
		// Reads the last tier in list order, so the list must be non-empty.
		return userRegisterAwardStatus >= userRegisterBonusDataList[userRegisterBonusDataList.Count - 1].needDay;
	}

	public bool CanGetLevelUpAward(int playerLevel)
	{
		if (m_firstLevelUpBonusCanGet == null)
		{
			return false;
		}
		// Claimable once the player reaches the next unclaimed tier's level. It is false when
		// every tier is at or below levelUpAwardStatus.
		return playerLevel >= m_firstLevelUpBonusCanGet.needLevel;
	}

	public void Parse(JsonData activity)
	{
		// These flags record which derived state to recompute after all keys are applied, so the
		// recompute sees the final values from this payload combined with values kept from earlier
		// calls.
		bool needRefreshForSingIn = false;
		bool needRefreshForLevelUp = false;

		if (((IDictionary)activity).Contains("signCount"))
		{
			signCount = (int)activity["signCount"];
			needRefreshForSingIn = true;
		}
		if (((IDictionary)activity).Contains("loginCount"))
		{
			loginCount = (int)activity["loginCount"];
		}
		if (((IDictionary)activity).Contains("playerDailyTimes"))
		{
			playerDailyTimes = activity["playerDailyTimes"];
			needRefreshForSingIn = true;
		}
		// Each bonus table is cleared and rebuilt only when its key is present; otherwise the
		// earlier table stays.
		if  (((IDictionary)activity).Contains("actUserRegisterBonusData"))
		{
            userRegisterBonusDataList.Clear();
			JsonData jsonUserRegisterBonusDataList = activity["actUserRegisterBonusData"];
			for (int i = 0; i < jsonUserRegisterBonusDataList.Count; i++)
			{
				JsonData jsonUserRegisterBonusData = jsonUserRegisterBonusDataList[i];
				ActUserRegisterBonusData userRegisterBonusData = new ActUserRegisterBonusData();
				userRegisterBonusData.Parse(jsonUserRegisterBonusData);
				userRegisterBonusDataList.Add(userRegisterBonusData);
			}
		}
		if (((IDictionary)activity).Contains("actLevelUpBonusData"))
		{
            levelUpBonusDataList.Clear();
			JsonData jsonLevelUpBonusDataList = activity["actLevelUpBonusData"];
			for (int i = 0; i < jsonLevelUpBonusDataList.Count; i++)
			{
				JsonData jsonLevelUpBonusData = jsonLevelUpBonusDataList[i];
				ActLevelUpBonusData levelUpBonusData = new ActLevelUpBonusData();
				levelUpBonusData.Parse(jsonLevelUpBonusData);
				levelUpBonusDataList.Add(levelUpBonusData);
			}
			needRefreshForLevelUp = true;
		}
		if (((IDictionary)activity).Contains("actSignInBonusData"))
		{
            signInBonusDataList.Clear();
			JsonData jsonSignInBonusDataList = activity["actSignInBonusData"];
			for (int i = 0; i < jsonSignInBonusDataList.Count; i++)
			{
				JsonData jsonSignInBonusData = jsonSignInBonusDataList[i];
				ActSignInBonusData signInBonusData = new ActSignInBonusData();
				signInBonusData.Parse(jsonSignInBonusData);
				signInBonusDataList.Add(signInBonusData);
			}
			needRefreshForSingIn = true;
		}
		// Triggers no refresh, because this status is only read on demand by CanGetNewServerAward
		// and IsAllNewServerAwardFinish.
		if (((IDictionary)activity).Contains("userRegisterAwardStatus"))
		{
			userRegisterAwardStatus = (int)activity["userRegisterAwardStatus"];
		}
		if (((IDictionary)activity).Contains("levelUpAwardStatus"))
		{
			levelUpAwardStatus = (int)activity["levelUpAwardStatus"];
			needRefreshForLevelUp = true;
		}
        if (((IDictionary)activity).Contains("nextPveEnergyGetTime"))
        {
            nextPveEnergyGetTime = (long)activity["nextPveEnergyGetTime"];
        }

		if (needRefreshForLevelUp)
		{
			m_firstLevelUpBonusCanGet = null;
			// Sentinel above any expected needLevel, so the first qualifying tier is taken.
			// Example: status 10 with tiers at 5, 15 and 20 selects the tier at 15.
			int lastNeedLevel = 999999;
            for (int i = 0, icount = levelUpBonusDataList.Count; i < icount; i++)
			{
                ActLevelUpBonusData levelData = levelUpBonusDataList[i];
				levelData.IsFirstCanGet = false;
				// The comparison with the status is strict, so a tier whose needLevel equals
				// levelUpAwardStatus counts as already claimed.
				if (levelData.needLevel > levelUpAwardStatus && levelData.needLevel < lastNeedLevel)
				{
					m_firstLevelUpBonusCanGet = levelData;
					lastNeedLevel = levelData.needLevel;
				}
			}
			if (m_firstLevelUpBonusCanGet != null)
			{
                // Flags on other tiers were cleared in the loop above.
                m_firstLevelUpBonusCanGet.IsFirstCanGet = true;
			}
		}

		if (needRefreshForSingIn)
		{
            for (int i = 0, icount = signInBonusDataList.Count; i < icount; i++)
			{
                ActSignInBonusData signInData = signInBonusDataList[i];
				// A tier counts as collected once signCount has reached its day. Example:
				// signCount 3 marks days 1 to 3 as hasGet.
				signInData.hasGet = (signCount >= signInData.needDay);
				// Only day signCount + 1 can be claimed, and only while today's sign-in flag is
				// unset. Example: signCount 3 and not signed in today makes day 4 canGet.
				signInData.canGet = (!HasSignIn() && signInData.needDay == signCount + 1);
			}
		}
	}
}
