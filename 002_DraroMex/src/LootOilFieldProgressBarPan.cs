/*
 * Builds a small report panel from a prefab and fills its three text fields from one oil field
 * report JSON object. Create must run first, because RefreshData writes to the Text references
 * that Create finds by child name. RefreshData reads the report's type, field id, occupant name,
 * oil amount and report time. It looks up the field's static type in BattleDataMgr's oil field
 * data, then picks localized strings from TextData by keys built from those values.
 */
using Britero;
using Britero.Core;
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class LootOilFieldProgressBarPan
{
    private Text m_txtProgressTitle;
    private Text m_txtProgressTime;
    private Text m_txtProgressInformation;

    public GameObject ObjectInstance { get; private set; }

    public GameObject Create(Scene scene, GameObject parent)
    {
        // The three lookups below depend on the prefab having children with exactly these names.
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/LootOilField/loot_oil_field_progress_bar");

        m_txtProgressTitle = Scene.FindChildObject(ObjectInstance, "txt_progress_title").GetComponent<Text>();
        m_txtProgressTime = Scene.FindChildObject(ObjectInstance, "txt_progress_time").GetComponent<Text>();
        m_txtProgressInformation = Scene.FindChildObject(ObjectInstance, "txt_progress_information").GetComponent<Text>();

        return ObjectInstance;
    }

    public void RefreshData(JsonData oilFieldReport)
    {
        int reportType = (int)oilFieldReport["rtype"];
        string oilFieldId = (string)oilFieldReport["oilFieldId"];

        string occupyName = (string)oilFieldReport["occupyName"];
        long oilNum = (long)oilFieldReport["oilNum"];
        DateTime currentTime = Watch.LongToDateTime((long)oilFieldReport["reportTime"]);
        // Elapsed time from the report time to now. For example, 30 hours gives Days 1 and Hours
        // 6, so the day branch shows 1. With 20 hours, Days is 0 and Hours is 20.
        TimeSpan remainingTime = Watch.Instance.Now - currentTime;

        // The report's field id indexes the battle oil field data, and that entry's "type" picks
        // the name key; type 2 reads "oil_filed_name_no_num2".
        JsonData oilFieldData = BattleDataMgr.Instance.OilFieldData[oilFieldId]; 
        string oilFieldName = TextData.Instance["oil_filed_name_no_num" + (int)oilFieldData["type"]];

        m_txtProgressTitle.text = string.Format(TextData.Instance["oil_report" + reportType]);
        // One day or more shows in days; less than a day shows in hours.
        if (remainingTime.Days >= 1)
        {
            m_txtProgressTime.text = string.Format(TextData.Instance["progress_time_day"], remainingTime.Days);
        }
        else
        {
            m_txtProgressTime.text = string.Format(TextData.Instance["progress_time_hour"], remainingTime.Hours);
        }
            
        // An occupant name of "-1" means nobody holds the field, so the localized "no_player" text
        // fills the occupant slot. Both branches pass name, occupant and oil amount as format
        // arguments 0, 1 and 2.
        if (occupyName == "-1")
        {
            m_txtProgressInformation.text = string.Format(TextData.Instance["oil_report_desc" + reportType], oilFieldName, TextData.Instance["no_player"], oilNum);
        }
        else
        {
            m_txtProgressInformation.text = string.Format(TextData.Instance["oil_report_desc" + reportType], oilFieldName, occupyName, oilNum);
        }
    }
}
