/// <summary>
/// Picks up to a fixed number of distinct living enemies in random order by shuffling all slot
/// indexes, then taking living fighters from the shuffled list until the cap is reached.
/// </summary>
public class AttackRandom : AttackMode
{
    private int m_maxNum;

    public AttackRandom(int maxNum)
    {
        this.m_maxNum = maxNum;
    }

    /// <summary>
    /// Builds a random permutation of 0 to length-1: each step draws a position within the unused
    /// pool, copies that index out, moves the pool's last entry into its place and shrinks the
    /// pool, so no index repeats.
    /// </summary>
    private int[] GetRandomSequence(int length)
    {
        int[] array = new int[length];
        int[] array2 = new int[length];
        for (int i = 0; i < length; i++)
        {
            array[i] = i;
        }
        int num = length - 1;
        for (int i = 0; i < length; i++)
        {
            int num2 = GameUtils.RandomRange("attack_random", 0, num + 1);
            array2[i] = array[num2];
            array[num2] = array[num];
            num--;
        }
        return array2;
    }

    public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        int anotherSide = this.GetAnotherSide(attacker.Side);
        BattleFighterGroup battleFighterGroup = BattleManager.Instance.GetBattleFighterGroup(anotherSide);
        int fighterCount = battleFighterGroup.GetFighterCount();
        int num = 0;
        for (int i = 0; i < fighterCount; i++)
        {
            BattleFighter battleFighter = battleFighterGroup.GetBattleFighter(i);
            if (battleFighter != null && battleFighter.Hp > 0)
            {
                num++;
            }
        }
        if (num == 0)
        {
            return null;
        }
        int[] randomSequence = this.GetRandomSequence(fighterCount);
        int maxNum = this.m_maxNum;
        // Cap at the living count so the result has no empty slots, e.g. a cap of 3 with 2 alive
        // yields 2 targets.
        if (maxNum > num)
        {
            maxNum = num;
        }
        BattleFighter[] array = new BattleFighter[maxNum];
        int num2 = 0;
        if (attacker.FighterData.IsBossLock)
        {
            targetLocations = new int[maxNum];
        }
        // The loop breaks once maxNum fighters are taken, and the living count ensures that the
        // array fills.
        for (int i = 0; i < fighterCount; i++)
        {
            BattleFighter battleFighter = battleFighterGroup.GetBattleFighter(randomSequence[i]);
            if (battleFighter != null && battleFighter.Hp > 0)
            {
                array[num2] = battleFighter;
                if (attacker.FighterData.IsBossLock)
                {
                    targetLocations[num2] = battleFighter.LineupIndex;
                }
                num2++;
                if (num2 == maxNum)
                {
                    break;
                }
            }
        }
        return array;
    }
}
