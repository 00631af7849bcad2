/*
 * Screen for enhancing one equipment item. Enter takes the equipment from the data dictionary,
 * binds the enhance buttons and calls RefreshData. RefreshData shows the name, icon, flag, owner,
 * level, growth percents, stars and the cash cost of the next enhancement. OnEnhance first checks
 * the level cap and the player's cash, then sends the request. Its callback merges the response
 * into the player data, re-fetches the equipment by id, refreshes the screen and pushes
 * EquipmentEnhanceResultScene with the old level. The cost formula is written in both RefreshData
 * and OnEnhance, so the shown price matches the checked price only while the two copies agree.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;
using System.Collections.Generic;
using LitJson;

public class EquipmentEnhanceScene : Scene
{
    private Image m_imgBg;
    private Text m_txtEquipmentName;
    private Image m_imgEquipment;
    private Image m_imgFlag;
    private Text m_txtAttrName;
    private Text m_txtAttrValue;
    private Text m_txtLevel;
    private Text m_txtAlPercent;
    private Text m_txtMgPercent;
    private Text m_txtTiPercent;
    private Text m_txtExpendCash;
    private GameObject m_panFighterName;
    private Text m_txtFighterName;
    /// <summary>
    /// Six star images, in order. RefreshData enables as many of them as the item's rating.
    /// </summary>
    private List<Image> m_imgStarList;
    /// <summary>
    /// The equipment on screen. It is replaced by the re-fetched instance after each successful
    /// enhancement.
    /// </summary>
    private Equipment m_equipment;

    public EquipmentEnhanceScene()
    {
        CacheGroupName = "equipment";
    }

    public override GameObject Create()
    {
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Equipment/equipment_enhance");
        
		m_imgBg = FindChildObject("img_bg").GetComponent<Image>();
		m_txtEquipmentName = FindChildObject("txt_equipment_name").GetComponent<Text>();
		m_imgEquipment = FindChildObject("img_equipment").GetComponent<Image>();
		m_imgFlag = FindChildObject("img_flag").GetComponent<Image>();
		m_txtAttrName = FindChildObject("txt_attr_name").GetComponent<Text>();
		m_txtAttrValue = FindChildObject("txt_attr_value").GetComponent<Text>();
		m_txtLevel = FindChildObject("txt_level").GetComponent<Text>();
		m_txtAlPercent = FindChildObject("txt_al_percent").GetComponent<Text>();
		m_txtMgPercent = FindChildObject("txt_mg_percent").GetComponent<Text>();
		m_txtTiPercent = FindChildObject("txt_ti_percent").GetComponent<Text>();
		m_txtExpendCash = FindChildObject("txt_expend_cash").GetComponent<Text>();
		m_panFighterName = FindChildObject("pan_fighter_name");
		m_txtFighterName = FindChildObject("txt_fighter_name").GetComponent<Text>();

        m_imgStarList = new List<Image>();
		m_imgStarList.Add(FindChildObject("img_star1").GetComponent<Image>());
		m_imgStarList.Add(FindChildObject("img_star2").GetComponent<Image>());
		m_imgStarList.Add(FindChildObject("img_star3").GetComponent<Image>());
		m_imgStarList.Add(FindChildObject("img_star4").GetComponent<Image>());
		m_imgStarList.Add(FindChildObject("img_star5").GetComponent<Image>());
		m_imgStarList.Add(FindChildObject("img_star6").GetComponent<Image>());

		AddButtonAction("btn_back", () => { SceneManager.Instance.GoBack(); });
		AddButtonAction("btn_help", () => { UIUtils.ShowHelp("help_strengthen_equipment"); });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("TopBlackBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

		// The enhance buttons are bound in Enter rather than Create, so they are bound again each
		// time the scene is entered.
		AddButtonAction("btn_auto_enhance", () => {
            // Auto enhancement proceeds only when the VIP check for AutoEnhance passes.
            if(UIUtils.CheckVipUnlocked(this, DataMgr.VipUnlockType.AutoEnhance))
            {
                OnEnhance(EnhanceType.AUTO);
            }
        });
        AddButtonAction("btn_enhance", () => { OnEnhance(EnhanceType.ONCE); });

        m_equipment = (Equipment)data["equipment"];
        RefreshData();
    }

    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }

    private void RefreshData()
    {
        int rating = (int)m_equipment.StaticData["rating"];
        int type = (int)m_equipment.StaticData["type"];
        int country = (int)m_equipment.StaticData["country"];
        m_imgBg.sprite = UIUtils.GetTitleSpriteByRating(rating);
        m_imgBg.SetNativeSize();
        
        m_txtEquipmentName.color = UIUtils.GetRatingColor(rating);
        m_txtEquipmentName.text = m_equipment.GetName();

        m_imgEquipment.sprite = UIUtils.GetEquipmentIconSprite(m_equipment);
        m_imgEquipment.SetNativeSize();

        // A country of -1 means the item has no flag, so the flag image is hidden.
        if(country == -1)
        {
            m_imgFlag.gameObject.SetActive(false);
        }
        else
        {
            m_imgFlag.gameObject.SetActive(true);
            m_imgFlag.sprite = UIUtils.GetFlagSprite(country);
        }

        m_panFighterName.SetActive((m_equipment.LineupSlotId != string.Empty));
        // The owner is found in two steps: the slot id gives the lineup slot, and that slot's
        // FighterId gives the fighter whose name is shown.
        if(m_equipment.LineupSlotId != string.Empty)
        {
            LineupSlot lineupSlot = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.GetLineupSlotByObjectId(m_equipment.LineupSlotId);
            Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(lineupSlot.FighterId);
            m_txtFighterName.text = fighter.GetName();
        }

        m_txtAttrName.text = TextData.Instance["equipment_main_attr_full_" + type];
        m_txtAttrValue.text = "+" + m_equipment.BufValue;
        
        m_txtLevel.text = m_equipment.Level.ToString();
        m_txtAlPercent.text = m_equipment.AlIncreasePercent + "%";
        m_txtMgPercent.text = m_equipment.MgIncreasePercent + "%";
        m_txtTiPercent.text = m_equipment.TiIncreasePercent + "%";
        // Rating 4, for example, enables stars 1 to 4 and hides stars 5 and 6. A rating of 6 or
        // more lights all six.
        for(int i = 0; i < m_imgStarList.Count; ++i)
        {
            m_imgStarList[i].enabled = i < rating;
        }

        // The cost is the base money for this rating and type times the multiplier for the current
        // level, truncated to int. Rating rows start at rating 2, and enhance_base_money is a
        // comma list indexed by type. Example: rating 3, type 1, base list "100,200,300", level 5
        // with a mul of 1.5 reads rating row 1, base 200 and multiplier row 4, so the cost is 300.
        int baseMoney = int.Parse(((string)DataMgr.Instance.EquipmentRatingData[rating - 2]["enhance_base_money"]).Split(',')[type]);
        float moneyMul = (float)DataMgr.Instance.EquipmentEnhanceMoneyMulData[m_equipment.Level - 1]["mul"];
        m_txtExpendCash.text = ((int)(baseMoney * moneyMul)).ToString();
    }

    /// <summary>
    /// The value is cast to int and sent as the enhance mode: ONCE is 0 and AUTO is 1.
    /// </summary>
    private enum EnhanceType
    {
        ONCE,
        AUTO,
    }

    private void OnEnhance(EnhanceType enhanceType)
    {
        // Enhancement stops at twice the player's level. At player level 20, an item at level 40
        // shows the max-level prompt and no request is sent.
        if (m_equipment.Level >= GameData.Instance.CurrentPlayerData.mPlayerInfo.level * 2)
        {
            GameObject prompt =InstantiatePrefab(RootObject, "UI/Common/prompt");
            prompt.SendMessage("init", TextData.Instance["enhance_to_max_level"]);
            return;
        }

        int rating = (int)m_equipment.StaticData["rating"];
        int type = (int)m_equipment.StaticData["type"];
        int baseMoney = int.Parse(((string)DataMgr.Instance.EquipmentRatingData[rating - 2]["enhance_base_money"]).Split(',')[type]);
        float moneyMul = (float)DataMgr.Instance.EquipmentEnhanceMoneyMulData[m_equipment.Level - 1]["mul"];
        int expendCash = (int)(baseMoney * moneyMul);
        // The request goes out only when the same cost shown on screen does not exceed the
        // player's cash.
        if(expendCash > GameData.Instance.CurrentPlayerData.mPlayerInfo.cash)
        {
            GameObject prompt = InstantiatePrefab(RootObject, "UI/Common/prompt");
            prompt.SendMessage("init", TextData.Instance["not_enough_cash"]);
            return;
        }

        HttpClient.EnhanceEquipment(m_equipment.Id, (int)enhanceType, (data) => {
            // The old level is captured before UpdateAll replaces the player data, so the result
            // popup can show the before and after values.
            int levelOld = m_equipment.Level;
            GameData.Instance.CurrentPlayerData.UpdateAll(data);
            AudioManager.Instance.PlaySoundEffect("ui/equip_enchance");
            PlayerEquipments playerEquipments = GameData.Instance.CurrentPlayerData.mPlayerEquipments;
            // The equipment is looked up again by id so the screen and the popup read the updated
            // object.
            m_equipment = playerEquipments.GetEquipmentByObjectId(m_equipment.Id);
            RefreshData();
            Dictionary<string, object> eData = new Dictionary<string, object>();
            eData["equipment"] = m_equipment;
            eData["levelOld"] = levelOld;
            // Only a single enhancement may show the critical effect in the result popup.
            eData["enableCritical"] = (enhanceType == EnhanceType.ONCE);
            SceneManager.Instance.PushScene("EquipmentEnhanceResultScene", null, eData, true, false);
        }, null);
    }
}
