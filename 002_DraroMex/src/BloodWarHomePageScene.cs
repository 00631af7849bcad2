/*
 * Blood war home page. Create builds the view and wires the back, help, ranking and award rule
 * buttons. Enter shows today's attempts against the server-configured limit, the current ranking,
 * and the best level and stars. It then wires the challenge button, which checks the attempt limit
 * before asking the server to start a run. After the reply is merged into the player data,
 * BloodWarHelper picks the next scene from the refreshed state.
 */
using LitJson;
using Britero;
using Britero.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BloodWarHomePageScene : Scene
{
    private Text m_txtTodayTime;
    private Text m_txtAllTime;
    private Text m_txtRankingToday;
    private Text m_txtLevelNumber;
    private Text m_txtStarNumber;

    private Button m_btnChallengeAgain;
    private Text m_strChallengeAgain;
    private Button m_btnBack;
    private Button m_btnRanking;
    private Button m_btnAwardRule;

    public BloodWarHomePageScene()
    {
        CacheGroupName = "bloodwar";
    }

    public override GameObject Create()
    {
        // prefab
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Bloodwar/bloodwar_home_page");

        // components
        m_txtTodayTime = FindChildObject("txt_today_time").GetComponent<Text>();
        m_txtAllTime = FindChildObject("txt_all_time").GetComponent<Text>();
        m_txtRankingToday = FindChildObject("txt_ranking_today").GetComponent<Text>();
        m_txtLevelNumber = FindChildObject("txt_level_number").GetComponent<Text>();
        m_txtStarNumber = FindChildObject("txt_star_number").GetComponent<Text>();
        m_btnChallengeAgain = FindChildObject("btn_challenge_again").GetComponent<Button>();
        m_strChallengeAgain = FindChildObject("str_challenge_again").GetComponent<Text>();
        m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
        m_btnRanking = FindChildObject("btn_ranking").GetComponent<Button>();
        m_btnAwardRule = FindChildObject("btn_award_rule").GetComponent<Button>();

        // buttons
        AddButtonAction(m_btnBack, () =>
        {
            SceneManager.Instance.GoBack();
        });

        AddButtonAction("btn_help", () =>
        {
            UIUtils.ShowHelp("help_blood_war");
        });

        AddButtonAction(m_btnRanking, () =>
        {
            // The ranking is fetched first and the raw JSON reply is passed to the ranking scene,
            // which replaces this one.
            HttpClient.GetBloodWarRanking(delegate (JsonData jsonData)
            {
                Dictionary<string, object> pData = new Dictionary<string, object>();
                pData["rankingData"] = jsonData;
                SceneManager.Instance.ChangeToScene("BloodWarRankingScene", null, pData);
            });
        });

        AddButtonAction(m_btnAwardRule, () =>
        {
            SceneManager.Instance.ChangeToScene("BloodWarAwardRuleScene");
        });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // shared scene
        SceneManager.Instance.AddSharedScene("BloodwarBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        // data
        PlayerBloodWarState playerBloodWarState;
        // Without a state in data, the page falls back to the current player data.
        if (data != null && data.ContainsKey("playerBloodWarState"))
        {
            playerBloodWarState = (PlayerBloodWarState)data["playerBloodWarState"];
        }
        else
        {
            playerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
        }
        int currentBloodWarTimes = playerBloodWarState.BattleTimes;
        // The attempt limit comes from the server config under "blood_war_fight_num_limit".
        int maxBloodWarTimes = (int)DataMgr.Instance.GameServerConfig["blood_war_fight_num_limit"];

        m_txtTodayTime.text = currentBloodWarTimes.ToString();
        m_txtAllTime.text = "/" + maxBloodWarTimes;
        int rankingCurrent = playerBloodWarState.RankingCurrent;
        // A ranking of 0 shows the out_of_ranking text instead of a number.
        if (rankingCurrent == 0)
        {
            m_txtRankingToday.text = TextData.Instance["out_of_ranking"];
        }
        else
        {
            m_txtRankingToday.text = rankingCurrent.ToString();
        }
        m_txtLevelNumber.text = playerBloodWarState.BattleLevelMax.ToString();
        m_txtStarNumber.text = playerBloodWarState.ScoreMaxToday.ToString();
        // The label reads "challenge_start" before any attempt today and "challenge_again" after.
        if (currentBloodWarTimes == 0)
        {
            m_strChallengeAgain.text = TextData.Instance["challenge_start"];
        }
        else
        {
            m_strChallengeAgain.text = TextData.Instance["challenge_again"];
        }

        // buttons
        AddButtonAction(m_btnChallengeAgain, () =>
        {
            // if time is out of refresh time, set times to 0
            if (Watch.Instance.Now > playerBloodWarState.NextBattleTimesResetTime)
            {
                currentBloodWarTimes = 0;
            }

            // check blood war times
            if (currentBloodWarTimes >= maxBloodWarTimes)
            {
                // When out of attempts, a prompt is shown and no server call is made.
                GameObject prompt = InstantiatePrefab(RootObject, "UI/Common/prompt", true);
                prompt.SendMessage("init", TextData.Instance["no_enough_blood_war_times"]);
                return;
            }

            // start blood war
            HttpClient.StartBloodWar(delegate (JsonData jsonData)
            {
                // UpdateAll runs before the state is read, so the helper routes on the post-start
                // state. The home page is left via GoBackAndChangeToScene.
                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

                PlayerBloodWarState newPlayerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
                string sceneName = BloodWarHelper.GetBloodWarSceneName(newPlayerBloodWarState);
                Dictionary<string, object> pData = new Dictionary<string, object>();
                pData["playerBloodWarState"] = newPlayerBloodWarState;
                SceneManager.Instance.GoBackAndChangeToScene(sceneName, null, pData);
            });
        });
    }

    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }
}
