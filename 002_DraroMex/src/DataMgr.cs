/*
 * Holds the static game tables as LitJson JsonData on one instance that is created on first use
 * and filled by LoadAll. LoadAll reads each table through LoadDataTable, either as the raw row
 * array or re-keyed by a column. It then adds derived fields whose names start with an underscore
 * and links rows across tables, so a table that others point into must be loaded before them. Some
 * tables are regrouped into objects keyed by chapter, type or level, and LevelDropMap is built
 * from the level drop lists. The getters below read these tables and assume LoadAll has already
 * run.
 */
using Britero.Core;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class DataMgr {
	public JsonData TypeData { get; set; }						// type_data

	
	public JsonData PlayerNames { get; set; }					// player_names
	public JsonData PlayerLevelExps { get; set; }
	public JsonData PlayerLevelFighters { get; set; }			// player_level_fighters
	
	public JsonData FighterRatingData { get; set; }				// fighter_rating_data
	public JsonData FighterLevelExpMulData { get; set; }		// fighter_level_exp_mul
	
	public JsonData FighterType { get; set; }					// fighter_type
	public JsonData FighterMaterialType { get; set; }			// fighter_material_type
	public JsonData ItemType { get; set; }				// item_type
	public JsonData MissileType { get; set; }					// missile_type
	public JsonData MissileLevelExpData { get; set; }			// missile_level_exp
	public JsonData EquipmentType { get; set; }					// equipment_type
	public JsonData EquipmentRatingData { get; set; }			// equipment_rating_data
	public JsonData EquipmentEnhanceMoneyMulData { get; set; }	// equipment_enhance_money_mul
	public JsonData WingPositionData { get; set; }				// wing_position_data
	
	public JsonData ResearchType { get; set; }					// research_center_type
	public JsonData ResearchLevelExpData { get; set; }			// research_center_level_exp
	
	public JsonData PartnershipData { get; set; }				// partnership_data
	public JsonData FighterAbilityType { get; set; }			// fighter_ability_type
	
	public JsonData GameServerConfig { get; set; }				// game_server_config
	public JsonData GameBattleConfig { get; set; }				// game_battle_config
	public JsonData StoreFighterData { get; set; }				// store_fighter_data
	public JsonData VipData { get; set; }						// vip_data
	public JsonData RechargeData { get; set; }					// recharge_data
	public JsonData FirstRechargePrizeData { get; set; }		// first_recharge_prize_data
	
	public JsonData ChapterData { get; set; }					// chapter_data
	public JsonData LevelDataById { get; set; }					// level_data indexed by id
	public JsonData LevelData { get; set; }						// level_data indexed by id_chapter
	public JsonData NpcData { get; set; }						// npc_data
	
	public JsonData FragmentType { get; set; }					// fragment_type
	public JsonData AchievementType { get; set; }				// achievement_type
	
	public JsonData TutorialData { get; set; }					// tutorial_data
	public JsonData LevelUnlockData { get; set; }				// level_unlock_data
	public JsonData LevelUnlockHintData { get; set; }			// level_unlock_data indexed by level. 用于提示玩家解锁系统
	public JsonData VipUnlockData { get; set; }					// vip_unlock_data
	
	public JsonData ClientMapData { get; set; }					// client_map_data
	
	/// <summary>
	/// These three have private setters, so only LoadAll assigns them.
	/// </summary>
	public JsonData FighterProgressData { get; private set; }
	public JsonData DailyTaskType { get; private set; }
	public JsonData DailyTaskAward { get; private set; }

	/// <summary>
	/// Members take consecutive values from 0 in declaration order, so inserting or reordering a
	/// member shifts the number of every member after it.
	/// </summary>
	public enum AbilityEffectType
	{
		HpValueAdd = 0,					// hp加点
		GunAttackValueAdd,				// 主炮攻击力加点
		DefenceValueAdd,				// 拉甲厚度加点
		MissileAttackValueAdd,			// 鱼雷威力加点
		HitRateAdd,						// 命中率加点
		EvadeRateAdd,					// 回避率加点
		CriRateAdd,						// 暴击率加点
		AntiCriRateAdd,					// 反暴率加点
		BlockRateAdd,					// 格挡率加点
		AntiBlockRateAdd,				// 破格率加点
		DamageValueSub,					// 减伤加点
		DamageValueAdd,					// 增伤加点
		GunDamageSub,					// 炮火减伤加点
		MissileDamageSub,				// 鱼雷减伤加点
		AttackChinaDamageAdd,			// 对中国舰队增伤加点
		AttackUSADamageAdd,				// 对美国舰队增伤加点
		AttackRussiaDamageAdd,			// 对俄罗斯舰队增伤加点
		AttackUNDamageAdd,				// 对联合国舰队增伤加点
		ChinaDamageSub,					// 中国攻击减伤加点
		USADamageSub,					// 美国攻击减伤加点
		RussiaDamageSub,				// 俄罗斯攻击减伤加点
		UNDamageSub,					// 联合国攻击减伤加点
		AllDamageSub,					// 所有攻击减伤加点
		EvadeAfterTakenMissileAttack,	// 受到鱼雷攻击后增加回避
		FirstMissileAttackDamageAdd,	// 对首发鱼雷增伤倍率
		FirstSecondDamageSub,			// 对首发鱼雷和二连撞击减伤加点
		CriAttackDamageMultipleAdd,		// 暴击时伤害增加倍率
		EffectTypeCount,				// 特性种类（计数预留位）
		ValueOr,
		ValueAnd,
		OccurOdds,
		TimesInRound,
	}
	/// <summary>
	/// Values run from 0 in declaration order, so adding a member anywhere but the end renumbers
	/// the ones after it.
	/// </summary>
	public enum LevelUnlockType
	{
		Refit = 0,
		BloodWar,
		LootFragment,
		WorldBoss,
		Arena,
		Research,
		Reforge,
		WingPosition,
		LootOil,
		SkipCampaign,
		SkipBloodWar,
		SpeedXFour,
		Tip1,
		DailyTask,
	}
	/// <summary>
	/// Values run from 0 in declaration order, so adding a member anywhere but the end renumbers
	/// the ones after it.
	/// </summary>
	public enum VipUnlockType
	{
		AutoEnhance = 0,
		SkipArena,
		SkipLootOil,
		SkipLootFragment,
		SkipCampaign,
		SkipBloodWar,
		SpeedXFour,
	}

	public const int kAttack = 0;
	public const int kDefence = 1;
	public const int kHp = 2;
	public const int kEnergy = 3;

	/// <summary>
	/// LoadAll fills this map: each drop id from level_data's item_drop column points to the levels
	/// that drop it, each stored as "idChapter,levelId".
	/// </summary>
	public Dictionary<string, List<string>> LevelDropMap;

	private static DataMgr s_instance = null;
	public static DataMgr Instance
	{
		get
		{
			// The instance is built on first access to Instance, but its tables stay null until
			// LoadAll is called on it.
			if( s_instance == null )
			{
				s_instance = new DataMgr();
			}
			return s_instance;
		}
	}

	/// <summary>
	/// Reads the file and keeps only root[jsonFileName]. With useIdKey on an array, it returns an
	/// object that maps each row's keyName value, cast to string, to that row. LitJson keeps
	/// insertion order, so callers can still walk the result by index i, as the loaders below do. A
	/// later row with the same key replaces the earlier one. With useIdKey false, or when the node
	/// is not an array, the node is returned unchanged.
	/// </summary>
	public static JsonData LoadDataTable(string jsonFileName, bool useIdKey, string keyName = "id")
	{
		JsonData org = Utils.LoadJsonFile(jsonFileName);
		org = org["root"][jsonFileName]; // 只有一张表，没有用数组
		if (useIdKey && (org.IsArray))
		{
			JsonData retVal = new JsonData();
			int length = org.Count;
			for (int i = 0; i < length; ++i)
			{
				JsonData nodeElem = org[i];
				string id = (string)(nodeElem[keyName]);
				retVal[id] = nodeElem;
			}
			return retVal;
		}
		return org;
	}
	
	/// <summary>
	/// Maps each row's key value to its 1-based position. For example, rows with ids "a" and "b"
	/// give {"a":1,"b":2}, and a repeated key keeps the later position.
	/// </summary>
	public static JsonData MakeLookupTable(JsonData indexedIdDataTable, string key = "id")
	{
		JsonData lookup = new JsonData();
		for (int i = 0; i < indexedIdDataTable.Count; ++i)
		{
			JsonData dataElem = indexedIdDataTable[i];
			lookup[(string)dataElem[key]] = i + 1;
		}
		return lookup;
	}
	
	/// <summary>
	/// Builds a minimal fighter-type object that holds only a rating of 2 and the given id.
	/// </summary>
	public static JsonData CreateStubFighterTypeForNPC(string fighterKey)
	{
		JsonData stubFigtheType = new JsonData();
		stubFigtheType["rating"] = 2;
		stubFigtheType["id"] = fighterKey;
		return stubFigtheType;
	}
	
	public void LoadAll() {
		// type_data, game_server_config and game_battle_config are single-row tables, and only row
		// 0 of each is kept.
		TypeData = LoadDataTable("type_data", false)[0];

		PlayerNames = LoadDataTable("player_names", false);
		PlayerLevelExps = LoadDataTable("player_level_exp", false);
		PlayerLevelFighters = LoadDataTable("player_level_fighters", false);
		
		FighterRatingData = LoadDataTable("fighter_rating_data", true);
		for(int i = 0; i < FighterRatingData.Count; i++)
		{
			var ratingData = FighterRatingData[i];
			
			// Each array column is converted by GameUtils.GetArrayJsonData into an
			// underscore-prefixed field, and the raw column is then set to null, so readers must
			// use the underscore names.
			ratingData["_meterials_advance_need"] = GameUtils.GetArrayJsonData<int>(ratingData["meterials_advance_need"]);
			ratingData["meterials_advance_need"] = null;

			ratingData["_money_advance_need"] = GameUtils.GetArrayJsonData<int>(ratingData["money_advance_need"]);
			ratingData["money_advance_need"] = null;

			ratingData["_level_advance_need"] = GameUtils.GetArrayJsonData<int>(ratingData["level_advance_need"]);
			ratingData["level_advance_need"] = null;
		}
			
		FighterLevelExpMulData = LoadDataTable("fighter_level_exp_mul", false);
		
		FighterType = LoadDataTable("fighter_type", true);
		FighterMaterialType = LoadDataTable("fighter_material_type", true);
		ItemType = LoadDataTable("item_type", true);
		for(int i = 0; i < ItemType.Count; i++)
		{
			var item = ItemType[i];
			item["_vip_buy_num_daily_limits"] = GameUtils.GetArrayJsonData<int>(item["vip_buy_num_daily_limit"]);
			item["_vip_buy_num_total_limits"] = GameUtils.GetArrayJsonData<int>(item["vip_buy_num_total_limit"]);
			// Stays 0 when no total limit is positive or when the limit list is empty.
			item["_vip_min_can_buy"] = 0;
			// Scans from the lowest VIP level up and stops at the first positive limit, so this
			// keeps the lowest such index.
			for(int j = 0; j < item["_vip_buy_num_total_limits"].Count; j++)
			{
				if ((int)(item["_vip_buy_num_total_limits"][j]) > 0)
				{
					item["_vip_min_can_buy"] = j;
					break;
				}
			}
		}

		MissileType = LoadDataTable("missile_type", true);
		
		MissileLevelExpData = LoadDataTable("missile_level_exp", false);
		
		EquipmentType = LoadDataTable("equipment_type", true);
		
		EquipmentRatingData = LoadDataTable("equipment_rating_data", false);
		for(int i = 0; i < EquipmentRatingData.Count; i++)
		{
			var ratingData = EquipmentRatingData[i];
			
			// Unlike the fighter rating rows, these rows keep their raw columns, and the converted
			// arrays go under new names.
			ratingData["enhance_type_base_money"] = GameUtils.GetArrayJsonData<int>(ratingData["enhance_base_money"]);
			ratingData["melt_type_base_money"] = GameUtils.GetArrayJsonData<int>(ratingData["melt_base_money"]);
			
			ratingData["reforge_type_al_needed"] = GameUtils.GetArrayJsonData<int>(ratingData["reforge_al_needed"]);
			ratingData["reforge_type_mg_needed"] = GameUtils.GetArrayJsonData<int>(ratingData["reforge_mg_needed"]);
			ratingData["reforge_type_ti_needed"] = GameUtils.GetArrayJsonData<int>(ratingData["reforge_ti_needed"]);
		}
		
		EquipmentEnhanceMoneyMulData = LoadDataTable("equipment_enhance_money_mul", false);
		
		WingPositionData = LoadDataTable("wing_position_data", false);
		
		ResearchType = LoadDataTable("research_center_type", true);
		
		ResearchLevelExpData = LoadDataTable("research_center_level_exp", false);
		
		PartnershipData = LoadDataTable("partnership_data", true);
		// Partnership rows must be loaded and given _partnerIds before the fighter loop below
		// looks PartnershipData up by id.
		for(int i = 0; i < PartnershipData.Count; i++)
		{
			var element = PartnershipData[i];
			element["_partnerIds"] = GameUtils.GetArrayJsonData<string>(element["list"]);
		}

		for(int i = 0; i < FighterType.Count; i++)
		{
			var fighterType = FighterType[i];
			// Each fighter gets _partnerships, left empty when id_partnership_list is not a valid
			// string, so readers can rely on the field existing.
			fighterType["_partnerships"] = new JsonData();
			if(GameUtils.IsValidJsonString(fighterType["id_partnership_list"]))
			{
				JsonData idList = GameUtils.GetArrayJsonData<string>(fighterType["id_partnership_list"]);
				for(int j = 0; j < idList.Count; j++)
				{
					string id = (string)idList[j];
					fighterType["_partnerships"].Add(PartnershipData[id]);		// 应该不会导致"_partnerships"没有加满的问题
				}
			}
		}

		FighterAbilityType = LoadDataTable("fighter_ability_type", true);
		for(int i = 0; i < FighterAbilityType.Count; i++)
		{
			var element = FighterAbilityType[i];
			element["_effects"] = new JsonData();
			// effect_list holds comma-separated "type:value" pairs, and each pair becomes a
			// two-element array in _effects. For example, "0:50,4:10" gives [[0,50],[4,10]]. A
			// pair that is not two integers throws and stops LoadAll. The raw column is cleared
			// afterwards.
			string[] effectStrs = ((string)element["effect_list"]).Split(new char[]{','});
			for(int j = 0; j < effectStrs.Length; j++)
			{
				string[] effects = effectStrs[j].Split(new char[]{':'});
				int attrType = int.Parse(effects[0]);
				int incValue = int.Parse(effects[1]);
				JsonData jd = new JsonData();
				jd.Add(attrType);
				jd.Add(incValue);
				element["_effects"].Add(jd);
			}
			element["effect_list"] = null;
		}
		// This loop runs after FighterAbilityType is parsed, so FighterAbilityType[id] returns
		// rows that already hold _effects.
		for(int i = 0; i < FighterType.Count; i++)
		{
			var fighterType = FighterType[i];
			fighterType["_ability_list"] = new JsonData();
			if(GameUtils.IsValidJsonString(fighterType["ability"]))
			{
				JsonData abilityList = GameUtils.GetArrayJsonData<string>(fighterType["ability"]);
				for(int j = 0; j < abilityList.Count; j++)
				{
					string id = (string)abilityList[j];
					fighterType["_ability_list"].Add(FighterAbilityType[id]);		// 应该不会导致"_ability_list"没有加满的问题
				}
			}
		}
		
		GameServerConfig = LoadDataTable("game_server_config", false)[0];
		
		GameBattleConfig = LoadDataTable("game_battle_config", false)[0];

		StoreFighterData = LoadDataTable("store_fighter_data", false);
		
		VipData = LoadDataTable("vip_data", false);
		
		RechargeData = LoadDataTable("recharge_data", false);
		
		FirstRechargePrizeData = LoadDataTable("first_recharge_prize_data", false);

		ChapterData = LoadDataTable("chapter_data", false);
		
		// level_data is read twice: once keyed by id for direct lookup, and once as the raw array
		// for the grouping below.
		LevelDataById = LoadDataTable("level_data", true);
		JsonData levelData = LoadDataTable("level_data", false);
		LevelData = new JsonData();
		LevelDropMap = new Dictionary<string, List<string>>();
		// LevelData maps each id_chapter to an array of that chapter's level rows in file order.
		for(int i = 0; i < levelData.Count; i++)
		{
			var element = levelData[i];
			string idChapter = (string)(element["id_chapter"]);
			if(!((IDictionary)LevelData).Contains(idChapter))
			{
				LevelData[idChapter] = new JsonData();
			}
			LevelData[idChapter].Add(element);

			string itemDrop = (string)(element["item_drop"]);
			// The value "-1" in item_drop means no drops. Otherwise it holds comma-separated
			// entries whose part before ':' is the drop id. For example, level "3" of chapter "1"
			// with "12:1,15:2" appends "1,3" to the lists for "12" and "15". A drop id repeated
			// within one level is appended twice.
			if(itemDrop != "-1")
			{
				string[] drops = itemDrop.Split(new char[]{','});
				for(int j = 0; j < drops.Length; j++)
				{
					string[] parts = drops[j].Split(new char[]{':'});
					string dropId = parts[0];
					List<string> levelIdList = null;
					if(LevelDropMap.ContainsKey(dropId))
					{
						levelIdList = LevelDropMap[dropId];
					}
					else
					{
						levelIdList = new List<string>();
						LevelDropMap.Add(dropId, levelIdList);
					}
					levelIdList.Add(idChapter + "," + (string)element["id"]);
				}
			}
		}
		
		NpcData = LoadDataTable("npc_data", true);
		
		FragmentType = LoadDataTable("fragment_type", true);
		
		JsonData achievementType = LoadDataTable("achievement_type", false);
		AchievementType = new JsonData();
		// Groups rows by their integer type turned into a string key, and each key holds an array
		// in file order.
		for (int i = 0; i < achievementType.Count; ++i)
		{
			JsonData element = achievementType[i];
			string type = ((int)(element["type"])).ToString();
			if (!((IDictionary)AchievementType).Contains(type))
			{
				AchievementType[type] = new JsonData();
			}
			AchievementType[type].Add(element);
		}
		
		TutorialData = LoadDataTable("tutorial_data", false);
		
		JsonData unlockData = LoadDataTable("level_unlock_data", false);
		LevelUnlockData = new JsonData();
		LevelUnlockHintData = new JsonData();
		// LevelUnlockData keeps one row per type, and a later row with the same type replaces the
		// earlier one. Only rows with a non-zero hint also go into LevelUnlockHintData, keyed by
		// their level, again with one row per level.
		for (int i = 0; i < unlockData.Count; ++i)
		{
			JsonData element = unlockData[i];
			string type = ((int)(element["type"])).ToString();
			LevelUnlockData[type] = element;
			if ((int)(element["hint"]) != 0)
			{
				string idx = ((int)(element["level"])).ToString();
				LevelUnlockHintData[idx] = element;
			}
		}
		
		JsonData vipUnlockData = LoadDataTable("vip_unlock_data", false);
		VipUnlockData = new JsonData();
		// This keeps one row per type; a later row with the same type replaces the earlier one.
		for (int i = 0; i < vipUnlockData.Count; ++i)
		{
			JsonData element = vipUnlockData[i];
			string type = ((int)(element["type"])).ToString();
			VipUnlockData[type] = element;
		}
		
		ClientMapData = LoadDataTable("client_map_data", true);
		// This table is keyed by its type column instead of id.
		FighterProgressData = LoadDataTable("fighter_progress_bar", true, "type");

		DailyTaskType = LoadDataTable("daily_task_type", false);
		DailyTaskAward = LoadDataTable("daily_task_award", false);
	}

	public long GetPlayerLevelExp(int level)
	{
		// level is 1-based, so level 1 reads row 0.
		return (long)PlayerLevelExps[level - 1]["exp"];
	}

	public  int GetPlayerLevelFighterIndex(int level)
	{
		// Scans from the last row back and returns the first row whose level threshold is at or
		// below level; when thresholds ascend, that is the highest such row. For example,
		// thresholds 1, 10, 20 and level 15 give index 1. A level below every threshold falls
		// through to the last index, and an empty table gives -1.
		for(int i = PlayerLevelFighters.Count - 1; i >= 0; --i)
		{
			var element = PlayerLevelFighters[i];
			if(level >= (int)element["level"])
			{
				return i;
			}
		}
		return PlayerLevelFighters.Count - 1;		// 以防万一
	}

	public JsonData GetWingPositionData(int position)
	{
		return WingPositionData[position];
	}

	public int GetResearchMinUnlockLevel()
	{
		// Returns the smallest level column over all research types, or 9999 when ResearchType is
		// empty.
		var minLevel = 9999;
		for(int i = 0; i < ResearchType.Count; i++)
		{
			var researchType = ResearchType[i];
			int level = (int)(researchType["level"]);
			if(level < minLevel)
			{
				minLevel = level;
			}
		}
		return minLevel;
	}
	
	public int GetResearchLevelExpInProgress(int level, int totalExp)
	{
		// Treats each row's exp as the total needed to reach that level index. For example, row 2
		// at 250 and totalExp 300 give 50 into the current level.
		return totalExp - (int)(ResearchLevelExpData[level]["exp"]);
	}
	
	public int GetResearchLevelUpNeedExp(int curLevel)
	{
		// curLevel + 1 must be a valid row, so a call at the last level indexes past the table.
		return (int)(ResearchLevelExpData[curLevel + 1]["exp"]) - (int)(ResearchLevelExpData[curLevel]["exp"]);
	}
	
	/// <summary>
	/// Leaves the current level index as the first computed one; spends expAdd on whole level-ups
	/// from curLevel and returns the level reached plus the leftover exp. The loop runs up to max,
	/// so the last row of ResearchLevelExpData can be reached. Example: rows
	/// 0,100,250,450, curLevel 0, expAdd 300: step 100 leaves 200, then step 150 leaves 50,
	/// which is short of the 200 needed at i = 2, giving
	/// idxCanArrive 2 and expAdd 50.
	/// </summary>
	public JsonData GetResearchLevelCanArrive(int curLevel, int expAdd)								// { idxCanArrive, expAdd }
	{
		int begin = curLevel;
		// When curLevel is already at or past the last index, the loop does not run and curLevel
		// and expAdd come back unchanged.
		int max = ResearchLevelExpData.Count - 1;
		int maxCanArrive = begin;
		
		int i;
		for(i = begin; i < max; i++)
		{
			int levelupExp = (int)(ResearchLevelExpData[i + 1]["exp"]) - (int)(ResearchLevelExpData[i]["exp"]);
			
			if(expAdd >= levelupExp)
			{
				expAdd -= levelupExp;
				maxCanArrive = i + 1;
			}
			else
			{
				break;
			}
		}
		
		JsonData retVal = new JsonData();
		retVal["idxCanArrive"] = maxCanArrive;
		retVal["expAdd"] = expAdd;
		return retVal;
	}
	
	public int GetMaxVipLevel()
	{
		// VIP levels count from 0, with one row per level.
		return VipData.Count - 1;
	}

	public JsonData GetRecharegeDataByProductId(string productId)
	{
		// Searches linearly and returns the first row whose product_id matches, or null when none
		// does.
		for(int i = 0; i < RechargeData.Count; i++)
		{
			var element = RechargeData[i];
			if((string)(element["product_id"]) == productId)
			{
				return element;
			}
		}
		return null;
	}
}
