/// <summary>
/// Decides campaign victory or defeat for one VictoryCondition and its two parameters. The battle
/// loop calls CheckOnDamage, CheckOnFighterDeath and CheckOnRoundStart at its hook points. Each
/// returns null to keep fighting, or a BattleResult to end the battle early, and may store a
/// FighterAction and a DialogAction. CheckOnBattleEnd then settles IsCampaignVictory on the final
/// result and queues the stored actions, followed by a CampaignResultAction, on the BattleManager
/// director, so the early checks must run on this same instance first.
/// </summary>
public class CampaignResultChecker
{
    public CampaignResultChecker()
    {}

    public CampaignVictoryCondition VictoryCondition { get; private set; }
    public int Param1 { get; private set; }
    public int Param2 { get; private set; }
    public BattleAction FighterAction { get; private set; }
    public BattleAction DialogAction { get; private set; }

    /// <summary>
    /// Clears actions left by a previous battle, so that CheckOnBattleEnd queues only this battle's
    /// actions.
    /// </summary>
    public void Init(BattleComputer computer, CampaignVictoryCondition condition, int param1, int param2)
    {
        m_computer = computer;
        VictoryCondition = condition;
        Param1 = param1;
        Param2 = param2;
        FighterAction = null;
        DialogAction = null;
    }

    public BattleResult CheckOnDamage()
    {
        if (VictoryCondition == CampaignVictoryCondition.EnemyHpBelowLimit)
        {
            BattleFighterGroup group = BattleManager.Instance.GetBattleFighterGroup(1);
            int totalHpMax = group.TotalMaxHp;
            int remainingHp = group.GetTotalRemainingHp();
            // Integer percent of group 1's HP still standing: a total of 2000 with 390 remaining
            // gives 19, which wins when Param1 is 20. TotalMaxHp must already be set by
            // ResetForCompute.
            int ratio = remainingHp * 100 / totalHpMax;
            if (ratio < Param1)
            {
                FighterAction = new CampaignEnemyFleeAction();
                DialogAction = new DialogAction(TextData.Instance["campaign_enemy_hp_below"], true);
                return new BattleResult { IsCampaignVictory = true };
            }
        }
        else if (VictoryCondition == CampaignVictoryCondition.killAllEnemyWithHpLimit)
        {
            BattleFighterGroup myGroup = BattleManager.Instance.GetBattleFighterGroup(0);
            int totalHpMax = myGroup.TotalMaxHp;
            int remainingHp = myGroup.GetTotalRemainingHp();
            int lostHp = totalHpMax - remainingHp;
            // Percent of group 0's HP lost: a total of 1000 with 650 remaining gives 35, which is
            // a defeat when Param1 is 30.
            int ratio = lostHp * 100 / totalHpMax;
            if (ratio > Param1)
            {
                DialogAction = new DialogAction(TextData.Instance["campaign_my_hp_below"], false);
                return new BattleResult { IsCampaignVictory = false };
            }
        }
        return null;
    }

    public BattleResult CheckOnFighterDeath(BattleFighter fighter, int roundNumber)
    {
        if (VictoryCondition == CampaignVictoryCondition.MyLostFighterNumLimit)
        {
            BattleFighterGroup myGroup = BattleManager.Instance.GetBattleFighterGroup(0);
            // The test is strictly greater, so Param1 losses are tolerated and the next loss is a
            // defeat.
            if (myGroup.LostFighterNum > Param1)
            {
                DialogAction = new DialogAction(TextData.Instance["campaign_my_fighter_lost"], false);
                return new BattleResult { IsCampaignVictory = false };
            }
        }
        else if (VictoryCondition == CampaignVictoryCondition.KillCentainEnemy)
        {
            if (fighter.Side == 1 && fighter.LineupIndex == Param1 - 1)// -1代表数组下标 从0开始
            {
                DialogAction = new DialogAction(TextData.Instance["campaign_centain_enemy_killed"], true);
                return new BattleResult { IsCampaignVictory = true };
            }
        }
        else if (VictoryCondition == CampaignVictoryCondition.KillCentainEnemyWithRoundLimit)
        {
            // Here Param1 is the round limit and Param2 the 1-based target slot, the reverse of
            // KillCentainEnemy, which puts the slot in Param1.
            if (fighter.Side == 1 && fighter.LineupIndex == Param2 - 1 && roundNumber <= Param1)// -1代表数组下标 从0开始
            {
                DialogAction = new DialogAction(TextData.Instance["campaign_centain_enemy_killed"], true);
                return new BattleResult { IsCampaignVictory = true };
            }
        }
        else if (VictoryCondition == CampaignVictoryCondition.KillNEnemy)
        {
            BattleFighterGroup myGroup = BattleManager.Instance.GetBattleFighterGroup(1);
            // Counts losses in group 1; reaching Param1 is enough to win.
            if (myGroup.LostFighterNum >= Param1)
            {
                FighterAction = new CampaignEnemyFleeAction();
                DialogAction = new DialogAction(TextData.Instance["campaign_kill_n_enemy"], true);
                return new BattleResult { IsCampaignVictory = true };
            }
        }
        return null;
    }

