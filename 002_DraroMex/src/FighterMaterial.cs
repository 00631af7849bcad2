/*
 * Represents a stack of fighter material. It links to its static type row and to a DummyFighter
 * built from that row's id_fighter, which gives it fighter stats for display and sorting. The
 * Fighter-based factory instead builds a non-combinable entry for an owned fighter, filled with
 * the count, money and level needed for its next advance from the rating tables. SortByProcessFunc
 * ranks entries by how close they are to combining or advancing, adding bonuses for owned fighters
 * that are placed in a lineup slot or as a wing.
 */
using UnityEngine;
using LitJson;

public class FighterMaterial
{
	public FighterMaterial()
	{
		this.CanCombine = true;
		this.IsNeedRemove = false;
	}

	public string Id {get; set;}
	public string FighterMaterialKey {get; set;}
	public int Count {get; set;}
	
	public JsonData StaticData {get; set;}

	public Fighter DummyFighter {get; set;}
	public Fighter OwnedFighter {get; set;}

	public bool CanCombine {get; set;}
	public int CombineNeedCount {get; set;}
	
	public int NextAdvanceNeedCount {get; set;}
	public int NextAdvanceMoneyNeed {get; set;}
	public int NextAdvanceLevelNeed {get; set;}

	public bool IsNeedRemove;
	
	/// <summary>
	/// Parse needs FighterMaterialKey to resolve StaticData before CreateDummyFighter, which reads
	/// id_fighter from it.
	/// </summary>
	public void Parse(JsonData data)
	{
		Id = (string)data["id"];
		FighterMaterialKey = (string)data["fighterMaterialKey"];
		Count = (int)data["count"];
		
		StaticData = DataMgr.Instance.FighterMaterialType[FighterMaterialKey];
		if (StaticData == null) {
            GameUtils.LogError("Error! Can not get fighter material type data for id:" + FighterMaterialKey);
		}
		
		CreateDummyFighter();
	}
	
	public static FighterMaterial MakeDummyFighterMaterial(string fighterMaterialTypeId)
	{
		FighterMaterial dummyFighterMaterial = new FighterMaterial();
		dummyFighterMaterial.Id = string.Empty;
		dummyFighterMaterial.FighterMaterialKey = fighterMaterialTypeId;
		dummyFighterMaterial.StaticData = DataMgr.Instance.FighterMaterialType[fighterMaterialTypeId];
		dummyFighterMaterial.CreateDummyFighter();
		return dummyFighterMaterial;
	}
	
	/// <summary>
	/// The material key is "1" followed by the fighter's static id; for example, id 10005 gives
	/// 110005.
	/// </summary>
	public static FighterMaterial MakeDummyFighterMaterial(Fighter fighter)
	{
		FighterMaterial dummyFighterMaterial = new FighterMaterial();
		dummyFighterMaterial.Id = string.Empty;
		dummyFighterMaterial.FighterMaterialKey = "1" + (string)fighter.StaticData["id"];
		dummyFighterMaterial.Count = 0;
		
		dummyFighterMaterial.StaticData = DataMgr.Instance.FighterMaterialType[dummyFighterMaterial.FighterMaterialKey];
		dummyFighterMaterial.OwnedFighter = fighter;
		dummyFighterMaterial.CreateDummyFighter();
		
		// rating material skip advance info
        dummyFighterMaterial.CanCombine = false;
		dummyFighterMaterial.CombineNeedCount = 0;

		// process info
		JsonData ratingAll = DataMgr.Instance.FighterRatingData;
		int fighterRating = (int)fighter.StaticData["rating"];
		
		// The rating table is keyed by the rating number's text form. When no row is found, all
		// three NextAdvance values stay 0.
		JsonData ratingData = ratingAll[fighterRating.ToString()];

		int maxAdvanceLevel = (int)DataMgr.Instance.GameServerConfig["max_advance_level"];
		
		if (ratingData != null)
		{
			// needLevel - 1 equals the current AdvanceTime, so that index selects the next step.
			// Example: AdvanceTime 2 reads index 2 of each requirement array.
			int needLevel = fighter.AdvanceTime + 1;
			if (needLevel <= maxAdvanceLevel)
			{
				dummyFighterMaterial.NextAdvanceNeedCount = (int)ratingData["_meterials_advance_need"][needLevel - 1];
				dummyFighterMaterial.NextAdvanceMoneyNeed = (int)ratingData["_money_advance_need"][needLevel - 1];
				dummyFighterMaterial.NextAdvanceLevelNeed = (int)ratingData["_level_advance_need"][needLevel - 1];
			}
			else
			{
				// has reached max advance level
                dummyFighterMaterial.NextAdvanceNeedCount = -1;
			}
		}

		return dummyFighterMaterial;
	}

