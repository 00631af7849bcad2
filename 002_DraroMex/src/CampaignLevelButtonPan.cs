/*
 * Drives one campaign level button instantiated under a caller's parent. Create builds it and
 * caches its parts, RefreshData fills it from a chapter and level index, and SetSelected switches
 * its highlighted look. RefreshData combines the static level table, the player's per-level record
 * and the player's last reached level key to choose the type tint, the locked or open state, the
 * daily attempt count and the stars. RefreshData leaves the colours set by SetSelected alone, so
 * the two are applied independently.
 */
using System;
using System.Collections.Generic;
using Britero;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LitJson;

public class CampaignLevelButtonPan {
    private Image m_imgButtonBg;
    private Button m_btnLevelButton;
    private Image m_imgBg;
    private Image m_imgBlack;
    private Text m_txtLevelNumber;
    private Text m_txtLevelName;
    private Text m_strTodayChallenge;
    private Text m_txtAttackTime;
    private Text m_txtAllTime;
    private Image m_imgFighter;
    private Animation m_imgFighterAnimation;
    private GameObject m_imgLock;
    private GameObject m_effFighterSelected;
    /// <summary>
    /// The three star images in order, used both for showing the star count and for recolouring on
    /// selection.
    /// </summary>
    private List<Image> m_imgStarList;

    /// <summary>
    /// Background tints for level types 0, 1 and 2, in that order. For any other type, RefreshData
    /// leaves the previous tint in place.
    /// </summary>
    private static readonly Color bgNormalColor = new Color(0.29803923f, 0.99215686f, 0.9490196f, 0.2f);
    private static readonly Color bgEliteColor = new Color(1f, 0.6666667f, 0f, 0.60784316f);
    private static readonly Color bgBossColor = new Color(0.9882353f, 0.3529412f, 0.3137255f, 0.60784316f);
    /// <summary>
    /// Semi-transparent overlay colours for the selected and unselected states.
    /// </summary>
    private static readonly Color defaultWhite = new Color(1f, 1f, 1f, 0.47058824f);
    private static readonly Color defaultBlack = new Color(0f, 0f, 0f, 0.47058824f);

    public GameObject ObjectInstance { get; private set; }

