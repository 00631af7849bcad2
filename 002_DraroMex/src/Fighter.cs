/*
 * Models one fighter: the state sent by the server, plus the static type row from
 * DataMgr.Instance.FighterType that holds base stats, growth, quality and ability tables. Parse or
 * InitForTypeID must run first, because they set StaticData, and the sorting, experience, naming
 * and percent methods all read it. The static comparators rank fighters by numeric keys built from
 * lineup state, quality, level or experience, and fall back to the static id when keys tie.
 * ComputeFighterBaseAttributes rebuilds the four stats in layers: base plus level growth, then
 * refit bonuses, then advance growth, then the unlocked ability effects.
 */
using UnityEngine;
using LitJson;

public class Fighter
{
	/// <summary>
	/// An empty LineupSlotId and a WingPositionIndex of -1 are the "not placed" values that
	/// IsLineuped, IsWing and every sort key test against.
	/// </summary>
	public Fighter()
	{
		this.Id = null;
		this.FighterKey = null;
		
		this.Level = 1;
		this.LineupSlotId = string.Empty;
		this.WingPositionIndex = -1;
		
		this.IsNeedRemove = false;
	}

	public string Id {get; set;}
	public string FighterKey {get; set;}
	
	public string LineupSlotId {get; set;}
	public int WingPositionIndex {get; set;}

	public string InnateMissileId {get; set;}
	
	public int Level {get; set;}
	public long Exp {get; set;}
	public long ExpInCurrentLevel {get; set;}

	// property points
	public int PotentialCount {get; set;}
	
	// advance level
	public int AdvanceTime {get; set;}
	
	// refit level
	public int RefitTime {get; set;}
	
	public int Attack {get; set;}
	public int Defence {get; set;}
	public int Hp {get; set;}
	public int Energy {get; set;}
	
	public int PreviewAttack {get; set;}
	public int PreviewDefence {get; set;}
	public int PreviewHp {get; set;}
	public int PreviewEnergy {get; set;}
	
	public int RefitAttack {get; set;}
	public int RefitDefence {get; set;}
	public int RefitHp {get; set;}
	public int RefitEnergy {get; set;}
	
	public JsonData PartnershipList {get; set;}
	
	public JsonData StaticData {get; set;}

    public int BasicHp {get; set;}
    public int BasicAttack {get; set;}
    public int BasicDefence { get; set; }
    public int BasicEnergy { get; set; }

	public bool IsNeedRemove;

	/// <summary>
	/// MemberwiseClone gives a shallow copy, so the clone shares the same StaticData and
	/// PartnershipList JsonData objects as the source.
	/// </summary>
	public Fighter Clone()
	{
		return this.MemberwiseClone() as Fighter;
	}

	public static Fighter MakeDummyFighter(string fighterTypeId)
	{
		Fighter dummyFighter = new Fighter();
		dummyFighter.InitForTypeID(fighterTypeId);
		return dummyFighter;
	}
	
	/// <summary>
	/// Sets the type key and pulls the base stats from the static row. The Basic* copies equal the
	/// current stats right after this call.
	/// </summary>
	public void InitForTypeID(string typeId)
	{
		FighterKey = typeId;
		StaticData = DataMgr.Instance.FighterType[FighterKey];
		if (StaticData == null) {
			GameUtils.LogError("Error! Can not get fighter type data for id:" + FighterKey);
		}
		
		Hp = (int)StaticData["base_hp"];
		Attack = (int)StaticData["base_attack"];
		Defence = (int)StaticData["base_defence"];
		Energy = (int)StaticData["base_energy"];

        BasicHp = Hp;
        BasicAttack = Attack;
        BasicDefence = Defence;
        BasicEnergy = Energy;
	}
	
