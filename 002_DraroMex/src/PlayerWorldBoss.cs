/*
 * Holds a player's world boss totals, parsed from JSON: damage dealt, number of attacks, and the
 * last attack time.
 */
using System;

public class PlayerWorldBoss
{
    public long Damage {
        get;
        set;
    }

    public int Times {
        get;
        set;
    }

    public DateTime LastAttackTime {
        get;
        set;
    }

    public PlayerWorldBoss ()
    {
        Damage = 0;
        Times = 0;
        // Defaults to the current local time until Parse replaces it with the server timestamp.
        LastAttackTime = System.DateTime.Now;
    }

    public void Parse (LitJson.JsonData data)
    {
        Damage = (long)data ["damage"];
        Times = (int)data ["times"];
        // The millisecond value is converted through Watch.LongToDateTime.
        LastAttackTime = Britero.Core.Watch.LongToDateTime ((long)data ["lastAtkTime"]);
    }
}
