/*
 * Parses one wing position: an id and the ordered fighter ids placed in it. Fighters can then be
 * read by slot index.
 */
using System.Collections.Generic;

public class PlayerWingPosition
{
    public string Id {
        get;
        set;
    }

    public List<string> FighterIdList{ get; set; }

    public PlayerWingPosition ()
    {
        Id = string.Empty;

        // Stays null until Parse runs, so GetFighterIdByIndex throws if called first.
        FighterIdList = null;
    }

    public void Parse (LitJson.JsonData data)
    {
        Id = (string)data ["id"];
        FighterIdList = new List<string> ();
        LitJson.JsonData fighterIdList = data ["fighterIdList"];
        for (int i = 0; i < fighterIdList.Count; ++i) {
            FighterIdList.Add ((string)fighterIdList [i]);
        }
    }

    public string GetFighterIdByIndex (int index)
    {
        // Indexes past the end return null, but negative indexes throw.
        if (index >= FighterIdList.Count)
            return null;

        return FighterIdList [index];
    }
}
