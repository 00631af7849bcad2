/*
 * Keeps the player's missiles in a list plus a map from missile Id to list position, which every
 * object-id lookup relies on. Refresh, update and delete keep the map in step with the list. Sort
 * lets callers reorder the list with any comparison and rebuilds the map afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class PlayerMissiles {
	#region property
	public List <Missile> Missiles { get; private set; }
	public Dictionary <string, int> MissileLookupMap  { get; private set; }
	#endregion
	
	#region method
	public PlayerMissiles ( ) {
		Missiles = new List<Missile> ( );
		MissileLookupMap = new Dictionary<string, int> ( );
	}
	
	public void RefreshMissiles( JsonData playerMissiles ) {
		Missiles.Clear ( );
		for ( int i = 0; i < playerMissiles.Count; i++ ) {
			JsonData missile = playerMissiles[i];
			Missile mis = new Missile ( );
			mis.Parse ( missile );
			Missiles.Add ( mis );	
		}	
		RebuildLookupMap ( );
	}
	
	public void UpdateMissiles( JsonData updatedMissiles ) {
		for ( int i = 0; i < updatedMissiles.Count; i++ ) {
			JsonData missile = updatedMissiles[i];
			string objId = (string)missile["id"];
			Missile mis = GetMissileByObjectId ( objId );
			if ( mis != null ) {
				mis.Parse ( missile );
			}	
			else {
				mis = new Missile ( );
				mis.Parse ( missile );
				Missiles.Add ( mis );
				// Rebuilding after each append lets later ids in the same batch find the new
				// missile.
				RebuildLookupMap ( );
			}
		}
	}
	
	public void DeleteMissiles ( JsonData deletedMissiles  ) {
		for ( int i = 0; i < deletedMissiles.Count; i++ ) {
			JsonData missileData = deletedMissiles[i];
			string objId = (string)missileData["id"];
			int index = GetMissileIndexByObjectId ( objId );
			if ( index >= 0 ) {
				// RemoveAt shifts every later missile down one place, so the map is rebuilt before
				// the next id is resolved; ids that are not found are skipped.
				Missiles.RemoveAt ( index );
				RebuildLookupMap ( );
			}
		}
	}
	
	public void Sort ( System.Comparison<Missile> comparison ) {
		Missiles.Sort ( comparison );
		RebuildLookupMap ( );
	}
	
	public Missile GetMissileByObjectId( string id ) {
		int index = GetMissileIndexByObjectId ( id ); 
		if ( index >= 0  ) {
            return Missiles[ index ];	
		}		
		return null;
	}

	public Missile GetMissileByTypeKey ( string typeKey ) {
		for ( int i = 0; i < Missiles.Count; i++ ) {
			if ( Missiles[i].MissileKey == typeKey ) {
				return Missiles[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Collects every missile with this type key, where GetMissileByTypeKey returns only the first;
	/// the list is empty when none match.
	/// </summary>
	public List <Missile> GetMissileListByTypeKey ( string typeKey ) {
		List <Missile> missiles = new List<Missile> ( );
		for ( int i = 0; i < Missiles.Count; i++ ) {
			if ( Missiles[i].MissileKey == typeKey ) {
				missiles.Add ( Missiles[i] );
			}
		}
		return missiles;
	}
		
	private void RebuildLookupMap() {
		MissileLookupMap.Clear ( );
		for ( int i = 0; i < Missiles.Count; i++ ) {
			MissileLookupMap[Missiles[i].Id] = i;
		}
	}
	
	private int GetMissileIndexByObjectId( string id ) {
		if ( MissileLookupMap.ContainsKey ( id ) ) {
			return MissileLookupMap[id];
		}
		return -1;
	}
	#endregion
}
