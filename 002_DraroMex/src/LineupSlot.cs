/*
 * Describes one lineup slot: the fighter placed in it and the ids of three missiles and three
 * pieces of equipment. Parse copies these ids from server JSON, then builds two lists for callers
 * that iterate over them. The lists stay null until Parse has run. SortByDefault orders slots by
 * ascending SlotIndex.
 */
using UnityEngine;
using System.Collections.Generic;

public class LineupSlot
{
	public LineupSlot()
	{
		this.Id = string.Empty;
		this.SlotIndex = 0;
		this.FighterId = string.Empty;
		
		this.Missile1Id = string.Empty;
		this.Missile2Id = string.Empty;
		this.Missile3Id = string.Empty;
		
		this.CannonId = string.Empty;
		this.CoatId = string.Empty;
		this.ArmorId = string.Empty;
	}

	public string Id {get; set;}
	public int SlotIndex {get; set;}
	public string FighterId {get; set;}

	public string Missile1Id {get; set;}
	public string Missile2Id {get; set;}
	public string Missile3Id {get; set;}

	public string CannonId {get; set;}
	public string CoatId {get; set;}
	public string ArmorId {get; set;}
	
	public List<string> MissileIdList {get; set;}
	public List<string> EquipmentIdList {get; set;}

	public void Parse(LitJson.JsonData data)
	{
		this.Id = (string)data["id"];
		this.SlotIndex = (int)data["slotIndex"];
		this.FighterId = (string)data["fighterId"];
		
		this.Missile1Id = (string)data["missile1Id"];
		this.Missile2Id = (string)data["missile2Id"];
		this.Missile3Id = (string)data["missile3Id"];
		
		this.CannonId = (string)data["cannonId"];
		this.CoatId = (string)data["coatId"];
		this.ArmorId = (string)data["armorId"];

		// Both lists are rebuilt from the individual ids on every Parse, so index 0 is missile 1,
		// and so on.
		MissileIdList = new List<string>();
		MissileIdList.Add(Missile1Id);
		MissileIdList.Add(Missile2Id);
		MissileIdList.Add(Missile3Id);

		// The equipment order is armor, coat, cannon, which is not the order the fields are
		// declared in. Callers that index this list depend on it.
		EquipmentIdList = new List<string>();
		EquipmentIdList.Add(ArmorId);
		EquipmentIdList.Add(CoatId);
		EquipmentIdList.Add(CannonId);
	}
	
	public static int SortByDefault(LineupSlot a, LineupSlot b)
	{
		if (a.SlotIndex > b.SlotIndex) return 1;
		if (a.SlotIndex < b.SlotIndex) return -1;
		
		return 0;
	}	
}
