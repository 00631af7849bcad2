/*
 * Holds a client-side copy of one player's state as a set of per-feature containers, and applies
 * server JSON payloads to them. UpdateAll checks for each known key in a payload and passes its
 * value to the matching container's Refresh (replace all), Update (merge by id) or Delete method.
 * It also raises dirty flags, which RefreshData then consumes to rebuild material combine and
 * advance data, recompute fighter attributes and redraw the top info bar. Fighter attributes are
 * rebuilt from base values on every recompute, with research, equipment, wing and partnership
 * bonuses added in a fixed order. PlayerEquipments and PlayerFighterMaterials each keep a list
 * plus an id-to-index dictionary, which is rebuilt after the list changes.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Aggregates every per-feature container for one player. All property setters are private and are
/// only assigned in the constructor, so each container object lives as long as this instance and
/// changes only through its own methods.
/// </summary>
public class PlayerData
{
    #region generated property getter/setters

    /// <summary>
    /// Dirty flags are set by UpdateAll and cleared by RefreshData. They persist between calls, so
    /// a flag that RefreshData leaves set is acted on again after a later UpdateAll.
    /// </summary>
    private bool m_isPlayerInfoChanged;
    /// <summary>
    /// Set by any fighter refresh, update or delete; together with the materials flag it triggers
    /// RefreshMaterialCombineAndAdvanceData.
    /// </summary>
    private bool m_isFightersChanged;
    /// <summary>
    /// Set by material refresh or update; it feeds the same combine and advance rebuild as the
    /// fighters flag.
    /// </summary>
    private bool m_isMaterialsChanged;
    /// <summary>
    /// Set by every section whose data feeds ComputeFightersAttributes (fighters, equipment,
    /// lineup, wing, research) and by the missile sections; cleared when the recompute runs.
    /// </summary>
    private bool m_isNeedRecomputeFighterAttributes;

    public PlayerInfo mPlayerInfo
    {
        get;
        private set;
    }

    public PlayerFighters mPlayerFighters
    {
        get;
        private set;
    }

    public PlayerFighterMaterials mPlayerFighterMaterials
    {
        get;
        private set;
    }

	public PlayerMissiles mPlayerMissiles
	{
		get;
		private set;
	}

	public PlayerItems mPlayerItems 
	{
		get;
		private set;
	}

    public PlayerEquipments mPlayerEquipments
    {
        get;
        private set;
    }

    public PlayerLineupSlots mPlayerLineupSlots
    {
        get;
        private set;
    }

    public PlayerWingPosition mPlayerWingPositions
    {
        get;
        private set;
    }

    public PlayerResearches mPlayerResearches
    {
        get;
        private set;
    }

    public PlayerStoreFighter mPlayerStoreFighter
    {
        get;
        private set;
    }
    
    public PlayerStoreItemBuys mPlayerStoreItemBuys
    {
        get;
        private set;
    }

	public PlayerStoreGiftPackageBuys mPlayerStoreGiftPackageBuys
	{
		get;
		private set;
	}

    public PlayerLevelDatas mPlayerLevelDatas
    {
        get;
        private set;
    }

    public PlayerChapterData mPlayerChapterDatas
    {
        get;
        private set;
    }

	public PvpRankingTopTen mPvpRankingTopTen
	{
		get;
		private set;
	}

	public PlayerPvpState mPlayerPvpState
	{
		get;
		private set;
	}

	public PlayerPvpStoreState mPlayerPvpStoreState
	{
		get;
		private set;
	}

  	public PlayerBloodWarState mPlayerBloodWarState
	{
		get;
		private set;
	}

    public PlayerFragments mPlayerFragments
    {
        get;
        private set;
    }

    public PlayerFragmentOwners mPlayerFragmentOwners
    {
        get;
        private set;
    }

    public OilFieldInfos mOilFieldInfos
    {
        get;
        private set;
    }

    public PlayerAchievements mPlayerAchievements
    {
        get;
        private set;
    }

    public PlayerPveRanking mPlayerPveRanking
    {
        get;
        private set;
    }

    public PveRankingList mPveRankingList
    {
        get;
        private set;
    }
	
	public PlayerActivity mPlayerActivity
    {
        get;
        private set;
    }

    public PlayerWorldBoss mPlayerWorldBoss
    {
        get;
        private set;
    }

    public PlayerMails mPlayerMails
    {
        get;
        private set;
    }
	
    public PlayerGallery mPlayerGallery
    {
        get;
        private set;
    }

    public PlayerDailyTask mPlayerDailyTask
    {
        get;
        private set;
    }

    #endregion

    /// <summary>
    /// Creates every container so no property is null; UpdateAll and the attribute code call into
    /// them without null checks.
    /// </summary>
    public PlayerData()
    {
        mPlayerInfo = new PlayerInfo();
        mPlayerFighters = new PlayerFighters();
        mPlayerFighterMaterials = new PlayerFighterMaterials();
        mPlayerMissiles = new PlayerMissiles();
        mPlayerItems = new PlayerItems();
        mPlayerEquipments = new PlayerEquipments();
        mPlayerLineupSlots = new PlayerLineupSlots();
        mPlayerWingPositions = new PlayerWingPosition();
        mPlayerResearches = new PlayerResearches();
        mPlayerStoreFighter = new PlayerStoreFighter();
        mPlayerStoreItemBuys = new PlayerStoreItemBuys();
		mPlayerStoreGiftPackageBuys = new PlayerStoreGiftPackageBuys();
        mPlayerLevelDatas = new PlayerLevelDatas();
        mPlayerChapterDatas = new PlayerChapterData();
        mPvpRankingTopTen = new PvpRankingTopTen();
		mPlayerPvpState = new PlayerPvpState();
		mPlayerPvpStoreState = new PlayerPvpStoreState();
		mPlayerBloodWarState = new PlayerBloodWarState();
        mPlayerFragments = new PlayerFragments();
        mPlayerFragmentOwners = new PlayerFragmentOwners();
        mOilFieldInfos = new OilFieldInfos();
        mPlayerWorldBoss = new PlayerWorldBoss();
        mPlayerAchievements = new PlayerAchievements();
        mPlayerPveRanking = new PlayerPveRanking();
        mPveRankingList = new PveRankingList();
		mPlayerActivity = new PlayerActivity();
        mPlayerMails = new PlayerMails();
		mPlayerGallery = new PlayerGallery();
        mPlayerDailyTask = new PlayerDailyTask();
    }

    /// <summary>
    /// Applies one server payload. Each section runs only if its key is present, so a payload may
    /// carry any subset of keys, and absent keys leave that state untouched. Within a section, the
    /// full replace runs before the merge and the delete, so a payload carrying both is applied as
    /// a full list followed by changes. RefreshData runs once at the end, so every flag raised by
    /// any section is handled together.
    /// </summary>
    public void UpdateAll(JsonData data)
    {
        //
        // update player main info
        //
        if (((IDictionary)data).Contains("playerInfo"))
        {
            mPlayerInfo.Parse(data["playerInfo"]);
            m_isPlayerInfoChanged = true;
            // The TalkingGameManager account and level calls run only when this instance equals
            // GameData.Instance.MyPlayerData.
            if (this.Equals(GameData.Instance.MyPlayerData))
            {
                TalkingGameManager.SetAccount();
                TalkingGameManager.SetLevel();
            }
        }

        //
        // update fighters
        //
        if (((IDictionary)data).Contains("playerFighters"))
        {
            mPlayerFighters.RefreshFighters(data["playerFighters"]);
            m_isFightersChanged = true;
            m_isNeedRecomputeFighterAttributes = true;
        }
        if (((IDictionary)data).Contains("updatedFighters"))
        {
            mPlayerFighters.UpdateFighters(data["updatedFighters"]);
            m_isFightersChanged = true;
            m_isNeedRecomputeFighterAttributes = true;
        }
        if (((IDictionary)data).Contains("deletedFighters"))
        {
            mPlayerFighters.DeleteFighters(data["deletedFighters"]);
            m_isFightersChanged = true;
        }

        //
        // update fighter materials
        //
        if (((IDictionary)data).Contains("playerFighterMaterials"))
        {
            // Material changes only affect combine and advance data, not fighter attributes.
            mPlayerFighterMaterials.RefreshMaterials(data["playerFighterMaterials"]);
            m_isMaterialsChanged = true;
        }
        if (((IDictionary)data).Contains("updatedFighterMaterials"))
        {
            mPlayerFighterMaterials.UpdateMaterials(data["updatedFighterMaterials"]);
            m_isMaterialsChanged = true;
        }

        //
        // update missiles
        //
        if (((IDictionary)data).Contains("playerMissiles"))
        {
            mPlayerMissiles.RefreshMissiles(data["playerMissiles"]);
            // Missile sections request an attribute recompute but do not trigger the material data
            // rebuild.
            m_isNeedRecomputeFighterAttributes = true;
        }
        if (((IDictionary)data).Contains("updatedMissiles"))
        {
            mPlayerMissiles.UpdateMissiles(data["updatedMissiles"]);
            m_isNeedRecomputeFighterAttributes = true;
        }
        if (((IDictionary)data).Contains("deletedMissiles"))
        {
            mPlayerMissiles.DeleteMissiles(data["deletedMissiles"]);
            m_isNeedRecomputeFighterAttributes = true;
        }

        //
        // update equipments
        //
        if (((IDictionary)data).Contains("playerEquipments"))
        {
            mPlayerEquipments.RefreshEquipments(data["playerEquipments"]);
            m_isNeedRecomputeFighterAttributes = true;
        }
        if (((IDictionary)data).Contains("updatedEquipments"))
        {
            mPlayerEquipments.UpdateEquipments(data["updatedEquipments"]);
            m_isNeedRecomputeFighterAttributes = true;
        }
        if (((IDictionary)data).Contains("deletedEquipments"))
        {
            mPlayerEquipments.DeleteEquipments(data["deletedEquipments"]);
            m_isNeedRecomputeFighterAttributes = true;
        }

        //
        // update lineup
        //
        if (((IDictionary)data).Contains("playerLineupSlots"))
        {
            mPlayerLineupSlots.RefreshLineupSlots(data["playerLineupSlots"]);
            m_isNeedRecomputeFighterAttributes = true;
        }
        if (((IDictionary)data).Contains("updatedLineupSlots"))
        {
            mPlayerLineupSlots.UpdatedLineupSlots(data["updatedLineupSlots"]);
            m_isNeedRecomputeFighterAttributes = true;
        }

        //
        // update player items
        //
        if (((IDictionary)data).Contains("playerItems"))
        {
            // Item sections set no dirty flag, so they cause neither a recompute nor an info bar
            // refresh.
            mPlayerItems.RefreshItems(data["playerItems"]);
        }
        if (((IDictionary)data).Contains("updatedItems"))
        {
            mPlayerItems.UpdateItems(data["updatedItems"]);

        }

        //
        // update wing positions
        //
        if (((IDictionary)data).Contains("playerWingPosition"))
        {
            // Wing positions are replaced as a whole by Parse, with no merge. A recompute is
            // requested because ComputeWingAddition reads this list.
            mPlayerWingPositions.Parse(data["playerWingPosition"]);
            m_isNeedRecomputeFighterAttributes = true;
        }

        //
        // update research info
        //
        if (((IDictionary)data).Contains("playerResearchs"))
        {
            mPlayerResearches.RefreshResearches(data["playerResearchs"]);
            m_isNeedRecomputeFighterAttributes = true;
        }
        if (((IDictionary)data).Contains("updatedResearchs"))
        {
            mPlayerResearches.UpdateResearches(data["updatedResearchs"]);
            m_isNeedRecomputeFighterAttributes = true;
        }

        //
        // update store fighter
        //
        if (((IDictionary)data).Contains("playerStoreFighter"))
        {
            // This section and every section below it set no dirty flag; they only update their
            // own container.
            mPlayerStoreFighter.Parse(data["playerStoreFighter"]);
        }

        //
        // update store item buys
        //
        if (((IDictionary)data).Contains("storeItemBuys"))
        {
            mPlayerStoreItemBuys.RefreshStoreItemBuys(data["storeItemBuys"]);

        }

		//
		// update store gift package buys
		//
		if (((IDictionary)data).Contains("storeGiftPackageBuys"))
		{
			mPlayerStoreGiftPackageBuys.RefreshStoreGiftPackageBuys(data["storeGiftPackageBuys"]);
		}
		
        //
        // update level datas
        //
        if (((IDictionary)data).Contains("playerLevelDatas"))
        {
            mPlayerLevelDatas.RefreshLevelDatas(data["playerLevelDatas"]);
        }
        if (((IDictionary)data).Contains("updatedLevelDatas"))
        {
            mPlayerLevelDatas.UpdateLevelDatas(data["updatedLevelDatas"]);
        }

        //
        // update chapter datas
        //
        if (((IDictionary)data).Contains("playerChapterDatas"))
        {
            mPlayerChapterDatas.RefreshChapterDatas(data["playerChapterDatas"]);
        }
        if (((IDictionary)data).Contains("updatedChapterDatas"))
        {
            mPlayerChapterDatas.UpdateChapterDatas(data["updatedChapterDatas"]);
        }

		//
		// update pvp ranking
		//
		if (((IDictionary)data).Contains("pvpRankingTopTen"))
		{
			mPvpRankingTopTen.Parse(data["pvpRankingTopTen"]);
		}
		
		//
		// update pvp state
		//
		if (((IDictionary)data).Contains("playerPvpState"))
		{
			mPlayerPvpState.Parse(data["playerPvpState"]);
		}

		//
		// update pvp store state
		//
		if (((IDictionary)data).Contains("playerPvpStoreState"))
		{
			mPlayerPvpStoreState.Parse(data["playerPvpStoreState"]);
		}

		//
		// update blood war state
		//
		if (((IDictionary)data).Contains("playerBloodWarState"))
		{
			mPlayerBloodWarState.Parse(data["playerBloodWarState"]);
		}
		
        //
        // update player fragments
        //
        if (((IDictionary)data).Contains("fragmentSelfList"))
        {
            mPlayerFragments.RefreshFragment(data["fragmentSelfList"]);
        }
        if (((IDictionary)data).Contains("updateFragmentSelfList"))
        {
            mPlayerFragments.UpdateFragment(data["updateFragmentSelfList"]);
        }     
        if (((IDictionary)data).Contains("delFragmentSelfList"))
        {
            mPlayerFragments.DeleteFragment(data["delFragmentSelfList"]);
        }

        // fragment owners
        if (((IDictionary)data).Contains("fragmentOwners"))
        {        
            mPlayerFragmentOwners.RefreshFragmentOwners(data["fragmentOwners"]);
            
        }

        // player oil fields
        if (((IDictionary)data).Contains("oilFieldsAll"))
        {
            mOilFieldInfos.RefreshOilFieldInfos(data["oilFieldsAll"]);
        }

        if (((IDictionary)data).Contains("updateOilField"))
        {
            mOilFieldInfos.UpdateOilFieldInfos(data["updateOilField"]);
        }

        if (((IDictionary)data).Contains("oil"))
        {
            // The oil value is written to GameData.Instance.CurrentPlayerData's info, not to this
            // instance's mPlayerInfo; the two are the same object only when this instance is the
            // current player data.
            PlayerInfo currentPlayerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
            currentPlayerInfo.oil = (long)data["oil"];
        }
		
        // player world boss
        if (((IDictionary)data).Contains("playerWorldBoss"))
        {
            mPlayerWorldBoss.Parse(data["playerWorldBoss"]);
        }

        //
        // player achievements
        //
        if (((IDictionary)data).Contains("playerAchievements"))
        {
            // The explicit string cast requires the JSON value to hold a string.
            mPlayerAchievements.Parse((string)data["playerAchievements"]);
        }

        //
        // player pve ranking
        //
        if (((IDictionary)data).Contains("playerPveRanking"))
        {
            mPlayerPveRanking.Parse(data["playerPveRanking"]);
        }

        //
        // player pve ranking list
        //
        if (((IDictionary)data).Contains("pveRankingList"))
        {
            mPveRankingList.Parse(data["pveRankingList"]);
        }
		
		//
	    // player activity
	    //
		if (((IDictionary)data).Contains ("activity"))
		{
			mPlayerActivity.Parse(data ["activity"]);	
		}
		
        //
        // player mail 
        //
        if (((IDictionary)data).Contains("playerMails"))
        {
            mPlayerMails.RefreshMails(data["playerMails"]);
        }
        if (((IDictionary)data).Contains("updatedMails"))
        {
            mPlayerMails.UpdateMails(data["updatedMails"]);
        }

        //
        // player gallery
        //
        if (((IDictionary)data).Contains("playerGallery"))
        {
            mPlayerGallery.Parse(data["playerGallery"]);
        }

        //
        // player daily task
        //
        if (((IDictionary)data).Contains("playerDailyTask"))
        {
            mPlayerDailyTask.Parse(data["playerDailyTask"]);
        }

        // Runs once after all sections, so a payload touching several areas triggers a single
        // recompute and a single bar refresh.
        RefreshData();
    }
    /// <summary>
    /// 刷新数据,为了使界面数据刷新更及时,导致界面刷新两次这种情况存在,目前没有找到更合适的方法
    /// </summary>
    private void RefreshData()
    {
        //
        // 刷新fighters的材料合成和进阶信息(只有材料或战死队员信息发生变化时才刷新)
        //
        if (m_isFightersChanged || m_isMaterialsChanged)
        {
            // Runs before the attribute recompute. The combine and advance data reads which
            // fighter the material maps to and its AdvanceTime, not computed stats.
            mPlayerFighterMaterials.RefreshMaterialCombineAndAdvanceData(this);
            m_isFightersChanged = false;
            m_isMaterialsChanged = false;
        }

        //
        // 刷新玩家主信息 和  重算fighter属性
        //
        if (m_isPlayerInfoChanged && TopInfoBar.Instance != null)
        {
            // The flag is cleared only when TopInfoBar.Instance exists. Otherwise it stays set and
            // this branch is tried again on the next RefreshData.
            m_isPlayerInfoChanged = false;
            // When a recompute is pending, the bar is refreshed in the block below instead, so it
            // is not drawn twice in one call.
            if (!m_isNeedRecomputeFighterAttributes && this == GameData.Instance.MyPlayerData && TopInfoBar.Instance != null)
            {
                TopInfoBar.Instance.RefreshData();
            }
        }

        if (m_isNeedRecomputeFighterAttributes)
        {
            m_isNeedRecomputeFighterAttributes = false;
            // The recompute covers every fighter of this instance. Unlike the info flag, this flag
            // is cleared even when no info bar exists; the bar is then redrawn for the local
            // player only.
            ComputeFightersAttributes(this);
            if (this == GameData.Instance.MyPlayerData && TopInfoBar.Instance != null)
            {
                TopInfoBar.Instance.RefreshData();
            }
        }
    }
    /// <summary>
    /// 判断指定类型的战士是否已经在阵容或机翼守护中
    /// </summary>
    /// <param name="fighterTypeId"></param>
    /// <returns></returns>
    public bool IsFighterTypeInLineupOrWing(string fighterTypeId)
    {
        // Resolves each lineup slot's FighterId to a fighter and compares its type key. Slots
        // whose id matches no fighter are skipped, and the method returns at the first match,
        // checking the lineup before the wing list.
        List<LineupSlot> lineupSlots = mPlayerLineupSlots.LineupSlots;
        for (int i = 0; i < lineupSlots.Count; ++i)
        {
            LineupSlot tmpSlot = lineupSlots[i];
            Fighter tmpFighter = mPlayerFighters.GetFighterByObjId(tmpSlot.FighterId);
            if (tmpFighter != null && tmpFighter.FighterKey == fighterTypeId)
            {
                return true;
            }
        }

        // Wing entries are checked the same way; empty ids simply resolve to no fighter if
        // GetFighterByObjId returns null for them.
        List<string> wingFighterIds = mPlayerWingPositions.FighterIdList;
        for (int i = 0; i < wingFighterIds.Count; ++i)
        {
            string wingfighterId = wingFighterIds[i];
            Fighter tmpFighter = mPlayerFighters.GetFighterByObjId(wingfighterId);
            if (tmpFighter != null && tmpFighter.FighterKey == fighterTypeId)
            {
                return true;
            }
        }

        // Also returned when both lists are empty.
        return false;
    }

    #region Compute fighter attributes

    /// <summary>
    /// Step one of each recompute. Starting from the base values every time keeps repeated
    /// recomputes from stacking bonuses onto already boosted stats.
    /// </summary>
    private static void ResetFighterAttributes(Fighter fighter)
    {
        // set normal attribute value
        fighter.Attack = fighter.BasicAttack;
        fighter.Defence = fighter.BasicDefence;
        fighter.Hp = fighter.BasicHp;
        fighter.Energy = fighter.BasicEnergy;
    }

    /// <summary>
    /// Adds every research's bonus to the single stat chosen by its static type: the per-level buff
    /// times Level, so buff_attack 20 at level 3 adds 60 attack. Types other than 0 to 3 add
    /// nothing. All researches apply equally to whichever fighter is passed in.
    /// </summary>
    private static void ComputeResearchAddition(PlayerData playerData, Fighter fighter)
    {
        List<Research> researches = playerData.mPlayerResearches.Researches;
        for (int i = 0, count = researches.Count; i < count; ++i)
        {
            Research research = researches[i];

            int researchType = (int)research.StaticData["type"];
            int tmpAddition = 0;
            if (researchType == 0)
            {
                // attack
                tmpAddition = (int)research.StaticData["buff_attack"] * research.Level;
                // Addition accumulates onto whatever the fighter already holds, so this must run
                // after ResetFighterAttributes.
                fighter.Attack += tmpAddition;
            }
            else if (researchType == 1)
            {
                // defence
                tmpAddition = (int)research.StaticData["buff_defence"] * research.Level;
                fighter.Defence += tmpAddition;
            }
            else if (researchType == 2)
            {
                // hp
                tmpAddition = (int)research.StaticData["buff_hp"] * research.Level;
                fighter.Hp += tmpAddition;
            }
            else if (researchType == 3)
            {
                // energy
                tmpAddition = (int)research.StaticData["buff_energy"] * research.Level;
                fighter.Energy += tmpAddition;
            }
        }
    }

    /// <summary>
    /// Adds the equipment's BufValue to one stat chosen by static type: 0 attack, 1 defence, 2 hp.
    /// Any other type, energy included, adds nothing.
    /// </summary>
    private static void AddFighterEquipAddition(Fighter fighter, Equipment equip)
    {
        int equipType = (int)equip.StaticData["type"];
        int bufValue = equip.BufValue;
        if (equipType == 0)
        {
            // cannon
            fighter.Attack += bufValue;
        }
        else if (equipType == 1)
        {
            // coat
            fighter.Defence += bufValue;
        }
        else if (equipType == 2)
        {
            // armor
            fighter.Hp += bufValue;

        }
    }

    /// <summary>
    /// Only for fighters with a lineup slot. Finds that slot and adds the equipment in its cannon,
    /// coat and armor sockets, skipping sockets whose id is empty.
    /// </summary>
    private static void ComputeLineupEquipmentAddition(PlayerData playerData, Fighter fighter)
    {
        if (fighter.LineupSlotId != string.Empty)
        {
            PlayerLineupSlots playerLineup = playerData.mPlayerLineupSlots;
            PlayerEquipments playerEquip = playerData.mPlayerEquipments;

            // Precondition: LineupSlotId and every non-empty socket id must resolve, because the
            // slot and each equipment are dereferenced without a null check.
            LineupSlot slot = playerLineup.GetLineupSlotByObjectId(fighter.LineupSlotId);
            Equipment equip;
            if (slot.CannonId != string.Empty)
            {
                equip = playerEquip.GetEquipmentByObjectId(slot.CannonId);
                AddFighterEquipAddition(fighter, equip);
            }
            if (slot.CoatId != string.Empty)
            {
                equip = playerEquip.GetEquipmentByObjectId(slot.CoatId);
                AddFighterEquipAddition(fighter, equip);
            }
            if (slot.ArmorId != string.Empty)
            {
                equip = playerEquip.GetEquipmentByObjectId(slot.ArmorId);
                AddFighterEquipAddition(fighter, equip);
            }
        }
    }

    /// <summary>
    /// Adds one wing fighter's contribution to the running total chosen by the wing position's
    /// buff_type (0 attack, 1 defence, 2 hp, 3 energy). The contribution is the server-config
    /// percent of that fighter's current stat, truncated by integer math; attack 250 at 15 percent
    /// adds 37. wingPositionIdx is the index in the wing fighter list and keys the wing position
    /// data.
    /// </summary>
    private static void AddWingAdditionValues(int wingPositionIdx, Fighter wingFighter, ref int additionAttack, ref int additionDefence, ref int additionHp, ref int additionEnergy)
    {
        // get buff effect percent
        int buffEffectPercent = (int)DataMgr.Instance.GameServerConfig["wing_position_buff_effect"];

        int buffPercent = buffEffectPercent;

        int add = 0;

        // Each position's buff type comes from static data, so which stat a wing fighter boosts
        // depends on the slot, not on the fighter.
        int buffType = (int)DataMgr.Instance.GetWingPositionData(wingPositionIdx)["buff_type"];
        if (buffType == 0)
        {
            // attack
            add = wingFighter.Attack * buffPercent / 100;
            additionAttack += add;
        }
        else if (buffType == 1)
        {
            // defence
            add = wingFighter.Defence * buffPercent / 100;
            additionDefence += add;
        }
        else if (buffType == 2)
        {
            // hp
            add = wingFighter.Hp * buffPercent / 100;
            additionHp += add;
        }
        else if (buffType == 3)
        {
            // energy
            add = wingFighter.Energy * buffPercent / 100;
            additionEnergy += add;
        }
    }


    /// <summary>
    /// Totals the bonuses from every occupied wing position, then adds them to one lineup fighter.
    /// Empty ids and ids matching no fighter are skipped but still advance the index, so each list
    /// position keeps its own buff type. Wing fighters are read with their current stats, so any
    /// with WingPositionIndex &gt;= 0 already carry their step-two research and partnership
    /// bonuses.
    /// </summary>
    private static void ComputeWingAddition(PlayerData playerData, Fighter fighter)
    {
        List<string> wingFighterIds = playerData.mPlayerWingPositions.FighterIdList;

        PlayerFighters playerFighters = playerData.mPlayerFighters;

        int totalAdditionAttack = 0, totalAdditionDefence = 0, totalAdditionHp = 0, totalAdditionEnergy = 0;

        for (int i = 0; i < wingFighterIds.Count; ++i)
        {
            string wingFighterId = wingFighterIds[i];
            if (wingFighterId != string.Empty)
            {
                Fighter wingFighter = playerFighters.GetFighterByObjId(wingFighterId);
                if (wingFighter != null)
                {
                    AddWingAdditionValues(i, wingFighter, ref totalAdditionAttack, ref totalAdditionDefence, ref totalAdditionHp, ref totalAdditionEnergy);
                }
            }
        }

        // The totals are added after the loop, so every lineup fighter receives the same wing
        // bonus, computed from the wing fighters' stats at this point.
        fighter.Attack += totalAdditionAttack;
        fighter.Defence += totalAdditionDefence;
        fighter.Hp += totalAdditionHp;
        fighter.Energy += totalAdditionEnergy;
    }
    
    /// <summary>
    /// Scales each stat by a percentage that starts at 100 and gains the buff of every active
    /// partnership; a partnership is active when PartnershipList holds 1 at the same index.
    /// Example: active partnerships with buff_hp_percent 10 and 5 give 115, so 1000 hp becomes
    /// 1150. This is the last step for a fighter, so the multiplier also scales the research,
    /// equipment and wing additions.
    /// </summary>
    private static void ComputePartnershipAddtion(Fighter fighter)
    {
        JsonData partnerships = fighter.StaticData["_partnerships"];

        // A value that is not an array counts as zero partnerships, leaving every multiplier at
        // 100 and the stats unchanged.
        int partnershipCount = partnerships.IsArray ? partnerships.Count : 0;

        int addHpPercent = 100;
        int addAttackPercent = 100;
        int addDefencePercent = 100;
        int addEnergyPercent = 100;
        for (int i = 0; i < partnershipCount; ++i) {
            JsonData partner = partnerships[i];

            int bufHpPercent = (int) partner["buff_hp_percent"];
            int bufAttackPercent = (int) partner["buff_attack_percent"];
            int bufDefencePercent = (int)partner["buff_defence_percent"];
            int bufEnergyPercent = (int)partner["buff_energy_percent"];

            // A null PartnershipList leaves every partnership inactive, yet the buff fields are
            // still read from static data above.
            if (fighter.PartnershipList != null && (int) (fighter.PartnershipList[i]) == 1) {
              addHpPercent += bufHpPercent;
              addAttackPercent += bufAttackPercent;
              addDefencePercent += bufDefencePercent;
              addEnergyPercent += bufEnergyPercent;
            }
        }

        // Multiplying before dividing keeps precision until the final truncation: 333 attack at
        // 110 percent gives 366.
        fighter.Hp = fighter.Hp * addHpPercent / 100;
        fighter.Attack = fighter.Attack * addAttackPercent / 100;
        fighter.Defence = fighter.Defence * addDefencePercent / 100;
        fighter.Energy = fighter.Energy * addEnergyPercent / 100;
    }

    /// <summary>
    /// Recomputes the stats of every fighter in the player's list in three passes. Pass one resets
    /// all of them. Pass two gives fighters with WingPositionIndex &gt;= 0 research and partnership
    /// bonuses. Pass three gives fighters with a lineup slot research, equipment, wing and
    /// partnership bonuses. The order matters because the wing bonus in pass three reads wing
    /// fighters' stats that pass two must already have set. Fighters in neither group keep their
    /// base values.
    /// </summary>
    public static void ComputeFightersAttributes(PlayerData playerData)
    {
        PlayerFighters playerFighters = playerData.mPlayerFighters;

        int fighterCount = playerFighters.Fighters.Count;

        //
        // 1. reset all fighter attributes
        //
        for (int i = 0; i < fighterCount; ++i)
        {
            Fighter tmpFighter = playerFighters.Fighters[i];

            ResetFighterAttributes(tmpFighter);
        }

        //
        // 2. compute research addition
        //
        for (int i = 0; i < fighterCount; ++i)
        {
            Fighter tmpFighter = playerFighters.Fighters[i];

            // A negative WingPositionIndex means the fighter is not in a wing position and is
            // skipped in this pass.
            if (tmpFighter.WingPositionIndex >= 0)
            {
                // wing position
                ComputeResearchAddition(playerData, tmpFighter);

                // partnership
                ComputePartnershipAddtion(tmpFighter);
            }

        }

        //
        // 3. compute equipment addition
        // 4. compute wing addition
        // compute fighters attributes for lineup
        //
        for (int i = 0; i < fighterCount; ++i)
        {
            Fighter tmpFighter = playerFighters.Fighters[i];

            // An empty LineupSlotId means the fighter is not in the lineup and keeps whatever
            // passes one and two left.
            if (tmpFighter.LineupSlotId != string.Empty)
            {
                // research and equipment
                ComputeResearchAddition(playerData, tmpFighter);
                ComputeLineupEquipmentAddition(playerData, tmpFighter);

                // wing position
                ComputeWingAddition(playerData, tmpFighter);

                // partnership
                ComputePartnershipAddtion(tmpFighter);
            }
        }
    }

    #endregion
}

/// <summary>
/// Keeps the player's equipment as a list, plus EquipmentLookupMap from equipment Id to list index
/// for lookup by id. Every method that changes the list rebuilds the map, because removals and
/// sorts shift indices.
/// </summary>
public class PlayerEquipments
{
    public PlayerEquipments()
    {
        Equipments = new List<Equipment>();
        EquipmentLookupMap = new Dictionary<string, int>();
    }

    #region generated property getter/setters

    public List<Equipment> Equipments
    {
        get;
        private set;
    }

    public Dictionary<string, int> EquipmentLookupMap
    {
        get;
        private set;
    }

    #endregion

    /// <summary>
    /// Replaces the whole list with the parsed entries in payload order and rebuilds the map once
    /// at the end. An empty array leaves the list empty.
    /// </summary>
    public void RefreshEquipments(JsonData playerEquipments)
    {
        Equipments.Clear();

        for (int i = 0; i < playerEquipments.Count; ++i)
        {
            JsonData jsonEquipment = playerEquipments[i];

            Equipment equipment = new Equipment();
            equipment.Parse(jsonEquipment);

            Equipments.Add(equipment);
        }

        RebuildLookupMap();
    }

    /// <summary>
    /// update equipments,if there is no already exists,add it to the equipment list
    /// </summary>
    /// <param name="updatedEquipments"></param>
    public void UpdateEquipments(JsonData updatedEquipments)
    {
        for (int i = 0; i < updatedEquipments.Count; ++i)
        {
            JsonData jsonEquipment = updatedEquipments[i];

            // Existing entries are reparsed in place, so references obtained earlier through
            // GetEquipmentByObjectId see the new values.
            string equipmentId = (string)jsonEquipment["id"];
            Equipment equipment = GetEquipmentByObjectId(equipmentId);
            if (equipment != null)
            {
                equipment.Parse(jsonEquipment);
            }
            else
            {
                equipment = new Equipment();
                equipment.Parse(jsonEquipment);
                Equipments.Add(equipment);
                // Rebuilding right after each add lets a later entry with the same id in this
                // batch find and update it instead of adding a second copy.
                RebuildLookupMap();
            }
        }
    }

    public void DeleteEquipments(JsonData deletedEquipments)
    {
        for (int i = 0; i < deletedEquipments.Count; ++i)
        {
            JsonData jsonEquipment = deletedEquipments[i];

            string equipmentId = (string)jsonEquipment["id"];
            // Unknown ids are ignored. The map is rebuilt after each removal because RemoveAt
            // shifts every later index down by one; otherwise the next lookup in this loop would
            // return a stale position.
            int equipmentIndex = GetEquipmentIndexByObjectId(equipmentId);
            if (equipmentIndex >= 0)
            {
                Equipments.RemoveAt(equipmentIndex);
                RebuildLookupMap();
            }
        }
    }

    /// <summary>
    /// Sorting moves items to new indices, so the map must be rebuilt to follow.
    /// </summary>
    public void Sort(Comparison<Equipment> comparison)
    {
        Equipments.Sort(comparison);
        RebuildLookupMap();
    }

    #region accessors

    public Equipment GetEquipmentByObjectId(string id)
    {
        int index = GetEquipmentIndexByObjectId(id);
        if (index >= 0)
        {
            return Equipments[index];
        }

        return null;
    }

    /// <summary>
    /// Linear scan that returns the first item with the type key in current list order, which
    /// depends on the last Sort. Returns null if there is none.
    /// </summary>
    public Equipment GetEquipmentByTypeKey(string typeKey)
    {
        for (int i = 0; i < Equipments.Count; ++i)
        {
            if (Equipments[i].EquipmentKey == typeKey)
            {
                return Equipments[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Always returns a new list, empty when nothing matches.
    /// </summary>
    public List<Equipment> GetEquipmentListByTypeKey(string typeKey)
    {
        List<Equipment> equipList = new List<Equipment>();
        for (int i = 0; i < Equipments.Count; ++i)
        {
            if (Equipments[i].EquipmentKey == typeKey)
            {
                equipList.Add(Equipments[i]);
            }
        }

        return equipList;
    }

    #endregion

    /// <summary>
    /// Maps each Id to its index. If two items share an Id, the later index overwrites the earlier
    /// one.
    /// </summary>
    private void RebuildLookupMap()
    {
        EquipmentLookupMap.Clear();

        for (int i = 0; i < Equipments.Count; ++i)
        {
            EquipmentLookupMap[Equipments[i].Id] = i;
        }
    }

    /// <summary>
    /// Returns -1 for an unknown id; callers test for an index &gt;= 0.
    /// </summary>
    private int GetEquipmentIndexByObjectId(string id)
    {
        if (EquipmentLookupMap.ContainsKey(id))
        {
            return EquipmentLookupMap[id];
        }

        return -1;
    }
}

/// <summary>
/// Keeps fighter materials as a list with an id-to-index map, plus per-material combine and advance
/// data filled in by RefreshMaterialCombineAndAdvanceData. A full refresh skips entries with a
/// count of 0 or below, and a merge removes existing entries whose count falls to 0 or below.
/// </summary>
public class PlayerFighterMaterials
{
    public PlayerFighterMaterials()
    {
        Materials = new List<FighterMaterial>();
        MaterialLookupMap = new Dictionary<string, int>();
    }

    #region generated property getters/setters

    public List<FighterMaterial> Materials { get; private set; }
    public Dictionary<string, int> MaterialLookupMap { get; private set; }

    #endregion

    #region accessors

    /// <summary>
    /// Returns -1 when the id is not in the map.
    /// </summary>
    public int GetMaterialIndexByObjId(string objId)
    {
        if (MaterialLookupMap.ContainsKey(objId))
        {
            int foundIndex = MaterialLookupMap[objId];
            return foundIndex;
        }
        return -1;
    }

    public FighterMaterial GetMaterialByObjId(string objId)
    {
        int foundIndex = GetMaterialIndexByObjId(objId);
        if (foundIndex >= 0)
        {
            return Materials[foundIndex];
        }

        return null;
    }

    public FighterMaterial GetFighterMaterialByTypeKey(string typeKey)
    {
        for (int i = 0; i < Materials.Count; ++i)
        {
            if (Materials[i].FighterMaterialKey == typeKey)
            {
                return Materials[i];
            }
        }

        return null;
    }

    #endregion

    /// <summary>
    /// Clears the list and the map together so they stay consistent with each other.
    /// </summary>
    private void RemoveAllMaterials()
    {
        Materials.Clear();
        MaterialLookupMap.Clear();
    }

    /// <summary>
    /// Must run after any change to Materials, since every index after a removed or moved item
    /// shifts.
    /// </summary>
    private void RebuildLookupMap()
    {
        MaterialLookupMap.Clear();
        for (int i = 0, count = Materials.Count; i < count; ++i)
        {
            MaterialLookupMap[Materials[i].Id] = i;
        }
    }

    public void RefreshMaterials(JsonData playerMaterials)
    {
        Materials.Clear();

        for (int i = 0, count = playerMaterials.Count; i < count; ++i)
        {
            JsonData jsonMaterial = playerMaterials[i];

            FighterMaterial material = new FighterMaterial();
            material.Parse(jsonMaterial);
            
			//兼容,项目开始之前把所有碎片状态做为1返回给客户端,所以这里要过滤count是0的碎片
			if (material.Count > 0){
            	// Only positive counts are kept, so negative counts are dropped as well as zero.
            	Materials.Add(material);
			}
        }
		
        RebuildLookupMap();
    }

    /// <summary>
    /// 更新材料列表,列表中不存在的材料会被添加.
    /// 如果count值=0 ,则视为需要从列表中删除
    /// </summary>
    /// <param name="updatedMaterials"></param>
    public void UpdateMaterials(JsonData updatedMaterials)
    {
        for (int i = 0, count = updatedMaterials.Count; i < count; ++i)
        {
            JsonData jsonMaterial = updatedMaterials[i];

            // The id is read from the raw JSON before parsing, so the existing object can be found
            // and reparsed in place.
            FighterMaterial material = GetMaterialByObjId((string)jsonMaterial["id"]);
            if (material != null)
            {
                material.Parse(jsonMaterial);
                
                if(material.Count <= 0){
                	// Removal is deferred. Flagging here and sweeping after the loop means the
                	// list only grows by appends during the loop, so indices already in the map
                	// stay valid for the remaining lookups in this batch.
                	material.IsNeedRemove = true;
				}
            }
            else
            {
                material = new FighterMaterial();
                material.Parse(jsonMaterial);
                
                // Appended without rebuilding the map; the map is rebuilt once after the sweep.
                Materials.Add(material);
            }
        }
		
		// Walking backwards means each removal only shifts items that have already been visited.
		for (int i = Materials.Count -1; i >= 0; i--) {
			FighterMaterial material = Materials[i];
			if(material.IsNeedRemove){
				Materials.Remove(material);
			}
		}

        // Covers both the appends and the removals of this batch in one rebuild.
        RebuildLookupMap();
    }

    public void Sort(Comparison<FighterMaterial> comparison)
    {
        // The map is rebuilt because sorting changes every material's index.
        Materials.Sort(comparison);
        RebuildLookupMap();
    }
    /// <summary>
    /// 刷新合并与进阶所需的信息
    /// </summary>
    /// <param name="playerData"></param>
    public void RefreshMaterialCombineAndAdvanceData(PlayerData playerData)
    {
        // For each material, decides between combine and advance using the fighter rating table,
        // keyed by the rating as a string, so rating 3 looks up "3". With no owned fighter the
        // material can combine; otherwise the cost of the next advance is read from per-level
        // arrays in the same rating entry.
        JsonData fighterRatingDataMap = DataMgr.Instance.FighterRatingData;
        for (int i = 0, count = Materials.Count; i < count; ++i)
        {
            FighterMaterial material = Materials[i];
            Fighter fighter = material.DummyFighter;
            int rating = (int)fighter.StaticData["rating"];
            JsonData fighterRatingData = fighterRatingDataMap["" + rating];
            // The owned fighter found for this material is stored on it along with the flags
            // below.
            Fighter ownedFighter = material.GetOwnedFighter(playerData);
            material.OwnedFighter = ownedFighter;
            // fighter is not exist, now we can check if it can be combined,
            // can not be advanced
            if (ownedFighter == null)
            {
                material.CanCombine = true;
                if (fighterRatingData != null)
                {
                    // When the rating has no table entry, CombineNeedCount keeps whatever value it
                    // held before.
                    material.CombineNeedCount = (int)fighterRatingData["materials_collect_need"];
                }
                material.NextAdvanceNeedCount = 0;
            }
                // fighter is exist, now we can check if advance can be done,
                // and can check advance for this level,if it is max level, the
                // NextAdvanceNeedCount = -1, we can check, but we can not advance anymore.
                // can not be combined
            else
            {
                material.CanCombine = false;
                material.CombineNeedCount = 0;

                // max_advance_level caps the advance count. The cost arrays below are indexed by
                // next level minus one.
                int maxLevel = (int)DataMgr.Instance.GameServerConfig["max_advance_level"];

                if (fighterRatingData != null)
                {
                    // Example: AdvanceTime 2 gives next level 3 and reads index 2 of each array;
                    // with a cap of 5, AdvanceTime 5 gives 6 and takes the -1 branch.
                    int nextAdvanceLevel = ownedFighter.AdvanceTime + 1;
                    if (nextAdvanceLevel <= maxLevel)
                    {
                        material.NextAdvanceNeedCount = (int)fighterRatingData["_meterials_advance_need"][nextAdvanceLevel - 1];
                        material.NextAdvanceMoneyNeed = (int)fighterRatingData["_money_advance_need"][nextAdvanceLevel - 1];
                        material.NextAdvanceLevelNeed = (int)fighterRatingData["_level_advance_need"][nextAdvanceLevel - 1];
                    }
                    else
                    {
                        // -1 marks a fighter at the cap. Only the need count is reset; the money
                        // and level costs keep their earlier values.
                        material.NextAdvanceNeedCount = -1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// get combinable material list
    /// </summary>
    /// <returns></returns>
    public List<FighterMaterial> GetCombineMaterials()
    {
        // Filters on CanCombine as set by the last RefreshMaterialCombineAndAdvanceData and
        // returns a new list in current list order.
        List<FighterMaterial> combines = new List<FighterMaterial>();

        for (int i = 0, count = Materials.Count; i < count; ++i)
        {
            FighterMaterial material = Materials[i];
            if (material.CanCombine)
            {
                combines.Add(material);
            }
        }

        return combines;
    }

    /// <summary>
    /// get advanceable material list
    /// </summary>
    /// <returns></returns>
    public List<FighterMaterial> GetAdvanceMaterials()
    {
        // Every material that cannot combine counts as advanceable, including those at the advance
        // cap; NextAdvanceNeedCount of -1 tells those apart.
        List<FighterMaterial> advances = new List<FighterMaterial>();

        for (int i = 0, count = Materials.Count; i < count; ++i)
        {
            FighterMaterial material = Materials[i];
            if (!material.CanCombine)
            {
                advances.Add(material);
            }
        }

        return advances;
    }
}
