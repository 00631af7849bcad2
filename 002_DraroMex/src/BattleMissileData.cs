/*
 * Resolves one missile type and level into battle values from the DataMgr missile-type table.
 * Areas is split on ':' and left null when area is "-1" or empty.
 */
using LitJson;

public class BattleMissileData
{
    public BattleMissileData(string missileTypeId, int level)
    {
        MissileTypeId = missileTypeId;
        JsonData missileTypeData = DataMgr.Instance.MissileType[MissileTypeId];

        Type = (int)missileTypeData["type"];
        // Power grows by growth/10 per level above 1: base 50, growth 15 and level 3 give 50 + 30
        // / 10 = 53.
        Power = (int)missileTypeData["base_power"] + (level - 1) * (int)missileTypeData["growth_power"] / 10;
        FireRound = (int)missileTypeData["fire_round"];
        Rating = (int)missileTypeData["rating"];

        string area = (string)missileTypeData["area"];
        if (area != "-1" && area.Length > 0)
        {
            Areas = area.Split(':');
        }
    }

    public string MissileTypeId { get; set; }
    public int Type { get; private set; }
    public int Power { get; private set; }
    public int FireRound { get; private set; }
    public int Rating { get; private set; }
    public string[] Areas { get; private set; }
}