    public BattleResult CheckOnRoundStart(int roundNumber)
    {
        if (VictoryCondition == CampaignVictoryCondition.KillAllEnemyWithRoundLimit)
        {
            // Fails once the round after the limit starts, so Param1 10 allows ten full rounds.
            if (roundNumber > Param1)
            {
                FighterAction = new CampaignEnemyFleeAction();
                DialogAction = new DialogAction(TextData.Instance["campaign_killall_round_fail"], false);
                return new BattleResult { IsCampaignVictory = false };
            }
        }
        else if (VictoryCondition == CampaignVictoryCondition.KillCentainEnemyWithRoundLimit)
        {
            if (roundNumber > Param1)
            {
                FighterAction = new CampaignEnemyFleeAction();
                DialogAction = new DialogAction(TextData.Instance["campaign_kill_center_round_fail"], false);
                return new BattleResult { IsCampaignVictory = false };
            }
        }
        else if (VictoryCondition == CampaignVictoryCondition.HoldNRound)
        {
            // With Param1 5, surviving to the start of round 6 wins.
            if (roundNumber > Param1)
            {
                DialogAction = new DialogAction(TextData.Instance["campaign_hold_n_round_success"], true);
                return new BattleResult { IsCampaignVictory = true };
            }
        }
        return null;
    }

    /// <summary>
    /// A win for side 1 overrides every condition with a defeat. Otherwise each condition decides,
    /// and a condition not listed leaves IsCampaignVictory as it was.
    /// </summary>
    public void CheckOnBattleEnd(ref BattleResult result)
    {
        if (result.WinSide == 1)
        {
            result.IsCampaignVictory = false;
        }
        else if (VictoryCondition == CampaignVictoryCondition.KillAllEnemy)
        {
            result.IsCampaignVictory = true;
        }
        else if (VictoryCondition == CampaignVictoryCondition.KillAllEnemyWithRoundLimit)
        {
            result.IsCampaignVictory = result.FinalRoundNum <= Param1;
        }
        else if (VictoryCondition == CampaignVictoryCondition.killAllEnemyWithHpLimit)
        {
            BattleFighterGroup group = BattleManager.Instance.GetBattleFighterGroup(0);
            int totalHpMax = group.TotalMaxHp;
            int remainingHp = group.GetTotalRemainingHp();
            int lostHp = totalHpMax - remainingHp;
            int ratio = lostHp * 100 / totalHpMax;
            // Uses <= Param1, the complement of CheckOnDamage's > test, so both checks agree on
            // the same HP.
            result.IsCampaignVictory = ratio <= Param1;
        }
        else if (VictoryCondition == CampaignVictoryCondition.MyLostFighterNumLimit)
        {
            result.IsCampaignVictory = true;
        }
        else if (VictoryCondition == CampaignVictoryCondition.KillCentainEnemy
                 || VictoryCondition == CampaignVictoryCondition.KillCentainEnemyWithRoundLimit
                 || VictoryCondition == CampaignVictoryCondition.HoldNRound
                 || VictoryCondition == CampaignVictoryCondition.EnemyHpBelowLimit
                 || VictoryCondition == CampaignVictoryCondition.KillNEnemy)
        {
            result.IsCampaignVictory = true;
        }

        GameUtils.Log("campaign victory:" + result.IsCampaignVictory);

        // add action to battle director
        if (FighterAction != null)
        {
            BattleManager.Instance.Director.AddAttackAction(FighterAction);
        }
        if (DialogAction != null)
        {
            BattleManager.Instance.Director.AddAttackAction(DialogAction);
        }
        CampaignResultAction action = new CampaignResultAction(result);
        BattleManager.Instance.Director.AddAttackAction(action);
    }

    private BattleComputer m_computer;
}
