/*
 * Loads the battle-related data tables through DataMgr into one lazily created shared instance and
 * answers queries on them. Preload must run before any query. It fills each table, builds id
 * lookups for chapters and levels, and maps store order values to row positions. It also adds a
 * derived enemy list to each blood-war enemy row and groups oil-field rows by zone. The query
 * methods turn ids into rows through the lookups, list a chapter's levels, pick a rank's PVP award
 * from rank ranges and find a blood-war bonus row by level.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class BattleDataMgr
{
    /// <summary>
    /// 章节数据
    /// </summary>
    public JsonData ChapterData { get; set; }

    /// <summary>
    /// 章节数据查找表, id->chapter index
    /// </summary>
    public JsonData ChapterDataLookup { get; set; }

    /// <summary>
    /// 本地关卡数据
    /// </summary>
    public JsonData LevelData { get; set; }

    /// <summary>
    /// 本地关卡数据查找表
    /// </summary>
    public JsonData LevelDataLookup { get; set; }

    /// <summary>
    /// 竞技场排名奖励数据
    /// </summary>
    public JsonData PvpPointAwardData { get; set; }

    /// <summary>
    /// PVP兑换数据
    /// </summary>
    public JsonData StorePvpData { get; set; }
    public Dictionary<int, int> StorePvpDataOrder { get; set; }

    /// <summary>
    /// 热血军战Boss数据
    /// </summary>
    public JsonData BloodWarEnemyData { get; set; }

    /// <summary>
    /// 热血军战关卡收益比
    /// </summary>
    public JsonData BloodWarLevelBonus { get; set; }

    /// <summary>
    /// 热血军战排名奖励
    /// </summary>
    public JsonData BloodWarRankBonus { get; set; }

    /// <summary>
    /// 热血军战数据
    /// </summary>
    public JsonData BloodWarEnemyLevelData { get; set; }

    /// <summary>
    /// 掠夺碎片关卡数据
    /// </summary>
    public JsonData LootFragmentEnemyData { get; set; }

    /// <summary>
    /// 掠夺碎片数据
    /// </summary>
    public JsonData LootFragmentEnemyLevelData { get; set; }

    /// <summary>
    /// 名词解释：
    /// 一个“油区” oil field 包含两个“油田” oil platform
    /// 为了突出玩家抢油是否成功的结果，我们把“油区”记为“成功仓库”，和“失败仓库”
    /// 显示在界面中，“油田”记为“仓库a”, “仓库b”
    /// </summary>
    public JsonData OilFieldData { get; set; }
    public Dictionary<int, List<JsonData>> OilFieldZoneMap { get; set; }

    #region 首席机长
    public JsonData WorldBossLevelData { get; set; }
    public JsonData WorldBossEnemyData { get; set; }
    #endregion

    /// <summary>
    /// 第一次载入数据
    /// </summary>
    public JsonData FirstBattleData { get; set; }

    public JsonData FirstBattleAction { get; set; }

    #region 单例
    private static BattleDataMgr _instance;
    /// <summary>
    /// Creates the single instance on first access. The private constructor leaves Instance as the
    /// only way to get one, and every table stays null until Preload runs.
    /// </summary>
    public static BattleDataMgr Instance
    {
        get
        {
            if (_instance == null)
                _instance = new BattleDataMgr();

            return _instance;
        }
    }

    private BattleDataMgr()
    {
    }
    #endregion

    /// <summary>
    /// 预载入数据底表
    /// DataMgr中缓存了资源数据
    /// </summary>
    public void Preload()
    {
        // 关卡数据读入
        ChapterData = DataMgr.LoadDataTable("chapter_data", false, "id");
        // Each lookup must be built after its table is loaded, because GetChapterDataById uses its
        // values as one-based positions into ChapterData.
        ChapterDataLookup = DataMgr.MakeLookupTable(ChapterData, "id");

        // 读入本地关卡数据
        LevelData = DataMgr.LoadDataTable("level_data", false, "id");
        // LevelDataLookup pairs with LevelData in the same way and serves GetLevelDataById.
        LevelDataLookup = DataMgr.MakeLookupTable(LevelData, "id");

        // 本地PVP奖励数据
        PvpPointAwardData = DataMgr.LoadDataTable("pvp_point_award_data", false, "id");

        // 兑换PVP数据
        StorePvpData = DataMgr.LoadDataTable("store_pvp_data", false, "id");
        // Maps each row's order value to that row's position, and a later row with the same order
        // value overwrites an earlier one. For example, rows with order 5 and 2 give {5:0, 2:1}.
        StorePvpDataOrder = new Dictionary<int, int>();
        for (int i = 0; i < StorePvpData.Count; i++)
        {
            StorePvpDataOrder[(int)StorePvpData[i]["order"]] = i;
        }

        // 热血军战Boss数据
        BloodWarEnemyData = DataMgr.LoadDataTable("blood_war_enemy_data", true, "id");
        for (int i = 0; i < BloodWarEnemyData.Count; i++)
        {
            JsonData enemyData = BloodWarEnemyData[i];
            // Each row gains a _enemy_list field holding the result of
            // GameUtils.GetArrayJsonData<string> on its enemy_list, and the enemy_list field
            // itself stays.
            enemyData["_enemy_list"] = GameUtils.GetArrayJsonData<string>(enemyData["enemy_list"]);
        }

        // 热血军战关卡收益比
        BloodWarLevelBonus = DataMgr.LoadDataTable("blood_war_level_bonus", false, "id");

        // 热血军战排名奖励
        BloodWarRankBonus = DataMgr.LoadDataTable("blood_war_rank_bonus", false, "id");

        // 热血军战关卡数据
        BloodWarEnemyLevelData = DataMgr.LoadDataTable("blood_war_enemy_level_data", false, "id");

        // 掠夺碎片Boss数据
        LootFragmentEnemyData = DataMgr.LoadDataTable("loot_fragment_enemy_data", false, "id");

        // 掠夺碎片关卡数据
        LootFragmentEnemyLevelData = DataMgr.LoadDataTable("loot_fragment_enemy_level_data", false, "id");

        // 掠夺资源点数据
        OilFieldData = DataMgr.LoadDataTable("oil_field_data", true, "id");
        // Groups rows by their integer zone and keeps table order within a zone; no limit is
        // placed on how many rows share a zone. For example, zones 1, 1, 2 give {1: [row0, row1],
        // 2: [row2]}.
        OilFieldZoneMap = new Dictionary<int, List<JsonData>>();
        for (int i = 0; i < OilFieldData.Count; i++)
        {
            JsonData oilField = OilFieldData[i];
            int zone = (int)oilField["zone"];
            List<JsonData> oilFieldList;
            if (OilFieldZoneMap.ContainsKey(zone))
            {
                oilFieldList = OilFieldZoneMap[zone];
            }
            else
            {
                oilFieldList = new List<JsonData>();
                OilFieldZoneMap.Add(zone, oilFieldList);
            }
            oilFieldList.Add(oilField);
        }

        //首席机长
        WorldBossLevelData = DataMgr.LoadDataTable("world_boss_level_data", false, "id");
        WorldBossEnemyData = DataMgr.LoadDataTable("world_boss_enemy_data", false, "id");

        //第一次载入数据
        FirstBattleData = DataMgr.LoadDataTable("first_battle_data", false, "id");
        FirstBattleAction = DataMgr.LoadDataTable("first_battle_action", false, "id");
    }

    /// <summary>
    /// 根据Key获得关卡数据
    /// </summary>
    /// <param name="levelId"></param>
    public JsonData GetLevelDataById(string levelId)
    {
        // Turns the id into a row, so a lookup value of 3 selects LevelData[2]. The id must exist
        // in LevelDataLookup.
        return LevelData[(int)LevelDataLookup[levelId] - 1];
    }
     
    /// <summary>
    /// 获得关卡数据
    /// </summary>
    /// <param name="chapterId"></param>
    /// <returns></returns>
    public JsonData GetChapterDataById(string chapterId)
    {
        return ChapterData[(int)ChapterDataLookup[chapterId] - 1];
    }

    public string GetChapterName(string chapterId)
    {
        // The display text here and in the three helpers below is built from the id alone, and no
        // table is read.
        return "CH." + chapterId;
    }

    public string GetChapterDesp(string chapterId)
    {
        return chapterId + "- 某军用机场，战机轰鸣。随着数架战机振翅起飞，航空兵某旅超低空飞行、大机群对抗空战等高难战术课目训练拉开序幕。";
    }

    public string GetLevelName(string levelId)
    {
        return "关卡" + levelId;
    }

    public string GetLevelDesp(string levelId)
    {
        return levelId + "- 数架战机振翅起飞，航空兵某旅超低空飞行、大机群对抗空战等高难战术课目训练拉开序幕。";
    }

    /// <summary>
    /// 获取当前解锁到的章节
    /// </summary>
    /// <returns></returns>
    public int GetLastUnlockedChapterIndex()
    {
        // Starts from the player's last level key. The returned position is zero-based, the form
        // LoadChapterLevels takes.
        JsonData lastLevelData = GetLevelDataById(GameData.Instance.CurrentPlayerData.mPlayerInfo.lastLevelDataKey);
        // This looks up ChapterDataLookup with id_chapter as a string key, as GetChapterDataById
        // does with a string id; the lookup holds the position plus one.
        return (int)ChapterDataLookup[(string)lastLevelData["id_chapter"]] - 1;
    }

    /// <summary>
    /// 获得当前章节的关卡列表
    /// </summary>
    /// <returns></returns>
    public JsonData LoadChapterLevels(int chapterIndex)
    {
        // Collects the rows of LevelData whose id_chapter equals the id of the row at
        // chapterIndex. An empty result is still a JsonData.
        JsonData chapterLevels = new JsonData();
        string currentChapterId = (string)ChapterData[chapterIndex]["id"];
        for (int i = 0; i < LevelData.Count; i++)
        {
            if ((string)LevelData[i]["id_chapter"] == currentChapterId)
            {
                // Rows are appended in LevelData order, so the list follows table order.
                chapterLevels.Add(LevelData[i]);
            }
        }
        return chapterLevels;
    }

    public static int GetChapterIndex(string levelId)
    {
        // Reads the characters at positions 2 and 3 as a number, so an id whose characters 2 to 5
        // are 0712 gives 7. Shorter ids or non-digits make Substring or int.Parse throw.
        return int.Parse(levelId.Substring(2, 2));
    }

    public static int GetLevelIndex(string levelId)
    {
        // Reads characters 4 and 5, so the same id gives 12; ids therefore need at least six
        // characters.
        return int.Parse(levelId.Substring(4, 2));
    }

    public int GetPvpPointAward(int rank)
    {
        for (int i = 0; i < PvpPointAwardData.Count; i++)
        {
            // Ranges are inclusive at both ends and checked in table order, so the first matching
            // row wins. A row with start_rank 1 and end_rank 10 matches rank 10.
            if (rank >= (int)PvpPointAwardData[i]["start_rank"] &&
                rank <= (int)PvpPointAwardData[i]["end_rank"])
            {
                return (int)PvpPointAwardData[i]["point_award"];
            }
        }
        // A rank outside every range, or an empty table, earns 0 points.
        return 0;
    }

    public JsonData GetBloodWarLevelBonusByLevel(int level)
    {
        for (int i = 0; i < BloodWarLevelBonus.Count; i++)
        {
            // Scans in table order and returns the first row whose level equals the argument; if
            // none matches, the caller gets null.
            if (level == (int)BloodWarLevelBonus[i]["level"])
            {
                return BloodWarLevelBonus[i];
            }
        }
        return null;
    }
}
