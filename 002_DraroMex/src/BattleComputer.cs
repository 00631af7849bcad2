/*
 * Runs a complete two-sided battle simulation from a random seed and queues an action for each
 * event on BattleManager.Instance.Director. Init loads tuning values from the battle config and
 * resets the result, and SetCampaignVictoryCondition must be called after it because Init clears
 * the campaign flag. Run then starts a recursive chain: Step picks the next fighter, applies burn
 * damage, resolves a gun or missile move through DoMove, and calls itself again through
 * BattleEndOrNextStep or NextStep. The chain stops in EndBattle or EndCampaign. Each round has a
 * gun stage followed by a missile stage, and all random rolls come from the seeded GameUtils
 * generator.
 */
using System.Collections.Generic;

public class BattleComputer
{
	/// <summary>
	/// Starts at 0 in Run and is incremented by StartNewRound, so the first round is 1. Missile
	/// firing is tested against this value.
	/// </summary>
	private int m_roundNumber;
	private RoundStage m_currentStage;
	/// <summary>
	/// The side whose fighter acts first in every stage. It is fixed once per battle in Run.
	/// </summary>
	private int m_initActionSide;
	/// <summary>
	/// Set to -1 by StartRoundStage so that FindNextActionFighter knows a stage has just begun.
	/// </summary>
	private int m_actionSide;
	/// <summary>
	/// Set to -1 when neither side has a fighter left to act, which makes Step advance the stage or
	/// the round.
	/// </summary>
	private int m_actionFighterIndex;
	public BattleResult BattleResult;

	private int SideMy;
	private int SideEnemy;

	private BattleFighterGroup[] m_groups = new BattleFighterGroup[2];
	/// <summary>
	/// Fed to GameUtils.RandomSeed at the start of Run. Every roll happens in a fixed order, so the
	/// same seed and groups give the same battle, and adding or reordering any RandomRange call
	/// changes every later outcome.
	/// </summary>
	public long m_randomSeed  { get; private set; }

	private CampaignResultChecker m_campaignChecker;
	private bool m_isCampaign;
	/// <summary>
	/// Set to non-null by any campaign check that decides the battle early. Step tests it after
	/// each point where it may have been set and then ends through EndCampaign.
	/// </summary>
	private BattleResult m_campaignResult;
	
	/// <summary>
	/// Percentage tuning values read in Init. For example, m_cridam 150 turns 100 damage into 150
	/// on a critical hit.
	/// </summary>
	private int m_cridam;
	private int m_blockdam;
	private int m_blockcounterdam;
	private int m_default_cannon_limit_hurt;
	private int m_default_missle_limit_hurt;
	private int m_defence_modify;
	private int m_burnDamageFactor;

	/// <summary>
	/// Puts the computer into campaign mode and reuses a single checker across calls. Call this
	/// after Init, because Init resets m_isCampaign to false.
	/// </summary>
	public void SetCampaignVictoryCondition(int condition, int param1, int param2)
	{
		m_isCampaign = true;
		if (m_campaignChecker == null)
		{
			m_campaignChecker = new CampaignResultChecker();
		}
		m_campaignChecker.Init(this, (CampaignVictoryCondition)condition, param1, param2);
	}

	/// <summary>
	/// Sides are fixed as 0 for my side and 1 for the enemy. The result defaults to an enemy win
	/// with no damage until EndBattle or EndCampaign fills it in.
	/// </summary>
	public void Init(BattleFighterGroup myGroup, BattleFighterGroup enemyGroup, long randomSeed)
	{
		SideMy = 0;
		SideEnemy = 1;

		LitJson.JsonData gameBattleConfig = DataMgr.Instance.GameBattleConfig;
		m_cridam = (int)gameBattleConfig["cridam"];
		m_blockdam = (int)gameBattleConfig["blockdam"];
		m_blockcounterdam = (int)gameBattleConfig["blockcounterdam"];
		m_default_cannon_limit_hurt = (int)gameBattleConfig["default_cannon_limit_hurt"];
		m_default_missle_limit_hurt = (int)gameBattleConfig["default_missle_limit_hurt"];
		m_defence_modify = (int)gameBattleConfig["defence_modify"];
		m_burnDamageFactor = (int)gameBattleConfig["firedam_param"];

		m_groups[SideMy] = myGroup;
		m_groups[SideEnemy] = enemyGroup;
		m_randomSeed = randomSeed;

		this.BattleResult = new BattleResult();
		this.BattleResult.WinSide = SideEnemy;
		this.BattleResult.AttackSideTotalDamage = 0;
		this.BattleResult.IsCampaignVictory = false;

		m_isCampaign = false;
		m_campaignResult = null;
	}

	/// <summary>
	/// Seeds the generator before the groups are reset, so any random use during the reset is also
	/// reproducible. On a momentum tie my side acts first. The whole battle runs inside this call
	/// through the Step recursion.
	/// </summary>
	public void Run()
	{
		GameUtils.RandomSeed(m_randomSeed);

		m_groups[SideMy].ResetForCompute();
		m_groups[SideEnemy].ResetForCompute();

		m_initActionSide = (m_groups[SideMy].MomentumValue >= m_groups[SideEnemy].MomentumValue ? SideMy : SideEnemy);

		m_roundNumber = 0;
		// start round
		StartNewRound();
		Step();
	}

