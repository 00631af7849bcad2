/*
 * Per-frame driver for the lobby. It redraws the countdown and, once endTime passes, asks the
 * server for new boss data.
 */
using UnityEngine;
using LitJson;
using Britero.Core;

public class WorldBossHomeUpdate : MonoBehaviour {

	private WorldBossHomeScene m_orldBossHomeScene	= null;	//总活动开始前场景
	private JsonData m_preWorldBossData		= null;			//总活动开始前的boss数据

	void Update()
	{
		if (m_orldBossHomeScene != null)
		{
			m_orldBossHomeScene.RefreshTime(m_preWorldBossData);
			System.DateTime endTime	= Watch.LongToDateTime((long)m_preWorldBossData["endTime"]);
			// A request goes out on each frame while now is at or past endTime; the response
			// replaces m_preWorldBossData through RefreshData's SetParam message.
			if (Watch.Instance.Now >= endTime)
			{
				HttpClient.PreWorldBossInfo((JsonData jsonData) => {
					GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
					m_preWorldBossData = jsonData;
					m_orldBossHomeScene.RefreshData(m_preWorldBossData);
				});
			}
		}
	}

	public void SetParam(object[] paramList)
	{
		if (paramList.Length > 0)
		{
			m_orldBossHomeScene = (WorldBossHomeScene)paramList[0];
			m_preWorldBossData = (JsonData)paramList[1];
		}
		else
		{
			m_orldBossHomeScene = null;
			m_preWorldBossData = null;
		}
	}
}
