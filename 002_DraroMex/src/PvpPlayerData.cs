/*
 * Holds the name, level and fighter keys shown for a PVP opponent, filled by Parse from a JSON
 * object.
 */
using System.Collections.Generic;

public class PvpPlayerData
{
    public string Name {
        get;
        set;
    }

    public int Level {
        get;
        set;
    }

    public List<string> FighterKeys {
        get;
        set;
    }

    public PvpPlayerData ()
    {
        Name = string.Empty;
        Level = 0;
        FighterKeys = new List<string> ();
    }

    public void Parse (LitJson.JsonData data)
    {
        Name = (string)data ["name"];
        Level = (int)data ["level"];
        // Keys are cleared before reading fighterKeys, so repeated parses replace the list rather
        // than extending it.
        FighterKeys.Clear ();
        LitJson.JsonData fighterKeys = data ["fighterKeys"];
        for (int i = 0; i < fighterKeys.Count; ++i) {
            FighterKeys.Add ((string)fighterKeys [i]);
        }
    }
}
