/*
 * Holds the player's PvE rank, score and next refresh time. The constructor uses the current Watch
 * time until Parse fills the values from server keys.
 */
using UnityEngine;
using Britero.Core;
using LitJson;

public class PlayerPveRanking {
	public int Ranking { get; set; }
	public int Score { get; set; }
	public System.DateTime NextRefreshTime { get; set; }

	public PlayerPveRanking ( ) {
		Ranking = 0;
		Score = 0;
		NextRefreshTime = Watch.Instance.Now;
	}

	public void Parse ( JsonData data ) {
		Ranking = (int)data["myRank"];
		Score = (int)data["score"];
		NextRefreshTime = Watch.LongToDateTime ( (long)data["nextUpdateTime"] );
	}
}
