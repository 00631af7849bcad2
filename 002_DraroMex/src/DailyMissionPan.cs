/*
 * Daily mission page of the activity scene. Create collects the page widgets, including four
 * reward boxes whose buttons, score labels and animators are kept in three lists that line up by
 * position; position i matches row i of DailyTaskAward and entry i of the player's
 * AwardStatusList. RefreshData redraws the page from the player's daily task data: box states, the
 * score slider, reward labels and a sorted, scrolling list of mission cells. It also passes the
 * current time and itself to a receiver on the root object, which DailyMissionUpdate uses to
 * refresh again once the daily reset passes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using LitJson;
using Britero;
using System;

public class DailyMissionPan : IGameActivityPage
{
    public GameObject RootObj { get; private set;}    

    private Scene m_scene;

    private Slider m_sliderScore;

    private Text m_txtDailyMissionNowScore;

    private ScrollRect m_scrollRect;

    private GameObject m_panDownIconTop;

    private GameObject m_panDownIconDown;

    private List<Button> m_btnCreditsBoxList;

    private List<Text> m_txtRewardScoreList;

    private List<Animator> m_btnCreditsBoxAnimatorList;

    /// <summary>
    /// Cells kept across refreshes; RefreshData reuses them by position and creates more only when
    /// the mission list is longer.
    /// </summary>
    private List<DailyMissionCellPan> m_dailyMissionCellPanList;

    public void Create(GameObject rootObj, Scene scene)
    {
        RootObj = rootObj;
        m_scene = scene;
        m_sliderScore = Scene.FindChildObject(rootObj, "slider_score").GetComponent<Slider>();
        m_txtDailyMissionNowScore = Scene.FindChildObject(rootObj, "txt_daily_mission_now_score").GetComponent<Text>();
        m_scrollRect = Scene.FindChildObject(rootObj, "scroll_rect").GetComponent<ScrollRect>();
        m_panDownIconTop = Scene.FindChildObject(rootObj, "pan_down_icon_top");
        m_panDownIconDown = Scene.FindChildObject(rootObj, "pan_down_icon_down");

        m_btnCreditsBoxList = new List<Button>();
        m_btnCreditsBoxList.Add(Scene.FindChildObject(rootObj, "btn_credits_box1").GetComponent<Button>());
        m_btnCreditsBoxList.Add(Scene.FindChildObject(rootObj, "btn_credits_box2").GetComponent<Button>());
        m_btnCreditsBoxList.Add(Scene.FindChildObject(rootObj, "btn_credits_box3").GetComponent<Button>());
        m_btnCreditsBoxList.Add(Scene.FindChildObject(rootObj, "btn_credits_box4").GetComponent<Button>());

        m_txtRewardScoreList = new List<Text>();
        m_txtRewardScoreList.Add(Scene.FindChildObject(rootObj, "txt_reward_score1").GetComponent<Text>());
        m_txtRewardScoreList.Add(Scene.FindChildObject(rootObj, "txt_reward_score2").GetComponent<Text>());
        m_txtRewardScoreList.Add(Scene.FindChildObject(rootObj, "txt_reward_score3").GetComponent<Text>());
        m_txtRewardScoreList.Add(Scene.FindChildObject(rootObj, "txt_reward_score4").GetComponent<Text>());

        m_btnCreditsBoxAnimatorList = new List<Animator>();
        m_btnCreditsBoxAnimatorList.Add(Scene.FindChildObject(rootObj, "btn_credits_box1").GetComponent<Animator>());
        m_btnCreditsBoxAnimatorList.Add(Scene.FindChildObject(rootObj, "btn_credits_box2").GetComponent<Animator>());
        m_btnCreditsBoxAnimatorList.Add(Scene.FindChildObject(rootObj, "btn_credits_box3").GetComponent<Animator>());
        m_btnCreditsBoxAnimatorList.Add(Scene.FindChildObject(rootObj, "btn_credits_box4").GetComponent<Animator>());

        m_dailyMissionCellPanList = new List<DailyMissionCellPan>();
    }

    public void RefreshData()
    {
        (m_scene as ActivityBaseScene).RefreshDailyMission(false);
        // Passes the current time and this pane to any SetParam receiver on the root, such as
        // DailyMissionUpdate; DontRequireReceiver keeps this silent when none is attached.
        RootObj.SendMessage("SetParam", new object[]{Britero.Core.Watch.Instance.Now, this},  SendMessageOptions.DontRequireReceiver);
        JsonData dailyTaskAward = DataMgr.Instance.DailyTaskAward;
        // Opens the award scene for one box, passing the award table, the box index and this pane.
        Action<int> OnOpenDailyMissionAwardScene = delegate(int index)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["awardData"] = dailyTaskAward;
            data["index"] = index;
            data["dailyMissionPan"] = this;
            SceneManager.Instance.PushScene("DailyMissionAwardScene", null, data, true);
        };


        PlayerDailyTask playerDailyTask = GameData.Instance.CurrentPlayerData.mPlayerDailyTask;
        
        for(int i = 0; i < m_btnCreditsBoxList.Count; i++)
        {
            // A status of 1 marks the box as claimed, so it plays Used and stops accepting clicks.
            if(playerDailyTask.AwardStatusList[i] == 1)
            {
                // The opposite trigger is reset before the new one is set, so a trigger still
                // queued from an earlier state cannot take over.
                m_btnCreditsBoxAnimatorList[i].ResetTrigger("Highlighted");
                m_btnCreditsBoxAnimatorList[i].SetTrigger("Used");

                m_btnCreditsBoxList[i].interactable = false;
            }
            else
            {
                // An unclaimed box highlights once the score reaches score_need, e.g. a score of
                // 60 against score_need 60 highlights it.
                if(playerDailyTask.Score >= (int)dailyTaskAward[i]["score_need"])
                {
                    m_btnCreditsBoxAnimatorList[i].ResetTrigger("Normal");
                    m_btnCreditsBoxAnimatorList[i].SetTrigger("Highlighted");
                }
                else
                {
                    m_btnCreditsBoxAnimatorList[i].ResetTrigger("Used");
                    m_btnCreditsBoxAnimatorList[i].SetTrigger("Normal");
                }
                m_btnCreditsBoxList[i].interactable = true;
                // Copies i because one for-loop variable is shared by every closure created in the
                // loop.
                int index = i;
                Scene.AddButtonAction(m_btnCreditsBoxList[i], delegate()
                {
                    OnOpenDailyMissionAwardScene(index);
                });
            }

           
        }
        
        // The slider treats 100 as full: a score of 45 gives 0.45, and 130 is clamped to 1.
        float scoreRate = playerDailyTask.Score / 100f;
        scoreRate = scoreRate < 0 ? 0 : (scoreRate > 1 ? 1 : scoreRate);
        m_sliderScore.value = scoreRate;

        for(int i = 0; i < m_txtRewardScoreList.Count; i++)
        {
            m_txtRewardScoreList[i].text = string.Format(TextData.Instance["daily_mission_reward_score"], (int)dailyTaskAward[i]["score_need"]);
        }
        m_txtDailyMissionNowScore.text = playerDailyTask.Score.ToString();


        JsonData DailyTaskTypeData = DataMgr.Instance.DailyTaskType;
        List<JsonData> DailyTaskTypeList = new List<JsonData>();
        // t counts missions that are done but not claimed, and f counts unfinished ones; together
        // they order the list as done, then unfinished, then claimed, each group keeping table
        // order.
        int t = 0;
        int f = 0;
 
        for(int i = 0; i < DailyTaskTypeData.Count; i++)
        {
            JsonData DailyTaskTypeJsonData = DailyTaskTypeData[i];
            if(playerDailyTask.StatusList[(int)DailyTaskTypeJsonData["type"]] == 1)
            {
                DailyTaskTypeList.Add(DailyTaskTypeJsonData);
            }
            else if(playerDailyTask.ProcessList[(int)DailyTaskTypeJsonData["type"]] == (int)DailyTaskTypeJsonData["target"])
            {
                // Progress must equal the target exactly for a mission to count as done.
                DailyTaskTypeList.Insert(t++, DailyTaskTypeJsonData);
            }
            else
            {
                // Example: with A claimed, B done, C unfinished and D done, the list grows as [A],
                // [B, A], [B, C, A], then [B, D, C, A].
                DailyTaskTypeList.Insert(t + f++, DailyTaskTypeJsonData);
            }
        }

        DailyMissionCellPan dailyMissionCellPan = null;
        float y = 0;
        for(int i = 0; i < DailyTaskTypeList.Count; i++)
        {
            if(i < m_dailyMissionCellPanList.Count)
            {   
                dailyMissionCellPan = m_dailyMissionCellPanList[i];
            }
            else
            {
                dailyMissionCellPan = new DailyMissionCellPan();
                dailyMissionCellPan.Create(m_scene, m_scrollRect.content.gameObject);
                // Only new cells are positioned; reused cells keep the position they were given
                // when created.
                dailyMissionCellPan.ObjectInstance.transform.localPosition = new Vector2(0, y);
                m_dailyMissionCellPanList.Add(dailyMissionCellPan);
            }
            dailyMissionCellPan.RefreshData(DailyTaskTypeList[i], this);
            y -= dailyMissionCellPan.ObjectInstance.transform.GetComponent<RectTransform>().rect.height;
        }
        // y is minus the sum of the cell heights, so the content height is their total.
        m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, -y);

        UIUtils.SetScrollRrectListener(m_scrollRect, m_panDownIconTop, m_panDownIconDown);
    }

    public void Enter()
    {

    }    

    public void Exit()
    {

    }

    public void Show()
    {
        RootObj.SetActive(true);
    }

    public void Hide()
    {
        RootObj.SetActive(false);
    }
    
}
