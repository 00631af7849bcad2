/*
 * Column attack whose slot mask changes with the battle round. SetAreas takes one comma-separated,
 * 1-based slot list per round and builds one bitmask for each. IsInSlots picks the mask for the
 * current m_roundNumber, cycling when rounds outnumber masks. GetTargets filters the opposing
 * side's living fighters through that mask. Under IsBossLock it also reports the masked slots
 * among the first eight.
 */
using UnityEngine;

/// <summary>
/// 指定轮次击列攻击
/// </summary>
public class AttackAreaRound : AttackMode
{
    /// <summary>
	/// 针对1,2,3轮使用的攻击的阵位
	/// </summary>
	private int[] m_attackSlotBits;

    public AttackAreaRound()
    {
        
    }

    public void SetAreas(string[] areas)
    {
        // A new array replaces any masks from an earlier call; its int entries start at zero, so
        // AddSlot can OR bits straight in.
        m_attackSlotBits = new int[areas.Length];
        for (int i = 0; i < areas.Length; ++i)
        {
            string area = areas[i];
            var slots = area.Split(',');
            for (int j = 0; j < slots.Length; ++j)
            {
                // Each area string fills the mask at its own index; its slot numbers are 1-based,
                // so one is subtracted.
                AddSlot(i, int.Parse(slots[j]) - 1);
            }
        }
    }

    private void AddSlot(int areaIndex, int slot)
    {
        m_attackSlotBits[areaIndex] |= (1 << (slot & 0x1f));
    }

    private bool IsInSlots(int slot)
    {
        // Rounds are taken as counting from 1. With three masks, round 1 uses mask 0, round 3 uses
        // mask 2 and round 4 wraps back to mask 0.
        var index = (m_roundNumber - 1) % m_attackSlotBits.Length;
        return (m_attackSlotBits[index] & (1 << slot)) != 0;
    }

    public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        int hitSide = GetAnotherSide(attacker.Side);
        BattleFighterGroup bfg = BattleManager.Instance.GetBattleFighterGroup(hitSide);

        int fighterCount = bfg.GetFighterCount();
        int targetsIndex = 0;
        // IsInSlots reads m_roundNumber on every call, so both the target list and targetLocations
        // below come from the same round's mask.
        int[] targets = new int[fighterCount];

        for (int i = 0; i < fighterCount; i++)
        {
            BattleFighter bf = bfg.GetBattleFighter(i);
            if (bf != null && bf.Hp > 0 && IsInSlots(i))
            {
                targets[targetsIndex] = i;
                ++targetsIndex;
            }
        }

        if (attacker.FighterData.IsBossLock)
        {
            int total = 0;
            for (int i = 0; i < 8; ++i)
            {
                if (IsInSlots(i))
                {
                    total++;
                }
            }
            targetLocations = new int[total];

            int count = 0;
            for (int i = 0; i < 8; ++i)
            {
                if (IsInSlots(i))
                {
                    if (count < total)
                    {
                        targetLocations[count++] = i;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        if (targetsIndex == 0)
        {
            return null;
        }

        BattleFighter[] result = new BattleFighter[targetsIndex];
        for (int i = 0; i < targetsIndex; ++i)
        {
            result[i] = bfg.GetBattleFighter(targets[i]);
        }
        return result;
    }
}
