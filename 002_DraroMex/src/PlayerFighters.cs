/*
 * Keeps the player's fighters in a list plus a map from each fighter's Id to its list position, so
 * lookups by object id take one dictionary hit while type-key searches scan the list.
 * RefreshFighters loads a full list, UpdateFighters merges changes and DeleteFighters removes
 * entries. Each of them ends with Sort, which reorders the list and rebuilds the map, because
 * stored positions only hold for the order they were built from. Static helpers read per-rating
 * material numbers from DataMgr's rating table.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class PlayerFighters  {
	#region property
	public List <Fighter> Fighters { get; private set; }
	/// <summary>
	/// Maps fighter Id to its index in Fighters; it is out of date after any change to the list
	/// until RebuildLookupMap runs.
	/// </summary>
	public Dictionary <string, int> FighterLookupMap  { get; private set; }
	#endregion
	
	#region method
	public PlayerFighters ( ) {
		Fighters = new List<Fighter> ( );
		FighterLookupMap = new Dictionary <string, int> ( );
	}

	/// <summary>
	/// 根据战机类型id查找战机
	/// </summary>
	/// <returns>战机, 没找到返回null</returns>
	public Fighter FindFighterByTypeId ( string fighterTypeId ) {
		// Linear scan that returns the first fighter whose FighterKey matches, since several
		// fighters can share one type key.
		foreach ( Fighter fighter in Fighters ) {
			if ( fighter.FighterKey == fighterTypeId  ) {
				return fighter;
			}
		}
		return null;
	}
	
	/// <summary>
	/// 给定战机的objId，获取战机在数组中的索引
	/// </summary>
	/// <param name="objId">战机对象Id</param>
	/// <returns>战机索引，-1表示没找到</returns>
	public int GetFighterIndexByObjId( string objId ) {
		if ( FighterLookupMap.ContainsKey ( objId ) ) {
			int fighterIndex = FighterLookupMap[objId];
			return fighterIndex;
		}
		else {
			return -1;	
		}
	}

	/// <summary>
	/// 给定战机的objId，获取战机类
	/// </summary>
	/// <param name="objId">战机对象Id</param>
	/// <returns>战机类</returns>	
	public Fighter GetFighterByObjId( string objId ) {
		int index = GetFighterIndexByObjId ( objId );
		if ( index >= 0 ) {
			return Fighters[index];	
		}
		else {
			return null;
		}
	}

	/// <summary>
	/// 给定战机类型typeKey，获取战机类
	/// </summary>
	/// <param name="typeKey">战机类型typeKey</param>
	/// <returns>战机类</returns>	
	public Fighter GetFighterByTypeKey( string typeKey ) {
		for ( int i = 0; i < Fighters.Count; i++ ) {
			if ( Fighters[i].FighterKey == typeKey ) {
				return Fighters[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Keeps fighters with no lineup slot (empty LineupSlotId) and no wing position (index -1),
	/// leaving out the one whose Id equals exceptFighterId.
	/// </summary>
	public List<Fighter> GetUnlineupFightersExcept( string exceptFighterId = "" ) {
		List<Fighter> fighters = new List<Fighter>( );
		foreach ( Fighter fighter in Fighters ) {
			if ( fighter.LineupSlotId == string.Empty && fighter.WingPositionIndex == -1 && fighter.Id != exceptFighterId ) {
				fighters.Add ( fighter );
			}
		}
		return fighters;
	}

	/// <summary>
	/// Same filter as GetUnlineupFightersExcept, further limited to fighters above level 1.
	/// </summary>
	public List <Fighter> GetFuseableFighters( string exceptFighterId = "" ) {
		List <Fighter> fighters = new List <Fighter> ( );
		foreach ( Fighter fighter in Fighters ) {
			if ( fighter.LineupSlotId == string.Empty
			    && fighter.WingPositionIndex == -1
			    && fighter.Id != exceptFighterId
			    && fighter.Level > 1  ) {
				fighters.Add ( fighter );
			}
		}
		return fighters;
	}

	/// <summary>
	/// 移除所有战机
	/// </summary>
	private void RemoveAllFighters( ) {
		Fighters.Clear ( );
		FighterLookupMap.Clear ( );
	}
	
	/// <summary>
	/// 根据刚刚更新的战机数据重整战机查找表
	/// </summary>
	private void RebuildLookupMap( ) {
		FighterLookupMap.Clear ( );
		for ( int i = 0, count = Fighters.Count; i < count; i++ ) {
			FighterLookupMap[Fighters[i].Id] = i;
		}
	}
	
	/// <summary>
	/// 刷新当前战机信息
	/// </summary>
	/// <param name="playerFighters">一份完整的战机Json信息</param>
	public void RefreshFighters( JsonData playerFighters ) {
		// Only the list is cleared here, because the Sort call at the end rebuilds the map.
		Fighters.Clear ( );
		for ( int i = 0, count = playerFighters.Count; i < count; i++ ) {
			JsonData fighterJson = playerFighters[i];
			Fighter fighter = new Fighter ( );
			fighter.Parse ( fighterJson );
			Fighters.Add ( fighter );
		}
		Sort( Fighter.SortFunc );
	}
	
	/// <summary>
	/// 根据服务器发来的战机变化值更新战机信息
	/// </summary>
	/// <param name="updatedFighters">updatedFighters是一份战机的增量信息, 客户端需要更具增量信息更新战机信息</param>
	public void UpdateFighters( JsonData updatedFighters ) {
		for ( int i = 0, count = updatedFighters.Count; i < count; i++ ) {
			JsonData updatedFighter = updatedFighters[i];
			// Lookups use the map as it stood before this batch, because only the final Sort
			// rebuilds it. A known fighter is reparsed in place; an unknown one is appended.
			Fighter fighter = GetFighterByObjId ( (string)updatedFighter ["id"] );
			if ( fighter != null ) {
				fighter.Parse ( updatedFighter );
			}
			else {
				fighter = new Fighter ( );
				fighter.Parse ( updatedFighter );
				Fighters.Add ( fighter );
			}
		}
		Sort( Fighter.SortFunc );
	}
	
	/// <summary>
	/// 删除指定IDs的战机
	/// </summary>
	/// <param name="deletedFighters">deletedFighters是一份要删除的战机数据</param>
	public void DeleteFighters ( JsonData deletedFighters ) {
		// The first pass only flags fighters, so every id is resolved against an unchanged list
		// and map before any position shifts.
		for ( int i = 0, count = deletedFighters.Count; i < count; i++ ) {
			JsonData deletedFighter = deletedFighters[i];
			Fighter fighter = GetFighterByObjId ( (string)deletedFighter["id"] );
			if ( fighter != null ) {
				fighter.IsNeedRemove = true;
			}
		}
		
		// Walking backwards keeps entries not yet visited at their positions while flagged ones
		// are removed.
		for ( int i = Fighters.Count - 1; i >= 0; i-- ) {
			Fighter fighter = Fighters[i];
			if ( fighter.IsNeedRemove ) {
				Fighters.Remove ( fighter );
			}
		}
		Sort( Fighter.SortFunc );
	}
	
	/// <summary>
	/// 排序指定的战机
	/// </summary>
	/// <param name="comparison">排序用的比较函数</param>
	public void Sort( System.Comparison<Fighter> comparison ) {
		// The map holds list positions, so it must be rebuilt after every reorder.
		Fighters.Sort ( comparison );
		RebuildLookupMap ( );
	}

	public static int GetMaterialCollectNeedByRating( int rating ) {
		JsonData fighterRatings = DataMgr.Instance.FighterRatingData;
		// The rating table is keyed by the rating as a string, so rating 3 reads entry "3".
		JsonData fighterRating = fighterRatings[string.Empty+rating];
		
		return (int)fighterRating["materials_collect_need"];
	}

	public static int GetAdvanceUsedMaterialCountByRating( int rating, int advanceTime ) {
		int usedMaterialCount = 0;
		
		JsonData fighterRatings = DataMgr.Instance.FighterRatingData;
		JsonData fighterRating = fighterRatings[string.Empty+rating];
		// Sums the first advanceTime entries of the per-advance array. With entries 5, 10, 20 and
		// advanceTime 2 the result is 15; advanceTime 0 gives 0.
		for ( int i = 0; i < advanceTime; i++ ) {
			int collectUsed = (int)fighterRating["_meterials_advance_need"][i];
			usedMaterialCount += collectUsed;
		}
		return usedMaterialCount;
	}
	#endregion
}
