/*
 * Targets the whole back row of the opposing side, and falls back to its front row once no
 * back-row fighter is alive. Slots 4 and above count as the back row and slots 0–3 as the front
 * row. Under IsBossLock, the four slot positions of whichever row was chosen go into
 * targetLocations.
 */
using UnityEngine;

/// <summary>
/// 后排全体
/// </summary>
public class AttackBackAll : AttackMode
{
	public AttackBackAll()
	{
		
	}

	public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
    {
        int hitSide = GetAnotherSide(attacker.Side);
        BattleFighterGroup bfg = BattleManager.Instance.GetBattleFighterGroup(hitSide);

        int fighterCount = bfg.GetFighterCount();
        int targetsIndex = 0;
        int[] targets = new int[fighterCount];

		bool isBackRow = true;

        for (int i = 4; i < fighterCount; i++) //后排
        {
            BattleFighter bf = bfg.GetBattleFighter(i);
            if (bf != null && bf.Hp > 0)
            {
                targets[targetsIndex] = i;
                targetsIndex++;
            }
        }
		
		// An empty result here means the back row is gone, so the same buffer is reused for
		// front-row slots.
		if (targetsIndex == 0)
		{
			isBackRow = false;
			// Caps the front-row scan at four so it never reaches back-row slots; a group of three
			// scans only slots 0–2.
			int loopCount = fighterCount;
			if (loopCount > 4)
			{
				loopCount = 4;
			}
			for (int i = 0; i < loopCount; ++i) //前排
			{
				BattleFighter bf = bfg.GetBattleFighter(i);
				if (bf != null && bf.Hp > 0)
				{
					targets[targetsIndex] = i;
					targetsIndex++;
				}
			}
		}
		
		if (attacker.FighterData.IsBossLock)
		{
			targetLocations = new int[4];
			for (int i = 0; i < 4; ++i)
			{
				if (isBackRow)
				{
					targetLocations[i] = i + 4;
				}
				else
				{
					targetLocations[i] = i;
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
