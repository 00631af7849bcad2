/*
 * Shows the blood war attribute upgrade screen, where the player picks one of the offered
 * attribute cards and spends stars on it. Create builds the screen once and wires the back button.
 * Enter runs on every entry or return: it reads the PlayerBloodWarState from data, fills in the
 * level and star counts, lays out one card per offered attribute, and binds the upgrade button.
 * The click handlers share the chosen index and the chosen card, which Enter resets so that
 * nothing is chosen at first. A successful upgrade request updates the player data and moves on to
 * whichever blood war scene the new state calls for.
 */
using System.Collections.Generic;
using Britero;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using LitJson;

public class BloodWarAttributeUpgradeScene : Scene
{
    private Text m_txtLevelNumber;
    private Text m_txtStarNumber;
    private Text m_txtStarRemain;
    private Text m_txtHpPercent;
    private Text m_txtAttackPercent;
    private Text m_txtDefencePercent;
    private Text m_txtEnegyPercent;
    private GameObject m_holderAttributeUpgradeCell;
    private Button m_btnBack;
    private Button m_btnAddition;
    private GameObject m_panMediumUpgrade;
    private GameObject m_panMediumGetAward;
    /// <summary>
    /// The two lists run in parallel: entry i in each belongs to the same card. Both lists only
    /// ever grow.
    /// </summary>
    private List<BloodWarAttributeUpgradeCellPan> m_bloodWarAttributeUpgradeCellPanList;
    private List<GameObject> m_bloodWarAttributeUpgradeCellObjectList;
    /// <summary>
    /// Index of the chosen card, -1 while none is chosen; it also picks which star cost entry
    /// applies.
    /// </summary>
    private int m_index;
    private BloodWarAttributeUpgradeCellPan m_currentBloodWarAttributeUpgradeCellPan;

    public BloodWarAttributeUpgradeScene()
    {
        CacheGroupName = "bloodwar";
    }

    // 创建
    public override GameObject Create()
    {
        // Built on the main canvas, unlike the award and battle end screens, which use the popup
        // canvas.
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Bloodwar/bloodwar_attribute_upgrade");

        m_txtLevelNumber = FindChildObject("txt_level_number").GetComponent<Text>();
        m_txtStarNumber = FindChildObject("txt_star_number").GetComponent<Text>();
        m_txtStarRemain = FindChildObject("txt_star_remain").GetComponent<Text>();

        m_txtHpPercent = FindChildObject("txt_hp_percent").GetComponent<Text>();
        m_txtAttackPercent = FindChildObject("txt_attack_percent").GetComponent<Text>();
        m_txtDefencePercent = FindChildObject("txt_defence_percent").GetComponent<Text>();
        m_txtEnegyPercent = FindChildObject("txt_enegy_percent").GetComponent<Text>();

        m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
        m_btnAddition = FindChildObject("btn_addition").GetComponent<Button>();

        m_holderAttributeUpgradeCell = FindChildObject("holder_attribute_upgrade_cell");

        m_bloodWarAttributeUpgradeCellPanList = new List<BloodWarAttributeUpgradeCellPan>();
        m_bloodWarAttributeUpgradeCellObjectList = new List<GameObject>();

        m_panMediumUpgrade = FindChildObject("pan_medium_upgrade");
        m_panMediumGetAward = FindChildObject("pan_medium_get_award");

        AddButtonAction(m_btnBack, () =>
        {
            Britero.SceneManager.Instance.GoBack();
        }, true);

        return RootObject;
    }

    // 进入时 返回时
    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        
        Britero.SceneManager.Instance.AddSharedScene("BloodwarBg");
        Britero.SceneManager.Instance.AddSharedScene("LoginBg");
        Britero.SceneManager.Instance.AddSharedScene("TopInfoBar");

        // 刷新界面数据
        PlayerBloodWarState playerBloodWarState = (PlayerBloodWarState)data["playerBloodWarState"];
        m_txtLevelNumber.text = playerBloodWarState.BattleLevelCurrent.ToString();
        m_txtStarNumber.text = playerBloodWarState.ScoreCurrent.ToString();
        // Stars still available are those earned minus those used, e.g. 12 - 5 = 7.
        m_txtStarRemain.text = (playerBloodWarState.ScoreCurrent - playerBloodWarState.ScoreUsed).ToString();

        // The percent list is ordered attack, defence, hp, energy, which differs from the order of
        // the fields.
        m_txtAttackPercent.text = playerBloodWarState.AttributeUpgradePercentList[0] + "%";
        m_txtDefencePercent.text = playerBloodWarState.AttributeUpgradePercentList[1] + "%";
        m_txtHpPercent.text = playerBloodWarState.AttributeUpgradePercentList[2] + "%";
        m_txtEnegyPercent.text = playerBloodWarState.AttributeUpgradePercentList[3] + "%";

