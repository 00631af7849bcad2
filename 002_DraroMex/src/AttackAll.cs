/*
 * Picks every living fighter on the opposing side as targets of an all-enemies attack. It scans
 * the opposing group in slot order and keeps the slot indices of fighters that exist and have Hp
 * above zero. It then turns those indices into fighter references, and returns null when none are
 * alive. When the attacker has IsBossLock set, it also reports all eight lineup slots through
 * targetLocations.
 */
using UnityEngine;

/// <summary>
/// 全体攻击
/// </summary>
public class AttackAll : AttackMode
{
    public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        int hitSide = GetAnotherSide(attacker.Side);
        BattleFighterGroup bfg = BattleManager.Instance.GetBattleFighterGroup(hitSide);

        int fighterCount = bfg.GetFighterCount();
        int targetsIndex = 0;
        // Sized for the case where every slot is alive; only the first targetsIndex entries get
        // filled.
        int[] targets = new int[fighterCount];

        for (int i = 0; i < fighterCount; i++)
        {
            BattleFighter bf = bfg.GetBattleFighter(i);
            if (bf != null && bf.Hp > 0)
            {
                targets[targetsIndex] = i;
                ++targetsIndex;
            }
        }

		if (attacker.FighterData.IsBossLock)
		{
			targetLocations = new int[8];
			for (int i = 0; i < 8; ++i)
			{
				targetLocations[i] = i;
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
