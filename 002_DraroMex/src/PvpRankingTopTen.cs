using System.Collections.Generic;

/// <summary>
/// Holds the PVP top ranking as a list of PvpRanking entries. Parse replaces it with one entry per
/// element of the JSON array, and keeps as many entries as the array contains.
/// </summary>
public class PvpRankingTopTen
{
    public List<PvpRanking> TopTenList{ get; set; }

    public PvpRankingTopTen ()
    {
        TopTenList = new List<PvpRanking> ();
    }

    public void Parse (LitJson.JsonData data)
    {
        TopTenList.Clear ();
        // Each element is parsed into a new PvpRanking, including its nested player data.
        for (int i = 0; i < data.Count; ++i) {
            PvpRanking pvpRanking = new PvpRanking ();
            pvpRanking.Parse (data [i]);
            TopTenList.Add (pvpRanking);
        }
    }
}
