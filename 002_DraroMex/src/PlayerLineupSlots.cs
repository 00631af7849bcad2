/*
 * Keeps lineup slots in a list plus a map from slot Id to list position. RefreshLineupSlots loads
 * the full set in server order. UpdatedLineupSlots merges by Id, then sorts with
 * LineupSlot.SortByDefault and rebuilds the map so positions match the new order.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class PlayerLineupSlots {
	#region property
	public List <LineupSlot> LineupSlots { get; private set; }
	public Dictionary <string, int> LineupLookupMap  { get; private set; }
	#endregion
	
	#region method
	public PlayerLineupSlots ( ) {
		LineupSlots = new List<LineupSlot> ( );
		LineupLookupMap = new Dictionary<string, int> ( );
	}
	
	public void RefreshLineupSlots( JsonData playerLineupSlots ) {
		LineupSlots.Clear ( );
		for ( int i = 0; i < playerLineupSlots.Count; i++ ) {
			JsonData lineupSlot = playerLineupSlots[i];
			LineupSlot lineup = new LineupSlot ( );
			lineup.Parse ( lineupSlot );
			LineupSlots.Add ( lineup );	
		}	
		RebuildLookupMap ( );
	}
	
	public void UpdatedLineupSlots( JsonData updatedLineupSlots ) {
		for ( int i = 0; i < updatedLineupSlots.Count; i++ ) {
			JsonData lineupSlot = updatedLineupSlots[i];
			string objId = (string)lineupSlot["id"];
			// The lookup uses the map from before this batch, which is rebuilt only after the
			// loop; an unknown Id is appended.
			LineupSlot lineup = GetLineupSlotByObjectId ( objId );
			if ( lineup != null ) {
				lineup.Parse ( lineupSlot );
			}	
			else {
				lineup = new LineupSlot ( );
				lineup.Parse ( lineupSlot );
				LineupSlots.Add ( lineup );
			}
		}
		
		LineupSlots.Sort ( LineupSlot.SortByDefault );
		RebuildLookupMap ( );
	}
	
	public LineupSlot GetLineupSlotByObjectId( string id ) {
		int index = GetLineupSlotIndexByObjectId ( id ); 
		if ( index >= 0  ) {
            return LineupSlots[ index ];	
		}		
		return null;
	}
		
	/// <summary>
	/// Indexer assignment lets a repeated Id overwrite rather than throw, so the later position is
	/// kept.
	/// </summary>
	private void RebuildLookupMap() {
		LineupLookupMap.Clear ( );
		for ( int i = 0; i < LineupSlots.Count; i++ ) {
			LineupLookupMap[LineupSlots[i].Id] = i;
		}
	}
	
	private int GetLineupSlotIndexByObjectId( string id ) {
		if ( LineupLookupMap.ContainsKey ( id ) ) {
			return LineupLookupMap[id];
		}
		return -1;
	}
	#endregion
}
