/*
 * Chooses one opposing fighter. It first tries the back-row slot that the base helper maps the
 * attacker's lineup index to, then the nearest living fighter in that row. It then repeats the
 * same search from the matching front-row slot. It returns a one-element array, and under
 * IsBossLock it also gives the chosen fighter's LineupIndex. When no candidate is found it returns
 * null.
 */
using UnityEngine;

/// <summary>
/// 后排单体
/// </summary>
public class AttackBackSingle : AttackMode
{
	public AttackBackSingle()
	{
		
	}
	
	public override BattleFighter[] GetTargets(BattleFighter attacker, ref int[] targetLocations)
	{
		int hitSide = GetAnotherSide(attacker.Side);
		BattleFighterGroup bfg = BattleManager.Instance.GetBattleFighterGroup(hitSide);
		int index = GetBackRowIndexOfLine(attacker.LineupIndex);
		//对方后排不存在或者已死亡，查找同排最近的存活单位
		BattleFighter bf = bfg.GetBattleFighter(index);
		if (bf == null || bf.Hp <= 0)
		{
			bf = GetNearestAliveFighterOfSameRow(bfg, index);
		}
		
		//后排查找不到单位，使用当前单位的前排索引进行相同操作
		if (bf == null)
		{
			index = GetFrontRowIndexOfLine(attacker.LineupIndex);
			bf = bfg.GetBattleFighter(index);
			if (bf == null || bf.Hp <= 0)
			{
				bf = GetNearestAliveFighterOfSameRow(bfg, index);
			}
		}
		
		if (bf != null)
		{
			if (attacker.FighterData.IsBossLock)
			{
				targetLocations = new int[1];
				targetLocations[0] = bf.LineupIndex;
			}
			BattleFighter[] tarts = new BattleFighter[1];
			tarts[0] = bf;
			return  tarts;
		}
		
		//另一阵营战斗单位全死亡，返回null
		return null;
	}
}
