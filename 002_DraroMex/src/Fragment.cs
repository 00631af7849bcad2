/*
 * Holds one fragment record, parsed from server JSON: its id, type and held count.
 */
using UnityEngine;
using LitJson;

public class Fragment
{
	public Fragment()
	{
		this.Id = null;
		this.TypeId = null;
		this.Num = 0;
	}

	public string Id {get; set;}
	public string TypeId {get; set;}
	public int Num {get; set;}

	public void Parse(JsonData data)
	{
		Id = (string)data["id"];
		TypeId = (string)data["typeId"];
		Num = (int)data["num"];
	}
}