	/// <summary>
	/// Reads the server record field by field with explicit casts, then takes a snapshot of the
	/// parsed stats into Basic*. The static row is looked up last, from the parsed fighterKey.
	/// </summary>
	public void Parse(JsonData data)
	{
		Id = (string)data["id"];
		FighterKey = (string)data["fighterKey"];
		
		LineupSlotId = (string)data["lineupSlotId"];
		WingPositionIndex = (int)data["wingPositionIndex"];
		
		InnateMissileId = (string)data["innateMissileId"];
		
		Level = (int)data["level"];
		Exp = (long)data["exp"];
		ExpInCurrentLevel = (long)data["expInCurrentLevel"];
		
		PotentialCount = (int)data["potentialCount"];
		
		AdvanceTime = (int)data["advanceTime"];
		
		RefitTime = (int)data["refitTime"];
		
		Attack = (int)data["attack"];
        Defence = (int)data["defence"];
        Hp = (int)data["hp"];
		Energy = (int)data["energy"];
		
		PreviewAttack = (int)data["previewAttack"];
        PreviewDefence = (int)data["previewDefence"];
        PreviewHp = (int)data["previewHp"];
		PreviewEnergy = (int)data["previewEnergy"];
		
		RefitAttack = (int)data["refitAttack"];
		RefitDefence = (int)data["refitDefence"];
		RefitHp = (int)data["refitHp"];
		RefitEnergy = (int)data["refitEnergy"];
		
		PartnershipList = data["partnershipList"];

        BasicHp = Hp;
        BasicAttack = Attack;
        BasicDefence = Defence;
        BasicEnergy = Energy;

		StaticData = DataMgr.Instance.FighterType[FighterKey];
		if (StaticData == null) {
			GameUtils.LogError("Error! Can not get fighter type data for id:" + FighterKey);
		}
	}

	/// <summary>
	/// Negating SortFunc reverses its whole order, including the id tie-break, so placed and
	/// high-quality fighters come last.
	/// </summary>
	public static int SortFuncAscending(Fighter a, Fighter b)
	{
		return -SortFunc(a, b);
	}

	/// <summary>
	/// Builds one key: +100000 if in a lineup slot, +50000 if a wing, then quality*1000 + Level. A
	/// larger key sorts first. Example: lineuped, quality 3, level 20 gives 103020, which ranks
	/// ahead of an unplaced quality 5, level 40 fighter at 5040. Equal keys fall back to static id
	/// in descending string order.
	/// </summary>
	public static int SortFunc(Fighter a, Fighter b)
	{
		int aa = a.LineupSlotId == string.Empty ? 0 : 100000;
		int bb = b.LineupSlotId == string.Empty ? 0 : 100000;

		aa += a.WingPositionIndex == -1 ? 0 : 50000;
		bb += b.WingPositionIndex == -1 ? 0 : 50000;

		aa += (int)a.StaticData["quality"] * 1000 + a.Level;
		bb += (int)b.StaticData["quality"] * 1000 + b.Level;
		
		if (aa < bb)
		{
			return 1;
		}
		if (aa > bb)
		{
			return -1;
		}

		return -1 * ((string)a.StaticData["id"]).CompareTo((string)b.StaticData["id"]);
	}

	/// <summary>
	/// Ranks by quality alone, higher first, then by static id descending. Level and lineup state
	/// play no part.
	/// </summary>
	public static int GallerySortFunc(Fighter a, Fighter b)
	{
		int aa = (int)a.StaticData["quality"];
		int bb = (int)b.StaticData["quality"];
		
		if (aa < bb)
		{
			return 1;
		}
		if (aa > bb)
		{
			return -1;
		}

		return -1 * ((string)a.StaticData["id"]).CompareTo((string)b.StaticData["id"]);
	}
	
	/// <summary>
	/// Swapping the arguments reverses SortByRatingFunc, so lower ratings come first.
	/// </summary>
	public static int SortByRatingDescFunc(Fighter a, Fighter b)
	{
		return SortByRatingFunc(b, a);
	}
	
