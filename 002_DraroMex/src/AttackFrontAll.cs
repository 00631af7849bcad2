/// <summary>
/// Picks every living enemy in the opposing front row (slots 0 to 3) as targets, and falls back to
/// the living back-row fighters from slot 4 on only when the front row has none alive.
/// </summary>
public class AttackFrontAll : AttackMode
{
    public AttackFrontAll()
    {
    }

    /// <summary>
    /// Returns null when no opponent is alive; otherwise the result holds only living fighters, in
    /// lineup order.
    /// </summary>
    public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        int anotherSide = GetAnotherSide(attacker.Side);
        BattleFighterGroup battleFighterGroup = BattleManager.Instance.GetBattleFighterGroup(anotherSide);
        int fighterCount = battleFighterGroup.GetFighterCount();
        bool flag = true;
        int num = 0;
        int[] array = new int[fighterCount];
        int num2 = fighterCount;
        // Clamp so the front-row scan stops at slot 3, e.g. a group of 3 fighters scans slots 0 to
        // 2.
        if (num2 > 4)
        {
            num2 = 4;
        }
        for (int i = 0; i < num2; i++)
        {
            BattleFighter battleFighter = battleFighterGroup.GetBattleFighter(i);
            if (battleFighter != null && battleFighter.Hp > 0)
            {
                array[num] = i;
                num++;
            }
        }
        if (num == 0)
        {
            flag = false;
            for (int i = 4; i < fighterCount; i++)
            {
                BattleFighter battleFighter2 = battleFighterGroup.GetBattleFighter(i);
                if (battleFighter2 != null && battleFighter2.Hp > 0)
                {
                    array[num] = i;
                    num++;
                }
            }
        }
        // Boss-lock locations cover the whole chosen row, dead or empty slots included: 0 to 3 for
        // the front, 4 to 7 for the back, and they are set even when null is returned.
        if (attacker.FighterData.IsBossLock)
        {
            targetLocations = new int[4];
            for (int i = 0; i < 4; i++)
            {
                if (flag)
                {
                    targetLocations[i] = i;
                }
                else
                {
                    targetLocations[i] = i + 4;
                }
            }
        }
        if (num == 0)
        {
            return null;
        }
        BattleFighter[] array2 = new BattleFighter[num];
        for (int i = 0; i < num; i++)
        {
            array2[i] = battleFighterGroup.GetBattleFighter(array[i]);
        }
        return array2;
    }
}