	/// <summary>
	/// Leaves DummyFighter unset when StaticData is missing. The sort functions read DummyFighter
	/// whenever OwnedFighter is null.
	/// </summary>
	public void CreateDummyFighter()
	{
		if (StaticData == null)
		{
            GameUtils.LogError("Error! Fighter material static data is null");
			return;
		}
		
		string fighterKey = (string)StaticData["id_fighter"];
		
		DummyFighter = new Fighter();
		DummyFighter.InitForTypeID(fighterKey);
	}
	
	/// <summary>
	/// Progress is Count / CombineNeedCount for combinable stacks, or Count / NextAdvanceNeedCount
	/// otherwise. A need of -1 (max advance) counts as 0. An owned fighter adds 200 if lineuped, or
	/// else 100 if a wing. Example: Count 3 of 10 needed on a lineuped fighter gives 200.3. Higher
	/// progress sorts first, and ties defer to Fighter.SortFunc on the owned or dummy fighter.
	/// </summary>
	public static int SortByProcessFunc(FighterMaterial a, FighterMaterial b)
	{
		float processA = 0;
		float processB = 0;
		
		if (a.CanCombine)
		{
			processA = (float)a.Count / (float)a.CombineNeedCount;
		}
		else
		{
			if (a.NextAdvanceNeedCount < 0)
			{
				processA = 0;
			}
			else
			{
				processA = (float)a.Count / (float)a.NextAdvanceNeedCount;
			}
		}
		
		if (b.CanCombine)
		{
			processB = (float)b.Count / (float)b.CombineNeedCount;
		}
		else
		{
			if (b.NextAdvanceNeedCount < 0)
			{
				processB = 0;
			}
			else
			{
				processB = (float)b.Count / (float)b.NextAdvanceNeedCount;
			}
		}

		if (a.OwnedFighter != null)
		{
			if (a.OwnedFighter.IsLineuped())
			{
				processA += 200;
			}
			else
			{
				if (a.OwnedFighter.IsWing())
				{
					processA += 100;
				}
			}
		}

		if (b.OwnedFighter != null)
		{
			if (b.OwnedFighter.IsLineuped())
			{
				processB += 200;
			}
			else
			{
				if (b.OwnedFighter.IsWing())
				{
					processB += 100;
				}
			}
		}

		if (processA < processB)
		{
			return 1;
		}
		else if (processA > processB)
		{
			return -1;
		}
		else
		{
			Fighter fa = a.OwnedFighter == null ? a.DummyFighter : a.OwnedFighter;
			Fighter fb = b.OwnedFighter == null ? b.DummyFighter : b.OwnedFighter;
			return Fighter.SortFunc(fa, fb);
		}
	}

	public static int SortByRatingDescFunc(FighterMaterial a, FighterMaterial b)
	{
		return SortByRatingFunc(b, a);
	}

	/// <summary>
	/// The owned fighter is preferred, so its real level and placement drive the order; the dummy
	/// fighter is used only when none is linked.
	/// </summary>
	public static int SortByRatingFunc(FighterMaterial a, FighterMaterial b)
	{
		Fighter fa = a.OwnedFighter == null ? a.DummyFighter : a.OwnedFighter;
		Fighter fb = b.OwnedFighter == null ? b.DummyFighter : b.OwnedFighter;
		return Fighter.SortByRatingFunc(fa, fb);
	}

	public static int SortByLevelFunc(FighterMaterial a, FighterMaterial b)
	{
		Fighter fa = a.OwnedFighter == null ? a.DummyFighter : a.OwnedFighter;
		Fighter fb = b.OwnedFighter == null ? b.DummyFighter : b.OwnedFighter;
		return Fighter.SortByLevelFunc(fa, fb);
	}
	
	/// <summary>
	/// Looks up the player's fighter with the same type as the dummy fighter's static id.
	/// </summary>
	public Fighter GetOwnedFighter(PlayerData playerData)
	{
		return playerData.mPlayerFighters.FindFighterByTypeId((string)DummyFighter.StaticData["id"]);
	}

}