	/// <summary>
	/// The opposing side is checked first. If both sides are wiped out in the same step, the side
	/// that was acting wins.
	/// </summary>
	private void BattleEndOrNextStep()
	{
		int anotherSide = GetAnotherSide(m_actionSide);
		if (m_groups[anotherSide].IsAllDied()) {	// m_actionSide win
			EndBattle(m_actionSide);
		} else if (m_groups[m_actionSide].IsAllDied()) { // anotherSide win
			EndBattle(anotherSide);
		} else {
			NextStep();
		}
	}

	/// <summary>
	/// Each call handles one fighter's turn and then calls itself again, until the battle ends. If
	/// no fighter is left, it moves from the gun stage to the missile stage, or from the missile
	/// stage to a new round.
	/// </summary>
	private void Step()
	{
		FindNextActionFighter();
		if (m_actionFighterIndex >= 0)
		{
			// Targets are chosen before burn damage is applied, so a burning attacker still keeps
			// its targets even if the burn kills it.
			BattleFighter attacker = m_groups[m_actionSide].GetBattleFighter(m_actionFighterIndex);

			AttackMode attackMode = null;
			BattleMissileData usedMissile = null;
			// In the gun stage an AttackRange of 0 hits the front, and any other value hits the
			// back.
			if (m_currentStage == RoundStage.Stage_Gun) {
				if (attacker.FighterData.AttackRange == 0) {
					attackMode = new AttackFrontSingle();
				} else {
					attackMode = new AttackBackSingle();
				}
			} else {
				usedMissile = FindMissileCanEmit(attacker);
				if (usedMissile != null) {	// 可以发射导弹
					attackMode = GetAttackModeFromMissile(usedMissile);
					// Firing the fighter's innate missile while not dizzy arms a one-time evade
					// bonus. ComputeEvadeCriBlock uses it up the next time this fighter defends.
					if (usedMissile.MissileTypeId == attacker.FighterData.InnateMissileType && attacker.DizzyTime <= 0)
					{
						int evadeParam = attacker.FighterData.GetAbilityEffectParam(DataMgr.AbilityEffectType.EvadeAfterTakenMissileAttack);
						if (evadeParam > 0)
						{
							attacker.NextDefenceEvade = true;
						}
					}
					if (attacker.DizzyTime <= 0)
					{
						// Counts missile attacks that were not skipped by dizziness. ComputeDamage
						// gives its first-missile bonus only while this count is exactly 1.
						attacker.MissileAttackCount++;
					}
				} else {	// 跳过
					ApplyBufs(attacker);
					if (m_campaignResult != null)
					{
						EndCampaign();
						return;
					}
					if (attacker.Hp > 0)
					{
						if (attacker.DizzyTime > 0)
						{
							DecreaseDizzy(attacker);
						}
						if (attacker.AntihurtTime > 0)
						{
							DecreaseAntihurt(attacker);
						}
					}
					BattleEndOrNextStep();
					return;
				}
			}
			
			int[] targetLocations = null;
			attackMode.SetRoundNumber(m_roundNumber);
			BattleFighter[] targets = attackMode.GetTargets(attacker, ref targetLocations);

			if (targets == null) {
				targets = new BattleFighter[1];
				targets[0] = null;
			}
			
			// Burn damage lands before the attacker acts. The campaign result is checked right
			// away because the burn may have decided the battle.
			ApplyBufs(attacker);
			if (m_campaignResult != null)
			{
				EndCampaign();
				return;
			}
			if (attacker.Hp > 0)
			{
				// A dizzy fighter spends its turn reducing dizziness instead of attacking.
				// Antihurt ticks whether or not the fighter attacked.
				if (attacker.DizzyTime > 0)
				{
					DecreaseDizzy(attacker);
				}
				else
				{
					DoMove(attacker, targets, usedMissile, false, targetLocations);
				}

				if (attacker.AntihurtTime > 0)
				{
					DecreaseAntihurt(attacker);
				}
			}
			if (m_campaignResult != null)
			{
				EndCampaign();
				return;
			}
			
			BattleEndOrNextStep();
			
		}
		else if(m_currentStage == RoundStage.Stage_Gun)
		{
			StartRoundStage(RoundStage.Stage_Missile);
			NextStep();
		}
		else if (StartNewRound())
		{
			NextStep();
		}
		else if (m_campaignResult != null)
		{
			EndCampaign();
			return;
		}
	}

