/*
 * Holds one store fighter entry parsed from JSON: its id, a daily count, and four timestamps. Each
 * timestamp arrives as milliseconds since the Unix epoch and is turned into a local DateTime.
 */
using System;

public class PlayerStoreFighter
{
    public string Id {
        get;
        set;
    }

    public int DailyCount0 {
        get;
        set;
    }

    public DateTime NextDailyCountResetTime0 {
        get;
        set;
    }

    public DateTime NextStartTime0 {
        get;
        set;
    }

    public DateTime NextStartTime1 {
        get;
        set;
    }

    public DateTime NextStartTime2 {
        get;
        set;
    }

    public PlayerStoreFighter ()
    {
        Id = string.Empty;

        // The time fields keep their default DateTime value until Parse runs.
        DailyCount0 = 0;
    }

    public void Parse (LitJson.JsonData data)
    {
        Id = (string)data ["id"];

        DailyCount0 = (int)data ["dailyCount0"];

        // The epoch is treated as UTC and shifted to the device's local zone before the
        // milliseconds are added. For example, 86400000 gives one day after the local epoch.
        NextDailyCountResetTime0 = TimeZone.CurrentTimeZone.ToLocalTime (new DateTime (1970, 1, 1));
        NextDailyCountResetTime0 = NextDailyCountResetTime0.AddMilliseconds ((long)data ["nextDailyCountResetTime0"]);

        NextStartTime0 = TimeZone.CurrentTimeZone.ToLocalTime (new DateTime (1970, 1, 1));
        NextStartTime0 = NextStartTime0.AddMilliseconds ((long)data ["nextStartTime0"]);
        NextStartTime1 = TimeZone.CurrentTimeZone.ToLocalTime (new DateTime (1970, 1, 1));
        NextStartTime1 = NextStartTime1.AddMilliseconds ((long)data ["nextStartTime1"]);
        NextStartTime2 = TimeZone.CurrentTimeZone.ToLocalTime (new DateTime (1970, 1, 1));
        NextStartTime2 = NextStartTime2.AddMilliseconds ((long)data ["nextStartTime2"]);
    }
}
