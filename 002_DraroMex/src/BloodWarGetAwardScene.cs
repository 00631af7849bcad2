/*
 * Shows the reward from a finished blood war run and lets the player claim it. Create builds the
 * prefab once and caches its widgets. Each Enter reads the PlayerBloodWarState passed in data,
 * fills the texts, builds the award list with GetAwardList and lays out one cell per award. The
 * claim button asks the server for the reward and merges the reply into the player data. It then
 * either pushes the award detail scene with the same list or moves to the scene that
 * BloodWarHelper picks.
 */
using LitJson;
using Britero;
using Britero.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BloodWarGetAwardScene : Scene
{
    private Text m_txtGetStar;
    private Text m_txtGetStarValue;
    private Text m_txtBonusOnStar;

    private GameObject m_panAward;
    private GameObject m_holderAwardCell;
    private Text m_txtNoawardPrompt;
    private Button m_btnBack;
    private Button m_btnGetAward;

    /// <summary>
    /// Rebuilt on each Enter. The claim callback reads whatever list is current when the server
    /// replies.
    /// </summary>
    private List<AwardData> m_awardDataList;
    private List<GameObject> m_rewardCellList;

    public BloodWarGetAwardScene()
    {
        CacheGroupName = "bloodwar";
    }

    public override GameObject Create()
    {
        // prefab
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Bloodwar/bloodwar_get_award");

        // components
        m_txtGetStar = FindChildObject("txt_get_star").GetComponent<Text>();
        m_txtGetStarValue = FindChildObject("txt_get_star_value").GetComponent<Text>();
        m_txtBonusOnStar = FindChildObject("txt_bonus_on_star").GetComponent<Text>();
        m_panAward = FindChildObject("pan_award");
        m_holderAwardCell = FindChildObject("holder_award_cell");
        m_txtNoawardPrompt = FindChildObject("txt_noaward_prompt").GetComponent<Text>();
        m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
        m_btnGetAward = FindChildObject("btn_get_award").GetComponent<Button>();

        m_rewardCellList = new List<GameObject>();

        // buttons
        AddButtonAction(m_btnBack, () =>
        {
            SceneManager.Instance.GoBack();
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
        PlayerBloodWarState playerBloodWarState = (PlayerBloodWarState)data["playerBloodWarState"];
        // The state must be in data under "playerBloodWarState", because the cast has no fallback.
        // The bonus row is looked up with level - 1, and the stars text spans level - 5 to level -
        // 1, so 11 gives 6 to 10.
        int currentBattleLevel = playerBloodWarState.BattleLevelCurrent;
        int scoreRewardGroup = playerBloodWarState.ScoreRewardGroup;
        int scoreMaxRewardGroup = playerBloodWarState.ScoreMaxRewardGroup;

        // current level bonus data
        JsonData bloodWarLevelBonus = BattleDataMgr.Instance.GetBloodWarLevelBonusByLevel(currentBattleLevel - 1);
        // Type minus 5 indexes the comma-separated per-type lists in the bonus row. For example,
        // Type 6 picks the second entry, so Type must stay within the list length plus 4.
        int type = playerBloodWarState.Type - 5;
        int bonusStarMoney = int.Parse(((string)bloodWarLevelBonus["star_money"]).Split(',')[type]);

        // description
        m_txtGetStar.text = string.Format(TextData.Instance["get_star"], currentBattleLevel - 5, currentBattleLevel - 1);
        m_txtGetStarValue.text = scoreRewardGroup.ToString();
        m_txtBonusOnStar.text = bonusStarMoney.ToString();

        // the award pan
        m_panAward.SetActive(scoreRewardGroup > scoreMaxRewardGroup);
        m_txtNoawardPrompt.gameObject.SetActive(scoreRewardGroup <= scoreMaxRewardGroup);
        m_txtNoawardPrompt.text = string.Format(TextData.Instance["noaward_prompt"], scoreMaxRewardGroup);

        m_awardDataList = GetAwardList(bloodWarLevelBonus, type, scoreRewardGroup, scoreMaxRewardGroup);

        // Cells from an earlier Enter are destroyed before the new layout.
        ClearCellList();

        // instantiate the cells
        GameObject parent = m_holderAwardCell.transform.parent.gameObject;
        Vector3 pos = m_holderAwardCell.transform.localPosition;
        Rect rect = m_holderAwardCell.transform.GetComponent<RectTransform>().rect;
        float width = rect.width;
        float height = rect.height;
        int count = m_awardDataList.Count;
        // Cells are centred on the holder, two widths apart: three cells of width w sit at -2w, 0
        // and +2w. A lone cell drops one height, otherwise odd-indexed cells drop two heights,
        // giving a zigzag.
        float interalX = width * (count - 1);
        float interalY = count == 1 ? height : 0;
        for (int i = 0; i < count; i++)
        {
            // create the cell
            AwardData awardData = m_awardDataList[i];
            GameObject cell = UIUtils.CreateCellByType(this, parent, awardData.id, awardData.count);
            // add the cell to list
            m_rewardCellList.Add(cell);
            // set the position
            cell.transform.localPosition = new Vector3(-interalX + pos.x + i * width * 2, -interalY + pos.y - i % 2 * height * 2, pos.z);

            cell.transform.localRotation = m_holderAwardCell.transform.localRotation;
            cell.transform.localScale = m_holderAwardCell.transform.localScale;
        }

        // buttons
        AddButtonAction(m_btnGetAward, () =>
        {
            // get award
            HttpClient.GetBloodWarReward(delegate (JsonData jsonData)
            {
                // update data
                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

                // The detail scene is pushed on top and receives the list shown here.
                if (m_awardDataList.Count > 0)
                {
                    Dictionary<string, object> pData = new Dictionary<string, object>();
                    pData["awardDataList"] = m_awardDataList;
                    SceneManager.Instance.PushScene("BloodWarAwardDetailScene", null, pData);
                }
                else
                {
                    // The state is read after UpdateAll, so routing follows the server reply
                    // rather than the state given to Enter.
                    PlayerBloodWarState newPlayerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
                    string sceneName = BloodWarHelper.GetBloodWarSceneName(newPlayerBloodWarState);
                    Dictionary<string, object> pData = new Dictionary<string, object>();
                    pData["playerBloodWarState"] = newPlayerBloodWarState;
                    SceneManager.Instance.GoBackAndChangeToScene(sceneName, null, pData);
                }
            });
        });
    }

    public override void Exit()
    {
        // Only fires the "out" trigger; cells are cleared by the next Enter.
        m_anim.SetTrigger("out");
    }

    /// <summary>
    /// Destroys every cell from the last layout and empties the list so it holds only live cells.
    /// </summary>
    private void ClearCellList()
    {
        for (int i = 0; i < m_rewardCellList.Count; i++)
        {
            GameObject.Destroy(m_rewardCellList[i]);
        }
        m_rewardCellList.Clear();
    }

    /// <summary>
    /// The star award "890001" is star_money[type] times scoreRewardGroup, e.g. 20 × 7 = 140. Each
    /// extra reward needs a threshold (5, 15, 30, 45) that this run reaches and the previous best
    /// had not. With a best of 3 and a current of 16, both the 5 and the 15 rewards apply.
    /// </summary>
    private List<AwardData> GetAwardList(JsonData bloodWarLevelBonus, int type, int scoreRewardGroup, int scoreMaxRewardGroup)
    {
        List<AwardData> awardDataList = new List<AwardData>();

        // star reward
        int bonusStarMoney = int.Parse(((string)bloodWarLevelBonus["star_money"]).Split(',')[type]);  // every group's star money
        int needStarNumber = bonusStarMoney * scoreRewardGroup;  // total star money
        AwardData starAward = new AwardData("890001", needStarNumber);
        awardDataList.Add(starAward);

        // check total award
        if (scoreRewardGroup > scoreMaxRewardGroup)
        {
            // level bonus
            if (scoreMaxRewardGroup < 5 && scoreRewardGroup >= 5)
            {
                // bonus_money[type] is added to the star total. Re-adding the entry keeps it
                // first, since it is the only one at this point.
                int bonus = int.Parse(((string)bloodWarLevelBonus["bonus_money"]).Split(',')[type]);
                needStarNumber += bonus;
                awardDataList.RemoveAt(0);
                awardDataList.Add(new AwardData("890001", needStarNumber));
            }

            if (scoreMaxRewardGroup < 15 && scoreRewardGroup >= 15)
            {
                // bonus_chest holds one "id:count" pair per type; bonus_key below uses the same
                // format.
                string[] chest = ((string)bloodWarLevelBonus["bonus_chest"]).Split(',')[type].Split(':');
                string chestId = chest[0];
                int count = int.Parse(chest[1]);
                awardDataList.Add(new AwardData(chestId, count));
            }

            if (scoreMaxRewardGroup < 30 && scoreRewardGroup >= 30)
            {
                string[] key = ((string)bloodWarLevelBonus["bonus_key"]).Split(',')[type].Split(':');
                string keyId = key[0];
                int count = int.Parse(key[1]);
                awardDataList.Add(new AwardData(keyId, count));
            }

            if (scoreMaxRewardGroup < 45 && scoreRewardGroup >= 45)
            {
                // bonus_gold is a single number for all types, and a value of zero or less adds
                // nothing.
                int goldMoney = (int)bloodWarLevelBonus["bonus_gold"];
                if (goldMoney > 0)
                {
                    awardDataList.Add(new AwardData("880001", goldMoney));
                }
            }
        }

        return awardDataList;
    }
}
