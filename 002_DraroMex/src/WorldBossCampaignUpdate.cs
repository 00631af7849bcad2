/*
 * Per-frame driver on the campaign root. SetParam gives it the scene and a polling flag, or clears
 * both on an empty array.
 */
using UnityEngine;

public class WorldBossCampaignUpdate : MonoBehaviour {

	private WorldBossCampaignScene m_worldBossCampaignScene	= null;		//总活动战役场景
	private bool m_refreshData	= false;		//是否刷新数据

	void Update()
	{
		if (m_worldBossCampaignScene != null)
		{
			if (m_refreshData)
			{
				m_worldBossCampaignScene.RefreshData();
			}
			// Revive state and damage prompts keep updating even while polling is off.
			m_worldBossCampaignScene.RefreshRevive(Time.deltaTime);
			m_worldBossCampaignScene.RefreshDamageAndMessage(Time.deltaTime);
		}
	}

	public void SetParam(object[] paramList)
	{
		if (paramList.Length > 0)
		{
			m_worldBossCampaignScene = (WorldBossCampaignScene)paramList[0];
			m_refreshData = (bool)paramList[1];
		}
		else
		{
			m_worldBossCampaignScene = null;
			m_refreshData = false;
		}
	}
}
