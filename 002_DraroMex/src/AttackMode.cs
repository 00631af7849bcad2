/// <summary>
/// Base for the targeting strategies: subclasses override GetTargets and use these helpers, which
/// treat slots 0 to 3 as the front row and 4 onward as the back, with slots i and i + 4 forming one
/// line.
/// </summary>
public class AttackMode
{
    protected int m_roundNumber;

    public AttackMode()
    {
    }

    public void SetRoundNumber(int roundNumber)
    {
        this.m_roundNumber = roundNumber;
    }

    /// <summary>
    /// The default returns null, meaning no targets.
    /// </summary>
    public virtual BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        return null;
    }

    /// <summary>
    /// Side 0 maps to 1, and any other side maps to 0.
    /// </summary>
    protected int GetAnotherSide(int side)
    {
        return (side != 0) ? 0 : 1;
    }

    protected bool IsInFrontRow(int lineupIndex)
    {
        return lineupIndex < 4;
    }

    protected bool IsInBackRow(int lineupIndex)
    {
        return lineupIndex >= 4;
    }

    protected bool IsInSameRow(int index1, int index2)
    {
        return (index1 < 4 && index2 < 4) || (index1 >= 4 && !(index2 < 4));
    }

    /// <summary>
    /// Maps a slot to the front slot of its line, e.g. 6 gives 2; GetBackRowIndexOfLine does the
    /// reverse, so 2 gives 6.
    /// </summary>
    protected int GetFrontRowIndexOfLine(int lineupIndex)
    {
        if (this.IsInFrontRow(lineupIndex))
        {
            return lineupIndex;
        }
        return lineupIndex - 4;
    }

    protected int GetBackRowIndexOfLine(int lineupIndex)
    {
        if (this.IsInBackRow(lineupIndex))
        {
            return lineupIndex;
        }
        return lineupIndex + 4;
    }

    /// <summary>
    /// Scans only the row that contains lineupIndex, skipping that slot and any slot past the
    /// group's count, and returns the closest living fighter, or null if none.
    /// </summary>
    protected BattleFighter GetNearestAliveFighterOfSameRow(BattleFighterGroup group, int lineupIndex)
    {
        BattleFighter result = null;
        int num = 1000;
        int fighterCount = group.GetFighterCount();
        int num2 = 0;
        int num3 = 4;
        if (this.IsInBackRow(lineupIndex))
        {
            num2 += 4;
            num3 += 4;
        }
        for (int i = num2; i < num3; i++)
        {
            if (i < fighterCount)
            {
                if (i != lineupIndex)
                {
                    BattleFighter battleFighter = group.GetBattleFighter(i);
                    if (battleFighter != null && battleFighter.Hp > 0)
                    {
                        int num4 = i - lineupIndex;
                        if (num4 < 0)
                        {
                            num4 = -num4;
                        }
                        // 1000 exceeds any in-row distance, so the first living fighter found is
                        // taken; a later one replaces it when strictly closer, or at equal
                        // distance when its slot is below the kept fighter's LineupIndex.
                        if (num4 < num)
                        {
                            num = num4;
                            result = battleFighter;
                        }
                        else if (num4 == num && i < result.LineupIndex)
                        {
                            result = battleFighter;
                        }
                    }
                }
            }
        }
        return result;
    }
}
