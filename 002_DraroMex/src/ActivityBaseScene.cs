/*
 * Builds the activity screen: a horizontal row of tab toggles, one per activity page, above a
 * shared content panel where the selected page is shown. Create instantiates the base prefab,
 * builds five pages into the content panel, wraps each page in a GameActivity whose toggle calls
 * ChangeActivity, and lays the toggles out. Enter chooses which tab to focus from the optional
 * "reinit" entry, then updates each tab's red-dot indicator from the player's activity data. The
 * Refresh methods address tabs by fixed index into m_activitys, so the order of the Add calls in
 * Create decides which index means which activity.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Britero;

/// <summary>
/// 活动
/// </summary>
public class ActivityBaseScene : Scene
{
    private ScrollRect m_scrollToggle;
    private ToggleGroup m_toggleGroup;
    private GameObject m_panContent;
    private Button m_btnBack;
    private GameObject m_panGetSupplies;
    private Button m_btnGet;
    /// <summary>
    /// Index order is fixed by Create: 0 supplies, 1 daily sign-in, 2 level-up award, 3 new-server
    /// award, 4 daily mission; Enter and every Refresh method rely on these positions.
    /// </summary>
    private List<GameActivity> m_activitys = new List<GameActivity>();
    private ActivityGetSupplies m_activityGetSupplies;
    private ActivityDailySignIn m_activityDailySignIn;
    private ActivityNewServerAward m_activityNewServerAward;
    private ActivityLevelUpAward m_activityLevelUpAward;   
    private DailyMissionPan m_dailyMissionPan;
    /// <summary>
    /// Null after Create until the first tab fires ChangeActivity, so the first switch has no
    /// previous page to exit or hide.
    /// </summary>
    private GameActivity m_currentActivity;

    public ActivityBaseScene()
    {
        CacheGroupName = "activity";
    }

    /// <summary>
    /// 重设按钮位置
    /// </summary>
    private void ResetActivityTogglePositions()
    {
        // Hidden activities are skipped and take no space; each visible toggle starts at the
        // shared default position shifted by the widths of the visible toggles before it. Example:
        // three visible toggles 120 wide get offsets 0, 120 and 240, and the content becomes 360
        // wide.
        float offsetX = 0;
        for (int i = 0; i < m_activitys.Count; ++i)
        {
            GameActivity activity = m_activitys[i];
            if (activity.IsHidden())
            {
                continue;
            }
            var toggle = activity.m_toggle.gameObject;
            var toggleRect = toggle.GetComponent<RectTransform>().rect;
            toggle.transform.localPosition = new Vector3(GameActivity.s_toggleDefaultPos.x + offsetX, GameActivity.s_toggleDefaultPos.y, 0);
            offsetX += toggleRect.width;
        }
        // Content width equals the summed toggle widths, so the scroll range covers exactly the
        // visible row.
        m_scrollToggle.content.sizeDelta = new Vector2(offsetX, m_scrollToggle.content.sizeDelta.y);
    }

    #region 基类方法
    public override GameObject Create()
    {
        // Every FindChildObject call below searches the hierarchy created here, so this must come
        // first.
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/activity/activity_list_base");

        m_scrollToggle = FindChildObject("scroll_toggle").GetComponent<ScrollRect>();
        // The ScrollRect and the ToggleGroup sit on the same "scroll_toggle" object.
        m_toggleGroup = FindChildObject("scroll_toggle").GetComponent<ToggleGroup>();
        m_panContent = FindChildObject("pan_content");
        m_btnBack = FindChildObject("btn_back").GetComponent<Button>();

        m_panGetSupplies = FindChildObject("pan_get_supplies");
        m_btnGet = FindChildObject("btn_get").GetComponent<Button>();

        // 创建子场景
        CreatePageActivityGetSupplies();
        CreatePageDailySignIn();
        CreateNewServerAward();
        CreateLevelUpAward();
        CreatehDailyMissile();
        // Pages are created before the tabs because each GameActivity is handed its page and
        // ChangeActivity as its selection callback.
        m_activitys.Add(new GameActivity(this, m_scrollToggle, m_toggleGroup, GameActivityType.GetSupplies, m_activityGetSupplies, ChangeActivity, "get_supplies"));
        m_activitys.Add(new GameActivity(this, m_scrollToggle, m_toggleGroup, GameActivityType.EverdaySign, m_activityDailySignIn, ChangeActivity, "everday_sign"));
        m_activitys.Add(new GameActivity(this, m_scrollToggle, m_toggleGroup, GameActivityType.LevelUpAward, m_activityLevelUpAward, ChangeActivity, "levelup_award"));
        m_activitys.Add(new GameActivity(this, m_scrollToggle, m_toggleGroup, GameActivityType.NewServerAward, m_activityNewServerAward, ChangeActivity, "new_server_award"));

        m_activitys.Add(new GameActivity(this, m_scrollToggle, m_toggleGroup, GameActivityType.DailyMission, m_dailyMissionPan, ChangeActivity, "daily_mission"));

        // 按钮偏移
        ResetActivityTogglePositions();

        // No tab counts as selected until Enter turns one on.
        m_currentActivity = null;

        //  按钮反馈
        AddButtonAction(m_btnBack, delegate()
        {
            SceneManager.Instance.GoBack();
        });
        AddButtonAction(m_btnGet, delegate()
        {
            // The claim button lives on the base scene's supplies panel rather than in the page,
            // so its click is forwarded to the supplies page.
            m_activityGetSupplies.OnGetSupply();
        });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("TopBlackBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        // Tab 0 is the default focus; a "reinit" value of 3 picks the new-server award tab and 4
        // the daily mission tab, any other value keeps tab 0. The cast unboxes, so the stored
        // value must be a boxed int.
        GameActivity foucusActivity = m_activitys[0];

        if (data != null && data.ContainsKey("reinit"))
        {
            int focus = (int)data["reinit"];
            if (focus == 3)
            {
                foucusActivity = m_activitys[3];
            }
            else if (focus == 4)
            {
                foucusActivity = m_activitys[4];
            }
        }

        // Shows or hides the daily mission toggle by its unlock level before a tab is focused.
        HideDailyMissionPage();

        // Setting isOn to a value it already has raises no change event in Unity's Toggle, so an
        // already-selected tab has its page entered directly; otherwise TrigToggle fires OnToggle,
        // which leads into ChangeActivity.
        if (foucusActivity.m_toggle.isOn)
        {
            foucusActivity.m_page.Enter();
        }
        else
        {
            foucusActivity.TrigToggle();
        }        

        // 重设下滚动视图
        m_scrollToggle.horizontalNormalizedPosition = 0;

        // Passing false only hides the level-up tab when every reward is claimed, without
        // switching away from the focused tab.
        HideLevelUpAwardPage(false);
       

        // Layout is redone because the level-up tab may have just been hidden.
        ResetActivityTogglePositions();
        // These calls update the red dots only; the false arguments skip rebuilding page lists.
        RefreshGetSupplies();
        RefreshDialySignIn(false);
        RefreshNewServerAward(false);
        RefreshLevelUpAward(false);
        RefreshDailyMission(false);
    }

    public override void Exit()
    {
        // Only starts the "out" animation; pages are exited and the scene hidden later in DidOut.
        m_anim.SetTrigger("out");
    }

    public override void DidIn()
    {
    }

    public override void DidOut()
    {
        // Every page is exited, not only the selected one, before the scene is hidden.
        for (int i = 0; i < m_activitys.Count; ++i)
        {
            if (m_activitys[i].m_page != null)
            {
                m_activitys[i].m_page.Exit();
            }
        }

        Hide();
    }

    public override void OnBecomeTop(bool needRefresh)
    {
        // When the scene returns to the top with needRefresh set and the sign-in tab selected, the
        // sign-in list is rebuilt and a success prompt is shown. m_currentActivity is read without
        // a null check here.
        if (needRefresh)
        {
            if (m_currentActivity.m_type == GameActivityType.EverdaySign)
            {
                RefreshDialySignIn(true);
                UIUtils.ShowPrompt(this, "receive_successful");
            }
        }
    }

    #endregion

    public void ChangeActivity(GameActivity activity)
    {
        // Re-selecting the current tab does nothing. Otherwise the steps run in order: exit the
        // old page, enter the new one, hide the old one, show the new one, then refresh the new
        // tab's data.
        if (m_currentActivity == activity)
        {
            return;
        }

        if (m_currentActivity != null)
        {
            m_currentActivity.m_page.Exit();
        }

        if (activity != null)
        {
            activity.m_page.Enter();
        }

        if (m_currentActivity != null)
        {
            if (m_currentActivity.m_page != null)
            {
                m_currentActivity.m_page.Hide();
            }
            if (m_currentActivity.m_type == GameActivityType.GetSupplies)
            {
                m_panGetSupplies.SetActive(false);
            }
        }

        m_currentActivity = activity;

        if (m_currentActivity.m_page != null)
        {
            m_currentActivity.m_page.Show();
        }

        // Only the daily mission tab rebuilds its list here (true); the other tabs only update
        // their red dot, since entering a page already refreshes it where the page does so itself.
        switch (m_currentActivity.m_type)
        {
            case GameActivityType.GetSupplies:
                m_panGetSupplies.SetActive(true);
                RefreshGetSupplies();
                break;
            case GameActivityType.EverdaySign:
                RefreshDialySignIn(false);
                break;
            case GameActivityType.LevelUpAward:
                RefreshLevelUpAward(false);
                break;
            case GameActivityType.NewServerAward:
                RefreshNewServerAward(false);
                break;
            case GameActivityType.DailyMission:
                RefreshDailyMission(true);
                break;
            default:
                break;
        }
    }

    #region 子场景接口 和 数据刷新
    private void CreatePageActivityGetSupplies()
    {
        GameObject content = InstantiatePrefab(m_panContent, "UI/activity/activity_get_supplies");
        m_activityGetSupplies = new ActivityGetSupplies();
        m_activityGetSupplies.Create(content, this);
        m_activityGetSupplies.Hide();
    }

    public void RefreshGetSupplies()
    {
        // State 1 means a supply can be claimed: the claim button and the red dot on tab 0 are
        // shown. Any other state hides both.
        int state = ActivityGetSupplies.CheckActivityGetSupplyState();
        m_activityGetSupplies.SetState(state);
        bool showButton = (state == 1);
        m_btnGet.gameObject.SetActive(showButton);
        m_activitys[0].m_redPoint.SetActive(showButton);
    }

    private void CreatePageDailySignIn()
    {
        GameObject content = InstantiatePrefab(m_panContent, "UI/activity/activity_everday_check_scroll");
        m_activityDailySignIn = new ActivityDailySignIn();
        m_activityDailySignIn.Create(content, this);
        m_activityDailySignIn.Hide();
    }

    public void RefreshDialySignIn(bool refreshList)
    {
        PlayerActivity playerActivity = GameData.Instance.MyPlayerData.mPlayerActivity;
        // Tab 1 shows its red dot while HasSignIn returns false.
        m_activitys[1].m_redPoint.SetActive(!playerActivity.HasSignIn());
        if (refreshList)
        {
            m_activityDailySignIn.RefreshData();
        }
    }

    private void CreateNewServerAward()
    {
        GameObject content = InstantiatePrefab(m_panContent, "UI/activity/activity_new_servers_award_list");
        m_activityNewServerAward = new ActivityNewServerAward();
        m_activityNewServerAward.Create(content, this);
        m_activityNewServerAward.Hide();
    }

    public void RefreshNewServerAward(bool refreshList)
    {
        PlayerActivity playerActivity = GameData.Instance.MyPlayerData.mPlayerActivity;
        // Tab 3 shows its red dot when a new-server award can be collected.
        m_activitys[3].m_redPoint.SetActive(playerActivity.CanGetNewServerAward());
        if (refreshList)
        {
            m_activityNewServerAward.RefreshData();
        }
    }

    private void CreateLevelUpAward()
    {
        GameObject content = InstantiatePrefab(m_panContent, "UI/activity/activity_levelup_award_list");
        m_activityLevelUpAward = new ActivityLevelUpAward();
        m_activityLevelUpAward.Create(content, this);
        m_activityLevelUpAward.Hide();
    }

    public void RefreshLevelUpAward(bool refreshList)
    {
        PlayerActivity playerActivity = GameData.Instance.MyPlayerData.mPlayerActivity;
        int level = GameData.Instance.MyPlayerData.mPlayerInfo.level;
        // Tab 2's red dot depends on the player's current level.
        m_activitys[2].m_redPoint.SetActive(playerActivity.CanGetLevelUpAward(level));
        if (refreshList)
        {
            m_activityLevelUpAward.RefreshData();
            // After the list is rebuilt, the tab may be hidden and focus moved to tab 0 if nothing
            // is left to claim.
            HideLevelUpAwardPage(true);
        }
    }

    /// <summary>
    /// 判断是否还要显示升级豪礼活动（已经领完所有奖励后就不显示了）
    /// </summary>
    /// <param name="isOnLevelUpAwardPage">为是表示当前在升级礼包子页面，要跳转回获取活力页</param>
    public void HideLevelUpAwardPage(bool isOnLevelUpAwardPage)
    {
        PlayerActivity playerActivity = GameData.Instance.MyPlayerData.mPlayerActivity;
        int status = playerActivity.levelUpAwardStatus;
        List<ActLevelUpBonusData> bonusDataList = playerActivity.levelUpBonusDataList;
        // Counts rewards whose needLevel is at or below levelUpAwardStatus. Example: needLevels
        // 10, 20 and 30 with status 20 give 2 of 3, so the tab stays; status 30 gives 3 of 3 and
        // hides it. An empty list also counts as all claimed (0 == 0).
        int numGot = 0;
        for (int i = 0; i < bonusDataList.Count; i++)
        {
            ActLevelUpBonusData data = bonusDataList[i];
            if (data.needLevel <= status)
            {
                ++numGot;
            }
        }

        if (numGot == bonusDataList.Count)
        {
            if (!m_activitys[2].IsHidden())
            {
                m_activitys[2].Hide();
            }
            if (isOnLevelUpAwardPage)
            {
                GameActivity activity = m_activitys[0];
                // Turning tab 0 on fires its OnToggle and so ChangeActivity, which leaves the
                // level-up page.
                activity.TrigToggle();

                // 重新设置按钮位置
                ResetActivityTogglePositions();
            }
        }
    }

    public void CreatehDailyMissile()
    {
        GameObject content = InstantiatePrefab(m_panContent, "UI/activity/daily_mission_list");

        m_dailyMissionPan = new DailyMissionPan();

        m_dailyMissionPan.Create(content, this);

        m_dailyMissionPan.Hide();
    }

    public void RefreshDailyMission(bool refresh = true)
    {
        if (refresh)
        {
            m_dailyMissionPan.RefreshData();
        }

        // Tab 4's red dot comes from the usable-daily-task check, whether or not the list is
        // rebuilt.
        m_activitys[4].m_redPoint.SetActive(UIUtils.CheckUsableDailyTask());
    }

    public void HideDailyMissionPage()
    {
        // Only the toggle object's active state is set here; the GameActivity hidden flag is not
        // changed.
        m_activitys[4].m_toggle.gameObject.SetActive(UIUtils.CheckLevelUnlocked(this, DataMgr.LevelUnlockType.DailyTask));
    }
    #endregion
}
