/*
 * Stores fragment owners grouped by fragment type, replacing one type's group per call and leaving
 * other groups untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class PlayerFragmentOwners  {
	#region property
	public Dictionary<string, List <FragmentOwner>> FragmentOwners  { get; private set; }
	#endregion
	
	#region method
	public PlayerFragmentOwners ( ) {
		FragmentOwners = new Dictionary<string, List<FragmentOwner>> ( );
	}

	public void RefreshFragmentOwners ( JsonData playerFragmentOwners ) {
		int total = playerFragmentOwners.Count;
		// An empty array changes nothing.
		if ( total <= 0 ) {
			return;
		}
		
		// The key comes from the first entry only, so every entry in this call is filed under that
		// typeId.
		string fragmentKey = (string)playerFragmentOwners[0]["typeId"];
		List<FragmentOwner> owners;
		if ( FragmentOwners.ContainsKey ( fragmentKey ) ) {
			owners = FragmentOwners[fragmentKey];
		}
		else {
			owners = new List<FragmentOwner> ( );
			FragmentOwners.Add ( fragmentKey, owners );
		}
		owners.Clear ( );
		
		for ( int i = 0; i < total; i++ ) {
			FragmentOwner owner = new FragmentOwner ( );
			owner.Parse ( playerFragmentOwners[i] );
			owners.Add ( owner );
		}
	}
	#endregion
}
