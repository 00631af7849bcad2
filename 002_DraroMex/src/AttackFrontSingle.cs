/// <summary>
/// Picks one enemy facing the attacker's line: the front-row fighter in that line, else the nearest
/// living front-row fighter, then the same search in the back row.
/// </summary>
public class AttackFrontSingle : AttackMode
{
    public AttackFrontSingle()
    {
    }

    public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        int anotherSide = GetAnotherSide(attacker.Side);
        BattleFighterGroup battleFighterGroup = BattleManager.Instance.GetBattleFighterGroup(anotherSide);
        // E.g. an attacker in slot 6 looks first at enemy slot 2, then at enemy slot 6 if no
        // front-row fighter is alive.
        int num = base.GetFrontRowIndexOfLine(attacker.LineupIndex);
        BattleFighter battleFighter = battleFighterGroup.GetBattleFighter(num);
        if (battleFighter == null || battleFighter.Hp <= 0)
        {
            battleFighter = base.GetNearestAliveFighterOfSameRow(battleFighterGroup, num);
        }
        if (battleFighter == null)
        {
            num = base.GetBackRowIndexOfLine(attacker.LineupIndex);
            battleFighter = battleFighterGroup.GetBattleFighter(num);
            if (battleFighter == null || battleFighter.Hp <= 0)
            {
                battleFighter = base.GetNearestAliveFighterOfSameRow(battleFighterGroup, num);
            }
        }
        if (battleFighter != null)
        {
            // Only boss-lock attackers get the target's slot written back through targetLocations.
            if (attacker.FighterData.IsBossLock)
            {
                targetLocations = new int[1];
                targetLocations[0] = battleFighter.LineupIndex;
            }
            return new BattleFighter[]
            {
                battleFighter
            };
        }
        return null;
    }
}
