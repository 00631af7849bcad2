/*
 * Holds a record of another player who owns a fragment type: the player's nickname, level and list
 * of fighter keys, parsed from server JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class FragmentOwner
{
	public FragmentOwner()
	{
		this.Id = null;
		this.PlayerId = null;
		this.TypeId = null;
		this.NickName = null;
		this.Level = 0;
		this.FighterKeys = new List<string>();
	}

	public string Id {get; set;}
	public string PlayerId {get; set;}
	public string TypeId {get; set;}
	public string NickName {get; set;}
	public int Level {get; set;}
	public List<string> FighterKeys {get; set;}

	public void Parse(JsonData data)
	{
		Id = (string)data["id"];
		PlayerId = (string)data["playerId"];
		TypeId = (string)data["typeId"];
		NickName = (string)data["nickName"];
		Level = (int)data["level"];
		// The list is cleared first, so parsing again replaces the keys instead of appending to
		// the previous set.
		FighterKeys.Clear();

		JsonData fighterKeys = data["fighterKeys"];
		for (int i = 0; i < fighterKeys.Count; ++i)
		{
			FighterKeys.Add((string)fighterKeys[i]);
		}
	}
}
