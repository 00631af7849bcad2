/*
 * Drives the oil price popup over time: SetParam stores the scene and price history and finds the
 * first entry whose time is still ahead. Update waits until that time plus 3 seconds, redraws the
 * scene with that entry as the newest and looks for the next one. When no future entry remains, it
 * fetches a new history from the server and calls SetParam again. Nothing runs until SetParam has
 * supplied a scene and a list with a future entry.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;
using Britero;
using Britero.Core;

public class LootOilFieldOilInformationUpdate : MonoBehaviour {
	LootOilFieldOilInformationScene m_lootOilFieldOilInformationScene;
	JsonData m_oilHistoryPriceList;
	DateTime m_nextUpdateTime;
	int m_nextUpdateIndex;
	
	void Start () {
		m_lootOilFieldOilInformationScene = null;
		m_oilHistoryPriceList = null;
		m_nextUpdateTime = DateTime.Now;
		// An index of -1 means no pending update, which keeps Update idle.
		m_nextUpdateIndex = -1;
	}
	
	void Update () {
		// Fires once the next update time has been reached.
		if (m_lootOilFieldOilInformationScene != null && m_nextUpdateIndex != -1 && Watch.Instance.Now >= m_nextUpdateTime) {
			m_lootOilFieldOilInformationScene.RefreshData(m_oilHistoryPriceList, m_nextUpdateIndex);
			UpdateNextUpdateTime();
			if (m_nextUpdateIndex == -1) {
				// No future entry is left, so a fresh history is fetched; SetParam then picks the
				// next pending entry from it.
				HttpClient.OilPriceHistory((JsonData jsonData) => {
					SetParam(new object[]{m_lootOilFieldOilInformationScene
					           , jsonData["oilHistoryPrice"]});
				}, null);
			}
		}
	}
	
	public void SetParam(object[] paramList) {
		m_lootOilFieldOilInformationScene = (LootOilFieldOilInformationScene)paramList[0];
		m_oilHistoryPriceList = (JsonData)paramList[1];
		UpdateNextUpdateTime();
	}
	
	void UpdateNextUpdateTime() {
		// The search walks entries in list order and stops at the first one after now: with
		// entries at 10:00 and 10:05 and the time 10:03, it picks 10:05 and fires at 10:05:03.
		m_nextUpdateTime = DateTime.Now;
		m_nextUpdateIndex = -1;
		for (int i = 0; i < m_oilHistoryPriceList.Count; ++i) {
			JsonData oilHistory = m_oilHistoryPriceList[i];
			DateTime priceTime = Watch.LongToDateTime((long)oilHistory["priceTime"]);
			if (priceTime > Watch.Instance.Now) {
				m_nextUpdateTime = priceTime.AddSeconds(3);
				m_nextUpdateIndex = i;
				break;
			}
		}
	}
}
