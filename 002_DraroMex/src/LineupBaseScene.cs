/*
 * Drives a four-tab lineup screen whose tabs are fighters on the lineup, the lineup itself, wing
 * positions and achievements. Create builds the UI from a prefab, caches its widgets and wires the
 * tab toggles. Enter picks a starting tab, from the optional "reinit" entry or the tab kept from
 * last time, and fills in the player name and level. ChangeTab passes each tab handler a flag: the
 * chosen handler hides every panel, then creates its own panel on first use, refreshes it and
 * shows it, while the others only restyle their labels. The advance, replace, information and
 * auto-mount buttons are shared by all tabs and are rebound whenever a tab turns on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using Britero;
using LitJson;

public class LineupBaseScene : Scene {
    public LineupBaseScene () {
        CacheGroupName = "linup";
    }


    #region defined variable
    /// <summary>
    /// Colour for the labels of tabs that are not selected, RGBA about (1, 0.976, 0.729, 1); the
    /// selected tab's label is black.
    /// </summary>
    static readonly Color defaultToggleTextColor = new Color(255f/255, 249f/255f, 186f/255f, 255f/255f);
    #endregion

    #region member variable
    private Toggle m_toggleFighterOnLineup;
    private Toggle m_toggleLineup;
    private Toggle m_toggleWing;
    private Toggle m_toggleAchievement;

    private Text m_strFighterOnLineup;
    private Text m_strLineup;
    private Text m_strWing;
    private Text m_strAchievement;

    private GameObject m_panContent;

    private Button m_btnAdvance;
    private Button m_btnReplace;
    private Button m_btnInformation;
    private Button m_btnAutoMount;

    private GameObject m_panPlayerName;
    private Text m_txtPlayerName;
    private Text m_txtLevel;

    private GameObject m_panInformation;

    /// <summary>
    /// Set to the first tab in Create and updated by every tab handler, so Enter reopens the last
    /// tab unless "reinit" is 0 or 2.
    /// </summary>
    private TabType m_currentTab;

    private LineupInformationPan m_lineupInformationPan;
    private LineupFighterSwapPan m_lineupFighterSwapPan;
    private LineupWingPositionPan m_lineupWingPositionPan;
    private LineupAchievementScrollView m_lineupAchievementScrollView;

    /// <summary>
    /// True only after an Enter that received data. It is passed to the information panel's refresh
    /// and cleared there, so it stays set until the fighter tab is next shown.
    /// </summary>
    private bool m_reInit;

    #endregion

    #region Scene implements
    public override GameObject Create () {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Lineup/lineup_base");

        // Switches back to the player's own data before leaving, so the next scene no longer reads
        // another data set.
        this.AddButtonAction("btn_back", () => {
            GameData.Instance.UseMyPlayerData();
            SceneManager.Instance.GoBack();
        }, true);

        // The help key follows m_currentTab, which is the tab currently shown.
        this.AddButtonAction("btn_help", () => {
            switch(m_currentTab) {
            case TabType.FIGHTER_ON_LINEUP:
                UIUtils.ShowHelp("help_battle_fighters");
                break;
            case TabType.LINEUP:
                UIUtils.ShowHelp("help_formation");
                break;
            case TabType.WING:
                UIUtils.ShowHelp("help_wing_position");
                break;
            case TabType.ACHIEVEMENT:
                UIUtils.ShowHelp("help_achievement");
                break;
            }
        }, true);

        m_toggleFighterOnLineup = FindChildObject("toggle_fighter_on_lineup").GetComponent<Toggle>();
        m_toggleLineup = FindChildObject("toggle_lineup").GetComponent<Toggle>();
        m_toggleWing = FindChildObject("toggle_wing").GetComponent<Toggle>();
        m_toggleAchievement = FindChildObject("toggle_achievement").GetComponent<Toggle>();

        m_strFighterOnLineup = FindChildObject("str_fighter_on_lineup").GetComponent<Text>();
        m_strLineup = FindChildObject("str_lineup").GetComponent<Text>();
        m_strWing = FindChildObject("str_wing").GetComponent<Text>();
        m_strAchievement = FindChildObject("str_achievement").GetComponent<Text>();

        m_panContent = FindChildObject("pan_content");

        m_btnAdvance = FindChildObject("btn_advance").GetComponent<Button>();
        m_btnReplace = FindChildObject("btn_replace").GetComponent<Button>();
        m_btnInformation = FindChildObject("btn_information").GetComponent<Button>();
        m_btnAutoMount = FindChildObject("btn_auto_mount").GetComponent<Button>();

        m_panPlayerName = FindChildObject("pan_player_name");
        m_txtPlayerName = FindChildObject("txt_player_name").GetComponent<Text>();
        m_txtLevel = FindChildObject("txt_level").GetComponent<Text>();

        m_panInformation = FindChildObject("pan_information");

        // Each handler gets the toggle's on/off state; ChangeTab calls the same four handlers
        // directly.
        AddToggleAction(m_toggleFighterOnLineup, OnTabFighterOnLineup);
        AddToggleAction(m_toggleLineup, OnTabLineup);
        AddToggleAction(m_toggleWing, OnTabWing);
        AddToggleAction(m_toggleAchievement, OnTabAchievement);

        m_currentTab = TabType.FIGHTER_ON_LINEUP;

        return RootObject;
    }

    public override void Enter (string option, Dictionary<string, object> data) {
        base.Enter(option, data);
        
        SceneManager.Instance.AddSharedScene("TopBlackBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        if(data != null) {
            // data must hold an int under "reinit", or the lookup or cast throws. 0 forces the
            // fighter tab and 2 forces the wing tab; any other value keeps m_currentTab. For
            // example, {"reinit": 2} opens the wing tab with m_reInit set to true.
            if((int)data["reinit"] == 0) {
                m_currentTab = TabType.FIGHTER_ON_LINEUP;
            }
            else if((int)data["reinit"] == 2) {
                m_currentTab = TabType.WING;
            }
            m_reInit = true;
        }
        else {
            m_reInit = false;
        }

        // Runs before the name and level fields are filled, and it calls all four handlers.
        ChangeTab(m_currentTab);

        PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
        // The name panel shows only when IsUseMyPlayerData() is false, the same test that hides
        // the editing buttons in the tabs.
        m_panPlayerName.SetActive(!GameData.Instance.IsUseMyPlayerData());
        m_txtPlayerName.text = playerInfo.nickName;
        m_txtLevel.text = playerInfo.level.ToString();
    }

    /// <summary>
    /// Only starts the "out" animation trigger.
    /// </summary>
    public override void Exit () {
        m_anim.SetTrigger("out");
    }
    #endregion

    #region Tab
    enum TabType {
        FIGHTER_ON_LINEUP,
        LINEUP,
        WING,
        ACHIEVEMENT
    }

    /// <summary>
    /// Exactly one handler gets true, so one panel is shown and the other three labels go back to
    /// the default colour.
    /// </summary>
    void ChangeTab (TabType tabType) {
        OnTabFighterOnLineup(tabType == TabType.FIGHTER_ON_LINEUP);
        OnTabLineup(tabType == TabType.LINEUP);
        OnTabWing(tabType == TabType.WING);
        OnTabAchievement(tabType == TabType.ACHIEVEMENT);
    }

    /// <summary>
    /// Panels are created lazily, so any of them may still be null here. pan_information always
    /// exists and is hidden on every switch; only the lineup tab shows it again.
    /// </summary>
    void DisableAllPan () {
        if(m_lineupInformationPan != null) {
            m_lineupInformationPan.SetActive(false);
        }
        if(m_lineupFighterSwapPan != null) {
            m_lineupFighterSwapPan.SetActive(false);
        }
        if(m_lineupWingPositionPan != null) {
            m_lineupWingPositionPan.SetActive(false);
        }
        if(m_lineupAchievementScrollView != null) {
            m_lineupAchievementScrollView.SetActive(false);
        }

        m_panInformation.SetActive(false);
    }

    void OnTabFighterOnLineup (bool isOn) {
        if(isOn) {
            m_currentTab = TabType.FIGHTER_ON_LINEUP;
            m_toggleFighterOnLineup.isOn = isOn;
            m_strFighterOnLineup.color = Color.black;

            // Advance, replace and auto-mount show only for the player's own data; information is
            // never shown on this tab.
            m_btnAdvance.gameObject.SetActive(GameData.Instance.IsUseMyPlayerData());
            m_btnReplace.gameObject.SetActive(GameData.Instance.IsUseMyPlayerData());
            m_btnInformation.gameObject.SetActive(false);
            m_btnAutoMount.gameObject.SetActive(GameData.Instance.IsUseMyPlayerData());

            DisableAllPan();

            // Created once and reused on later switches; every activation refreshes it.
            if(m_lineupInformationPan == null) {
                m_lineupInformationPan = new LineupInformationPan();
                m_lineupInformationPan.Create(this);
            }

            m_lineupInformationPan.RefreshData(m_reInit);
            m_lineupInformationPan.SetActive(true);

            // Puts replace opposite advance on the x axis and keeps its y. For example, advance at
            // x = 120 moves replace to x = -120. The wing tab mirrors against the information
            // button instead.
            m_btnReplace.transform.localPosition = new Vector2(-m_btnAdvance.transform.localPosition.x, m_btnReplace.transform.localPosition.y);

            // The shared buttons are rebound on every activation so they call this panel's
            // handlers rather than the wing panel's.
            AddButtonAction(m_btnAdvance, m_lineupInformationPan.OnAdvance, true);
            AddButtonAction(m_btnReplace, m_lineupInformationPan.OnReplace, true);
            AddButtonAction(m_btnAutoMount, m_lineupInformationPan.OnAutoMount, true);

            m_reInit = false;
        }
        else {
            m_strFighterOnLineup.color = defaultToggleTextColor;
        }
    }

    /// <summary>
    /// Hides all four action buttons. The swap panel is parented under pan_content, and
    /// pan_information shows only for the player's own data.
    /// </summary>
    void OnTabLineup (bool isOn) {
        if(isOn) {
            m_currentTab = TabType.LINEUP;
            m_toggleLineup.isOn = isOn;
            m_strLineup.color = Color.black;

            m_btnAdvance.gameObject.SetActive(false);
            m_btnReplace.gameObject.SetActive(false);
            m_btnInformation.gameObject.SetActive(false);
            m_btnAutoMount.gameObject.SetActive(false);

            DisableAllPan();

            if(m_lineupFighterSwapPan == null) {
                m_lineupFighterSwapPan = new LineupFighterSwapPan();
                m_lineupFighterSwapPan.Create(this, m_panContent);
            }

            m_lineupFighterSwapPan.RefreshData();
            m_lineupFighterSwapPan.SetActive(true);

            m_panInformation.SetActive(GameData.Instance.IsUseMyPlayerData());
        }
        else {
            m_strLineup.color = defaultToggleTextColor;
        }
    }

    void OnTabWing (bool isOn) {
        if(isOn) {
            m_currentTab = TabType.WING;
            m_toggleWing.isOn = isOn;
            m_strWing.color = Color.black;

            m_btnAdvance.gameObject.SetActive(false);
            // Only replace and information are offered here, and only for the player's own data.
            m_btnReplace.gameObject.SetActive(GameData.Instance.IsUseMyPlayerData());
            m_btnInformation.gameObject.SetActive(GameData.Instance.IsUseMyPlayerData());
            m_btnAutoMount.gameObject.SetActive(false);

            DisableAllPan();

            if(m_lineupWingPositionPan == null) {
                m_lineupWingPositionPan = new LineupWingPositionPan();
                m_lineupWingPositionPan.Create(this, m_panContent);
            }

            m_lineupWingPositionPan.RefreshData();
            m_lineupWingPositionPan.SetActive(true);
            
            // Mirrors replace against the information button, because advance is hidden on this
            // tab.
            m_btnReplace.transform.localPosition = new Vector2(-m_btnInformation.transform.localPosition.x, m_btnReplace.transform.localPosition.y);

            AddButtonAction(m_btnReplace, m_lineupWingPositionPan.OnReplace, true);
            AddButtonAction(m_btnInformation, m_lineupWingPositionPan.OnInformation, true);
        }
        else {
            m_strWing.color = defaultToggleTextColor;
        }
    }

    /// <summary>
    /// Hides all four action buttons and shows only the achievement list.
    /// </summary>
    void OnTabAchievement (bool isOn) {
        if(isOn) {
            m_currentTab = TabType.ACHIEVEMENT;
            m_toggleAchievement.isOn = isOn;
            m_strAchievement.color = Color.black;

            m_btnAdvance.gameObject.SetActive(false);
            m_btnReplace.gameObject.SetActive(false);
            m_btnInformation.gameObject.SetActive(false);
            m_btnAutoMount.gameObject.SetActive(false);

            DisableAllPan();

            if(m_lineupAchievementScrollView == null) {
                m_lineupAchievementScrollView = new LineupAchievementScrollView();
                m_lineupAchievementScrollView.Create(this);
            }

            m_lineupAchievementScrollView.RefreshData();
            m_lineupAchievementScrollView.SetActive(true);
        }
        else {
            m_strAchievement.color = defaultToggleTextColor;
        }
    }
    #endregion

}
