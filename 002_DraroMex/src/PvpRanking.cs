/// <summary>
/// Holds one PVP ranking entry: its numeric id, the player id, an integer NPC flag, and the nested
/// player data, which Parse fills from the playerData node. Two entries are equal only when both
/// are exactly PvpRanking and share the same Id and PlayerId. The NPC flag and player data are
/// ignored when comparing.
/// </summary>
public class PvpRanking
{
    public int Id {
        get;
        set;
    }

    public string PlayerId {
        get;
        set;
    }

    public int IsNpc {
        get;
        set;
    }

    public PvpPlayerData PlayerData {
        get;
        set;
    }

    public PvpRanking ()
    {
        Id = 0;
        PlayerId = string.Empty;
        IsNpc = 0;
        PlayerData = new PvpPlayerData ();
    }

    public void Parse (LitJson.JsonData data)
    {
        Id = (int)data ["id"];
        PlayerId = (string)data ["playerId"];
        IsNpc = (int)data ["isNpc"];
        PlayerData.Parse (data ["playerData"]);
    }

    public override bool Equals (object obj)
    {
        if (obj == null ||
            obj.GetType () != GetType ())
            return false;

        PvpRanking rhs = (PvpRanking)obj;

        return Id == rhs.Id && PlayerId == rhs.PlayerId;
    }
}
