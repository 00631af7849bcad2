/// <summary>
/// Hits a line: chooses a primary target the same way as the single front attack, then, when that
/// target stands in the front row, adds the living fighter directly behind it.
/// </summary>
public class AttackLine : AttackMode
{
    public AttackLine()
    {
    }

    public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        int anotherSide = GetAnotherSide(attacker.Side);
        BattleFighterGroup battleFighterGroup = BattleManager.Instance.GetBattleFighterGroup(anotherSide);
        BattleFighter battleFighter = null;
        int num = base.GetFrontRowIndexOfLine(attacker.LineupIndex);
        BattleFighter battleFighter2 = battleFighterGroup.GetBattleFighter(num);
        if (battleFighter2 == null || battleFighter2.Hp <= 0)
        {
            battleFighter2 = base.GetNearestAliveFighterOfSameRow(battleFighterGroup, num);
        }
        if (battleFighter2 == null)
        {
            num = base.GetBackRowIndexOfLine(attacker.LineupIndex);
            battleFighter2 = battleFighterGroup.GetBattleFighter(num);
            if (battleFighter2 == null || battleFighter2.Hp <= 0)
            {
                battleFighter2 = base.GetNearestAliveFighterOfSameRow(battleFighterGroup, num);
            }
        }
        if (battleFighter2 != null)
        {
            if (base.IsInFrontRow(battleFighter2.LineupIndex))
            {
                // The fighter behind a front slot sits four slots later, e.g. slot 1 backs onto
                // slot 5.
                int num2 = battleFighter2.LineupIndex + 4;
                battleFighter = battleFighterGroup.GetBattleFighter(num2);
                // A dead rear fighter is dropped, and a missing one stays null, so the result
                // holds one or two fighters.
                if (battleFighter != null && battleFighter.Hp <= 0)
                {
                    battleFighter = null;
                }
            }
            int num3 = 1;
            if (battleFighter != null)
            {
                num3 = 2;
            }
            BattleFighter[] array = new BattleFighter[num3];
            array[0] = battleFighter2;
            if (battleFighter != null)
            {
                array[1] = battleFighter;
            }
            // Boss-lock locations always span both slots of the line, even when only one fighter
            // is hit.
            if (attacker.FighterData.IsBossLock)
            {
                targetLocations = new int[2];
                if (num3 == 2)
                {
                    targetLocations[0] = array[0].LineupIndex;
                    targetLocations[1] = array[1].LineupIndex;
                }
                else
                {
                    targetLocations[0] = array[0].LineupIndex;
                    // The partner slot is derived from the primary: front slot 2 gives 6, back
                    // slot 6 gives 2.
                    if (base.IsInFrontRow(targetLocations[0]))
                    {
                        targetLocations[1] = targetLocations[0] + 4;
                    }
                    else
                    {
                        targetLocations[1] = targetLocations[0] - 4;
                    }
                }
            }
            return array;
        }
        // Null only when no living fighter was found in either row.
        return null;
    }
}
