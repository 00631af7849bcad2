/*
 * Builds the PVE ranking as a list of PveRanking rows, one per element of the JSON array, in array
 * order.
 */
using System.Collections.Generic;

public class PveRankingList
{
    public List<PveRanking> RankingList { get; set; }

    public PveRankingList ()
    {
        RankingList = new List<PveRanking> ();
    }

    public void Parse (LitJson.JsonData data)
    {
        // Earlier rows are dropped, so each Parse reflects only the latest data.
        RankingList.Clear ();
        for (int i = 0; i < data.Count; ++i) {
            PveRanking pveRanking = new PveRanking ();
            pveRanking.Parse (data [i]);
            RankingList.Add (pveRanking);
        }
    }
}
