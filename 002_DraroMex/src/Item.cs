/*
 * Models an inventory item: server counts and purchase history, plus its static type row. Each buy
 * limit in the static row is a comma-separated string with one value per VIP level, split into
 * arrays indexed by VIP level. A 0 entry means buying is not allowed at that level, and a last
 * entry of -1 marks the limit as absent. The type id constants are matched against ItemKey, for
 * example by IsKeyOrBox.
 */
using UnityEngine;
using LitJson;

public class Item
{
	public const string kRefitMetalId = "210012";
	public const int kRefitMetalNeedNum = 5;
	
	public const string kSuperFuseSparId = "210013";
	public const string kCommonFuseSparId = "210014";
	
	public const string kPveEnergyItem = "210015"; // 大
	public const string kPveEnergyItemSmall = "210016"; // 小
	public const string kPvpEnergyItem = "210017"; // 大
	public const string kPvpEnergyItemSmall = "210018"; // 小

	public const string kGoldBox = "210019";
	public const string kSilverBox = "210020";
	public const string kBronzeBox = "210021";
	public const string kIronBox = "210022";
	
	public const string kGoldKey = "210023";
	public const string kSilverKey = "210024";
	public const string kBronzeKey = "210025";
	public const string kIronKey = "210026";
	
	public const string kRenameItem = "210027";
	public const string kPvpBadge = "210028"; // honour
	
	public const string kTiMetalId = "210029";
	public const string kMgMetalId = "210030";
	public const string kAlMetalId = "210031";
	
	public const string kGoldId = "880001";
	public const string kGoldVIPId = "850001";

	public Item()
	{
		this.Id = null;
		this.ItemKey = null;
		this.IsNeedRemove = false;
	}

	public string Id {get; set;}
	public string ItemKey {get; set;}
	public int Count {get; set;}
	
	public int TotalBuy {get; set;}
	public int DailyBuy {get; set;}
	public long NextDailyBuyResetTime {get; set;}
	
	public JsonData StaticData {get; set;}
	public string[] DailyBuyList {get; set;}
	public string[] TotalBuyList {get; set;}

	public bool IsNeedRemove;

	/// <summary>
	/// Builds an unowned placeholder with zero counts that still loads the static row and its split
	/// buy-limit lists, so limit queries work on it.
	/// </summary>
	public static Item MakeDummyItem(string itemTypeId)
	{
		Item dummyItem = new Item();
		dummyItem.Id = string.Empty;
		dummyItem.ItemKey = itemTypeId;
		dummyItem.Count = 0;
		dummyItem.TotalBuy = 0;
		dummyItem.DailyBuy = 0;
		dummyItem.NextDailyBuyResetTime = 0;
		dummyItem.StaticData = DataMgr.Instance.ItemType[itemTypeId];
		// Splitting on commas turns a string such as "0,0,3,5" into four strings, where index 2
		// holds the limit for VIP level 2.
		dummyItem.DailyBuyList = ((string)dummyItem.StaticData["vip_buy_num_daily_limit"]).Split(new char[]{ ',' });
		dummyItem.TotalBuyList = ((string)dummyItem.StaticData["vip_buy_num_total_limit"]).Split(new char[]{ ',' });
		
		return dummyItem;
	}
	
	public void Parse(JsonData data)
	{
		Id = (string)data["id"];
		ItemKey = (string)data["itemKey"];
		Count = (int)data["count"];
		
		TotalBuy = (int)data["totalBuy"];
		DailyBuy = (int)data["dailyBuy"];
		NextDailyBuyResetTime = (long)data["nextDailyBuyResetTime"];

		StaticData = DataMgr.Instance.ItemType[ItemKey];
		DailyBuyList = ((string)StaticData["vip_buy_num_daily_limit"]).Split(new char[]{ ',' });
		TotalBuyList = ((string)StaticData["vip_buy_num_total_limit"]).Split(new char[]{ ',' });
		if (StaticData == null)
		{
            GameUtils.LogError("Error! Can not get item type data for id:" + ItemKey);
		}
	}
	
	/// <summary>
	/// The ItemKey strings are compared as numbers in ascending order. long.Parse throws
	/// FormatException on a non-numeric key.
	/// </summary>
	public static int SortFunc(Item a, Item b)
	{
		long aa = long.Parse(a.ItemKey);
		long bb = long.Parse(b.ItemKey);
		if (aa > bb)
		{
			return 1;
		}
		else if (aa < bb)
		{
			return -1;
		}
		
		return 0;
	}

	public string GetName()
	{
		string key = "name_" + (string)StaticData["id"];
		return TextData.Instance[key];
	}

	public string GetDescription()
	{
		string key = "desc_" + (string)StaticData["id"];
		return TextData.Instance[key];
	}
	
	public string GetUsage()
	{
		string key = "usage_" + (string)StaticData["id"];
		return TextData.Instance[key];
	}

	/// <summary>
	/// Only the last entry, the highest VIP level, decides whether any limit exists; the value -1
	/// there means unlimited.
	/// </summary>
	public bool HaveDailyBuyLimit()
	{
		return int.Parse(DailyBuyList[DailyBuyList.Length - 1]) != -1;
	}

	public bool HaveTotalBuyLimit()
	{
		return int.Parse(TotalBuyList[TotalBuyList.Length - 1]) != -1;
	}

	/// <summary>
	/// Returns the first VIP level whose allowance is nonzero. For "0,0,3,5" that is 2. If every
	/// entry is 0, it returns -1.
	/// </summary>
	public int GetDailyBuyVipMinLevel()
	{
		for (int i = 0; i < DailyBuyList.Length; ++i)
		{
			if (int.Parse(DailyBuyList[i]) != 0)
			{
				return i;
			}
		}
		
		return -1;
	}

	public int GetTotalBuyVipMinLevel()
	{
		for (int i = 0; i < TotalBuyList.Length; ++i)
		{
			if (int.Parse(TotalBuyList[i]) != 0)
			{
				return i;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// vip indexes the array directly, so a level beyond the list throws IndexOutOfRangeException.
	/// </summary>
	public int GetDailyLimitValueByVip(int vip)
	{
		return int.Parse(DailyBuyList[vip]);
	}

	public int GetTotalLimitValueByVip(int vip)
	{
		return int.Parse(TotalBuyList[vip]);
	}
	
	/// <summary>
	/// Returns true for exactly the four key ids and four box ids declared above.
	/// </summary>
	public static bool IsKeyOrBox(string typeId)
	{
		switch (typeId)
		{
		case Item.kGoldKey:
		case Item.kSilverKey:
		case Item.kBronzeKey:
		case Item.kIronKey:
		case Item.kGoldBox:
		case Item.kSilverBox:
		case Item.kBronzeBox:
		case Item.kIronBox:
			return true;
		default:
			return false;
		}
	}
}
