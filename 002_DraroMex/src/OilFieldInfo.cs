/*
 * Holds one oil field entry. Parse applies a possibly partial JSON object: id and playerId are
 * always read, and every other key is applied only when present, so earlier values survive a key
 * that is absent.
 */
using System;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using Britero.Core;

public class OilFieldInfo
{
    public OilFieldInfo()
    {
        Id = String.Empty;
        PlayerId = String.Empty;
        // EndTime is left at default(DateTime) until startTime or buyTimes is parsed.
        StartTime = DateTime.Now;
        BuyTimes = 0;
        NickName = String.Empty;
        Level = 0;
    }

    public string Id { get; set; }
    public string PlayerId { get; set; }
    public DateTime StartTime { get; set; }
    public int BuyTimes { get; set; }
    public string NickName { get; set; }
    public int Level { get; set; }
    public DateTime EndTime { get; set; }

    public void Parse(JsonData data)
    {
        Id = (string)data["id"];
        PlayerId = (string)data["playerId"];
        if (((IDictionary)data).Contains("startTime"))
        {
            StartTime = Watch.LongToDateTime((long)data["startTime"]);
            // Set here too, so an entry that has startTime but no buyTimes still gets the base
            // 8-hour window.
            EndTime = StartTime.AddHours(8);
        }
        if (((IDictionary)data).Contains("buyTimes"))
        {
            BuyTimes = (int)data["buyTimes"];
            // Recomputed from StartTime (base 8 hours plus 8 per buy), so a payload with
            // buyTimes but no startTime does not stack onto the previous end.
            EndTime = StartTime.AddHours(8 + 8 * BuyTimes);
        }
        if (((IDictionary)data).Contains("nickName"))
        {
            NickName = (string)data["nickName"];
        }
        if (((IDictionary)data).Contains("level"))
        {
            Level = (int)data["level"];
        }
    }
}
