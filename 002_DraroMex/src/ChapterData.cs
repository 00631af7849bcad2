/*
 * Holds one chapter's progress record, with star counts and an energy reward state. Fields start
 * empty or zero until Parse copies them from fixed camel-case keys.
 */
using LitJson;

public class ChapterData
{
    public string Id { get; set; }

    public string ChapterKey { get; set; }

    public int CurrentChapterStarCount { get; set; }

    public int ChapterStarCountMax { get; set; }

    public int EnergyRewardState { get; set; }

    public ChapterData()
    {
        Id = string.Empty;
        ChapterKey = string.Empty;
        CurrentChapterStarCount = 0;
        ChapterStarCountMax = 0;
        EnergyRewardState = 0;
    }

    /// <summary>
    /// Parse replaces every field, and a missing key or mismatched type makes the cast fail.
    /// </summary>
    public void Parse(JsonData data)
    {
        Id = (string)data["id"];
        ChapterKey = (string)data["chapterKey"];
        CurrentChapterStarCount = (int)data["currentChapterStarCount"];
        ChapterStarCountMax = (int)data["chapterStarCountMax"];
        EnergyRewardState = (int)data["energyRewardState"];
    }
}
