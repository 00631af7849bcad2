/*
 * Sorts the player's fragment stacks into two dictionaries, missile and engine, each keyed by the
 * type row's "id_missile" string and holding a list of stacks. For each incoming stack, every
 * entry point looks up its type row in DataMgr.FragmentType and derives a number from the key.
 * That number is compared with TypeData's "missile" and "equipment_armor" values to pick the
 * dictionary. RefreshFragment rebuilds both dictionaries, UpdateFragment merges by stack Id, and
 * DeleteFragment removes by stack Id and drops a key once its list is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class PlayerFragments {
	#region method
	public PlayerFragments ( ) {
		MissileFragments = new Dictionary<string, List<Fragment>> ( );
		EngineFragments = new Dictionary<string, List<Fragment>> ( );
	}

	public Dictionary <string, List<Fragment>> MissileFragments { get; private set; }
	public Dictionary <string, List<Fragment>> EngineFragments { get; private set; }

	public void RefreshFragment( JsonData playerFragments ) {
		// A full refresh starts both dictionaries empty and then appends stacks in the order
		// received.
		MissileFragments.Clear ( );
		EngineFragments.Clear ( );

		JsonData fragmentTypes = DataMgr.Instance.FragmentType;
		for ( int i = 0; i < playerFragments.Count; i++ ) {
			JsonData jsonFragmetStack = playerFragments[i];
			Fragment fragmentStack = new Fragment ( );
			fragmentStack.Parse ( jsonFragmetStack );

			JsonData jsonFragmentType = fragmentTypes[fragmentStack.TypeId];
			string idType = (string)jsonFragmentType["id_missile"];
			// The category number is the key with its last four characters dropped, so "1230001"
			// gives 123. The key therefore needs more than four characters for Substring and
			// int.Parse to succeed.
			int type = int.Parse ( idType.Substring(0, idType.Length-4) );

			Dictionary <string, List<Fragment>> fragmentsContainer = null;
			if ( type == (int)DataMgr.Instance.TypeData["missile"] ) {
				fragmentsContainer = MissileFragments;
			}
			else if ( type == (int)DataMgr.Instance.TypeData["equipment_armor"] ) {
				fragmentsContainer = EngineFragments;
			}

			// Stacks that share a type key collect in one list.
			if ( fragmentsContainer.ContainsKey ( idType ) ) {
				List<Fragment> fragmentStacks = fragmentsContainer[idType];
				fragmentStacks.Add ( fragmentStack );
			}
			else {
				List<Fragment> fragmentStacks = new List<Fragment> ( );
				fragmentStacks.Add ( fragmentStack );
				fragmentsContainer.Add ( idType, fragmentStacks );
			}
		}
	}

	public void UpdateFragment( JsonData playerFragments ) {
		JsonData fragmentTypes = DataMgr.Instance.FragmentType;
		for ( int i = 0; i < playerFragments.Count; i++ ) {
			JsonData jsonFragmetStack = playerFragments[i];
			Fragment updatedFragmentStack = new Fragment ( );
			updatedFragmentStack.Parse ( jsonFragmetStack );
			
			JsonData jsonFragmentType = fragmentTypes[updatedFragmentStack.TypeId];
			string idType = (string)jsonFragmentType["id_missile"];
			int type = int.Parse ( idType.Substring(0, idType.Length-4) );

			Dictionary <string, List<Fragment>> fragmentsContainer = null;
			if ( type == (int)DataMgr.Instance.TypeData["missile"] ) {
				fragmentsContainer = MissileFragments;
			}
			else if ( type == (int)DataMgr.Instance.TypeData["equipment_armor"] ) {
				fragmentsContainer = EngineFragments;
			}

			if ( fragmentsContainer.ContainsKey ( idType ) ) {
				List<Fragment> fragmentStacks = fragmentsContainer[idType];
				// Matching is by stack Id within the type's list. A known stack is reparsed in
				// place, so code holding that object sees the new values; an unknown stack is
				// appended.
				Fragment originalFragmentStack = GetFragmentById ( fragmentStacks, updatedFragmentStack.Id );

				if ( originalFragmentStack == null ) {
					fragmentStacks.Add ( updatedFragmentStack );
				}
				else {
					originalFragmentStack.Parse ( jsonFragmetStack );
				}
			}
			else {
				List<Fragment> fragmentStacks = new List<Fragment> ( );
				fragmentStacks.Add ( updatedFragmentStack );
				fragmentsContainer.Add ( idType, fragmentStacks );
			}
		}
	}

	public void DeleteFragment( JsonData playerFragments ) {
		JsonData fragmentTypes = DataMgr.Instance.FragmentType;
		for ( int i = 0; i < playerFragments.Count; i++ ) {
			JsonData jsonFragmetStack = playerFragments[i];
			// The incoming entry is parsed only to learn its TypeId and Id; the stored object with
			// that Id is the one removed.
			Fragment updatedFragmentStack = new Fragment ( );
			updatedFragmentStack.Parse ( jsonFragmetStack );
			
			JsonData jsonFragmentType = fragmentTypes[updatedFragmentStack.TypeId];
			string idType = (string)jsonFragmentType["id_missile"];
			int type = int.Parse ( idType.Substring(0, idType.Length-4) );

			Dictionary <string, List<Fragment>> fragmentsContainer = null;
			if ( type == (int)DataMgr.Instance.TypeData["missile"] ) {
				fragmentsContainer = MissileFragments;
			}
			else if ( type == (int)DataMgr.Instance.TypeData["equipment_armor"] ) {
				fragmentsContainer = EngineFragments;
			}

			if ( fragmentsContainer.ContainsKey ( idType ) ) {
				List<Fragment> fragmentStacks = fragmentsContainer[idType];
				Fragment originalFragmentStack = GetFragmentById ( fragmentStacks, updatedFragmentStack.Id );
				if ( originalFragmentStack != null ) {
					fragmentStacks.Remove ( originalFragmentStack );
				}

				// Dropping the key once its list empties leaves no empty list behind for that
				// type.
				if ( fragmentStacks.Count == 0 ) {
					fragmentsContainer.Remove ( idType );
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the first stack in the given list with this TypeId, or null.
	/// </summary>
	public static Fragment GetFragmentByTypeId ( List <Fragment> list, string typeId ) {
		for ( int i = 0; i < list.Count; i++ ) {
			if ( typeId == list[i].TypeId ) {
				return list[i];
			}
		}
		return null;
	}

	private static Fragment GetFragmentById ( List <Fragment> list, string id ) {
		for ( int i = 0; i < list.Count; i++ ) {
			if ( id == list[i].Id ) {
				return list[i];
			}
		}
		return null;
	}
	#endregion
}
