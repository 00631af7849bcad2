/*
 * Holds the daily task score and the per-task progress, status and award lists, and hides stale
 * data once the reset time passes. Each getter compares Watch.Instance.Now with NextUpdateTime.
 * Once past it, the getter returns 0 or a zero-filled list sized to the DailyTaskType table
 * instead of the stored values. Parse replaces the score, the reset time and all three stored
 * lists.
 */
using System.Collections.Generic;
using LitJson;
using System;
using Britero.Core;

public class PlayerDailyTask
{
    private Int32 m_score;
    private List<Int32> m_processListZero;
    private List<Int32> m_processList;
    private List<Int32> m_statusListZero;
    private List<Int32> m_statusList;
    private List<Int32> m_awardStatusListZero;
    private List<Int32> m_awardStatusList;

    public Int32 Score 
    {
        get
        {
            // The comparison is strictly later, so at exactly NextUpdateTime the stored score is
            // still returned.
            if (Watch.Instance.Now > NextUpdateTime)
            {
                return 0;
            }
            return m_score;
        }
    }
     
    public DateTime NextUpdateTime { get; set; }

    public List<Int32> ProcessList
    {
        get
        {
            if (Watch.Instance.Now > NextUpdateTime)
            {
                return m_processListZero;
            }
            return m_processList;
        }
    }

    public List<Int32> StatusList
    {
        get
        {
            if (Watch.Instance.Now > NextUpdateTime)
            {
                return m_statusListZero;
            }
            return m_statusList;
        }
    }

    public List<Int32> AwardStatusList
    {
        get
        {
            if (Watch.Instance.Now > NextUpdateTime)
            {
                return m_awardStatusListZero;
            }
            return m_awardStatusList;
        }
    }

    public PlayerDailyTask()
    {
        m_score = 0;
        NextUpdateTime = Watch.LongToDateTime(0);

        m_processList = new List<int>();
        m_statusList = new List<int>();
        m_awardStatusList = new List<int>();

        // The zero lists are built once, with one entry per DailyTaskType row, holding 0 progress,
        // the not-awarded task status and the not-got award status. The getters return these same
        // list objects, so a change made by a caller persists into later reads.
        m_processListZero = new List<Int32>();
        m_statusListZero = new List<Int32>();
        m_awardStatusListZero = new List<Int32>();

        JsonData taskTypes = DataMgr.Instance.DailyTaskType;
        for (Int32 i = 0; i < taskTypes.Count; ++i)
        {
            m_processListZero.Add(0);
            m_statusListZero.Add((Int32)Defines.daily_task_status.TaskStatus_NotAward);
            m_awardStatusListZero.Add((Int32)Defines.award_status.AwardStatus_NotGet);
        }
    }

    public void Parse(JsonData data)
    {
        m_score = (Int32)data["score"];
        NextUpdateTime = Watch.LongToDateTime((Int64)data["nextUpdateTime"]);

        m_processList.Clear();
        // The stored lists take the server's lengths, which can differ from the zero lists'
        // lengths.
        for (Int32 i = 0; i < data["processList"].Count; i++)
        {
            m_processList.Add((Int32)data["processList"][i]);
        }

        m_statusList.Clear();
        for (Int32 i = 0; i < data["statusList"].Count; i++)
        {
            m_statusList.Add((Int32)data["statusList"][i]);
        }

        m_awardStatusList.Clear();
        for (Int32 i = 0; i < data["awardStatusList"].Count; i++)
        {
            m_awardStatusList.Add((Int32)data["awardStatusList"][i]);
        }
    }
}
