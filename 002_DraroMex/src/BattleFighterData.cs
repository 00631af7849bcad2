/*
 * Builds the battle-time stat record for one fighter type. The constructor copies the type's fixed
 * combat values from the DataMgr fighter-type table, while Attack, Defence, Hp and Energy start at
 * zero and are filled in by whoever creates the object. SetupAbilityEffects reads the same table
 * row's ability list, keeps the abilities unlocked by an advance level, and sums their effect
 * parameters per effect type into a map that GetAbilityEffectParam answers from. ToJsonData
 * flattens the stats and the advance level into a JSON object, but not the merged effect map.
 */
using System.Collections.Generic;
using LitJson;

public class BattleFighterData
{
    public BattleFighterData(string fighterTypeId)
    {
        FighterTypeId = fighterTypeId;
        // Indexing the table with the id is expected to find a row; every value below is read by a
        // direct int or string cast, so each key must be present with that JSON type.
        JsonData fighterTypeData = DataMgr.Instance.FighterType[FighterTypeId];

        Rating = (int)fighterTypeData["rating"];
        Series = (int)fighterTypeData["series"];
        InnateMissileType = (string)fighterTypeData["id_innate_missile"];

        AttackRange = (int)fighterTypeData["attack_range"];
        DizzyRound = (int)fighterTypeData["dizzy_round"];
        DizzyOdds = (int)fighterTypeData["dizzy_odds"];
        AntihurtRound = (int)fighterTypeData["antihurt_round"];
        AntihurtEffect = (int)fighterTypeData["antihurt_effect"];
        BurnRound = (int)fighterTypeData["fire_round"];
        BurnOdds = (int)fighterTypeData["fire_odds"];

        Hit = (int)fighterTypeData["hit"];
        Evade = (int)fighterTypeData["evade"];
        Cri = (int)fighterTypeData["cri"];
        AntiCri = (int)fighterTypeData["anticri"];
        Block = (int)fighterTypeData["block"];
        AntiBlock =( int)fighterTypeData["antiblock"];

        // Stays 0 until SetupAbilityEffects runs, so fighters built without that call export
        // AdvanceLevel 0 and have an empty ability effect map.
        m_advanceLevel = 0;
    }

    public const int kSeriesChina = 0;
    public const int kSeriesUSA = 1;
    public const int kSeriesRussia = 2;
    public const int kSeriesUN = 3;

    public string FighterTypeId { get; private set; }     // id of composite part
    public bool IsBossLock { get; set; }
    public int Attack { get; set; }                       // atk of component parts
    public int Defence { get; set; }                      // def of component parts, if it's a foundation then atk is 0
    public int Hp { get; set; }                           // hp of component parts, if it's a foundation then atk is 0
    public int Energy { get; set; }                       // one time energy upgrade value
    
    public int Hit { get; private set; }
    public int Evade { get; private set; }
    public int Cri { get; private set; }
    public int AntiCri { get; private set; }
    public int Block { get; private set; }
    public int AntiBlock { get; private set; }

    public int Rating { get; private set; }
    public int Series { get; private set; }
    public string InnateMissileType { get; private set; }

    public int AttackRange { get; set; }                  // number of enemies hits at a time
    public int DizzyRound { get; set; }
    public int DizzyOdds { get; set; }
    public int AntihurtRound { get; set; }
    public int AntihurtEffect { get; set; }
    public int BurnRound { get; set; }
    public int BurnOdds { get; set; }

    public JsonData ToJsonData()
    {
        JsonData obj = new JsonData();

        obj["FighterTypeId"] = FighterTypeId;
        obj["IsBossLock"] = IsBossLock;

        obj["Attack"] = Attack;
        obj["Defence"] = Defence;
        obj["Hp"] = Hp;
        obj["Energy"] = Energy;
        
        obj["Hit"] = Hit;
        obj["Evade"] = Evade;
        obj["Cri"] = Cri;
        obj["AntiCri"] = AntiCri;
        obj["Block"] = Block;
        obj["AntiBlock"] = AntiBlock;
        
        obj["Rating"] = Rating;
        obj["Series"] = Series;
        obj["InnateMissileType"] = InnateMissileType;
        
        obj["AttackRange"] = AttackRange;
        obj["DizzyRound"] = DizzyRound;
        obj["DizzyOdds"] = DizzyOdds;
        obj["AntihurtRound"] = AntihurtRound;
        obj["AntihurtEffect"] = AntihurtEffect;
        obj["BurnRound"] = BurnRound;
        obj["BurnOdds"] = BurnOdds;
        
        // AdvanceLevel is the only exported value not exposed as a property; it comes from the
        // last SetupAbilityEffects call.
        obj["AdvanceLevel"] = m_advanceLevel;

        return obj;
    }

