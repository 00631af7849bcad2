/*
 * Holds the player's PvP state: its id, current rank and two ranking lists read from "topPvpRank"
 * and "bottomPvpRank". Parse clears each list before refilling it, so the list objects stay the
 * same while their contents are replaced.
 */
using UnityEngine;
using LitJson;

public class PlayerPvpState {
	public PlayerPvpState ( ) {
		Id = string.Empty;
		CurrentRank = 0;
		TopPvpRank = new System.Collections.Generic.List<PvpRanking> ( );
		BottomPvpRank = new System.Collections.Generic.List<PvpRanking> ( );
	}

	public string Id { get; set; }
	public int CurrentRank { get; set; }
	public System.Collections.Generic.List<PvpRanking> TopPvpRank { get; set; }
	public System.Collections.Generic.List<PvpRanking> BottomPvpRank { get; set; }

	public void Parse ( JsonData data ) {
		Id = (string)data["id"];
		CurrentRank = (int)data["currentRank"];

		TopPvpRank.Clear ( );
		JsonData topPvpRankData = data["topPvpRank"];
		for ( int i = 0; i < topPvpRankData.Count; i++ ) {
			PvpRanking record = new PvpRanking ( );
			record.Parse ( topPvpRankData[i] );
			TopPvpRank.Add ( record );
		}

		BottomPvpRank.Clear ( );
		JsonData bottomPvpRankData = data["bottomPvpRank"];
		for ( int i = 0; i < bottomPvpRankData.Count; i++ ) {
			PvpRanking record = new PvpRanking ( );
			record.Parse ( bottomPvpRankData[i] );
			BottomPvpRank.Add ( record );
		}
	}
}
