/*
 * Shows the result popup for a single campaign or PvP fight. It displays stars, a title, a bonus
 * figure and an animated experience bar, plus a scroll area that lists each lineup fighter's
 * experience on a win or offers four shortcut buttons on a loss. Create caches the widgets and
 * remembers the scroll content's designed height, which Enter uses as a minimum. Enter reads
 * "result", "levelUp" and an optional "pvpScoreGet" from data, and expects player info to already
 * hold the post-fight level and experience. Replay reruns the battle from its seed and then
 * reopens this popup; Continue leads to the bonus or unlock popups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Britero;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class CampaignFightWinScene : Scene {
    private Text m_txtFightWinTitle;
    private GameObject m_panNewLevel;
    private Text m_txtLevel;
    private Text m_txtLevelNew;
    private Slider m_sliderExp;
    private Text m_txtPlayerExp;
    private Text m_strBonus;
    private Text m_txtBonus;
    private GameObject m_strEvaluate;
    private GameObject m_imgExp;
    private ScrollRect m_scrollRect;
    private GameObject m_panDownIconDown;
    private Button m_btnReplay;
    private Button m_btnContinue;
    private GameObject m_panEffFighterWin;
    private GameObject m_panEffFighterLose;
    private GameObject m_imgWinBg;
    private GameObject m_imgLoseBg;
    private List<Image> m_imgStarList;
    /// <summary>
    /// Designed height of the scroll content, captured once in Create before any rows are added.
    /// Enter never makes the content shorter than this.
    /// </summary>
    private float m_scrollRectContentHeight;

    public CampaignFightWinScene() {
        CacheGroupName = "campaign";
    }

    public override GameObject Create(){
        CreateFromPrefab(Game.Instance.PopupCanvasObject,
                         "UI/Campaign/campaign_fight_win");
        m_txtFightWinTitle = FindChildObject("txt_fight_win_title").GetComponent<Text>();
        m_panNewLevel = FindChildObject("pan_new_level");
        m_txtLevel = FindChildObject("txt_level").GetComponent<Text>();
        m_txtLevelNew = FindChildObject("txt_level_new").GetComponent<Text>();
        m_sliderExp = FindChildObject("slider_exp").GetComponent<Slider>();
        m_txtPlayerExp = FindChildObject("txt_player_exp").GetComponent<Text>();
        m_strBonus = FindChildObject("str_bonus").GetComponent<Text>();
        m_txtBonus = FindChildObject("txt_bonus").GetComponent<Text>();
        m_strEvaluate = FindChildObject("str_evaluate");
        m_imgExp = FindChildObject("img_exp");
        m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        m_panDownIconDown = FindChildObject("pan_down_icon_down");
        m_btnReplay = FindChildObject("btn_replay").GetComponent<Button>();
        m_btnContinue = FindChildObject("btn_continue").GetComponent<Button>();
        m_imgStarList = new List<Image>();
        m_imgStarList.Add(FindChildObject("img_star1").GetComponent<Image>());
        m_imgStarList.Add(FindChildObject("img_star2").GetComponent<Image>());
        m_imgStarList.Add(FindChildObject("img_star3").GetComponent<Image>());
        m_panEffFighterWin = FindChildObject("eff_fight_win");
        m_panEffFighterLose = FindChildObject("eff_fight_lose");
        m_imgWinBg = FindChildObject("img_win_bg");
        m_imgLoseBg = FindChildObject("img_lose_bg");
        m_scrollRectContentHeight = m_scrollRect.content.rect.height;
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data) {
        base.Enter(option, data);
        JsonData resultJsonData = (JsonData)data["result"];
        int pvpScoreGet = 0;
        if (data.ContainsKey("pvpScoreGet")) {
            pvpScoreGet = (int)data["pvpScoreGet"];
        }
        // This key is required: the dictionary indexer throws if "levelUp" is missing, unlike the
        // optional PvP score above.
        bool levelUp = (bool)data["levelUp"];

        // The result value doubles as the star count: a value above 0 is a win with that many
        // stars lit by the loop below, and 0 or less is a loss.
        int fightResult = (int)resultJsonData["result"];
        m_panEffFighterWin.SetActive(fightResult > 0);
        m_panEffFighterLose.SetActive(fightResult <= 0);

        //set exp slider
        PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
        int newLevel = playerInfo.level;
        long newExp = playerInfo.exp;
        int useLevel = newLevel;
        // Player info already holds the post-fight values, so subtracting the experience just
        // gained recovers the pre-fight experience. With levelUp, the start level is also stepped
        // back by exactly one.
        long useExp = newExp - (int)resultJsonData["playerExp"];

        if (levelUp) {
            m_panNewLevel.SetActive(true);
            m_txtLevel.text = (playerInfo.level-1).ToString();
            m_txtLevelNew.text = playerInfo.level.ToString();
            useLevel--;
        } else {
            m_panNewLevel.SetActive(false);
            m_txtLevel.text = playerInfo.level.ToString();
        }

        var playerLevelExps = DataMgr.Instance.PlayerLevelExps;
        var lastLevelExp = DataMgr.Instance.GetPlayerLevelExp(newLevel);
        var startLevelExp = DataMgr.Instance.GetPlayerLevelExp(useLevel);
        long nextLevelExp = 0L;
        long useLevelExp = 0L;
        // Past the end of the level table there is no next threshold, so the experience value
        // itself serves as the bar's upper bound.
        if (useLevel >= playerLevelExps.Count) {
            useLevelExp = useExp;
        } else {
            useLevelExp = DataMgr.Instance.GetPlayerLevelExp(useLevel + 1);
        }
        // Sets where the bar starts within the pre-fight level. Example with thresholds 1000 for
        // level 5, 1500 for level 6 and 2200 for level 7: reaching level 6 with 1600 after gaining
        // 300 gives a start of (1300-1000)/(1500-1000) = 0.6.
        m_sliderExp.value = (float)(useExp - startLevelExp)/(float)(useLevelExp-startLevelExp);

        if (newLevel >= playerLevelExps.Count) {
            nextLevelExp = newExp;
        } else {
            nextLevelExp = DataMgr.Instance.GetPlayerLevelExp(newLevel + 1);
        }
        // SendMessage calls the init method of components on the slider's object, such as
        // CampaignFightWinSliderUpdate, passing the post-fight fraction. In the example above this
        // is (1600-1500)/(2200-1500) ≈ 0.14. Because that is below 0.6, the animator passes
        // through full once to show the level gained.
        m_sliderExp.SendMessage("init", (float)(newExp - lastLevelExp)/(float)(nextLevelExp-lastLevelExp));

        m_txtPlayerExp.text = ((int)resultJsonData["playerExp"]).ToString();

        if (pvpScoreGet > 0) {
            m_txtFightWinTitle.text = fightResult > 0 ? TextData.Instance["fight_win_pvp_title"] : TextData.Instance["fight_lose_pvp_title"];
            m_strBonus.text = TextData.Instance["pvp_score"];
            m_txtBonus.text = pvpScoreGet.ToString();
        } else {
            m_txtFightWinTitle.text = fightResult > 0 ? TextData.Instance["fight_win_title"] : TextData.Instance["fight_lose_title"];
            m_strBonus.text = TextData.Instance["bonus"];
            m_txtBonus.text = ((int)resultJsonData["cash"]).ToString();
        }

        m_strEvaluate.SetActive(fightResult > 0);
        m_imgExp.SetActive(fightResult > 0);
        m_imgWinBg.SetActive(fightResult > 0);
        m_imgLoseBg.SetActive(fightResult == 0);
        // Star i is lit when i < fightResult, so a result of 2 lights the first two of three stars
        // and a loss lights none.
        for (int starIndex = 0; starIndex < m_imgStarList.Count; starIndex++) {
            m_imgStarList[starIndex].enabled = starIndex < fightResult;
        }

        //lineup and result
        Scene.RemoveAllChildren(m_scrollRect.content.gameObject);
        // On a win, each non-empty lineup slot gets a fighter row stacked downward from y 0, and
        // every row shows the same fighterExp from the result.
        if (fightResult > 0) {
            var playerLineupSlotList = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.LineupSlots;
            float totalHeight = 0f;
            for(int i = 0; i < playerLineupSlotList.Count; i++) {
                var lineupSlot = playerLineupSlotList[i];
                var lineupFighterId = lineupSlot.FighterId;
                if(lineupFighterId == null || lineupFighterId == string.Empty) continue;
                var temp = new CampaignResultFighterPan();
                var tempObj = temp.Create(this, m_scrollRect.content.gameObject);
                temp.RefreshData(lineupSlot, (int)resultJsonData["fighterExp"]);
                var cellHeight = ((RectTransform)tempObj.transform).rect.height;
                tempObj.transform.localPosition = new Vector3(0f, totalHeight, 0f);
                totalHeight -= cellHeight;
            }
            // The content height is the stacked depth or the designed height, whichever is larger,
            // so a short lineup still fills the view.
            totalHeight = (-totalHeight) > m_scrollRectContentHeight ?
                          (-totalHeight) :
                          m_scrollRectContentHeight;
            m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x,
                                                         totalHeight);
            UIUtils.SetScrollRrectListener(m_scrollRect, null, m_panDownIconDown);
        } else {
            m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x,
                                                         m_scrollRectContentHeight);
            // The four loss buttons form a 2x2 grid. rowIndex runs 1, 1, 3, 3 and columnIndex -1,
            // 1, -1, 1, so the cells land at x = ±width/4 and at y = -height/4 or -3·height/4.
            float cellHorizonMargin = m_scrollRect.content.rect.width / 4;
            float cellVerticalMargin = m_scrollRect.content.rect.height / 4;
            for (int i = 0; i < 4; i++) {
                var temp = new CampaignFightLoseCellPan();
                var tempObj = temp.Create(this, m_scrollRect.content.gameObject);
                // This per-iteration copy of i gives each button's callback its own index rather
                // than the loop variable's final value.
                int index = i;
                temp.RefreshData(i, TextData.Instance["fight_loss_button_name_" + i], () => {
                    // Each index goes back to HomeScene and opens a different list scene. The
                    // equipment and lineup scenes also receive a "reinit" option of 0.
                    switch (index) {
                        case 0:
                            SceneManager.Instance.BackToAndChangeToScene("HomeScene", "FighterListScene");
                            break;
                        case 1:
                            SceneManager.Instance.BackToAndChangeToScene("HomeScene", "MissileListScene");
                            break;
                        case 2:
                            var gotoEquipmentListSceneOption = new Dictionary<string, object>();
                            gotoEquipmentListSceneOption["reinit"] = 0;
                            SceneManager.Instance.BackToAndChangeToScene("HomeScene", "EquipmentListScene", null, gotoEquipmentListSceneOption);
                            break;
                        case 3:
                            var gotoLineupBaseSceneOption = new Dictionary<string, object>();
                            gotoLineupBaseSceneOption["reinit"] = 0;
                            SceneManager.Instance.BackToAndChangeToScene("HomeScene", "LineupBaseScene", null, gotoLineupBaseSceneOption);
                            break;
                    }
                });
                int rowIndex = i / 2 * 2 + 1;
                int columnIndex = i % 2 * 2 - 1;
                tempObj.transform.localPosition = new Vector3(
                    columnIndex * cellHorizonMargin,
                    - rowIndex * cellVerticalMargin, 0f);
            }
            UIUtils.SetScrollRrectListener(m_scrollRect, null, m_panDownIconDown);
        }

        //btns
        AddButtonAction(m_btnReplay, () => {
            // Pops this popup, then sets the battle end callback. After the replay finishes, the
            // callback steps the stack back and pushes this popup again with the same data, so the
            // player can replay repeatedly.
            SceneManager.Instance.PopScene();
            BattleManager.Instance.PlayEndCallback = () => {
                SceneManager.Instance.GoBack();
                SceneManager.Instance.PushScene("CampaignFightWinScene", null, data);
            };
            BattleManager.Instance.EnterBattle(
                (long)resultJsonData["battleSeed"],
                BattleManager.BattleType.Replay);
            BattleManager.Instance.Star = (int)resultJsonData["result"];
            if (data.ContainsKey("levelJson")) {
                BattleManager.Instance.SetCampaignLevelJsonData((JsonData)data["levelJson"]);
            }
        }, true);
        AddButtonAction(m_btnContinue, () => {
            SceneManager.Instance.PopScene();
            //battle bonus
            var bonusQueue = new Queue<JsonData>();
            if (((IDictionary)resultJsonData).Contains("levelBonus")) {
                bonusQueue.Enqueue(resultJsonData["levelBonus"]);
            }
            if (((IDictionary)resultJsonData).Contains("globalBonus")) {
                bonusQueue.Enqueue(resultJsonData["globalBonus"]);
            }
            if (((IDictionary)resultJsonData).Contains("activityBonus")) {
                bonusQueue.Enqueue(resultJsonData["activityBonus"]);
            }
            // When there are bonuses, the level-up flag goes to the bonus popup along with the
            // queue. MessageUnlock is pushed directly only when there are no bonuses and the
            // player levelled up.
            if (bonusQueue.Count > 0) {
                var bonusData = new Dictionary<string, object>();
                bonusData["bonusQueue"] = bonusQueue;
                bonusData["levelUp"] = levelUp;
                SceneManager.Instance.PushScene("CampaignFightBonusScene", null, bonusData);
            } else if (levelUp) {
                SceneManager.Instance.PushScene("MessageUnlock");
            }
        }, true);
    }

    public override void Exit(){
        m_anim.SetTrigger("out");
    }
}
