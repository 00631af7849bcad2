/*
 * Keeps the player's level records in a list plus a map from record Id to list position.
 * RefreshLevelDatas loads the full set in server order. UpdateLevelDatas merges by Id without
 * sorting and rebuilds the map only when it appends a record, since parsing in place leaves
 * positions unchanged.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class PlayerLevelDatas {
	#region property
	public List <LevelData> LevelDatas { get; private set; }
	public Dictionary <string, int>  LevelDataLookupMap { get; private set; }
	#endregion
	
	#region method
	public PlayerLevelDatas ( ) {
		LevelDatas = new List<LevelData> ( );
		LevelDataLookupMap = new Dictionary<string, int> ( );
	}
	
	public void RefreshLevelDatas( JsonData playerLevelDatas ) {
		LevelDatas.Clear ( );
		for ( int i = 0; i < playerLevelDatas.Count; i++ ) {
			JsonData jsonLevelData = playerLevelDatas[i];
			LevelData levelData = new LevelData ( );
			levelData.Parse ( jsonLevelData );
			LevelDatas.Add ( levelData );	
		}	
		RebuildLookupMap ( );
	}
	
	public void UpdateLevelDatas( JsonData updatedLevelDatas ) {
		for ( int i = 0; i < updatedLevelDatas.Count; i++ ) {
			JsonData jsonLevelData = updatedLevelDatas[i];
			string objId = (string)jsonLevelData["id"];
			LevelData levelData = GetLevelDataByObjectId ( objId );
			if ( levelData != null ) {
				levelData.Parse ( jsonLevelData );
			}	
			else {
				levelData = new LevelData ( );
				levelData.Parse ( jsonLevelData );
				LevelDatas.Add ( levelData );
				// Rebuilding right after each append lets later ids in the same batch find the new
				// record.
				RebuildLookupMap ( );
			}
		}
	}
	
	public LevelData GetLevelDataByObjectId( string id ) {
		int index = GetLevelDataIndexByObjectId ( id ); 
		if ( index >= 0  ) {
            return LevelDatas[ index ];	
		}		
		return null;
	}
	
	public LevelData GetLevelDataByTypeKey ( string typeKey ) {
		for ( int i = 0; i < LevelDatas.Count; i++ ) {
			if ( LevelDatas[i].LevelKey == typeKey ) {
				return LevelDatas[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Takes the last record in LevelDatas and returns the index of the last level in the chapter's
	/// static list whose id compares at or below that record's LevelKey. For chapter ids "a1",
	/// "a2", "a3" and last key "a2" the result is 1. LevelDatas must hold at least one record, and
	/// the result is 0 when the first id already compares higher.
	/// </summary>
	public int GetLevelIndexByChapterKey( string chapterKey ) {
		LevelData firstLevelData = LevelDatas[LevelDatas.Count - 1];
		JsonData levelDatas = DataMgr.Instance.LevelData[chapterKey];
		int levelIndex = 0;
		for ( int i = 0; i < levelDatas.Count; i++ ) {
			string levelKey = (string)levelDatas[i]["id"];
			if ( levelKey.CompareTo ( firstLevelData.LevelKey ) > 0 ) {
				break;
			}
			levelIndex = i;
		}
		return levelIndex;
	}
	
	private void RebuildLookupMap() {
		LevelDataLookupMap.Clear ( );
		for ( int i = 0; i < LevelDatas.Count; i++ ) {
			LevelDataLookupMap[LevelDatas[i].Id] = i;
		}
	}
	
	private int GetLevelDataIndexByObjectId( string id ) {
		if ( LevelDataLookupMap.ContainsKey ( id ) ) {
			return LevelDataLookupMap[id];
		}
		return -1;
	}
	#endregion
}