	/// <summary>
	/// The key is quality*10000 + Level*10, with +2 for a lineup slot and +1 for a wing, so quality
	/// dominates and placement only breaks level ties. Example: quality 4, level 12, lineuped gives
	/// 40000 + 120 + 2 = 40122. A larger key sorts first.
	/// </summary>
	public static int SortByRatingFunc(Fighter a, Fighter b)
	{
		int aa = (int)a.StaticData["quality"] * 10000 + a.Level * 10;
		int bb = (int)b.StaticData["quality"] * 10000 + b.Level * 10;

		aa += a.LineupSlotId == string.Empty ? 0 : 2;
		bb += b.LineupSlotId == string.Empty ? 0 : 2;

		aa += a.WingPositionIndex == -1 ? 0 : 1;
		bb += b.WingPositionIndex == -1 ? 0 : 1;
		
		if (aa < bb)
		{
			return 1;
		}
		if (aa > bb)
		{
			return -1;
		}

		return -1 * ((string)a.StaticData["id"]).CompareTo((string)b.StaticData["id"]);
	}
	
	/// <summary>
	/// Same layout as SortByRatingFunc, but the weights are swapped: Level*10000 dominates
	/// quality*10. Example: level 5, quality 6 gives 50060, which beats level 4, quality 9 at
	/// 40090.
	/// </summary>
	public static int SortByLevelFunc(Fighter a, Fighter b)
	{
		int aa = (int)a.StaticData["quality"] * 10 + a.Level * 10000;
		int bb = (int)b.StaticData["quality"] * 10 + b.Level * 10000;

		aa += a.LineupSlotId == string.Empty ? 0 : 2;
		bb += b.LineupSlotId == string.Empty ? 0 : 2;

		aa += a.WingPositionIndex == -1 ? 0 : 1;
		bb += b.WingPositionIndex == -1 ? 0 : 1;
		
		if (aa < bb)
		{
			return 1;
		}
		if (aa > bb)
		{
			return -1;
		}
		
		return -1 * ((string)a.StaticData["id"]).CompareTo((string)b.StaticData["id"]);
	}
	
	/// <summary>
	/// A higher total Exp sorts first. Equal Exp defers to SortByRatingFunc.
	/// </summary>
	public static int SortByExpDescendingFunc(Fighter a, Fighter b)
	{
		long aa = a.Exp;
		long bb = b.Exp;
		
		if (aa < bb)
		{
			return 1;
		}
		if (aa > bb)
		{
			return -1;
		}

		return SortByRatingFunc(a, b);
	}
	
	/// <summary>
	/// Negation reverses the rating tie-break as well, not just the experience order.
	/// </summary>
	public static int SortByExpAscendingFunc(Fighter a, Fighter b)
	{
		return -1 * SortByExpDescendingFunc(a, b);
	}

	/// <summary>
	/// The level indexes a row of the shared multiplier table. The result is the type's base_exp
	/// times that row's exp_mul, truncated by the long cast. Example: base_exp 100 and exp_mul 1.5
	/// give 150.
	/// </summary>
	public long GetLevelUpNeedExp(int level)
	{
		JsonData temp1 = DataMgr.Instance.FighterLevelExpMulData;
		JsonData temp2 = temp1[level];
		float levelMul = (float)temp2["exp_mul"];
		
		return (long)(((long)StaticData["base_exp"]) * levelMul);
	}

	public long GetNextLevelNeedExp()
	{
		return GetLevelUpNeedExp(Level);
	}

	/// <summary>
	/// Gives the fraction of the current level already earned. It divides ExpInCurrentLevel by the
	/// requirement for the fighter's own Level.
	/// </summary>
	public float GetExpPercent()
	{
		float ret = ((float)ExpInCurrentLevel) / ((float)GetNextLevelNeedExp());
		return ret;
	}

	public bool IsLineuped()
	{
		return this.LineupSlotId != string.Empty;
	}

	public bool IsWing()
	{
		return this.WingPositionIndex >= 0;
	}

