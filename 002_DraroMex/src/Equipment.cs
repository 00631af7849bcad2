/*
 * Represents one equipment item. Parse copies a player record into the fields, looks up the item's
 * static row in DataMgr.Instance.EquipmentType by EquipmentKey, and then derives BufValue from
 * that row, the level and the three percentage bonuses. MakeDummyEquipment builds the same for an
 * equipment type at level 1 with no bonuses. The static Sort functions are two-argument
 * comparisons that return -1 for the item that should come first, so higher scores sort earlier.
 */
using UnityEngine;
using LitJson;

public class Equipment
{
	/// <summary>
	/// Defaults are empty ids, level 1 and zero bonuses; StaticData and BufValue stay unset until
	/// Parse or MakeDummyEquipment runs.
	/// </summary>
	public Equipment()
	{
		Id = string.Empty;
		EquipmentKey = string.Empty;
		LineupSlotId = string.Empty;
		Level = 1;
		AlIncreasePercent = 0;
		MgIncreasePercent = 0;
		TiIncreasePercent = 0;
	}
	
	public string Id{ get; set; }
	public string EquipmentKey{ get; set; }
	public string LineupSlotId{ get; set; }
	public int Level{ get; set; }
	public int AlIncreasePercent{ get; set; }
	public int MgIncreasePercent{ get; set; }
	public int TiIncreasePercent{ get; set; }
	public JsonData StaticData{ get; set; }
	/// <summary>
	/// Only Parse and MakeDummyEquipment set this, so changing Level or a percent afterwards does
	/// not update it.
	/// </summary>
	public int BufValue { get; private set; }							// 根据Level、Al、Mg、Ti得到buf增益


	/// <summary>
	/// With level 1 and zero bonuses, BufValue comes out as the plain base value of the type's
	/// stat.
	/// </summary>
	public static Equipment MakeDummyEquipment(string equipmentTypeId)				// 获取库存中未分配的装备数据
	{
		var equipment = new Equipment();
		equipment.Id = string.Empty;
		equipment.EquipmentKey = equipmentTypeId;
		equipment.StaticData = DataMgr.Instance.EquipmentType[equipmentTypeId];
		equipment.BufValue = GetEquipmentBufDataInLevel(equipment, equipment.Level);
		return equipment;
	}

	public void Parse(JsonData data)
	{
		// Each key read here must be present with the matching JSON type. StaticData is looked up
		// before BufValue because the buff calculation reads it.
		this.Id = (string)data["id"];
		this.EquipmentKey = (string)data["equipmentKey"];
		this.LineupSlotId = (string)data["lineupSlotId"];
		this.Level = (int)data["level"];
		this.AlIncreasePercent = (int)data["alIncreasePercent"];
		this.MgIncreasePercent = (int)data["mgIncreasePercent"];
		this.TiIncreasePercent = (int)data["tiIncreasePercent"];
		this.StaticData = DataMgr.Instance.EquipmentType[this.EquipmentKey];
		this.BufValue = GetEquipmentBufDataInLevel(this, this.Level);
	}
	
	public string GetName()
	{
		string nameIndex = "name_" + (string)(StaticData["id"]);
		return TextData.Instance[nameIndex];
	}
	
	public string GetDescription()
	{
		string descIndex = "desc_" + (string)(StaticData["id"]);
		return TextData.Instance[descIndex];
	}

	public void GetAttrByType(int type, out int growthValue, out int baseValue)
	{
		// Type codes other than CANNON, COAT and ARMOUR give zero for both outputs.
		switch((EquipmentType)type)
		{
		case EquipmentType.CANNON:
			growthValue = (int)StaticData["growth_attack"];
			baseValue = (int)StaticData["base_attack"];
			break;
		case EquipmentType.COAT:
			growthValue = (int)StaticData["growth_defence"];
			baseValue = (int)StaticData["base_defence"];
			break;
		case EquipmentType.ARMOUR:
			growthValue = (int)StaticData["growth_hp"];
			baseValue = (int)StaticData["base_hp"];
			break;
		default:
			growthValue = 0;
			baseValue = 0;
			break;
		}
	}

