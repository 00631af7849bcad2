/*
 * Holds one blood-war ranking entry. The constructor sets empty strings and zeros, and Parse
 * overwrites every field from a JsonData object by fixed key names.
 */
using LitJson;

public class BloodWarRanking
{
    public string Id { get; set; }

    public string PlayerId { get; set; }

    public string NickName { get; set; }

    public int PlayerLevel { get; set; }

    public int Level { get; set; }

    public int Score { get; set; }

    public int TimesInRanking { get; set; }

    public BloodWarRanking()
    {
        Id = string.Empty;
        PlayerId = string.Empty;
        NickName = string.Empty;
        PlayerLevel = 0;
        Level = 0;
        Score = 0;
        TimesInRanking = 0;
    }

    /// <summary>
    /// Every key must be present with a matching type, since LitJson's explicit casts throw when
    /// the held type differs.
    /// </summary>
    public void Parse(JsonData data)
    {
        Id = (string)data["id"];
        PlayerId = (string)data["playerId"];
        NickName = (string)data["nickName"];
        PlayerLevel = (int)data["playerLevel"];
        Level = (int)data["level"];
        Score = (int)data["score"];
        TimesInRanking = (int)data["timesInRanking"];
    }
}
