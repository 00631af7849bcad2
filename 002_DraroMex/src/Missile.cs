/*
 * Holds one missile the player owns. Parse fills its fields from a server JSON object, looks up
 * the static type row in DataMgr by MissileKey, and derives Power from that row. MakeDummyMissile
 * builds a level-1 preview from a type key alone. GetName and GetDescription read text keyed by
 * the static row's id. The four Sort functions pack quality, level and lineup slotting into one
 * integer score, put higher scores first and break ties by the static id in reverse string order;
 * they and the text getters all need StaticData set first.
 */
using System;
using LitJson;
using Britero.Core;

public class Missile
{
    public Missile()
    {
        Id = String.Empty;
        MissileKey = String.Empty;
        LineupSlotId = String.Empty;
        Level = 1;
        Exp = 0;
        ExpInCurrentLevel = 0;
        // Defaults to the non-innate enum value, cast to int because the property is stored as an
        // int.
        IsInnateMissile = (int)Defines.is_innate_missile.is_innate_no;
    }

    public string Id { get; set; }
    public string MissileKey { get; set; }
    public string LineupSlotId { get; set; }

    public int Level { get; set; }
    public long Exp { get; set; }
    public long ExpInCurrentLevel { get; set; }

    public int IsInnateMissile { get; set; }
    public JsonData StaticData { get; set; }

    /// <summary>
    /// Set only by MakeDummyMissile and Parse, so it stays 0 on an instance built with the
    /// constructor alone.
    /// </summary>
    public int Power { get; private set; }

    public static Missile MakeDummyMissile(string missileTypeId)
    {
        Missile missile = new Missile();
        missile.Id = String.Empty;
        missile.MissileKey = missileTypeId;

        missile.StaticData = DataMgr.Instance.MissileType[missileTypeId];
        // The result is base_power + ((Level - 1) * growth_power) / 10, using integer division
        // after the multiply. Level is still 1 here from the constructor, so a dummy's Power
        // always equals base_power.
        missile.Power = (int)missile.StaticData["base_power"] +
            (missile.Level - 1) * (int)missile.StaticData["growth_power"] / 10;

        return missile;
    }

    public void Parse(JsonData data)
    {
        Id = (string)data["id"];
        MissileKey = (string)data["missileKey"];
        LineupSlotId = (string)data["lineupSlotId"];

        Level = (int)data["level"];
        Exp = (long)data["exp"];
        ExpInCurrentLevel = (long)data["expInCurrentLevel"];
        IsInnateMissile = (int)data["isInnateMissile"];

        // This lookup uses the MissileKey read above, so it must come after that assignment.
        // Example: base_power 100, growth_power 25, Level 5 gives 4 * 25 = 100, then 100 / 10 =
        // 10, so Power is 110.
        StaticData = DataMgr.Instance.MissileType[MissileKey];
        Power = (int)StaticData["base_power"] + (Level - 1) * (int)StaticData["growth_power"] / 10;
    }

    public string GetName()
    {
        // 名字以 name_<missileId> 的形式存在 TextData 中
        string textKey = "name_" + (string)StaticData["id"];
        string keyValue = TextData.Instance[textKey];

        return keyValue;
    }

    public string GetDescription()
    {
        // 简介以 desc_<missileId> 的形式存在 TextData 中
        string textKey = "desc_" + (string)StaticData["id"];
        string keyValue = TextData.Instance[textKey];

        return keyValue;
    }

    /// <summary>
    /// Score = 10000 if slotted in a lineup, plus quality * 1000, plus Level. Example: slotted,
    /// quality 2, level 5 gives 12005, and unslotted, quality 5, level 30 gives 5030, so the
    /// slotted missile comes first.
    /// </summary>
    public static int SortByDefaultFunc(Missile a, Missile b)
    {
        Int32 x = a.LineupSlotId == string.Empty ? 0 : 10000;
        Int32 y = b.LineupSlotId == string.Empty ? 0 : 10000;

        x += (int)a.StaticData["quality"] * 1000 + a.Level;
        y += (int)b.StaticData["quality"] * 1000 + b.Level;

        if (x < y)
            return 1;
        if (x > y)
            return -1;

        // Equal scores fall back to the static id compared in reverse, so ties still get a
        // repeatable order.
        return -1 * ((string)a.StaticData["id"]).CompareTo((string)b.StaticData["id"]);
    }

    public static int SortByRatingDownFunc(Missile a, Missile b)
    {
        // Swapping the arguments reverses the whole order, tie-break included, so the lowest
        // rating comes first.
        return SortByRatingUpFunc(b,a);
    }

    public static int SortByRatingUpFunc(Missile a, Missile b)
    {
        // Quality dominates (times 10000), then level (times 10), with lineup slotting adding 1
        // only to split equal quality and level. Example: quality 3, level 12, slotted gives
        // 30121.
        Int32 x = (int)a.StaticData["quality"] * 10000 + a.Level * 10;
        Int32 y = (int)b.StaticData["quality"] * 10000 + b.Level * 10;

        x += a.LineupSlotId == string.Empty ? 0 : 1;
        y += b.LineupSlotId == string.Empty ? 0 : 1;

        if (x < y)
            return 1;
        if (x > y)
            return -1;

        return -1 * ((string)a.StaticData["id"]).CompareTo((string)b.StaticData["id"]);
    }

    public static int SortByLevelFunc(Missile a, Missile b)
    {
        // Level dominates here (times 10000), quality is secondary (times 10), and lineup slotting
        // adds 1. Example: level 12, quality 3, unslotted gives 120030.
        Int32 x = (int)a.StaticData["quality"] * 10 + a.Level * 10000;
        Int32 y = (int)b.StaticData["quality"] * 10 + b.Level * 10000;

        x += a.LineupSlotId == string.Empty ? 0 : 1;
        y += b.LineupSlotId == string.Empty ? 0 : 1;

        if (x < y)
            return 1;
        if (x > y)
            return -1;

        return -1 * ((string)a.StaticData["id"]).CompareTo((string)b.StaticData["id"]);
    }

    public static int SortByQualityLevelFunc(Missile a, Missile b)
    {
        // Same weighting as SortByRatingUpFunc but with no lineup term, so slotted and unslotted
        // missiles of equal quality and level tie on score.
        Int32 x = (int)a.StaticData["quality"] * 10000 + a.Level * 10;
        Int32 y = (int)b.StaticData["quality"] * 10000 + b.Level * 10;

        if (x < y)
            return 1;
        if (x > y)
            return -1;

        return -1 * ((string)a.StaticData["id"]).CompareTo((string)b.StaticData["id"]);
    }
}
