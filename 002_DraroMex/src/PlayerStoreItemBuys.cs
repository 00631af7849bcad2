/*
 * Same structure as the gift package buys, but for regular store item buys. Records are parsed
 * into a list, and a dictionary maps each type key to its index. A refresh replaces the whole set.
 */
using System.Collections.Generic;

public class PlayerStoreItemBuys
{
    public List<StoreItemBuy> StoreItemBuys{ get; private set; }

    public Dictionary<string, int> StoreItemBuyLookupMap{ get; private set; }

    public PlayerStoreItemBuys ()
    {
        StoreItemBuys = new List<StoreItemBuy> ();
        StoreItemBuyLookupMap = new Dictionary<string, int> ();
    }

    /// <summary>
    /// Clears the old records first, so an empty array leaves no records and an empty map.
    /// </summary>
    public void RefreshStoreItemBuys (LitJson.JsonData storeItemBuys)
    {
        StoreItemBuys.Clear ();
        for (int i = 0; i < storeItemBuys.Count; ++i) {
            LitJson.JsonData storeItemBuy = storeItemBuys [i];
            StoreItemBuy newRefreshItem = new StoreItemBuy ();
            newRefreshItem.Parse (storeItemBuy);
            StoreItemBuys.Add (newRefreshItem);
        }
        RebuildLookupMap ();
    }

    /// <summary>
    /// Looks up by TypeKey through the map, returning null for an unknown key.
    /// </summary>
    public StoreItemBuy GetStoreItemBuyhByObjectId (string id)
    {
        int storeItemBuyIndex = GetStoreItemBuyIndexByObjectId (id);
        if (storeItemBuyIndex >= 0)
            return StoreItemBuys [storeItemBuyIndex];
        return null;
    }

    void RebuildLookupMap ()
    {
        StoreItemBuyLookupMap.Clear ();
        for (int i = 0; i < StoreItemBuys.Count; ++i) {
            // A duplicate TypeKey maps to its last index.
            StoreItemBuyLookupMap [StoreItemBuys [i].TypeKey] = i;
        }
    }

    int GetStoreItemBuyIndexByObjectId (string id)
    {
        if (StoreItemBuyLookupMap.ContainsKey (id))
            return StoreItemBuyLookupMap [id];
        return -1;
    }
}
