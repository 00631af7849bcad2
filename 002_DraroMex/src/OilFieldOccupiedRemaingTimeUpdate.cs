/*
 * MonoBehaviour that writes an occupied oil field's remaining time into a Text every frame and
 * calls a supplied callback once the time is up. SetParam takes the label, field info and callback
 * by position, or clears them with an empty array.
 */
using UnityEngine;
using UnityEngine.UI;

using Britero;
using Britero.Core;
using LitJson;

using System;
using UnityEngine.Events;

public class OilFieldOccupiedRemaingTimeUpdate : MonoBehaviour
{
    private Text m_txtRemainingTime;
    private OilFieldInfo m_oilFieldInfo;
    private UnityAction m_timeUpCallback;

    void Update()
    {
        if (m_oilFieldInfo != null && m_oilFieldInfo.EndTime > Watch.Instance.Now)
        {
            // Whole days are not shown; 26 hours remaining displays as 2 hours.
            TimeSpan remainingTime = m_oilFieldInfo.EndTime - Watch.Instance.Now;
            m_txtRemainingTime.text = string.Format(TextData.Instance["oil_field_remain_time"], remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds,
                m_oilFieldInfo.BuyTimes);
        }
        else if (m_timeUpCallback != null)
        {
            // The callback is not cleared here, so it runs every frame after expiry until SetParam
            // replaces or clears it.
            m_timeUpCallback();
        }
    }

    public void SetParam(object[] paramList)
    {
        // A non-empty array needs at least three entries in this order and of these types;
        // otherwise the indexing or casts throw.
        if (paramList.Length > 0)
        {
            m_txtRemainingTime = (Text)paramList[0];
            m_oilFieldInfo = (OilFieldInfo)paramList[1];
            m_timeUpCallback = (UnityAction)paramList[2];
        }
        else
        {
            m_txtRemainingTime = null;
            m_oilFieldInfo = null;
            m_timeUpCallback = null;
        }
    }
}