    /// <summary>
    /// Rebuilds the effect map from scratch on each call, so calling it twice with different levels
    /// keeps only the second result.
    /// </summary>
    public void SetupAbilityEffects(int advanceLevel)
    {
        m_advanceLevel = advanceLevel;

        List<BFAbilityEffect> affectList = new List<BFAbilityEffect>();

        JsonData fighterTypeData = DataMgr.Instance.FighterType[FighterTypeId];
        JsonData abilityList = fighterTypeData["_ability_list"];
        // A non-array _ability_list is treated as having no abilities rather than failing.
        for(int k = 0, abilityCount = abilityList.IsArray ? abilityList.Count : 0; k < abilityCount; ++k)
        {
            // Ability k is kept only while k <= advanceLevel - 2, so advanceLevel 3 keeps
            // abilities 0 and 1, and advanceLevel 0 or 1 keeps none.
            if(k > advanceLevel - 2) break;
            JsonData abilityData = abilityList[k];
            JsonData effects = abilityData["_effects"];
            for(int j = 0; j < effects.Count; j++)
            {
                JsonData effect = effects[j];
                // Each effect entry is a two-element array: effect type first, parameter second.
                int type = (int)effect[0];
                int param = (int)effect[1];
                // These four types are skipped here, so they never reach the merged map and
                // GetAbilityEffectParam returns 0 for them.
                switch (type)
                {
                    // 特殊效果3->值1->效果1；4->值2->效果2；5->值3->效果3；6->值4->效果4；
                    case (int)DataMgr.AbilityEffectType.ValueOr: // Special handle, see TryAbilityEffectVariables
                    case (int)DataMgr.AbilityEffectType.ValueAnd: // Special handle, see TryAbilityEffectVariables
                    case (int)DataMgr.AbilityEffectType.OccurOdds: // Special handle
                    case (int)DataMgr.AbilityEffectType.TimesInRound: // Special handle
                        {
                            continue;
                        }
                }
                BFAbilityEffect abilityEffect = new BFAbilityEffect(type, param);
                affectList.Add(abilityEffect);
            }
        }

        // Every type index from 0 up to EffectTypeCount is summed separately; only positive totals
        // are stored, so a type whose parameters add up to zero or less reads back as 0.
        m_abilityEffectMap.Clear();
        int abilityEffectTypeMax = (int)DataMgr.AbilityEffectType.EffectTypeCount;
        for (int k = 0; k < abilityEffectTypeMax; ++k)
        {
            int mergedParam = MergeAbilityEffectParams(k, affectList);
            if (mergedParam > 0)
            {
                m_abilityEffectMap.Add(k, mergedParam);
                GameUtils.Log("ability effect: " + k + "," + mergedParam);
            }
        }
        affectList.Clear();
    }

    // Only used for merging these effect that can be merged with simple adding
    private int MergeAbilityEffectParams(int effectType, List<BFAbilityEffect> abilityEffects)
    {
        // Sums Param over all entries matching effectType; entries (5,10), (5,15) and (7,3) give
        // 25 for type 5 and 0 for a type with no entries.
        int merged = 0;
        for (int k = 0, count = abilityEffects.Count; k < count; ++k)
        {
            BFAbilityEffect effect = abilityEffects[k];
            if (effect.Type == effectType)
            {
                merged += effect.Param;
            }
        }
        return merged;
    }

    public int GetAbilityEffectParam(DataMgr.AbilityEffectType effectType)
    {
        // Absent types, including the four skipped in SetupAbilityEffects, yield 0, so callers can
        // treat 0 as no effect.
        if (m_abilityEffectMap.Count == 0) return 0;
        int effectTypeIndex = (int) effectType;
        if (m_abilityEffectMap.ContainsKey(effectTypeIndex)) return m_abilityEffectMap[effectTypeIndex];
        return 0;
    }

    private int m_advanceLevel;
    /// <summary>
    /// Keyed by integer effect type and holding the summed parameter; only SetupAbilityEffects
    /// fills it.
    /// </summary>
    private Dictionary<int, int> m_abilityEffectMap = new Dictionary<int, int>();
}
