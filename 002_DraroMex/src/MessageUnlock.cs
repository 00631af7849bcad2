/*
 * Level-up popup. Enter reads the player's current level and shows that level's coin and
 * PVP-energy rewards. It then looks up an optional unlock hint keyed by the level. When the hint
 * announces a new function, a go button replaces the close button and opens that feature;
 * otherwise only the close button shows. The reward panels and both buttons are centered by
 * mirroring their x positions, so the layout depends on where the prefab places them.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class MessageUnlock : Scene
{
    private Text m_txtForceLevel;
    private GameObject m_panCoins;
    private Text m_txtCoins;
    private GameObject m_panResistance;
    private Text m_txtPvpEnergy;
    private Text m_strNewFunctionUnlock;
    private Text m_txtFunctionName;
    private Button m_btnClose;
    private Button m_btnGo;

    public MessageUnlock()
    {
        CacheGroupName = "global";
    }

    public override GameObject Create()
    {
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Common/message_unlock");

		m_txtForceLevel = FindChildObject("txt_force_level").GetComponent<Text>();
		m_panCoins = FindChildObject("pan_coins");
		m_txtCoins = FindChildObject("txt_coins").GetComponent<Text>();
		m_panResistance = FindChildObject("pan_resistance");
		m_txtPvpEnergy = FindChildObject("txt_pvp_energy").GetComponent<Text>();
		m_strNewFunctionUnlock = FindChildObject("str_new_function_unlock").GetComponent<Text>();
		m_txtFunctionName = FindChildObject("txt_function_name").GetComponent<Text>();
		m_btnClose = FindChildObject("btn_close").GetComponent<Button>();
		m_btnGo = FindChildObject("btn_go").GetComponent<Button>();

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        int newLevel = GameData.Instance.CurrentPlayerData.mPlayerInfo.level;
        m_txtForceLevel.text = newLevel.ToString();
        // Player level N reads row N-1. level_award is a comma list of key:value pairs, read by
        // position: the first value is coins and the second is PVP energy. For example,
        // "a:500,b:2" gives +500 coins and 2 energy.
        string strAwards = (string)DataMgr.Instance.PlayerLevelExps[newLevel - 1]["level_award"];
        string[] items = strAwards.Split(',');
        m_txtCoins.text = "+" + items[0].Split(':')[1];
        int pvpEnergy = int.Parse(items[1].Split(':')[1]);
        m_txtPvpEnergy.text = "+" + pvpEnergy;
        // When there is energy, the coin panel moves to the mirror of the resistance panel's x.
        // For example, resistance at x=120 puts the coins at x=-120. Without energy, the coins
        // center at x=0.
        if (pvpEnergy > 0)
        {
            m_panResistance.gameObject.SetActive(true);
            m_panCoins.transform.localPosition = new Vector2(-m_panResistance.transform.localPosition.x, m_panCoins.transform.localPosition.y);
        }
        else
        {
            m_panResistance.gameObject.SetActive(false);
            m_panCoins.transform.localPosition = new Vector2(0, m_panCoins.transform.localPosition.y);
        }

        string strNewLevel = newLevel.ToString();
        JsonData levelUnlockHintData = DataMgr.Instance.LevelUnlockHintData;
        int gotoType = -1;
        // The hint table is keyed by the level as a string, such as "15". A level with no entry
        // hides both hint texts and leaves gotoType at -1.
        if(((IDictionary)levelUnlockHintData).Contains(strNewLevel))
        {
            int type = (int)levelUnlockHintData[strNewLevel]["type"];
            int hint = (int)levelUnlockHintData[strNewLevel]["hint"];
            // Hint 1 announces a new function and sets gotoType, which brings up the go button.
            // Any other hint value only shows a tip text.
            if(hint == 1)
            {
                m_strNewFunctionUnlock.text = TextData.Instance["new_function_unlock"];
                m_txtFunctionName.text = TextData.Instance["level_unlock_type_" + type];
                gotoType = type;
            }
            else
            {
                m_strNewFunctionUnlock.text = TextData.Instance["new_level_tip"];
                m_txtFunctionName.text = TextData.Instance["level_tip_type_" + type];
            }
            m_strNewFunctionUnlock.gameObject.SetActive(true);
            m_txtFunctionName.gameObject.SetActive(true);
        }
        else
        {
            m_strNewFunctionUnlock.gameObject.SetActive(false);
            m_txtFunctionName.gameObject.SetActive(false);
        }

        // The close action is bound in every case, even when the close button ends up hidden.
        AddButtonAction(m_btnClose, () => { SceneManager.Instance.PopScene(); });
        if(gotoType != -1)
        {
            m_btnClose.gameObject.SetActive(false);
            m_btnGo.gameObject.SetActive(true);
            // The buttons swap places so the visible go button sits at x=0 and the hidden close
            // button takes the mirrored x. Once go is at 0, a later Enter skips the swap.
            if(m_btnGo.transform.localPosition.x != 0)
            {
                m_btnClose.transform.localPosition = new Vector3(-m_btnGo.transform.localPosition.x, m_btnClose.transform.localPosition.y);
                m_btnGo.transform.localPosition = new Vector3(0, m_btnClose.transform.localPosition.y);
            }

            AddButtonAction(m_btnGo, () =>
            {
                // Types 1 to 8 and 13 each open a feature. Types 6, 7 and 13 return to HomeScene,
                // switch to a listed scene and pass a reinit value. Any other type does nothing
                // when go is pressed.
                switch (gotoType)
                {
                    case 1:
                        UIUtils.EnterBloodWar(this, 1);
                        break;
                    case 2:
                        UIUtils.EnterLootFragment(this, 1);
                        break;
                    case 3:
                        UIUtils.EnterWorldBoss(this, 1);
                        break;
                    case 4:
                        UIUtils.EnterArena(this, 1);
                        break;
                    case 5:
                        UIUtils.EnterResearch(this, 1);
                        break;
                    case 6:
                        Dictionary<string, object> equipmentData = new Dictionary<string, object>();
                        equipmentData["reinit"] = 0;
                        SceneManager.Instance.BackToAndChangeToScene("HomeScene", "EquipmentListScene", null, equipmentData);
                        break;
                    case 7:
                        Dictionary<string, object> lineupData = new Dictionary<string, object>();
                        lineupData["reinit"] = 2;
                        SceneManager.Instance.BackToAndChangeToScene("HomeScene", "LineupBaseScene", null, lineupData);
                        break;
                    case 8:
                        UIUtils.EnterLootOilField(this, 1);
                        break;
                    case 13:
                        Dictionary<string, object> activityData = new Dictionary<string, object>();
                        activityData["reinit"] = 4;
                        SceneManager.Instance.BackToAndChangeToScene("HomeScene", "ActivityBaseScene", null, activityData);
                        break;
                }
            });
        }
        else
        {
            m_btnGo.gameObject.SetActive(false);
            m_btnClose.gameObject.SetActive(true);
            // This mirrors the swap above for the case with no go button, centering close and
            // moving go to close's mirrored x.
            if (m_btnClose.transform.localPosition.x != 0)
            {
                m_btnGo.transform.localPosition = new Vector3(-m_btnClose.transform.localPosition.x, m_btnClose.transform.localPosition.y);
                m_btnClose.transform.localPosition = new Vector3(0, m_btnClose.transform.localPosition.y);
            }
        }
    }

    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }
}
