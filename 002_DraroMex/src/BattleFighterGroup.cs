/*
 * Assembles one battle side's list of BattleFighter slots from one of several sources: blood-war
 * or loot-fragment enemy tables, campaign level rows, the world boss row, a first-battle row, or
 * the player's own lineup. It then serves the battle computation with slot lookup, acting order,
 * survival checks, HP totals and a JSON dump. Init must run before any Set* method, because it
 * fixes the side, empties the list and creates the FighterGroupPlayer. Some loaders keep empty
 * slots as null entries so that a list index equals a lineup position, while others append only
 * real fighters. m_lastActionFighterIndex is the shared cursor for acting order.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class BattleFighterGroup
{
    public BattleFighterGroup()
    {}

    public string Nickname { get; set; }
    public int MomentumValue { get; set; }
    public int TotalDamage { get; set; }
    public int LostFighterNum { get; set; }
    public int TotalMaxHp { get; set; }
    public FighterGroupPlayer GroupPlayer { get; private set; }

    /// <summary>
    /// Set* methods only append, so loading a second roster without calling Init again would add it
    /// after the first.
    /// </summary>
    public void Init(int side)
    {
        m_side = side;
        m_battleFighters.Clear();
        GroupPlayer = new FighterGroupPlayer(this);
    }

    public void SetFromBloodEnemyData(int currentLevel, string enemyId, int countMax, int playerLineupSlotCount, int battleLevel)
    {
        Nickname = string.Format(TextData.Instance["bloodwar_enemy_name"], currentLevel);
        MomentumValue = 0;

        JsonData enemyData = BattleDataMgr.Instance.BloodWarEnemyData[enemyId];
        string[] enemyList = ((string)enemyData["enemy_list"]).Split(',');

        JsonData enemyLevelData = BattleDataMgr.Instance.BloodWarEnemyLevelData[battleLevel];
        // Level lists hold one entry per lineup size starting at 5 slots: with 5 slots entry 0 is
        // used, with 6 slots entry 1. The stored level is reduced by 1 before use.
        int fighterLevel = int.Parse(((string)enemyLevelData["enemy_level"]).Split(',')[playerLineupSlotCount - 5]) - 1;
        int missileLevel = int.Parse(((string)enemyLevelData["missile_level"]).Split(',')[playerLineupSlotCount - 5]) - 1;

        JsonData fighterTypes = DataMgr.Instance.FighterType;

        int count = 0;
        for (int i = 0; i < enemyList.Length; ++i)
        {
            string enemyFighterTypeId = enemyList[i];
            // count is tested before it is incremented, so countMax 3 lets three fighters through
            // and breaks on the fourth; countMax 0 or less means no limit.
            if (count++ == countMax && countMax > 0) break;

            // Fighters are appended densely here, so the lineup index is simply the list position.
            BattleFighter battleFighter = new BattleFighter(m_side, this, m_battleFighters.Count);
            m_battleFighters.Add(battleFighter);
            JsonData fighterTypeData = fighterTypes[enemyFighterTypeId];
            BattleFighterData fighterData = new BattleFighterData((string)fighterTypeData["id"]);
            // Each stat is (base + growth * level / 10) * buff / 10 in integer math; base 100,
            // growth 20, level 4 and buff 15 give (100 + 8) * 15 / 10 = 162.
            fighterData.Attack = ((int)fighterTypeData["base_attack"] + (int)fighterTypeData["growth_attack"] * fighterLevel / 10) * (int)enemyData["buff_attack"] /10;
            fighterData.Defence = ((int)fighterTypeData["base_defence"] + (int)fighterTypeData["growth_defence"] * fighterLevel / 10) * (int)enemyData["buff_defence"] /10;
            fighterData.Hp = ((int)fighterTypeData["base_hp"] + (int)fighterTypeData["growth_hp"] * fighterLevel / 10) * (int)enemyData["buff_hp"] /10;
            fighterData.Energy = ((int)fighterTypeData["base_energy"] + (int)fighterTypeData["growth_energy"] * fighterLevel / 10) * (int)enemyData["buff_energy"] /10;
            battleFighter.FighterData = fighterData;

            // The missile is the fighter type's innate missile, read through a temporary Fighter
            // and set at the level taken from the level table.
            Fighter tmpFighter = Fighter.MakeDummyFighter((string)fighterTypeData["id"]);
            battleFighter.AddMissileData(new BattleMissileData((string)tmpFighter.StaticData["id_innate_missile"], missileLevel));
        }
    }

    // 普通关卡敌人, 战斗斗捡碎片的敌人
    public void SetFromLoofFragmentEnemyData(string name, int enemyIndex, int countMax, int level)
    {
        Nickname = name;
        MomentumValue = 0;

        JsonData enemyData = BattleDataMgr.Instance.LootFragmentEnemyData[enemyIndex];
        string[] enemyList = ((string)enemyData["enemy_list"]).Split(',');
        // missile_list is read as one integer and turned into a single missile type id that every
        // fighter of this enemy shares.
        string enemyMissile = ((int)enemyData["missile_list"]).ToString();

        JsonData enemyLevelData = BattleDataMgr.Instance.LootFragmentEnemyLevelData[level - 1];//enemeyLevel从1开始
        // buff is a tenths multiplier on base stats: buff 10 keeps base_attack unchanged, and buff
        // 15 turns 200 into 300. Growth values are not used in this mode.
        int buff = (int)enemyLevelData["buff"];

        JsonData fighterTypes = DataMgr.Instance.FighterType;

        int count = 0;
        for (int i = 0; i < enemyList.Length; ++i)
        {
            string enemyFighterTypeId = enemyList[i];
            if (count++ == countMax && countMax > 0) break;

            BattleFighter battleFighter = new BattleFighter(m_side, this, m_battleFighters.Count);
            m_battleFighters.Add(battleFighter);
            JsonData fighterTypeData = fighterTypes[enemyFighterTypeId];
            BattleFighterData fighterData = new BattleFighterData((string)fighterTypeData["id"]);
            fighterData.Attack = (int)fighterTypeData["base_attack"] * buff / 10;
            fighterData.Defence = (int)fighterTypeData["base_defence"] * buff / 10;
            fighterData.Hp = (int)fighterTypeData["base_hp"] * buff / 10;
            fighterData.Energy = (int)fighterTypeData["base_energy"] * buff / 10;
            battleFighter.FighterData = fighterData;
            // Every fighter here gets the shared missile at level 1.
            battleFighter.AddMissileData(new BattleMissileData(enemyMissile, 1));
        }
    }

    // campaign normal enemy
    public void SetFromLevelData(JsonData levelData, string name)
    {
        Nickname = name;
        MomentumValue = 0;

        // Holds one comma-separated flag per enemy slot, read with index i - 1 below; a 0 flag
        // clears that enemy's dizzy, antihurt and burn values.
        string strValue = (string)levelData["enemy_special_skill"];
        string[] splits = strValue.Split(',');

        strValue = (string)levelData["boss_lock"];
        string[] bosslockIds = strValue.Split(',');

        // Packs boss-lock slot numbers into bits: "2,5" sets bits 2 and 5. Slot i is later tested
        // with bit i, so the ids are 1-based slot numbers, and ids of 0 or less are ignored.
        int bosslockBitFlag = 0;
        for (int b = 0; b < bosslockIds.Length; b++)
        {
            int bid = int.Parse(bosslockIds[b]);
            if (bid > 0)
            {
                bosslockBitFlag |= 1 << (bid & 31);
            }
        }

        // Slots are fixed at enemy1 to enemy8, and each produces a list entry, real or null, so
        // list index i - 1 matches the slot.
        for (int i = 1; i <= 8; i++)
        {
            string fiterName = "enemy" + i;
            string enemy = (string)levelData[fiterName];
            if (enemy != "-1")
            {
                // Entry layout is type id, hp, attack, defence, energy, missile id and missile
                // level, optionally followed by a second missile id and level; hp comes before
                // attack.
                string[] splitStrings = enemy.Split(',');
                int splitLength = splitStrings.Length;
                if (splitLength < 7)
                {
                    GameUtils.LogError("level enemy data is wrong:" + fiterName);
                }
                string fighterTypeId = splitStrings[0];
                int hp = int.Parse(splitStrings[1]);
                int atk = int.Parse(splitStrings[2]);
                int def = int.Parse(splitStrings[3]);
                int energy = int.Parse(splitStrings[4]);
                string missileTypeId = splitStrings[5];
                int missileLevel = int.Parse(splitStrings[6]);

                string missileTypeId2 = null;
                int missileLevel2 = 1;
                // A second missile is added only when both of its fields are present, which needs
                // at least 9 fields.
                if (splitLength >= 9)
                {
                    missileTypeId2 = splitStrings[7];
                    missileLevel2 = int.Parse(splitStrings[8]);
                }

                bool isBosslock = (bosslockBitFlag & (1 << i)) != 0;

                BattleFighter battleFighter = new BattleFighter(m_side, this, i - 1);
                m_battleFighters.Add(battleFighter);
                BattleFighterData battleFighterData = new BattleFighterData(fighterTypeId);
                battleFighterData.Attack = atk;
                battleFighterData.Defence = def;
                battleFighterData.Hp = hp;
                battleFighterData.Energy = energy;
                battleFighterData.IsBossLock = isBosslock;

                // 指挥官技能关闭对敌人的影响
                if(int.Parse(splits[i - 1]) == 0)
                {
                    battleFighterData.DizzyRound = 0;
                    battleFighterData.DizzyOdds = 0;
                    battleFighterData.AntihurtRound = 0;
                    battleFighterData.AntihurtEffect = 0;
                    battleFighterData.BurnRound = 0;
                    battleFighterData.BurnOdds = 0;
                }
                battleFighter.FighterData = battleFighterData;
                battleFighter.AddMissileData(new BattleMissileData(missileTypeId, missileLevel));
                if (missileTypeId2 != null)
                {
                    battleFighter.AddMissileData(new BattleMissileData(missileTypeId2, missileLevel2));
                }
            }
            else
            {
                // The null placeholder keeps later slots at their positions for GetBattleFighter
                // and IsLastFighterOfRow.
                m_battleFighters.Add(null);
            }
        }
    }

    /// <summary>
    /// Reads all eight slots from the first world-boss row, using the same field layout as level
    /// data. There is no -1 check, and fighters are appended densely.
    /// </summary>
    public void SetFromWorldBossData()
    {
        Nickname = TextData.Instance["world_boss_name"];
        MomentumValue = 0;

        for (int i = 1; i <= 8; i++)
        {
            string fiterName = "enemy" + i;
            string enemy = (string)BattleDataMgr.Instance.WorldBossEnemyData[0][fiterName];
            string[] splitStrings = enemy.Split(',');
            int splitLength = splitStrings.Length;
            if (splitLength < 7)
            {
                GameUtils.LogError("level enemy data is wrong:" + fiterName);
            }
            string fighterTypeId = splitStrings[0];
            int hp = int.Parse(splitStrings[1]);
            int atk = int.Parse(splitStrings[2]);
            int def = int.Parse(splitStrings[3]);
            int energy = int.Parse(splitStrings[4]);
            string missileTypeId = splitStrings[5];
            int missileLevel = int.Parse(splitStrings[6]);
            
            BattleFighter battleFighter = new BattleFighter(m_side, this, m_battleFighters.Count);
            m_battleFighters.Add(battleFighter);
            BattleFighterData battleFighterData = new BattleFighterData(fighterTypeId);
            battleFighterData.Attack = atk;
            battleFighterData.Defence = def;
            battleFighterData.Hp = hp;
            battleFighterData.Energy = energy;
            battleFighter.FighterData = battleFighterData;
            battleFighter.AddMissileData(new BattleMissileData(missileTypeId, missileLevel));
        }
    }

    public void SetFromFirstBattleData(JsonData firstBattleData)
    {
        Nickname = TextData.Instance["name_" + (string)firstBattleData["id"]];
        MomentumValue = (int)firstBattleData["momentum"];
        for (int i = 1; i <= 8; i++)
        {
            string fiterName = "enemy" + i;
            string enemy = (string)firstBattleData[fiterName];
            // Slots marked -1 are skipped without a placeholder, so the list here is dense and
            // lineup indices follow list order rather than slot numbers.
            if (enemy == "-1") continue;
            string[] splitStrings = enemy.Split(',');
            int splitLength = splitStrings.Length;
            if (splitLength < 7)
            {
                GameUtils.LogError("level enemy data is wrong:" + fiterName);
            }
            string fighterTypeId = splitStrings[0];
            int hp = int.Parse(splitStrings[1]);
            int atk = int.Parse(splitStrings[2]);
            int def = int.Parse(splitStrings[3]);
            int energy = int.Parse(splitStrings[4]);
            string missileTypeId = splitStrings[5];
            int missileLevel = int.Parse(splitStrings[6]);
            
            BattleFighter battleFighter = new BattleFighter(m_side, this, m_battleFighters.Count);
            m_battleFighters.Add(battleFighter);
            BattleFighterData battleFighterData = new BattleFighterData(fighterTypeId);
            battleFighterData.Attack = atk;
            battleFighterData.Defence = def;
            battleFighterData.Hp = hp;
            battleFighterData.Energy = energy;
            battleFighter.FighterData = battleFighterData;
            battleFighter.AddMissileData(new BattleMissileData(missileTypeId, missileLevel));
        }
    }

    /// <summary>
    /// Buffs are percentages added to 100: Attack 200 with attackBuff 50 gives 200 * 150 / 100 =
    /// 300. count caps how many occupied slots are used, with 0 meaning all of them.
    /// </summary>
    public void SetFromPlayerData(PlayerData playerData, int count = 0, int attackBuff = 0, int defenceBuff = 0, int hpBuff = 0, int energyBuff = 0)
    {
        PlayerInfo playerInfo = playerData.mPlayerInfo;
        PlayerFighters playerFighters = playerData.mPlayerFighters;
        PlayerMissiles playerMissiles = playerData.mPlayerMissiles;

        Nickname = playerInfo.nickName;
        MomentumValue = playerInfo.momentum;

        PlayerLineupSlots playerLineup = playerData.mPlayerLineupSlots;
        int countFighter = 0;
        for (int i = 0; i < playerLineup.LineupSlots.Count; i++)
        {
            LineupSlot lineupSlot = playerLineup.LineupSlots[i];
            // Empty slots become null entries so that list positions track lineup slot indices.
            if (lineupSlot.FighterId != string.Empty)
            {
                // The cap is checked before counting, so count 3 keeps the first three occupied
                // slots and stops the whole loop at the fourth; slots after that are not added,
                // empty ones included.
                if (countFighter >= count && count > 0) break;
                countFighter++;
                string fighterId = lineupSlot.FighterId;
                Fighter fighter = playerFighters.GetFighterByObjId(fighterId);
                // A fighter id that the player data does not resolve adds no list entry at all.
                if (fighter != null)
                {
                    BattleFighter battleFighter = new BattleFighter(m_side, this, i);
                    m_battleFighters.Add(battleFighter);

                    BattleFighterData battleFighterData = new BattleFighterData(fighter.FighterKey);
                    battleFighterData.Attack = fighter.Attack * (100 + attackBuff) / 100;
                    battleFighterData.Defence = fighter.Defence * (100 + defenceBuff) / 100;
                    battleFighterData.Hp = fighter.Hp * (100 + hpBuff) / 100;
                    battleFighterData.Energy = fighter.Energy * (100 + energyBuff) / 100;
                    // The fighter's AdvanceTime decides how many abilities feed the effect map.
                    battleFighterData.SetupAbilityEffects(fighter.AdvanceTime);

                    battleFighter.FighterData = battleFighterData;

                    // The first missile slot is looked up unconditionally; the second is looked up
                    // only when its id is non-empty.
                    Missile missile = playerMissiles.GetMissileByObjectId(lineupSlot.Missile1Id);
                    battleFighter.AddMissileData(new BattleMissileData(missile.MissileKey, missile.Level));
                    if (lineupSlot.Missile2Id != string.Empty)
                    {
                        missile = playerMissiles.GetMissileByObjectId(lineupSlot.Missile2Id);
                        battleFighter.AddMissileData(new BattleMissileData(missile.MissileKey, missile.Level));
                    }
                }
            }
            else
            {
                m_battleFighters.Add(null);
            }
        }
    }

    public BattleFighter GetBattleFighter(int index)
    {
        // Returns null both for out-of-range indices and for empty-slot placeholders, so callers
        // must null-check the result.
        if (index < 0 || index >= m_battleFighters.Count) return null;
        return m_battleFighters[index];
    }

    public int GetFighterCount()
    {
        return m_battleFighters.Count;
    }

    /// <summary>
    /// Afterwards the group has no fighters and no GroupPlayer, so Init is needed before reuse.
    /// </summary>
    public void Destroy()
    {
        for (int i = 0; i < m_battleFighters.Count; ++i)
        {
            BattleFighter fighter = m_battleFighters[i];
            if (fighter != null)
            {
                fighter.Destroy();
                m_battleFighters[i] = null;
            }
        }
        m_battleFighters.Clear();

        GroupPlayer = null;
    }

    /// <summary>
    /// Tears down only each fighter's presentation object; the fighters and the list stay, so
    /// battle data remains readable.
    /// </summary>
    public void DestroyFighterPlayers()
    {
        for (int i = 0; i < m_battleFighters.Count; ++i)
        {
            BattleFighter fighter = m_battleFighters[i];
            if (fighter != null)
            {
                fighter.FighterPlayer.Destroy();
            }
        }
    }

    /// <summary>
    /// Each fighter is reset before its Hp is added, so TotalMaxHp reflects the reset values; the
    /// campaign HP-ratio checks divide by this total.
    /// </summary>
    public void ResetForCompute()
    {
        TotalDamage = 0;
        LostFighterNum = 0;
        TotalMaxHp = 0;

        for (int i = 0; i < m_battleFighters.Count; ++i)
        {
            BattleFighter fighter = m_battleFighters[i];
            if (fighter != null)
            {
                fighter.ResetForCompute();
                TotalMaxHp += fighter.Hp;
            }
        }

        // Restarting the cursor makes GetNextActionFighterIndex begin again from slot 0.
        m_lastActionFighterIndex = -1;
    }

    public void ResetForRoundStage()
    {
        m_lastActionFighterIndex = -1;
    }

    /// <summary>
    /// Rows are slots 0-3 and 4-7. The method returns true when no non-null fighter follows in the
    /// same row: with fighters at 0 and 2, index 2 gives true and index 0 gives false. Dead but
    /// non-null fighters still count, and indices outside 0-7 give false.
    /// </summary>
    public bool IsLastFighterOfRow(int fighterIndex)
    {
        if (fighterIndex >= 0 && fighterIndex <= 3)
        {
            for(int k = fighterIndex + 1; k <= 3; ++k)
            {
                if(k >= m_battleFighters.Count)
                {
                    break;
                }
                else
                {
                    BattleFighter fighter = m_battleFighters[k];
                    if (fighter != null)
                        return false;
                }
            }
            return true;
        }
        else if(fighterIndex >= 4 && fighterIndex <= 7)
        {
            for(int k = fighterIndex + 1; k <= 7; ++k)
            {
                if(k >= m_battleFighters.Count)
                {
                    break;
                }
                else
                {
                    BattleFighter fighter = m_battleFighters[k];
                    if (fighter != null)
                        return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Scans forward from the slot after the last actor, skipping nulls and fighters with Hp &lt;=
    /// 0, and returns -1 when none remain. With the cursor at -1 and slots [null, dead, alive], it
    /// returns 2. It does not move the cursor; the caller must pass the chosen index to
    /// SetActionFighterIndex.
    /// </summary>
    public int GetNextActionFighterIndex()
    {
        if (m_lastActionFighterIndex >= m_battleFighters.Count - 1)
        {
            return -1;
        }
        int nextFighterIndex = m_lastActionFighterIndex + 1;
        BattleFighter fighter = m_battleFighters[nextFighterIndex];
        while (fighter == null || fighter.Hp <= 0)
        {
            nextFighterIndex++;
            if (nextFighterIndex >= m_battleFighters.Count)
            {
                return -1;
            }
            fighter = m_battleFighters[nextFighterIndex];
        }

        return nextFighterIndex;
    }

    public void SetActionFighterIndex(int actionFighterIndex)
    {
        m_lastActionFighterIndex = actionFighterIndex;
    }

    /// <summary>
    /// An empty list, or one holding only nulls and dead fighters, counts as all died.
    /// </summary>
    public bool IsAllDied()
    {
        for (int i = 0; i < m_battleFighters.Count; ++i)
        {
            BattleFighter fighter = m_battleFighters[i];
            if (fighter != null && fighter.Hp > 0)
                return false;
        }
        return true;
    }

    public int GetTotalRemainingHp()
    {
        int totalRemainingHp = 0;
        for (int i = 0; i < m_battleFighters.Count; ++i)
        {
            BattleFighter fighter = m_battleFighters[i];
            // Fighters at or below 0 Hp add nothing, so overkill damage never pulls the total
            // below zero.
            if (fighter != null && fighter.Hp > 0)
            {
                totalRemainingHp += fighter.Hp;
            }
        }
        return totalRemainingHp;
    }

    /// <summary>
    /// Produces a JSON array of fighter data in list order, skipping nulls. lineupIndex is added
    /// because array positions stop matching slots once empty ones are skipped.
    /// </summary>
    public string GetFighterDataJson()
    {
        JsonData jsonData = new JsonData();
        for (int i = 0; i < m_battleFighters.Count; ++i)
        {
            BattleFighter fighter = m_battleFighters[i];
            if (fighter == null) continue;
            JsonData fighterJsonData = fighter.FighterData.ToJsonData();

            fighterJsonData["lineupIndex"] = fighter.LineupIndex;
            jsonData.Add(fighterJsonData);
        }
        return jsonData.ToJson();
    }

    private List<BattleFighter> m_battleFighters = new List<BattleFighter>();
    private int m_side;
    /// <summary>
    /// Index of the fighter that acted last in the current pass, or -1 before any fighter has
    /// acted.
    /// </summary>
    private int m_lastActionFighterIndex;
}