    public GameObject Create(Scene scene, GameObject parent){
        ObjectInstance = scene.InstantiatePrefab(parent,
                                                 "UI/Campaign/campaign_level_button",
                                                 true);
        m_imgButtonBg = ObjectInstance.GetComponent<Image>();
        m_btnLevelButton = ObjectInstance.GetComponent<Button>();
        m_imgBg = Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
        m_imgBlack = Scene.FindChildObject(ObjectInstance, "img_black").GetComponent<Image>();
        m_txtLevelNumber = Scene.FindChildObject(ObjectInstance, "txt_level_number").GetComponent<Text>();
        m_txtLevelName = Scene.FindChildObject(ObjectInstance, "txt_level_name").GetComponent<Text>();
        m_strTodayChallenge = Scene.FindChildObject(ObjectInstance, "str_today_challenge").GetComponent<Text>();
        m_txtAttackTime = Scene.FindChildObject(ObjectInstance, "txt_attack_time").GetComponent<Text>();
        m_txtAllTime = Scene.FindChildObject(ObjectInstance, "txt_all_time").GetComponent<Text>();
        m_imgFighter = Scene.FindChildObject(ObjectInstance, "img_fighter").GetComponent<Image>();
        m_imgFighterAnimation = Scene.FindChildObject(ObjectInstance, "img_fighter").GetComponent<Animation>();
        m_imgLock = Scene.FindChildObject(ObjectInstance, "img_lock");
        m_effFighterSelected = Scene.FindChildObject(ObjectInstance, "eff_ui_fighter_selected");
        m_imgStarList = new List<Image>();
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star1").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star2").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star3").GetComponent<Image>());
        return ObjectInstance;
    }

    public void RefreshData(int chapterIndex, int levelIndex, UnityAction action = null) {
        var chapterData = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas[chapterIndex];
        var levelData = DataMgr.Instance.LevelData[chapterData.ChapterKey][levelIndex];
        // This may be null when the player has no record for the level. The texts and stars below
        // treat that as zero attacks and zero stars.
        var playerLevelData = GameData.Instance.CurrentPlayerData.mPlayerLevelDatas.GetLevelDataByTypeKey((string)levelData["id"]);
        var levelType = (int)levelData["type"];
        switch(levelType) {
            case 0:
                m_imgBg.color = bgNormalColor;
                break;
            case 1:
                m_imgBg.color = bgEliteColor;
                break;
            case 2:
                m_imgBg.color = bgBossColor;
                break;
        }
        var levelKey = (string)levelData["id"];
        // The displayed number is 1-based, so level index 0 reads "1.".
        m_txtLevelNumber.text = levelIndex + 1 + ".";
        m_txtLevelName.text = TextData.Instance["name_" + levelKey];
        var playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
        // A level whose key sorts after the player's last reached key is locked, which relies on
        // level keys sorting in play order under string comparison. A null last key compares below
        // any key, so every level would show as locked.
        if (levelKey.CompareTo(playerInfo.lastLevelDataKey) > 0) {
            m_strTodayChallenge.gameObject.SetActive(false);
            m_txtAttackTime.gameObject.SetActive(false);
            m_txtAllTime.gameObject.SetActive(false);
            m_imgLock.SetActive(true);
            for(int i = 0; i < m_imgStarList.Count; i++) {
                m_imgStarList[i].gameObject.SetActive(false);
            }
        } else {
            m_strTodayChallenge.gameObject.SetActive(true);
            m_txtAttackTime.gameObject.SetActive(true);
            m_txtAllTime.gameObject.SetActive(true);
            // Shows today's attempts against the daily limit, for example "3" next to "/5".
            m_txtAttackTime.text = playerLevelData == null ? "0" : playerLevelData.DailyAttackCount.ToString();
            m_txtAllTime.text = "/" + (int)levelData["fight_daily_limit_num"];
            m_imgLock.SetActive(false);
            for(int i = 0; i < m_imgStarList.Count; i++) {
                // Star i is shown when i < StarCount, so a record of 2 stars shows the first two
                // of three.
                if (playerLevelData != null && i < playerLevelData.StarCount) {
                    m_imgStarList[i].gameObject.SetActive(true);
                } else {
                    m_imgStarList[i].gameObject.SetActive(false);
                }
            }
        }
        var fighterIconKey = (string)levelData["id_fighter"];
        m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighterIconKey);
        // The fighter animation is stopped on every refresh, and only SetSelected(true) starts it
        // again. A selected button therefore needs its selection reapplied after a refresh.
        m_imgFighterAnimation.Stop();
        // Registers the click handler passed in, which defaults to null.
        Scene.AddButtonAction(m_btnLevelButton, action);
    }

    /// <summary>
    /// Selecting switches to a light background with dark text and stars, plays the fighter
    /// animation and shows the selection effect. Deselecting restores the dark background and light
    /// text with a tinted attack count, stops the animation and hides the effect.
    /// </summary>
    public void SetSelected(bool isSelected) {
        if (isSelected) {
            m_imgButtonBg.color = Color.white;
            m_imgBlack.color = defaultWhite;
            m_txtLevelNumber.color = Color.black;
            m_txtLevelName.color = Color.black;
            m_strTodayChallenge.color = Color.black;
            m_txtAttackTime.color = Color.black;
            m_txtAllTime.color = Color.black;
            for(int i = 0; i < m_imgStarList.Count; i++) {
                m_imgStarList[i].color = Color.black;
            }
            m_imgFighterAnimation.Play();
            m_effFighterSelected.SetActive(true);
        } else {
            m_imgButtonBg.color = Color.black;
            m_imgBlack.color = defaultBlack;
            m_txtLevelNumber.color = Color.white;
            m_txtLevelName.color = Color.white;
            m_strTodayChallenge.color = Color.white;
            m_txtAttackTime.color = new Color(0.6666667f, 0.98039216f, 0.64705884f);
            m_txtAllTime.color = Color.white;
            for(int i = 0; i < m_imgStarList.Count; i++) {
                m_imgStarList[i].color = Color.white;
            }
            m_imgFighterAnimation.Stop();
            m_effFighterSelected.SetActive(false);
        }
    }
}
