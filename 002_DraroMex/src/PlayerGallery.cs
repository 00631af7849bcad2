/*
 * Holds the player's gallery ids as strings. Parse rebuilds the set from a nested array, and the
 * set is queried by fighter type id.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class PlayerGallery {

	#region property
	public HashSet<string> GalleryIdSet { get; set; }
	#endregion

	#region method
	public PlayerGallery () {
		GalleryIdSet = new HashSet<string> ();
	}

	public void Parse( JsonData playerGallery ) {
		GalleryIdSet.Clear ( );
		for ( int i = 0; i < playerGallery.Count; i++ ) {
			JsonData rankData = playerGallery[i];
			for ( int j = 0; j < rankData.Count; j++ ) {
				int idValue = (int)rankData[j];
				// The outer index sets the thousands part and the inner value is added, so i = 0
				// with value 7 gives 10000 + 2000 + 7 = 12007, stored as "12007".
				int galleryId = 10000 + (i + 2) * 1000 + idValue;
				GalleryIdSet.Add (string.Empty + galleryId);
			}
		}
	}

	public bool IsFighterInGallery ( string fighterTypeId ) {
		return GalleryIdSet.Contains (fighterTypeId);
	}
}
#endregion
