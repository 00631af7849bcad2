/*
 * MonoBehaviour that counts down an oil field's remaining time on a Text every frame. Once the end
 * time passes, it asks the information scene to refresh a single time. SetParam supplies the
 * label, field info, scene and field JSON by position, or clears them all when given an empty
 * array. Until SetParam supplies values, Update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

using Britero;
using Britero.Core;
using LitJson;

using System;
using UnityEngine.Events;

public class OilFieldInformationUpdate : MonoBehaviour
{
    private Text m_txtRemainingTime;
    private OilFieldInfo m_oilFieldInfo;

    private LootOilFieldInformationScene m_lootOilFieldInformationScene;
    private JsonData m_oilFieldData;

    void Update()
    {
        if (m_oilFieldInfo != null && m_oilFieldInfo.EndTime > Watch.Instance.Now)
        {
            // Only the Hours, Minutes and Seconds parts are shown, so whole days drop out: 26
            // hours displays as 2.
            TimeSpan remainingTime = m_oilFieldInfo.EndTime - Watch.Instance.Now;
            m_txtRemainingTime.text = string.Format(TextData.Instance["oil_field_remaining_time_with_buy_times"], remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds,
                m_oilFieldInfo.BuyTimes);
        }
        else if (m_lootOilFieldInformationScene != null)
        {
            m_lootOilFieldInformationScene.RefreshData(m_oilFieldData);
            // Clearing the scene reference makes the refresh happen only once after expiry.
            m_lootOilFieldInformationScene = null;
        }
    }

    public void SetParam(object[] paramList)
    {
        // A non-empty array needs at least four entries in this order and of these types; a
        // shorter array or a wrong type throws.
        if (paramList.Length > 0)
        {
            m_txtRemainingTime = (Text)paramList[0];
            m_oilFieldInfo = (OilFieldInfo)paramList[1];
            m_lootOilFieldInformationScene = (LootOilFieldInformationScene)paramList[2];
            m_oilFieldData = (JsonData)paramList[3];
        }
        else
        {
            m_txtRemainingTime = null;
            m_oilFieldInfo = null;
            m_lootOilFieldInformationScene = null;
            m_oilFieldData = null;
        }
    }
}
