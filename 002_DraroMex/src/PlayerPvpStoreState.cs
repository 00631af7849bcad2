/*
 * Holds a player's PVP store state. Parse reads the highest rank and two comma-separated strings
 * of buy counts into integer lists, replacing any earlier contents.
 */
using System.Collections.Generic;

public class PlayerPvpStoreState
{
    public int MaxRank{ get; set; }
    public List<int> DailyBuyCountList{ get; set; }
    public List<int> TotalBuyCountList{ get; set; }

    public PlayerPvpStoreState()
    {
        MaxRank = 0;
        DailyBuyCountList = new List<int>();
        TotalBuyCountList = new List<int>();
    }

    public void Parse(LitJson.JsonData data)
    {
        MaxRank = (int)data["maxRank"];
        DailyBuyCountList.Clear();
        // For example, "3,0,1" becomes [3,0,1]. An empty string or a non-numeric part makes
        // int.Parse throw, and by then the daily list has already been cleared.
        string[] dailyBuyCountArray = ((string)data["dailyBuyCount"]).Split(',');
        for (int i = 0; i < dailyBuyCountArray.Length; ++i)
        {
            DailyBuyCountList.Add(int.Parse(dailyBuyCountArray[i]));
        }
        TotalBuyCountList.Clear();
        string[] totalBuyCountArray = ((string)data["totalBuyCount"]).Split(',');
        for (int i = 0; i < totalBuyCountArray.Length; ++i)
        {
            TotalBuyCountList.Add(int.Parse(totalBuyCountArray[i]));
        }
    }
}