	/// <summary>
	/// Each gain is growth*(newLevel-1) minus growth*(Level-1), divided by 10 after the
	/// subtraction. Example: growth_hp 25, Level 3, newLevel 5 gives (100 - 50)/10 = 5. A newLevel
	/// below Level yields a negative gain.
	/// </summary>
	public void GetNewLevelAttributesAdd(int newLevel, out int hpAdd, out int energyAdd, out int attackAdd, out int defenceAdd)
	{
		hpAdd = ((int)StaticData["growth_hp"] * (newLevel - 1) - (int)StaticData["growth_hp"] * (Level - 1)) / 10;
		energyAdd = ((int)StaticData["growth_energy"] * (newLevel - 1) - (int)StaticData["growth_energy"] * (Level - 1)) / 10;
		attackAdd = ((int)StaticData["growth_attack"] * (newLevel - 1) - (int)StaticData["growth_attack"] * (Level - 1)) / 10;
		defenceAdd = ((int)StaticData["growth_defence"] * (newLevel - 1) - (int)StaticData["growth_defence"] * (Level - 1)) / 10;
	}

	/// <summary>
	/// The name and description lookups key off the static row's id, not FighterKey.
	/// </summary>
	public string GetName()
	{
		return GameUtils.GetNameByTypeId((string)StaticData["id"]);
	}
	
	public string GetMaterialName()
	{
		return GetName() + TextData.Instance["material"];
	}

	public string GetNickName()
	{
		string key = "nickname_" + (string)StaticData["id"];
		return TextData.Instance[key];
	}

	public string GetDescription()
	{
		return GameUtils.GetDescriptionByTypeId((string)StaticData["id"]);
	}

	/// <summary>
	/// Row 0 of the progress table holds ascending attack thresholds, level_1 to level_20. The loop
	/// keeps the last consecutive threshold that Attack reaches and stops at the first miss.
	/// finalLevel starts at 1, so the bar never drops below 1/20. Example: meeting level_1 to
	/// level_7 but not level_8 gives 7/20 = 0.35.
	/// </summary>
	public float GetAttackPercent()
	{		
		JsonData progressAll = DataMgr.Instance.FighterProgressData;
		JsonData progressAttack = progressAll[0];

		string levelStr;
		int finalLevel = 1;
		
		for (int i = 1; i <= 20; ++i)
		{
			levelStr = "level_" + i;
			int levelValue = (int)progressAttack[levelStr];
			
			if (Attack >= levelValue)
			{
				finalLevel = i;
			}
			else
			{
				break;
			}
		}

		float ret = (float)finalLevel / 20.0f;
		ret = Mathf.Clamp(ret, 0.0f, 1.0f);
		return ret;
	}
	
	/// <summary>
	/// Same stepping as GetAttackPercent, using row 1 of the progress table and Defence.
	/// </summary>
	public float GetDefencePercent()
	{		
		JsonData progressAll = DataMgr.Instance.FighterProgressData;
		JsonData progressDefence = progressAll[1];
		
		string levelStr;
		int finalLevel = 1;
		
		for (int i = 1; i <= 20; ++i)
		{
			levelStr = "level_" + i;
			int levelValue = (int)progressDefence[levelStr];
			
			if (Defence >= levelValue)
			{
				finalLevel = i;
			}
			else
			{
				break;
			}
		}
		
		float ret = (float)finalLevel / 20.0f;
		ret = Mathf.Clamp(ret, 0.0f, 1.0f);
		return ret;
	}

	/// <summary>
	/// Same stepping as GetAttackPercent, using row 2 of the progress table and Hp.
	/// </summary>
	public float GetHpPercent()
	{		
		JsonData progressAll = DataMgr.Instance.FighterProgressData;
		JsonData progressHp = progressAll[2];
		
		string levelStr;
		int finalLevel = 1;
		
		for (int i = 1; i <= 20; ++i)
		{
			levelStr = "level_" + i;
			int levelValue = (int)progressHp[levelStr];
			
			if (Hp >= levelValue)
			{
				finalLevel = i;
			}
			else
			{
				break;
			}
		}
		
		float ret = (float)finalLevel / 20.0f;
		ret = Mathf.Clamp(ret, 0.0f, 1.0f);
		return ret;
	}
	
