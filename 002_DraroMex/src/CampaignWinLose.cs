/*
 * Shows the popup that ends a campaign battle. The "isWin" entry in the scene data picks the
 * mission-complete or mission-lose image, the sound and the effect, and stars are revealed
 * according to BattleManager.Star. The steps match the battle result popup, but this one uses the
 * mission prefab and image names. Confirming pops this scene and then exits the battle through
 * BattleManager.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Britero;

public class CampaignWinLose : Scene
{
    GameObject m_imgWin;
    GameObject m_imgLose;
    GameObject m_imgStarBg;
    List<GameObject> m_panImgStarList;

    public CampaignWinLose()
    {
        CacheGroupName = "battle";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Battle/battle_mission_complete_lose");

        this.AddButtonAction("btn_confirm", delegate
        {
            SceneManager.Instance.PopScene(false);
            BattleManager.Instance.ExitBattle();
        }, true);

        m_imgWin = this.FindChildObject("img_mission_complete");
        m_imgLose = this.FindChildObject("img_mission_lose");
        m_imgStarBg = this.FindChildObject("img_star_bg");

        m_panImgStarList = new List<GameObject>();
        m_panImgStarList.Add(this.FindChildObject("pan_img_star_1"));
        m_panImgStarList.Add(this.FindChildObject("pan_img_star_2"));
        m_panImgStarList.Add(this.FindChildObject("pan_img_star_3"));

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        // If there is no isWin entry, the images, stars and effect are left as they were.
        if (data.ContainsKey("isWin"))
        {
            bool isWin = (bool)data["isWin"];

            AudioManager.Instance.PlaySoundEffect(isWin ? "battle_win" : "battle_lose");

            m_imgWin.SetActive(isWin);
            m_imgLose.SetActive(!isWin);
            m_imgStarBg.SetActive(isWin);

            // Each of the three stars is hidden. Those below Star are scheduled through DelayCall
            // to be shown at 0.25 steps. For example, Star 3 schedules delays of 0.25, 0.5 and
            // 0.75.
            for (int i = 0; i < 3; i++)
            {
                if (i < BattleManager.Instance.Star)
                {
                    // This copy of i gives each delayed call its own star. Without it, every
                    // delegate would share the loop variable.
                    int index = i;
                    DelayCall((i + 1) * 0.25f, delegate
                              {
                                  m_panImgStarList[index].SetActive(true);
                              }, null);
                }
                m_panImgStarList[i].SetActive(false);
            }

            GameObject obj = InstantiatePrefab(RootObject, isWin ? "UIEffects/eff_battle_win" : "UIEffects/eff_battle_lose", false);
        }
    }
}
