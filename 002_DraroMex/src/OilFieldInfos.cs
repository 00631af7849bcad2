/*
 * Keeps the client's list of oil fields and the subset owned by the current player.
 * RefreshOilFieldInfos replaces everything from a full JSON array and rebuilds the id-to-index
 * map. UpdateOilFieldInfos patches existing entries in place by id and moves each one into or out
 * of MyOilFieldInfoList when its owner changes. Lookups go through the map, which is rebuilt only
 * by RefreshOilFieldInfos.
 */
using System;
using LitJson;
using System.Collections.Generic;
using Britero.Core;

public class OilFieldInfos
{
    public OilFieldInfos()
    {
        OilFieldInfoList = new List<OilFieldInfo>();
        OilFieldInfoLookupMap = new Dictionary<String, int>();
        MyOilFieldInfoList = new List<OilFieldInfo>();
    }

    public List<OilFieldInfo> OilFieldInfoList { get; private set; }
    /// <summary>
    /// Maps OilFieldInfo.Id to its index in OilFieldInfoList. When ids repeat, the last index wins.
    /// </summary>
    public Dictionary<String, int> OilFieldInfoLookupMap { get; private set; }
    /// <summary>
    /// Holds the same object references as OilFieldInfoList, so a Parse on an entry is visible
    /// through both lists.
    /// </summary>
    public List<OilFieldInfo> MyOilFieldInfoList { get; private set; }

    public void RefreshOilFieldInfos(JsonData oilFieldInfoList)
    {
        OilFieldInfoList.Clear();
        MyOilFieldInfoList.Clear();

        // Ownership is decided by comparing each entry's PlayerId with the current player's id.
        PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
        for (int i = 0; i < oilFieldInfoList.Count; i++)
        {
            JsonData entry = oilFieldInfoList[i];
            OilFieldInfo oilFieldInfo = new OilFieldInfo();
            oilFieldInfo.Parse(entry);
            OilFieldInfoList.Add(oilFieldInfo);
            if (playerInfo.id == oilFieldInfo.PlayerId)
            {
                MyOilFieldInfoList.Add(oilFieldInfo);
            }
        }

        RebuildLookupMap();
    }

    public void UpdateOilFieldInfos(JsonData oilFieldInfoList)
    {
        PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
        for (int i = 0; i < oilFieldInfoList.Count; i++)
        {
            JsonData entry = oilFieldInfoList[i];
            // Only entries already loaded by RefreshOilFieldInfos are found here. This method adds
            // no entries and leaves the lookup map unchanged.
            OilFieldInfo oilFieldInfo = GetOilFieldInfoByTypeKey((string)entry["id"]);

            oilFieldInfo.Parse(entry);
            if (playerInfo.id == oilFieldInfo.PlayerId)
            {
                // The Contains check keeps an entry from being added twice when an owned field is
                // updated again.
                if (!MyOilFieldInfoList.Contains(oilFieldInfo))
                {
                    MyOilFieldInfoList.Add(oilFieldInfo);
                }
            }
            else
            {
                // An entry whose owner is no longer the current player leaves the owned list but
                // stays in OilFieldInfoList.
                if (MyOilFieldInfoList.Contains(oilFieldInfo))
                {
                    MyOilFieldInfoList.Remove(oilFieldInfo);
                }
            }
        }
    }

    /// <summary>
    /// Returns null when the id is not in the lookup map.
    /// </summary>
    public OilFieldInfo GetOilFieldInfoByTypeKey(string typeKey)
    {
        int index = GetOilFieldInfoIndexByTypeKey(typeKey);
        if (index >= 0)
            return OilFieldInfoList[index];
        return null;
    }

    private void RebuildLookupMap()
    {
        OilFieldInfoLookupMap.Clear();
        for (int i = 0; i < OilFieldInfoList.Count; ++i)
        {
            OilFieldInfoLookupMap[OilFieldInfoList[i].Id] = i;
        }
    }

    private int GetOilFieldInfoIndexByTypeKey(string typeKey)
    {
        if (OilFieldInfoLookupMap.ContainsKey(typeKey))
            return OilFieldInfoLookupMap[typeKey];
        return -1;
    }

}