	/// <summary>
	/// Returns true only when the new round's gun stage has started. The campaign check runs before
	/// the limit test, so a campaign result on round 31 takes priority over the timeout. Going past
	/// 30 rounds counts as an enemy win.
	/// </summary>
	private bool StartNewRound()
	{
		int maxRound = 30;
		m_roundNumber++;
		GameUtils.Log("====== round ==" + m_roundNumber);
		if (m_roundNumber <= maxRound)
		{
			NewRoundAction action = new NewRoundAction(m_roundNumber);
			BattleManager.Instance.Director.AddAttackAction(action);
		}
		if (m_isCampaign)
		{
			m_campaignResult = m_campaignChecker.CheckOnRoundStart(m_roundNumber);
			if (m_campaignResult != null)
			{
				return false;
			}
		} 
		if (m_roundNumber > maxRound) 
		{
			GameUtils.Log("battle end for max round");
			EndBattle(SideEnemy);
		}
		else
		{
			StartRoundStage(RoundStage.Stage_Gun);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Clears the acting side and fighter so that FindNextActionFighter starts the stage from
	/// m_initActionSide again.
	/// </summary>
	private void StartRoundStage(RoundStage stage)
	{
		GameUtils.Log("------ stage ---" + stage);
		m_currentStage = stage;
		m_groups[SideMy].ResetForRoundStage();
		m_groups[SideEnemy].ResetForRoundStage();
		m_actionSide = -1;
		m_actionFighterIndex = -1;
	}

	private void NextStep()
	{
		Step();
	}

	/// <summary>
	/// Builds the result from the campaign outcome rather than from which side was wiped out.
	/// Optional checker actions are queued before the result action, then BattleManager is
	/// notified.
	/// </summary>
	private void EndCampaign()
	{
		GameUtils.Log("campaign victory before battle end:" + m_campaignResult.IsCampaignVictory);
		this.BattleResult.IsCampaignVictory = m_campaignResult.IsCampaignVictory;
		this.BattleResult.FinalRoundNum = m_roundNumber;
		this.BattleResult.MyLostFighterNum = m_groups[SideMy].LostFighterNum;
		this.BattleResult.WinSide = m_campaignResult.IsCampaignVictory ? SideMy : SideEnemy;
		this.BattleResult.AttackSideTotalDamage = m_groups[SideMy].TotalDamage;

		if (m_campaignChecker.FighterAction != null)
		{
			BattleManager.Instance.Director.AddAttackAction(m_campaignChecker.FighterAction);
		}
		if (m_campaignChecker.DialogAction != null)
		{
			BattleManager.Instance.Director.AddAttackAction(m_campaignChecker.DialogAction);
		}

		CampaignResultAction action = new CampaignResultAction(this.BattleResult);
		BattleManager.Instance.Director.AddAttackAction(action);

		BattleManager.Instance.CheckComputeResult(this.BattleResult.WinSide, this.BattleResult.AttackSideTotalDamage);
		
	}

	/// <summary>
	/// In campaign mode the checker may adjust the result through ref and takes care of queuing its
	/// own display. Otherwise a BattleResultAction is queued here.
	/// </summary>
	private void EndBattle(int winSide)
	{
		this.BattleResult.WinSide = winSide;
		this.BattleResult.AttackSideTotalDamage = m_groups[SideMy].TotalDamage;
		this.BattleResult.FinalRoundNum = m_roundNumber;
		this.BattleResult.MyLostFighterNum = m_groups[SideMy].LostFighterNum;

		GameUtils.Log("end battle");
		GameUtils.Log(string.Format("final round={0}, win side {1}, attack side totoal damage:{2}", this.BattleResult.FinalRoundNum, this.BattleResult.WinSide, this.BattleResult.AttackSideTotalDamage));

		if (m_isCampaign)
		{
			m_campaignChecker.CheckOnBattleEnd(ref this.BattleResult);
		}
		else
		{
			BattleResultAction action = new BattleResultAction(this.BattleResult);
			BattleManager.Instance.Director.AddAttackAction(action);
		}

		BattleManager.Instance.CheckComputeResult(winSide, this.BattleResult.AttackSideTotalDamage);
	}

	/// <summary>
	/// Only ever lengthens the stun. For example, an existing time of 4 stays 4 when time 2 is
	/// applied, but a start action is still returned.
	/// </summary>
	private DizzyStartAction StartDizzy(BattleFighter fighter, int time)
	{
		if (fighter.DizzyTime < time)
		{
			fighter.DizzyTime = time;
		}
		GameUtils.Log(string.Format("fighter{0}{1} start dizzy, time={2}", fighter.Side, fighter.LineupIndex, time));
		DizzyStartAction ret = new DizzyStartAction();
		ret.m_fighter = fighter;
		return ret;
	}

	/// <summary>
	/// Called once per turn of a dizzy fighter in Step. The end action is queued when the time
	/// reaches exactly 0.
	/// </summary>
	private void DecreaseDizzy(BattleFighter fighter)
	{
		fighter.DizzyTime--;
		GameUtils.Log(string.Format("fighter{0}{1} dizzy decrease. now time={2}", fighter.Side, fighter.LineupIndex, fighter.DizzyTime));
		if (fighter.DizzyTime == 0)
		{
			DizzyEndAction action = new DizzyEndAction();
			action.m_fighter = fighter;
			BattleManager.Instance.Director.AddAttackAction(action);
			GameUtils.Log(string.Format("fighter{0}{1} dizzy end", fighter.Side, fighter.LineupIndex));
		}
	}

	/// <summary>
	/// Overwrites any remaining time rather than keeping the longer one.
	/// </summary>
	private AntihurtStartAction StartAntihurt(BattleFighter fighter, int time)
	{
		GameUtils.Log(string.Format("fighter{0}{1} start antihurt,time={2}", fighter.Side, fighter.LineupIndex, time));
		fighter.AntihurtTime = time;
		AntihurtStartAction action = new AntihurtStartAction();
		action.m_fighter = fighter;
		return action;
	}
	
	private void DecreaseAntihurt(BattleFighter fighter)
	{
		fighter.AntihurtTime--;
		GameUtils.Log(string.Format("fighter{0}{1} antihurt decrease. now time={2}", fighter.Side, fighter.LineupIndex, fighter.AntihurtTime));
		if (fighter.AntihurtTime == 0)
		{
			AntihurtEndAction action = new AntihurtEndAction();
			action.m_fighter = fighter;
			BattleManager.Instance.Director.AddAttackAction(action);
		}
	}

	/// <summary>
	/// A fighter holds at most three burns. A fourth burn drops the oldest entry at index 0 before
	/// the new one is appended.
	/// </summary>
	private BurnStartAction AddBurnBuf(BattleFighter fighter, int time, int damage)
	{
		if (fighter.BurnBufs.Count == 3)
		{
			GameUtils.Log(string.Format ("fighter{0}{1} now has {2} burn bufs, remove first buf.", fighter.Side, fighter.LineupIndex, fighter.BurnBufs.Count));
			fighter.BurnBufs.RemoveAt(0);
		}
		FighterBuf buf = new FighterBuf();
		buf.Time = time;
		buf.Param = damage;
		fighter.BurnBufs.Add(buf);
		GameUtils.Log(string.Format("fighter{0}{1} add burn buff, time={2} param={3}", fighter.Side, fighter.LineupIndex, buf.Time, buf.Param));
		BurnStartAction action = new BurnStartAction();
		action.m_fighter = fighter;
		return action;
	}

	/// <summary>
	/// Adds up the Param of every active burn. For example, burns of 5, 8 and 12 deal 25 in one
	/// tick, and no burns deal 0.
	/// </summary>
	private int GetBurnBufsDamage(BattleFighter fighter)
	{
		int burnDamage = 0;
		if (fighter.BurnBufs.Count > 0)
		{
			for (int i = 0; i < fighter.BurnBufs.Count; i++)
			{
				FighterBuf buf = fighter.BurnBufs[i];
				burnDamage += buf.Param;
			}
		}
		return burnDamage;
	}
	
	/// <summary>
	/// Walks the list backwards so that RemoveAt does not skip the next entry. The end action is
	/// queued once the last burn has expired.
	/// </summary>
	private void DecreaseBurnBufs(BattleFighter fighter)
	{
		for (int i = fighter.BurnBufs.Count - 1; i >= 0; i--)
		{
			FighterBuf buf = fighter.BurnBufs[i];
			buf.Time--;
			GameUtils.Log(string.Format("fighter{0}{1} burn buf{2} decrease. now time={3}", fighter.Side, fighter.LineupIndex, i, buf.Time));
			if (buf.Time == 0)
			{
				fighter.BurnBufs.RemoveAt(i);
				GameUtils.Log(string.Format("fighter{0}{1} burn buf{2} end", fighter.Side, fighter.LineupIndex, i));
			}
		}
		if (fighter.BurnBufs.Count == 0)
		{
			BurnEndAction action = new BurnEndAction();
			action.m_fighter = fighter;
			BattleManager.Instance.Director.AddAttackAction(action);
		}
	}

	/// <summary>
	/// Runs only when there is burn damage. Death is counted here the same way as in DoMove, and
	/// the tick happens after the damage, so a burn with Time 1 hits once.
	/// </summary>
	private void ApplyBufs(BattleFighter fighter)
	{
		int damage = GetBurnBufsDamage(fighter);
		if (damage > 0)
		{
			fighter.Hp -= damage;
			GameUtils.Log(string.Format("fighter{0},{1} burn, damage={2}, now hp={3}", fighter.Side, fighter.LineupIndex, damage, fighter.Hp));
					
			// Burn damage is credited to the total of the side that did not take it.
			int anotherSide = GetAnotherSide(fighter.Side);
			m_groups[anotherSide].TotalDamage += damage;

			if (m_isCampaign)
			{
				m_campaignResult = m_campaignChecker.CheckOnDamage();
			}
					
			if (fighter.Hp <= 0)
			{
				fighter.Hp = 0;
				m_groups[fighter.Side].LostFighterNum++;
				if (m_isCampaign && m_campaignResult == null)
				{
					m_campaignResult = m_campaignChecker.CheckOnFighterDeath(fighter, m_roundNumber);
				}
			}
					
			BurnAction action = new BurnAction();
			action.m_fighter = fighter;
			action.m_damage = damage;
			BattleManager.Instance.Director.AddAttackAction(action);

			DecreaseBurnBufs(fighter);
		}
	}

	/// <summary>
	/// Resolves one attack against every listed defender, queues the move, and then lets each
	/// blocking survivor counterattack. Counterattacks are called with isCountAttack true, so they
	/// can never cause further counters.
	/// </summary>
	private void DoMove(BattleFighter attacker, BattleFighter[] defenders, BattleMissileData missile, bool isCountAttack, int[] targetLocations)
	{
		BattleMove move = new BattleMove();
		move.Attacker = attacker;
		move.Defenders = defenders;
		move.Missile = missile;
		move.IsCountAttack = isCountAttack;
		move.AllocateArrays();

		int n = defenders.Length;

		bool isEvade = false;
		bool isCri = false;
		bool isBlock = false;

		List<BattleAction> externalActions = new List<BattleAction>();

		// 是否要计算 dizz buf 和 burn buf
		bool calcDizzyBuf = false;
		bool calcBurnBuf = false;
		// Dizzy and burn effects come only from the attacker's innate missile, never from gun fire
		// or other missiles.
		if (missile != null && missile.MissileTypeId == attacker.FighterData.InnateMissileType) 
		{
			if (attacker.FighterData.DizzyRound > 0)
			{
				calcDizzyBuf = true;
			}
			if (attacker.FighterData.BurnRound > 0)
			{
				calcBurnBuf = true;
			}
		}

		for (int i = 0; i < n; i++) 
		{
			BattleFighter defender = defenders[i];
			// Null or already-dead targets are skipped entirely. They take no damage, gain no
			// DefenceCount and use no random rolls.
			if (defender == null || defender.Hp <= 0) 
			{
				continue;
			}
			// Incremented before damage is computed, so ComputeDamage sees 1 on this defender's
			// first defence of the battle.
			defender.DefenceCount++;
			ComputeEvadeCriBlock(missile != null, attacker, defender, out isEvade, out isCri, out isBlock);

			move.IsEvades[i] = isEvade;
			move.IsCris[i] = isCri;
			move.IsBlocks[i] = isBlock;

			if (isEvade) {
				move.Damages[i] = 0;
			} else {
				move.Damages[i] = ComputeDamage(attacker, defender, missile, ref move.IsCris[i], isBlock, isCountAttack);
				defender.Hp -= move.Damages[i];
				attacker.FighterGroup.TotalDamage += move.Damages[i];
				if (m_isCampaign && m_campaignResult == null)
				{
					m_campaignResult = m_campaignChecker.CheckOnDamage();
				}
				if (defender.Hp <= 0) {
					defender.Hp = 0;
					m_groups[defender.Side].LostFighterNum++;
					if (m_isCampaign && m_campaignResult == null) 
					{
						m_campaignResult = m_campaignChecker.CheckOnFighterDeath(defender, m_roundNumber);
					}
				} 
				else
				{
					// Effects land only on targets that were hit and survived. The rounds value is
					// doubled to get the number of Step turns counted by DizzyTime and burn Time.
					if (calcDizzyBuf && GameUtils.RandomRange("dizzy", 0, 100) < attacker.FighterData.DizzyOdds)
					{
						DizzyStartAction action = StartDizzy(defender, attacker.FighterData.DizzyRound * 2);
						externalActions.Add(action);
					}
					if (calcBurnBuf && GameUtils.RandomRange("burn", 0, 100) < attacker.FighterData.BurnOdds)
					{
						int damage = ComputeBurnDamage(attacker, defender, missile);
						BurnStartAction action = AddBurnBuf(defender, attacker.FighterData.BurnRound * 2, damage);
						externalActions.Add(action);
					}
				}
			}
		}

		for (int i = 0; i < n; i++) 
		{
			BattleFighter defender = defenders[i];
			if (defender != null)
			{
				GameUtils.Log(string.Format("({0},{1}) -> ({2},{3}) damage:{4} isMissile:{5} defenderHp:{6} defenderDizzTime:{7} attackerAntihurtTime:{8}", 
				                            move.Attacker.Side, move.Attacker.LineupIndex,
				                            defender.Side, defender.LineupIndex,
				                            move.Damages[i], missile == null ? 0 : 1,
				                            defender.Hp, defender.DizzyTime, attacker.AntihurtTime));
			}
		}

		// 如果是内置导弹 开启反击减伤开启并且为真
		if (missile != null && missile.MissileTypeId == attacker.FighterData.InnateMissileType && attacker.FighterData.AntihurtRound > 0)
		{
			// The extra 1 covers the decrement that Step performs right after this move. For
			// example, AntihurtRound 2 gives 5, which becomes 4 once the turn ends.
			AntihurtStartAction action = StartAntihurt(attacker, attacker.FighterData.AntihurtRound * 2 + 1);
			externalActions.Add(action);
		}
		
		// A move with no attack and no missile queues nothing and allows no counters, although the
		// damage computed above has already been applied.
		if (move.Attacker.FighterData.Attack > 0 || move.Missile != null)
		{
			BattleManager.Instance.Director.AddAttackActionFromMove(move, targetLocations);

			for (int i = 0; i < n; i++) 
			{
				if (attacker.Hp <= 0)
				{
					GameUtils.Log("block & counter-attack: attacker is killed");
					break;
				}
				BattleFighter defender = defenders[i];
				// Only gun attacks can be blocked, so only gun moves trigger counters. A counter
				// hits the original attacker with a gun shot and stops once that attacker is dead.
				if (defender != null && defender.Hp > 0 && move.IsBlocks[i] && !isCountAttack)
				{
					DoMove(defender, new BattleFighter[]{ attacker }, null, true, null);
				}
			}
		}

		// Status-start actions are queued after the move and all its counters.
		for (int i = 0; i < externalActions.Count; i++)
		{
			BattleAction action = externalActions[i];
			BattleManager.Instance.Director.AddAttackAction(action);
		}
	}

	/// <summary>
	/// After the last fighter of a row acts, the turn passes to the other side, and stays on the
	/// current side if the other has nobody left. Otherwise the current side keeps acting and hands
	/// over only when it runs out. If both sides return -1, the stage is over.
	/// </summary>
	private void FindNextActionFighter()
	{
		if (m_actionSide == -1)
		{
			m_actionSide = m_initActionSide;
			m_actionFighterIndex = m_groups[m_actionSide].GetNextActionFighterIndex();
			m_groups[m_actionSide].SetActionFighterIndex(m_actionFighterIndex);
		}
		else
		{
			if (m_groups[m_actionSide].IsLastFighterOfRow(m_actionFighterIndex))
			{
				int newSide = GetAnotherSide(m_actionSide);
				int newIndex = m_groups[newSide].GetNextActionFighterIndex();
				if (newIndex == -1)
				{
					newSide = m_actionSide;
					newIndex = m_groups[newSide].GetNextActionFighterIndex();
				}

				m_actionSide = newSide;
				m_actionFighterIndex = newIndex;
				m_groups[m_actionSide].SetActionFighterIndex(m_actionFighterIndex);
			}
			else 
			{
				int newSide = m_actionSide;
				int newIndex = m_groups[newSide].GetNextActionFighterIndex();
				if (newIndex == -1)
				{
					newSide = GetAnotherSide(m_actionSide);
					newIndex = m_groups[newSide].GetNextActionFighterIndex();
				}
				m_actionSide = newSide;
				m_actionFighterIndex = newIndex;
				m_groups[m_actionSide].SetActionFighterIndex(m_actionFighterIndex);

			}
		}
	}

	public int GetAnotherSide(int side)
	{
		return (side == SideMy ? SideEnemy : SideMy);
	}

	/// <summary>
	/// Picks the missile with the largest FireRound that divides the round number. For example, on
	/// round 6 with FireRounds 2, 3 and 4, the 3 is chosen. Ties keep the first one in the list,
	/// and null means nothing fires.
	/// </summary>
	private BattleMissileData FindMissileCanEmit(BattleFighter attacker)
	{
		List<BattleMissileData> missileDatas = attacker.MissileDatas;
		int maxFireRound = 0;
		BattleMissileData foundMissileData = null;
		
		for (int i=0; i<missileDatas.Count; ++i) 
		{
			BattleMissileData missileData = missileDatas[i];
			int n = missileData.FireRound;
			if (m_roundNumber % n == 0 && n > maxFireRound)
			{
				maxFireRound = n;
				foundMissileData = missileData;
			}
		}

		return foundMissileData;
	}
	
	/// <summary>
	/// Maps the missile's Type to a targeting mode. Unknown types fall back to a single front
	/// target.
	/// </summary>
	private AttackMode GetAttackModeFromMissile(BattleMissileData missileData)
	{
		int value = missileData.Type;
		switch (value) 
		{
		case 0: return new AttackFrontSingle();
		case 1: return new AttackBackSingle();
		case 2: return new AttackLine();
		case 3: return new AttackFrontAll();
		case 4: return new AttackRandom(4);
		case 5: return new AttackBackAll();
		case 6: return new AttackRandom(6);
		case 7: return new AttackAll();
		case 8:
			{
				AttackArea mode = new AttackArea();
				if (missileData.Areas != null) {
					// Area mode uses only the first area string. Round mode below takes the whole
					// array.
					mode.SetArea(missileData.Areas[0]);
				} else {
					mode.SetArea("1");
				}
				return mode;
			}
		case 9:
			{
				AttackAreaRound mode = new AttackAreaRound();
				if (missileData.Areas != null) {
					mode.SetAreas(missileData.Areas);
				} else {
					mode.SetAreas(new string[]{"1"});
				}
				return mode;
			}
		default: 
			return new AttackFrontSingle();
		}
	}

	/// <summary>
	/// Rolls evade, then critical, then block, each against a percentage. For example, Hit 90
	/// against Evade 20 gives hitOdds 70, and a roll of 70 or more evades. An evade skips the crit
	/// and block rolls.
	/// </summary>
	private void ComputeEvadeCriBlock(bool isMissileAttack, BattleFighter attacker, BattleFighter defender, out bool isEvade, out bool isCri, out bool isBlock)
	{
		BattleFighterData dataAttacker = attacker.FighterData;
		BattleFighterData dataDefender = defender.FighterData;

		// 计算是否命中
		int hitRateAdd = dataAttacker.GetAbilityEffectParam(DataMgr.AbilityEffectType.HitRateAdd);

		int evadeRateAdd = dataDefender.GetAbilityEffectParam(DataMgr.AbilityEffectType.EvadeRateAdd);

		int myEvadeAdd = 0;
		// The bonus is spent on the next defence, whether or not that defence evades.
		if (defender.NextDefenceEvade)
		{
			defender.NextDefenceEvade = false;
			myEvadeAdd = dataDefender.GetAbilityEffectParam(DataMgr.AbilityEffectType.EvadeAfterTakenMissileAttack);
		}

		int hitOdds = dataAttacker.Hit + hitRateAdd - (dataDefender.Evade + evadeRateAdd + myEvadeAdd);
		isEvade = GameUtils.RandomRange("evade", 0, 100) >= hitOdds;
		if (isEvade) 
		{
			isCri = false;
			isBlock = false;
			return;
		}

		int criRateAdd = dataAttacker.GetAbilityEffectParam(DataMgr.AbilityEffectType.CriRateAdd);
		
		int antiCriRateAdd = dataDefender.GetAbilityEffectParam(DataMgr.AbilityEffectType.AntiCriRateAdd);

		int criOdds = dataAttacker.Cri + criRateAdd - (dataDefender.AntiCri + antiCriRateAdd);
		isCri = GameUtils.RandomRange("cri", 0, 100) < criOdds;
		// Missile attacks never roll for a block.
		if (isMissileAttack) {
			isBlock = false;
		} else {
			int blockRateAdd = dataDefender.GetAbilityEffectParam(DataMgr.AbilityEffectType.BlockRateAdd);

			int antiBlockRateAdd = dataAttacker.GetAbilityEffectParam(DataMgr.AbilityEffectType.AntiBlockRateAdd);

			int blockOdds = dataDefender.Block + blockRateAdd - (dataAttacker.AntiBlock + antiBlockRateAdd);
			isBlock = GameUtils.RandomRange("block", 0, 100) < blockOdds;
		}
	}

	/// <summary>
	/// The attacker's bonus depends on the defender's series, from 0 to 3. Any other series gets no
	/// bonus.
	/// </summary>
	private int GetAttackSeriesDamageAdd(BattleFighterData fa, BattleFighterData fd)
	{
		switch (fd.Series)
		{
		case 0:
		{
			return fa.GetAbilityEffectParam(DataMgr.AbilityEffectType.AttackChinaDamageAdd);
		}
		case 1:
		{
			return fa.GetAbilityEffectParam(DataMgr.AbilityEffectType.AttackUSADamageAdd);
		}
		case 2:
		{
			return fa.GetAbilityEffectParam(DataMgr.AbilityEffectType.AttackRussiaDamageAdd);
		}
		case 3:
		{
			return fa.GetAbilityEffectParam(DataMgr.AbilityEffectType.AttackUNDamageAdd);
		}
		default:
			return 0;
		}
	}
	
	/// <summary>
	/// The defender's reduction depends on the attacker's series. Any other series gets no
	/// reduction.
	/// </summary>
	private int GetSeriesDamageSub(BattleFighterData fa, BattleFighterData fd)
	{
		switch (fa.Series)
		{
		case 0:
		{
			return fd.GetAbilityEffectParam(DataMgr.AbilityEffectType.ChinaDamageSub);
		}
		case 1:
		{
			return fd.GetAbilityEffectParam(DataMgr.AbilityEffectType.USADamageSub);
		}
		case 2:
		{
			return fd.GetAbilityEffectParam(DataMgr.AbilityEffectType.RussiaDamageSub);
		}
		case 3:
		{
			return fd.GetAbilityEffectParam(DataMgr.AbilityEffectType.UNDamageSub);
		}
		default:
			return 0;
		}
	}
	
	/// <summary>
	/// For example, a 20 bonus against a 10 reduction gives a rate of 110, which is 110 percent.
	/// </summary>
	private int GetSeriesDamageRate(BattleFighterData fa, BattleFighterData fd)
	{
		int attackSeries = GetAttackSeriesDamageAdd(fa, fd);
		int defenceSeries = GetSeriesDamageSub(fa, fd);
		
		int rate = 100 + attackSeries - defenceSeries;
		return rate;
	}

	/// <summary>
	/// Computes the damage.
	/// </summary>
	/// <returns>The damage.</returns>
	/// <param name="attacker">Attacker.</param>
	/// <param name="defender">Defender.</param>
	/// <param name="missileData">If set to <c>null</c> normal gun fire, otherwise missile.</param>
	private int ComputeDamage(BattleFighter attacker, BattleFighter defender, BattleMissileData missileData, ref bool isCri, bool isBlock, bool isCountAttack)
	{
		BattleFighterData dataAttacker = attacker.FighterData;
		BattleFighterData dataDefender = defender.FighterData;
		
		if (missileData == null) {
			// Gun damage is attack minus defence, with a floor at a configured percentage of
			// attack. For example, Attack 100, Defence 80 and limit 30 give a raw 20, which rises
			// to 30. Raising to the floor also cancels the critical hit.
			int attack = dataAttacker.Attack - dataDefender.Defence;
			int limitHurt = dataAttacker.Attack * m_default_cannon_limit_hurt / 100;
			if (attack < limitHurt) {
				attack = limitHurt;
				isCri = false;
			}

			// 计算火炮减伤
			int gunSub = dataDefender.GetAbilityEffectParam(DataMgr.AbilityEffectType.GunDamageSub);
			int gunRate = 100 - gunSub;
			// Each percentage step uses integer division, so damage is truncated after every
			// multiplier and their order changes the result.
			attack = attack * gunRate / 100;
			
			// 计算伤害减免
			int allSub = dataDefender.GetAbilityEffectParam(DataMgr.AbilityEffectType.AllDamageSub);
			int allRate = 100 - allSub;
			attack = attack * allRate / 100;
			
			// 计算阵营伤害率
			attack = attack * GetSeriesDamageRate(dataAttacker, dataDefender) / 100;
			
			// 如果暴击
			if (isCri) {
				int criAdd = dataAttacker.GetAbilityEffectParam(DataMgr.AbilityEffectType.CriAttackDamageMultipleAdd);
				attack = attack * (m_cridam + criAdd) / 100;
			}
			
			// 如果格挡
			if (isBlock) {
				attack = attack * m_blockdam / 100;
			}
			
			// 如果反击
			if (isCountAttack) {
				attack = attack * m_blockcounterdam / 100;
			}
			
			// 计算一二号位减伤
			int firstSecondSub = 0;
			// Only a defender's first and second defence of the battle get this reduction.
			if (defender.DefenceCount == 1 || defender.DefenceCount == 2) {
				firstSecondSub = dataDefender.GetAbilityEffectParam(DataMgr.AbilityEffectType.FirstSecondDamageSub);
			}
			int firstSecondRate = 100 - firstSecondSub;
			attack = attack * firstSecondRate / 100;

			if (defender.AntihurtTime > 0)
			{
				attack = attack * (100 - dataDefender.AntihurtEffect) / 100;
			}
			
			// 计算伤害加成和减免
			int dmgAdd = dataAttacker.GetAbilityEffectParam(DataMgr.AbilityEffectType.DamageValueAdd);

			int dmgSub = dataDefender.GetAbilityEffectParam(DataMgr.AbilityEffectType.DamageValueSub);

			attack = attack + dmgAdd - dmgSub;

			// Every hit deals at least 1 damage.
			if (attack < 1) {
				attack = 1;
			}
			return attack;
		} else {
			// Missile damage uses energy and power with defence scaled by m_defence_modify. For
			// example, Energy 200, Power 150, Defence 100 and a modify of 50 give (30000 - 5000) /
			// 100 = 250. With a limit of 20, the floor is 30000 * 20 / 10000 = 60.
			int damage = (dataAttacker.Energy * missileData.Power - dataDefender.Defence * m_defence_modify) / 100;

			long ldamage = dataAttacker.Energy * missileData.Power * m_default_missle_limit_hurt;
			int damage_f = (int)(ldamage / 10000L);
			
			if (damage < damage_f) {
				damage = damage_f;
				isCri = false;
			}

			// 计算导弹减伤
			int missileSub = dataDefender.GetAbilityEffectParam(DataMgr.AbilityEffectType.MissileDamageSub);
			int missileRate = 100 - missileSub;
			damage = damage * missileRate / 100;

			// 计算伤害减免
			int allRate = 100 - dataDefender.GetAbilityEffectParam(DataMgr.AbilityEffectType.AllDamageSub);
			damage = damage * allRate / 100;

			// 计算阵营伤害率
			damage = damage * GetSeriesDamageRate(dataAttacker, dataDefender) / 100; 

			// 如果暴击
			if (isCri) 
			{
				damage = damage * (m_cridam + dataAttacker.GetAbilityEffectParam(DataMgr.AbilityEffectType.CriAttackDamageMultipleAdd)) / 100;
			}
			
			// 如果格挡
			if (isBlock) {
				damage = damage * m_blockdam / 100;
			}
			
			// 计算一二号位减伤
			int firstMissileAdd = 0;
			if (attacker.MissileAttackCount == 1)
			{
				firstMissileAdd = dataAttacker.GetAbilityEffectParam(DataMgr.AbilityEffectType.FirstMissileAttackDamageAdd);
			}

			int firstSecondSub = 0;
			if (defender.DefenceCount == 1 || defender.DefenceCount == 2) {
				firstSecondSub = dataDefender.GetAbilityEffectParam(DataMgr.AbilityEffectType.FirstSecondDamageSub);
			}

			// The first-missile bonus and the first/second-defence reduction are combined into one
			// rate. For example, 100 + 15 - 10 gives 105 percent.
			int firstSecondRate = 100 + firstMissileAdd - firstSecondSub;
			damage = damage * firstSecondRate / 100;
			
			// 计算伤害加成和减免
			int dmgAdd = dataAttacker.GetAbilityEffectParam(DataMgr.AbilityEffectType.DamageValueAdd);
			
			int dmgSub = dataDefender.GetAbilityEffectParam(DataMgr.AbilityEffectType.DamageValueSub);

			damage = damage + dmgAdd - dmgSub;

			if (damage < 1) {
				damage = 1;
			}
			return damage;
		}
	}

	/// <summary>
	/// Burn damage ignores defence. It is Energy times Power times firedam_param divided by 10000,
	/// and it gets its own crit roll, separate from the hit's crit.
	/// </summary>
	private int ComputeBurnDamage(BattleFighter attacker, BattleFighter defender, BattleMissileData missileData)
	{
		BattleFighterData dataAttacker = attacker.FighterData;
		BattleFighterData dataDefender = defender.FighterData;
		
		long ldamage = dataAttacker.Energy * missileData.Power * m_burnDamageFactor;
		int damage= (int)(ldamage / 10000L);

		// 是否暴击
		int criRateAdd = dataAttacker.GetAbilityEffectParam(DataMgr.AbilityEffectType.CriRateAdd);
		
		int antiCriRateAdd = dataDefender.GetAbilityEffectParam(DataMgr.AbilityEffectType.AntiCriRateAdd);
		
		int criOdds = dataAttacker.Cri + criRateAdd - (dataDefender.AntiCri + antiCriRateAdd);
		bool isCri = GameUtils.RandomRange("burn_cri", 0, 100) < criOdds;
		
		// 如果暴击
		if (isCri) 
		{
			int criAdd = dataAttacker.GetAbilityEffectParam(DataMgr.AbilityEffectType.CriAttackDamageMultipleAdd);
			damage = damage * (m_cridam + criAdd) / 100;
		}

		// 计算伤害加成和减免
		int dmgAdd = dataAttacker.GetAbilityEffectParam(DataMgr.AbilityEffectType.DamageValueAdd);
		
		int dmgSub = dataDefender.GetAbilityEffectParam(DataMgr.AbilityEffectType.DamageValueSub);
		
		damage = damage + dmgAdd - dmgSub;
		
		if (damage < 1) {
			damage = 1;
		}

		return damage;
	}


	enum RoundStage
	{
		Stage_Gun, Stage_Missile
	};

}
