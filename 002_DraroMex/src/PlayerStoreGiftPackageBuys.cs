/*
 * Keeps the gift package buy records in a list, plus a dictionary from type key to list index.
 * RefreshStoreGiftPackageBuys replaces everything and rebuilds the dictionary, and lookups go
 * through that dictionary.
 */
using System.Collections.Generic;

public class PlayerStoreGiftPackageBuys
{
    public List<StoreItemBuy> StoreGiftPackageBuys{ get; private set; }

    public Dictionary<string, int> StoreGiftPackageBuyLookupMap{ get; private set; }

    public PlayerStoreGiftPackageBuys ()
    {
        StoreGiftPackageBuys = new List<StoreItemBuy> ();
        StoreGiftPackageBuyLookupMap = new Dictionary<string, int> ();
    }

    public void RefreshStoreGiftPackageBuys (LitJson.JsonData storeItemBuys)
    {
        StoreGiftPackageBuys.Clear ();
        for (int i = 0; i < storeItemBuys.Count; ++i) {
            LitJson.JsonData storeItemBuy = storeItemBuys [i];
            StoreItemBuy newRefreshItem = new StoreItemBuy ();
            newRefreshItem.Parse (storeItemBuy);
            StoreGiftPackageBuys.Add (newRefreshItem);
        }
        RebuildLookupMap ();
    }

    /// <summary>
    /// The id argument is matched against TypeKey, not any other field. An unknown key returns
    /// null.
    /// </summary>
    public StoreItemBuy GetStoreGiftPackageBuyhByObjectId (string id)
    {
        int storeItemBuyIndex = GetStoreGiftPackageBuyIndexByObjectId (id);
        if (storeItemBuyIndex >= 0)
            return StoreGiftPackageBuys [storeItemBuyIndex];
        return null;
    }

    void RebuildLookupMap ()
    {
        StoreGiftPackageBuyLookupMap.Clear ();
        for (int i = 0; i < StoreGiftPackageBuys.Count; ++i) {
            // Keyed by TypeKey. If two records share a key, the later index wins, and the earlier
            // record cannot be reached by lookup.
            StoreGiftPackageBuyLookupMap [StoreGiftPackageBuys [i].TypeKey] = i;
        }
    }

    int GetStoreGiftPackageBuyIndexByObjectId (string id)
    {
        if (StoreGiftPackageBuyLookupMap.ContainsKey (id))
            return StoreGiftPackageBuyLookupMap [id];
        return -1;
    }
}