	/// <summary>
	/// Same stepping as GetAttackPercent, using row 3 of the progress table and Energy.
	/// </summary>
	public float GetEnergyPercent()
	{		
		JsonData progressAll = DataMgr.Instance.FighterProgressData;
		JsonData progressEnergy = progressAll[3];
		
		string levelStr;
		int finalLevel = 1;
		
		for (int i = 1; i <= 20; ++i)
		{
			levelStr = "level_" + i;
			int levelValue = (int)progressEnergy[levelStr];
			
			if (Energy >= levelValue)
			{
				finalLevel = i;
			}
			else
			{
				break;
			}
		}
		
		float ret = (float)finalLevel / 20.0f;
		ret = Mathf.Clamp(ret, 0.0f, 1.0f);
		return ret;
	}

	/// <summary>
	/// The level and advance count come from the arguments, but the refit bonuses always come from
	/// the fighter's own Refit* fields. Each growth term uses integer division by 10.
	/// </summary>
	public static void ComputeFighterBaseAttributes(Fighter fighter, int level, int advanceTime, out int newAttack, out int newDefence, out int newHp, out int newEnergy)
	{		
		int attackBase = (int)fighter.StaticData["base_attack"];
		int defenceBase = (int)fighter.StaticData["base_defence"];
		int hpBase = (int)fighter.StaticData["base_hp"];
		int energyBase = (int)fighter.StaticData["base_energy"];
		
		int attackGrowth = (int)fighter.StaticData["growth_attack"];
		int defenceGrowth = (int)fighter.StaticData["growth_defence"];
		int hpGrowth = (int)fighter.StaticData["growth_hp"];
		int energyGrowth = (int)fighter.StaticData["growth_energy"];

        int attackLevelAdd = attackGrowth * (level - 1) / 10;
        newAttack = attackBase + attackLevelAdd;

        int defenceLevelAdd = defenceGrowth * (level - 1) / 10;
        newDefence = defenceBase + defenceLevelAdd;

        int hpLevelAdd = hpGrowth * (level - 1) / 10;
        newHp = hpBase + hpLevelAdd;

        int energyLevelAdd = energyGrowth * (level - 1) / 10;
        newEnergy = energyBase + energyLevelAdd;

        // refit
        newAttack += fighter.RefitAttack;
        newDefence += fighter.RefitDefence;
        newHp += fighter.RefitHp;
        newEnergy += fighter.RefitEnergy;
		
		// advance
        int attackAdvanceAdd = attackGrowth * 12 * advanceTime / 10;
        newAttack += attackAdvanceAdd;

        int defenceAdvanceAdd = defenceGrowth * 12 * advanceTime / 10;
        newDefence += defenceAdvanceAdd;

        int hpAdvanceAdd = hpGrowth * 12 * advanceTime / 10;
        newHp += hpAdvanceAdd;

        int energyAdvanceAdd = energyGrowth * 12 * advanceTime / 10;
        newEnergy += energyAdvanceAdd;
		
		// abilities
		JsonData abilityList = fighter.StaticData["_ability_list"];
		
		// An empty result is produced when the ability list is not an array.
		for (int i = 0, count = (abilityList.IsArray ? abilityList.Count : 0); i < count; ++i)
		{
			// Only entries 0 to advanceTime-2 apply, so advanceTime-1 abilities are unlocked. With
			// advanceTime 0 or 1, no ability applies.
			if (i > advanceTime - 2) break;
			
			JsonData curAbility = abilityList[i];
			JsonData abilities = curAbility["_effects"];
			for (int j = 0; j < abilities.Count; ++j)
			{
				JsonData ability = abilities[j];
				// Each effect is a pair of type and value. Types 0, 1, 2 and 3 add to hp, attack,
				// defence and energy; any other type is ignored.
				int abilityType = (int)ability[0];
				int abilityValue = (int)ability[1];
				
				if (abilityType == 0)
				{
					newHp += abilityValue;
				}
				else if (abilityType == 1)
				{
					newAttack += abilityValue;
				}
				else if (abilityType == 2)
				{
					newDefence += abilityValue;
				}
				else if (abilityType == 3)
				{
					newEnergy += abilityValue;
				}
			}
		}
	}
}
