/*
 * Each frame, refreshes the daily mission page when the player's daily reset time is later than
 * the time SetParam recorded and has now passed. The refresh calls SetParam again with the current
 * time, so it runs once per reset.
 */
using System;
using UnityEngine;

public class DailyMissionUpdate : MonoBehaviour
{
    private DateTime m_enterTime;

    private DailyMissionPan m_dailyMissionPan;

    void Update()
    {
        if(m_dailyMissionPan != null)
        {
            PlayerDailyTask playerDailyTask = GameData.Instance.CurrentPlayerData.mPlayerDailyTask;
            if(m_enterTime < playerDailyTask.NextUpdateTime && playerDailyTask.NextUpdateTime < Britero.Core.Watch.Instance.Now)
            {
                m_dailyMissionPan.RefreshData();
            }
        }
    }

    /// <summary>
    /// Expects a DateTime followed by a DailyMissionPan, which is what RefreshData sends.
    /// </summary>
    public void SetParam(object[] paramList)
    {
        m_enterTime = (DateTime)paramList[0];
        m_dailyMissionPan = (DailyMissionPan)paramList[1];
    }
}
