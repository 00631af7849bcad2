/*
 * Holds one fighter's fixed data, its missile list and the battle state that the computer changes,
 * such as Hp, status timers, counters and up to three burn entries.
 */
using System;
using System.Collections.Generic;

public class FighterBuf
{
	public int Time;
	public int Param;
}

public class BattleFighter
{
	private List<BattleMissileData> m_missleDataList = new List<BattleMissileData>();

	public BattleFighter(int side, BattleFighterGroup bfg, int lineupIndex) 
	{
		Side = side;
		FighterGroup = bfg;
		LineupIndex = lineupIndex;
		FighterPlayer = new FighterPlayer(this);
	}

	public int Side { get; private set; }
	public int LineupIndex {get; private set; }
	public BattleFighterGroup FighterGroup { get; private set; }

	public BattleFighterData FighterData { get; set; }
	public List<BattleMissileData> MissileDatas { get { return m_missleDataList; } }
	
	/*battle data */
	public int Hp { get; set; }
	public int DizzyTime { get; set; }
	public int AntihurtTime { get; set; }

	public bool NextDefenceEvade { get; set; }
	public int MissileAttackCount { get; set; }
	public int DefenceCount { get; set; }

	/// <summary>
	/// Each entry's Time is decremented by the battle computer and removed when it reaches 0.
	/// </summary>
	public List<FighterBuf> BurnBufs = new List<FighterBuf>();

	public FighterPlayer FighterPlayer { get; private set; }

	public void AddMissileData(BattleMissileData missileData)
	{
		m_missleDataList.Add(missileData);
	}

	public void Destroy()
	{
		m_missleDataList.Clear();
		Hp = 0;
		FighterPlayer.Destroy();
		FighterPlayer = null;
	}

	/// <summary>
	/// Restores full Hp from FighterData and clears every status and counter, so it must run before
	/// each computation.
	/// </summary>
	public void ResetForCompute()
	{
		Hp = FighterData.Hp;
		NextDefenceEvade = false;
		MissileAttackCount = 0;
		DefenceCount = 0;
		DizzyTime = 0;
		AntihurtTime = 0;
		BurnBufs.Clear();
	}
}

public struct BFAbilityEffect
{
	public int Type;
	public int Param;

	public BFAbilityEffect(int type, int param)
	{
		Type = type;
		Param = param;
	}
}
