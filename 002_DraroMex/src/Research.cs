/*
 * Holds one research entry parsed from JSON. Parse also attaches the static definition found under
 * its research key in DataMgr.ResearchType. GetName and GetDescription build localisation keys
 * from the id in that static data, so they can only be used after Parse.
 */
using UnityEngine;
using LitJson;

public class Research
{
    public string Id {
        get;
        set;
    }

    public string ResearchKey {
        get;
        set;
    }

    public int Level {
        get;
        set;
    }

    public long Exp {
        get;
        set;
    }

    public JsonData StaticData {
        get;
        set;
    }

    public Research ()
    {
        Id = string.Empty;
        ResearchKey = string.Empty;
        Level = 0;
        Exp = 0;
    }

    public void Parse (JsonData data)
    {
        Id = (string)data ["id"];
        ResearchKey = (string)data ["researchKey"];
        Level = (int)data ["level"];
        Exp = (long)data ["exp"];

        // The static definition is looked up by ResearchKey, not by Id.
        StaticData = DataMgr.Instance.ResearchType [ResearchKey];

    }
    public string GetName ()
    {
        // The name uses the static data's id, prefixed with "name_", not this entry's Id.
        string nameKey = "name_" + (string)StaticData ["id"];
        return TextData.Instance [nameKey];
    }

    public string GetDescription ()
    {
        // Uses the same static id as GetName, prefixed with "desc_".
        string nameKey = "desc_" + (string)StaticData ["id"];
        return TextData.Instance [nameKey];
    }
}
