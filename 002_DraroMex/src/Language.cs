using UnityEngine;

/// <summary>
/// Z言，
/// </summary>
public enum Language
{
    zhHans,

}
