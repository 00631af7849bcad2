/*
 * Holds one PVE ranking row parsed from JSON: the player id, score, nickname, level, and the
 * fighter keys used.
 */
using System.Collections.Generic;

public class PveRanking
{
    public string PlayerId {
        get;
        set;
    }

    public int Score {
        get;
        set;
    }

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

    public PveRanking ()
    {
        PlayerId = string.Empty;
        Score = 0;
        Name = string.Empty;
        Level = 0;
        FighterKeys = new List<string> ();
    }

    public void Parse (LitJson.JsonData data)
    {
        PlayerId = (string)data ["playerId"];
        Score = (int)data ["score"];
        // The JSON field is nickName, stored in Name.
        Name = (string)data ["nickName"];
        Level = (int)data ["level"];
        // Clearing first lets one instance be parsed again without keeping keys from before.
        FighterKeys.Clear ();
        LitJson.JsonData fighterKeys = data ["fighters"];
        for (int i = 0; i < fighterKeys.Count; ++i) {
            FighterKeys.Add ((string)fighterKeys [i]);
        }
    }
}
