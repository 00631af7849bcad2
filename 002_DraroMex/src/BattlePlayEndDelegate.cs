/*
 * Parameterless void delegate type; its name ties it to the end of battle playback.
 */
using UnityEngine;

public delegate void BattlePlayEndDelegate();
