/*
 * Keeps the player's item stacks in a list plus a map from each ItemKey (type id) to its list
 * position. RefreshItems loads a full list and UpdateItems applies changes. Both then sort,
 * rebuild the map and recompute RefitMetalNum from the stack keyed "210012". IsChestOrKeyEnough
 * checks whether the partner of a chest or key item is held in enough quantity.
 */
using UnityEngine;
using System.Collections.Generic;
using Britero.Core;
using LitJson;

public class PlayerItems {
	#region property
	public List <Item> Items { get; private set; }
	/// <summary>
	/// Keyed by ItemKey, not an object id; if two stacks share a key, the later one in sort order
	/// wins.
	/// </summary>
	public Dictionary <string, int> ItemLookupMap { get; private set; }

	/// <summary>
	/// Count of the "210012" stack, or 0 when none is held; it changes only at the end of
	/// RefreshItems and UpdateItems.
	/// </summary>
	public int RefitMetalNum { get; private set; }
	#endregion
	
	#region method
	public PlayerItems ( ) {
		Items = new List<Item> ( );
		ItemLookupMap = new Dictionary<string, int> ( );
	}
	
	/// <summary>
	/// 移除所有物品
	/// </summary>
	private void RemoveAllItems( ) {
		Items.Clear ( );
		ItemLookupMap.Clear ( );
	}
	
	/// <summary>
	/// 根据刚刚更新的物品数据重整物品查找表
	/// </summary>
	private void RebuildLookupMap() {
		ItemLookupMap.Clear ( );
		for ( int i = 0, count = Items.Count; i < count; i++ ) {
			ItemLookupMap[Items[i].ItemKey] = i;
		}
	}
	
	/// <summary>
	/// 给定物品的类型Id，获取物品在数组中的索引
	/// </summary>
	/// <param name="itemTypeId">物品类型Id</param>
	/// <returns>物品索引，-1表示没找到</returns>
	public int GetItemIndexByTypeId( string itemTypeId ) {
		if ( ItemLookupMap.ContainsKey ( itemTypeId ) ) {
			int itemIndex = ItemLookupMap[itemTypeId ];
			return itemIndex;
		}
		else {
			return -1;	
		}
	}
	
	/// <summary>
	/// 给定物品的类型Id，获取物品类
	/// </summary>
	/// <param name="itemTypeId">物品类型Id</param>
	/// <returns>物品类</returns>	
	public Item GetItemByTypeId( string itemTypeId ) {
		int index = GetItemIndexByTypeId ( itemTypeId );
		if ( index >= 0 ) {
			return Items[index];	
		}
		else {
			return null;
		}
	}
	
	/// <summary>
	/// 刷新当前物品信息
	/// </summary>
	/// <param name="items">一份完整的物品Json信息</param>
	public void RefreshItems( JsonData items ) {
		Items.Clear ( );
		for ( int i = 0, count = items.Count; i < count; i++ ) {
			JsonData itemJson = items[i];
			Item item = new Item ( );
			item.Parse ( itemJson );
			// A full refresh drops stacks with a count of zero or less.
			if ( item.Count > 0 ) {
				Items.Add ( item );
			}
		}
		Items.Sort ( Item.SortFunc );
		RebuildLookupMap ( );

		Item refitMetal = GetItemByTypeId ("210012");
		if (refitMetal != null)
			RefitMetalNum = refitMetal.Count;
		else RefitMetalNum = 0;
	}
	
	/// <summary>
	/// 根据服务器发来的物品变化值更新物品信息
	/// </summary>
	/// <param name="updatedItems">updatedItems是一份物品的增量信息, 客户端需要更具增量信息更新物品信息</param>
	public void UpdateItems( JsonData updatedItems ) {
		for ( int i = 0, count = updatedItems.Count; i < count; i++ ) {
			JsonData updatedItem = updatedItems[i];
			// Existing stacks are found through the map from before this batch and reparsed in
			// place. A count that drops to zero or below flags the stack for removal after the
			// loop.
			Item item = GetItemByTypeId ( (string)updatedItem["itemKey"] );
			if ( item != null ) {
				item.Parse ( updatedItem );
				if ( item.Count <= 0 ) {
					item.IsNeedRemove = true;
				}
			}
			else {
				// A key not yet held is appended without a count check.
				item = new Item ( );
				item.Parse ( updatedItem );
				Items.Add ( item );
			}
		}
		
		// The backward walk keeps unvisited entries in place during removal. Sorting and the map
		// rebuild follow, so positions match the final list.
		for ( int i = Items.Count - 1; i >= 0; i-- ) {
			Item item = Items[i];
			if ( item.IsNeedRemove ) {
				Items.Remove ( item );
			}
		}
		Items.Sort ( Item.SortFunc );
		RebuildLookupMap ( );

		Item refitMetal = GetItemByTypeId ("210012");
		if (refitMetal != null)
			RefitMetalNum = refitMetal.Count;
		else RefitMetalNum = 0;
	}

	public bool IsChestOrKeyEnough( Item chestOrKeyItem, int type, out string errorMsg ) {
		errorMsg = string.Empty;
		string itemTypeKey;
		// Four symmetric pairs map each key to its partner; any other key returns false with
		// errorMsg left empty.
		switch ( chestOrKeyItem.ItemKey ) {
		case "210019":
			itemTypeKey = "210023";
			break;
		case "210023":
			itemTypeKey = "210019";
			break;
		case "210020":
			itemTypeKey = "210024";
			break;
		case "210024":
			itemTypeKey = "210020";
			break;
		case "210021":
			itemTypeKey = "210025";
			break;
		case "210025":
			itemTypeKey = "210021";
			break;
		case "210022":
			itemTypeKey = "210026";
			break;
		case "210026":
			itemTypeKey = "210022";
			break;
		default:
			return false;
		}

		Item correspondingChestOrKeyItem = GetItemByTypeId ( itemTypeKey );
		// Type 1 needs at least one of the partner item and any other type needs at least ten. A
		// missing or short partner fills errorMsg with the "item_not_enough_error" text, formatted
		// with the partner's name.
		if ( correspondingChestOrKeyItem == null
		    || ( type == 1 && correspondingChestOrKeyItem.Count < 1 ) || ( type != 1 && correspondingChestOrKeyItem.Count < 10 ) ) {
			errorMsg = string.Format ( TextData.Instance["item_not_enough_error"], GameUtils.GetNameByTypeId ( itemTypeKey ) );
			return false;
		}
		return true;
	}
	#endregion
}
