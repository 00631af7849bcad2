/*
 * Holds one attack: the attacker, its defenders and, per defender, the evade, critical, block and
 * damage results.
 */
using UnityEngine;
public class BattleMove
{
    public BattleFighter Attacker;
    public BattleFighter[] Defenders;
    public BattleMissileData Missile;
    public bool[] IsEvades;
    public bool[] IsCris;
    public bool[] IsBlocks;
    public int[] Damages;
    public bool IsCountAttack;

    public BattleMove()
    {
    }

    /// <summary>
    /// Defenders must be set first; each result array gets one entry per defender, at the same
    /// index.
    /// </summary>
    public void AllocateArrays()
    {
        int num = this.Defenders.Length;
        this.IsEvades = new bool[num];
        this.IsCris = new bool[num];
        this.IsBlocks = new bool[num];
        this.Damages = new int[num];
    }
}