	public static int GetEquipmentBufBaseValueInLevel(Equipment equipment, int level)
	{
		int growth;
		int baseValue;
		equipment.GetAttrByType((int)(equipment.StaticData["type"]), out growth, out baseValue);
		// Integer arithmetic multiplies before dividing. For example, base 100, growth 25 and
		// level 5 give 100 + 100/10 = 110, and level 1 gives the base.
		int value = baseValue + (level - 1) * growth / 10;
		return value;
	}

	public static int GetEquipmentBufDataInLevel(Equipment equipment, int level)
	{
		int value = GetEquipmentBufBaseValueInLevel(equipment, level);
		// Each bonus is applied in turn and truncated. For example, 110 with Al 10, Mg 0 and Ti 5
		// gives 121, then 121, then 12705/100 = 127.
		int a = value * (100 + equipment.AlIncreasePercent) / 100;
		a = a * (100 + equipment.MgIncreasePercent) / 100;
		a = a * (100 + equipment.TiIncreasePercent) / 100;
		return a;
	}

	public static int SortByDefaultDownFunc(Equipment a, Equipment b)
	{
		// Swapping the arguments reverses the order that SortByDefaultUpFunc gives.
		return SortByDefaultUpFunc(b, a);
	}

	public static int SortByDefaultUpFunc(Equipment a, Equipment b)
	{
		// Equipped items get 10000, quality counts 1000 per step and level adds on top, so quality
		// outranks level only while levels differ by less than 1000. The higher score returns -1
		// and comes first.
		int scoreA = (a.LineupSlotId == string.Empty ? 0 : 10000);
		int scoreB = (b.LineupSlotId == string.Empty ? 0 : 10000);
		scoreA += ((int)(a.StaticData["quality"]) * 1000 + a.Level); 
		scoreB += ((int)(b.StaticData["quality"]) * 1000 + b.Level); 
		if(scoreA < scoreB)
		{
			return 1;
		}
		else if(scoreA > scoreB)
		{
			return -1;
		}
		else
		{		// 资源ID大的排在前面
			return -1 * ((string)(a.StaticData["id"])).CompareTo((string)(b.StaticData["id"]));
		}
	}

	public static int SortByRatingFunc(Equipment a, Equipment b)
	{
		// Quality decides first, then level; being equipped adds 1 only to break a tie between
		// equal quality and level.
		int scoreA = (int)(a.StaticData["quality"]) * 10000 + a.Level * 10; 
		int scoreB = (int)(b.StaticData["quality"]) * 10000 + b.Level * 10; 
		scoreA += (a.LineupSlotId == string.Empty ? 0 : 1); 
		scoreB += (b.LineupSlotId == string.Empty ? 0 : 1); 
		if(scoreA < scoreB)
		{
			return 1;
		}
		else if(scoreA > scoreB)
		{
			return -1;
		}
		else
		{		// 资源ID大的排在前面
			return -1 * ((string)(a.StaticData["id"])).CompareTo((string)(b.StaticData["id"]));
		}
	}

	public static int SortByLevelFunc(Equipment a, Equipment b)
	{
		// Same layout with level weighted 10000 and quality 10, so level decides first and quality
		// breaks ties.
		int scoreA = (int)(a.StaticData["quality"]) * 10 + a.Level * 10000; 
		int scoreB = (int)(b.StaticData["quality"]) * 10 + b.Level * 10000; 
		scoreA += (a.LineupSlotId == string.Empty ? 0 : 1); 
		scoreB += (b.LineupSlotId == string.Empty ? 0 : 1); 
		if(scoreA < scoreB)
		{
			return 1;
		}
		else if(scoreA > scoreB)
		{
			return -1;
		}
		else
		{		// 资源ID大的排在前面
			return -1 * ((string)(a.StaticData["id"])).CompareTo((string)(b.StaticData["id"]));
		}
	}

	public static int SortByQualityLevelFunc(Equipment a, Equipment b)
	{
		// Quality decides first, then level, and whether the item is equipped is ignored.
		int scoreA = (int)(a.StaticData["quality"]) * 10000 + a.Level * 10; 
		int scoreB = (int)(b.StaticData["quality"]) * 10000 + b.Level * 10; 
		if(scoreA < scoreB)
		{
			return 1;
		}
		else if(scoreA > scoreB)
		{
			return -1;
		}
		else
		{		// 资源ID大的排在前面
			return -1 * ((string)(a.StaticData["id"])).CompareTo((string)(b.StaticData["id"]));
		}
	}
}
