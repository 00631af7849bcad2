/*
 * Models a mailbox message with a type, a read or claimed state, text, optional parameters and a
 * send time, parsed from server JSON. SortFunc places lower State values first and the newest mail
 * first within a state.
 */
using UnityEngine;

public class Mail
{
	public const int kTypeSystem = 0;
	public const int kTypeAward = 1;
	public const int kTypeUser = 2;

	public const int kStateHasRead = 1;
	public const int kStateHasGetAward = 2;

    public Mail()
    {
    }

    public string Id { get; set; }
    public int Type { get; set; }
    public int State { get; set; }
    public string Message { get; set; }
    public string Content { get; set; }
    public string ParamType { get; set; }
    public string[] ParamList { get; set; }
    public long SendTime { get; set; }

	public void Parse(LitJson.JsonData data)
	{
		Id = (string)data["id"];
		Type = (int)data["type"];
		State = (int)data["state"];
		Message = (string)data["message"];
		Content = (string)data["content"];

		ParamType = null;
		ParamList = null;
		// The first comma-separated token becomes ParamType and the rest fill ParamList. For
		// example, "a,b,c" gives type "a" and list {"b","c"}, while "a" alone gives an empty list.
		// An empty param leaves both fields null.
		string param = (string)data["param"];
		if (param != string.Empty)
		{
			string[] temp = param.Split(new char[]{ ',' });
			ParamType = temp[0];
			ParamList = new string[temp.Length - 1];
			for (int i = 0; i < ParamList.Length; ++i)
			{
				ParamList[i] = temp[i + 1];
			}
		}

		SendTime = (long)data["sendTime"];
	}

    /// <summary>
    /// A lower State sorts first. Within one state, a larger SendTime (newer) sorts first. Ties
    /// return 0.
    /// </summary>
    public static int SortFunc(Mail a, Mail b)
    {
        if (a.State > b.State)
        {
            return 1;
        }
		else if(a.State < b.State)
		{
			return -1;
		}
		
		if (a.SendTime > b.SendTime)
		{
			return -1;
		}
		else if(a.SendTime < b.SendTime)
		{
			return 1;
		}
		
		return 0;
    }
}