        // 刷新属性列表
        List<int> attributeChooseList = playerBloodWarState.AttributeChooseList;
        int count = attributeChooseList.Count;
        // The holder only supplies a position and width. Cards are parented to the holder's
        // parent, not to the holder itself.
        float cellWidth = ((RectTransform)m_holderAttributeUpgradeCell.transform).rect.width;
        // Cards are centered on the holder. With 3 cards of width 100, distance is 100, so they
        // sit at holder x - 100, x and x + 100.
        float distance = (count - 1) * cellWidth / 2;
        for (int index = 0; index < count; index++)
        {
            BloodWarAttributeUpgradeCellPan bloodWarAttributeUpgradeCellPan;
            // Cells are pooled across Enter calls, so only missing ones are created. Used cells
            // are repositioned and shown, and surplus cells are hidden.
            if (index < m_bloodWarAttributeUpgradeCellPanList.Count)
            {
                bloodWarAttributeUpgradeCellPan = m_bloodWarAttributeUpgradeCellPanList[index];
            }
            else
            {
                bloodWarAttributeUpgradeCellPan = new BloodWarAttributeUpgradeCellPan();
                GameObject bloodWarAttributeUpgradeCell1 = bloodWarAttributeUpgradeCellPan.Create(this, m_holderAttributeUpgradeCell.transform.parent.gameObject);
                m_bloodWarAttributeUpgradeCellPanList.Add(bloodWarAttributeUpgradeCellPan);
                m_bloodWarAttributeUpgradeCellObjectList.Add(bloodWarAttributeUpgradeCell1);
            }
            GameObject cellObject = m_bloodWarAttributeUpgradeCellObjectList[index];
            cellObject.transform.localPosition = new Vector3(-distance + m_holderAttributeUpgradeCell.transform.localPosition.x + index * cellWidth, m_holderAttributeUpgradeCell.transform.localPosition.y, 0);
            cellObject.SetActive(true);
            // The star cost comes from a comma-separated server config entry indexed by card
            // position. That entry must have at least as many items as there are offered
            // attributes.
            int starNeeded = int.Parse(((string)DataMgr.Instance.GameServerConfig["blood_war_buff_star_deduct_num"]).Split(',')[index]);
            // A for loop's variable is shared by every iteration, so without this copy each
            // handler would read the final count.
            int _index = index;
            bloodWarAttributeUpgradeCellPan.RefreshData(attributeChooseList[index], index, starNeeded, false, () =>
            {
                // Clicking the card that is already selected does nothing. Otherwise the previous
                // card is deselected before the new one is marked and its index stored.
                if (m_currentBloodWarAttributeUpgradeCellPan == bloodWarAttributeUpgradeCellPan)
                {
                    return;
                }
                if (m_currentBloodWarAttributeUpgradeCellPan != null)
                {
                    m_currentBloodWarAttributeUpgradeCellPan.SetSelected(false);
                }
                m_index = _index;
                m_currentBloodWarAttributeUpgradeCellPan = bloodWarAttributeUpgradeCellPan;
                m_currentBloodWarAttributeUpgradeCellPan.SetSelected(true);
            });
            // Every card starts unselected, which matches the reset below.
            bloodWarAttributeUpgradeCellPan.SetSelected(false);
        }
        for (int index = count; index < m_bloodWarAttributeUpgradeCellObjectList.Count; index++)
        {
            m_bloodWarAttributeUpgradeCellObjectList[index].SetActive(false);
        }
        // Reset after the loop so a choice from an earlier visit can't carry over.
        m_index = -1;
        m_currentBloodWarAttributeUpgradeCellPan = null;

        m_panMediumUpgrade.SetActive(true);
        m_panMediumGetAward.SetActive(false);

        // Rebound on each Enter so the handler captures this visit's playerBloodWarState.
        AddButtonAction(m_btnAddition, () =>
        {
            // With no card chosen, a prompt asks for a choice and no request is sent.
            if (m_index < 0)
            {
                GameObject promptPanInstance = InstantiatePrefab(RootObject, "UI/Common/prompt", true);
                promptPanInstance.SendMessage("init", TextData.Instance["please_choose_a_upgrade_cell"]);
                return;
            }

            // The same cost lookup as in the loop, now for the chosen card.
            int starNeeded = int.Parse(((string)DataMgr.Instance.GameServerConfig["blood_war_buff_star_deduct_num"]).Split(',')[m_index]);
            // If too few stars remain, a prompt is shown; e.g. 7 remaining against a cost of 10
            // stops here.
            if (playerBloodWarState.ScoreCurrent - playerBloodWarState.ScoreUsed < starNeeded)
            {
                GameObject promptPanInstance = InstantiatePrefab(RootObject, "UI/Common/prompt", true);
                promptPanInstance.SendMessage("init", TextData.Instance["no_enough_star"]);
                return;
            }
            // On reply, all player data is updated, and the next scene is chosen from the
            // refreshed blood war state rather than the one captured at Enter.
            HttpClient.GetBloodWarAttributeUpgrade(m_index, (JsonData jsonData) => {
                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                PlayerBloodWarState playerBloodWarState1 = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
                string sceneName = BloodWarHelper.GetBloodWarSceneName(playerBloodWarState1);
                Dictionary<string, object> dataTmp = new Dictionary<string, object>();
                dataTmp["playerBloodWarState"] = playerBloodWarState1;
                // Passes the new state under the same key that Enter reads.
                Britero.SceneManager.Instance.GoBackAndChangeToScene(sceneName, null, dataTmp);
            });
        }, true);
    }

    // 退出时
    public override void Exit()
    {
        // Exit only starts the out animation.
        m_anim.SetTrigger("out");
    }
}
