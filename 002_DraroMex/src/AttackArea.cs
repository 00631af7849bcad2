/*
 * Targets living opposing fighters whose slot lies in a configured set of columns, held as bits of
 * one int. SetArea must run before GetTargets. It turns a comma-separated list of 1-based slot
 * numbers into bits, so "1,5" sets bits 0 and 4. GetTargets keeps fighters that exist, have Hp
 * above zero and have their slot bit set. Under IsBossLock it also reports which of the first
 * eight slots are in the mask.
 */
using UnityEngine;

/// <summary>
/// 列攻击, 使用位掩码实现的列, 最多32个
/// </summary>
public class AttackArea : AttackMode
{
	/// <summary>
	/// 攻击的阵位
	/// </summary>
	private int m_attackSlotBits;
	
	public AttackArea()
	{
		m_attackSlotBits = 0;
	}
	
	public void SetArea(string area)
	{
		var slots = area.Split(',');
		for (int i = 0; i < slots.Length; ++i)
		{
			// Slot numbers in the string start at 1, while fighter indices start at 0, hence the
			// minus one.
			AddSlot(int.Parse(slots[i]) - 1);
		}	
	}
	
	private void AddSlot(int slot)
	{
		// The & 0x1f keeps the shift within 0–31, so slot index 32 lands on bit 0; a repeated slot
		// just sets the same bit again.
		m_attackSlotBits |= ( 1 << (slot & 0x1f) );
	}
	
	private bool IsInSlots(int slot)
	{
		return (m_attackSlotBits & (1 << slot)) != 0;
	}

	public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        int hitSide = GetAnotherSide(attacker.Side);
        BattleFighterGroup bfg = BattleManager.Instance.GetBattleFighterGroup(hitSide);

        int fighterCount = bfg.GetFighterCount();
        int targetsIndex = 0;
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
            // Counting the masked slots first sizes the array exactly, and the second pass fills
            // it in ascending slot order.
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
