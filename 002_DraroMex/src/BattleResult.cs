/*
 * Plain record of a finished battle's winner, damage, rounds and losses.
 */
using UnityEngine;
public class BattleResult
{
    public int WinSide;
    public int AttackSideTotalDamage;
    public int FinalRoundNum;
    public bool IsCampaignVictory;
    public int MyLostFighterNum;

    public BattleResult()
    {
    }
}
