/*
 * Detail panel for one missile: name, image, flag, stars, attack type, power, level, trait value,
 * experience bar, description, and optionally a preview of the stats after gaining experience.
 * Create instantiates the panel under the scene root and caches the child components. It also
 * hooks the scroll view so a down arrow shows while more content lies below, and records the
 * prefab's content and description heights as a baseline. RefreshData reads the missile's static
 * data and fills the fields. It grows the scroll content by however much the new description is
 * taller than the baseline, and when addedExp is nonzero it walks the level experience table to
 * preview the resulting level, power and experience.
 */
using Britero;
using Britero.Core;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MissileInformationPan
{
    private Image m_imgBg;
    private Text m_txtMissileName;
    private Image m_imgMissile;
    private Image m_imgFlag;
    private GameObject m_panFighterName;
    private Text m_txtFighterName;
    private ScrollRect m_scrollMissileInformation;
    private Text m_txtCombatName;
    private Text m_txtPower;
    private GameObject m_panPowerChange;
    private Text m_txtPowerChange;
    private Text m_txtLevel;
    private Text m_txtTrait;
    private GameObject m_panLevelChange;
    private Text m_txtLevelChange;
    private Slider m_sliderExp;
    private Text m_txtExp;
    private Text m_txtExpChange;
    private Text m_txtMissileInfo;
    private GameObject m_panDownIcon;

    private List<Image> m_imgStarList;

    /// <summary>
    /// Baseline heights taken from the prefab in Create; RefreshData resizes the content by the
    /// change in description height against them.
    /// </summary>
    private float m_scrollMissileInformationHieght;
    private float m_txtMissileInfoHeight;

    public GameObject ObjectInstance { get; set; }

    public GameObject Create(Scene scene)
    {
        ObjectInstance = scene.InstantiatePrefab(scene.RootObject, "UI/Missile/missile_information_pan");

        m_imgBg = Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
        m_txtMissileName = Scene.FindChildObject(ObjectInstance, "txt_missile_name").GetComponent<Text>();
        m_imgMissile = Scene.FindChildObject(ObjectInstance, "img_missile").GetComponent<Image>();
        m_imgFlag = Scene.FindChildObject(ObjectInstance, "img_flag").GetComponent<Image>();
        m_panFighterName = Scene.FindChildObject(ObjectInstance, "pan_fighter_name");
        m_txtFighterName = Scene.FindChildObject(ObjectInstance, "txt_fighter_name").GetComponent<Text>();
        m_scrollMissileInformation = Scene.FindChildObject(ObjectInstance, "scroll_missile_information").GetComponent<ScrollRect>();
        m_txtCombatName = Scene.FindChildObject(ObjectInstance, "txt_combat_name").GetComponent<Text>();
        m_txtPower = Scene.FindChildObject(ObjectInstance, "txt_power").GetComponent<Text>();
        m_panPowerChange = Scene.FindChildObject(ObjectInstance, "pan_power_change");
        m_txtPowerChange = Scene.FindChildObject(ObjectInstance, "txt_power_change").GetComponent<Text>();
        m_txtLevel = Scene.FindChildObject(ObjectInstance, "txt_level").GetComponent<Text>();
        m_txtTrait = Scene.FindChildObject(ObjectInstance, "txt_trait").GetComponent<Text>();
        m_panLevelChange = Scene.FindChildObject(ObjectInstance, "pan_level_change");
        m_txtLevelChange = Scene.FindChildObject(ObjectInstance, "txt_level_change").GetComponent<Text>();
        m_sliderExp = Scene.FindChildObject(ObjectInstance, "slider_exp").GetComponent<Slider>();
        m_txtExp = Scene.FindChildObject(ObjectInstance, "txt_exp").GetComponent<Text>();
        m_txtExpChange = Scene.FindChildObject(ObjectInstance, "txt_exp_change").GetComponent<Text>();
        m_txtMissileInfo = Scene.FindChildObject(ObjectInstance, "txt_missile_info").GetComponent<Text>();
        m_panDownIcon = Scene.FindChildObject(ObjectInstance, "pan_down_icon");

        // The normalized vertical position is 1 at the top and 0 at the bottom, so the down icon
        // stays visible until the view reaches the bottom.
        m_scrollMissileInformation.onValueChanged.RemoveAllListeners();
        m_scrollMissileInformation.onValueChanged.AddListener(
            data =>
            {
                m_panDownIcon.SetActive(data.y > 0);
            });

        // Six star slots; RefreshData enables the first rating-many of them.
        m_imgStarList = new List<Image>();
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star1").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star2").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star3").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star4").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star5").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star6").GetComponent<Image>());

        m_scrollMissileInformationHieght = m_scrollMissileInformation.content.rect.height;
        m_txtMissileInfoHeight = m_txtMissileInfo.preferredHeight;
        return ObjectInstance;
    }

    public void RefreshData(Missile missile, int addedExp=0)
    {
        int rating = (int)missile.StaticData["rating"];
        int type = (int)missile.StaticData["type"];
        int country = (int)missile.StaticData["country"];
        int growthPower = (int)missile.StaticData["growth_power"];
        int basePower = (int)missile.StaticData["base_power"];
        int fireRound = (int)missile.StaticData["fire_round"];
        int quality = (int)missile.StaticData["quality"];

        m_imgBg.sprite = UIUtils.GetTitleSpriteByRating(rating);
        m_imgBg.SetNativeSize();
        m_txtMissileName.color = UIUtils.GetRatingColor(rating);
        m_txtMissileName.text = missile.GetName();
        m_imgMissile.sprite = UIUtils.GetMissileSprite(missile);
        m_imgMissile.SetNativeSize();
        m_imgFlag.sprite = UIUtils.GetFlagSprite(country);

        string combatTypeText = String.Format(TextData.Instance["missile_attack_type_" + type], fireRound);
        m_txtCombatName.text = combatTypeText;
        m_panFighterName.SetActive(missile.LineupSlotId != string.Empty);
        // For an equipped missile, the slot id finds the current player's lineup slot, and that
        // slot's fighter id gives the fighter whose name is shown.
        if (missile.LineupSlotId != string.Empty)
        {
            LineupSlot lineupSlot = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.GetLineupSlotByObjectId(missile.LineupSlotId);
            Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(lineupSlot.FighterId);
            m_txtFighterName.text = fighter.GetName();
        }
        // Power rises by growthPower/10 per level above 1, using integer math with the multiply
        // done first. Level 5, growth_power 25 and base 100 give 4*25/10 + 100 = 110.
        m_txtPower.text = ((missile.Level - 1) * growthPower / 10 + basePower).ToString();
        m_txtLevel.text = missile.Level.ToString();
        m_txtTrait.text = quality.ToString();

        // The experience table has one column per rating; rating 3 reads "rating_3_exp".
        string colName = "rating_" + rating + "_exp";
        // Row Level holds the experience needed to go from this level to the next. This matches
        // the preview loop, where row i takes level i to i+1.
        int maxExp = (int)DataMgr.Instance.MissileLevelExpData[missile.Level][colName];
        m_txtExp.text = missile.ExpInCurrentLevel + "/" + maxExp;
        // The float cast makes the slider value a 0–1 fraction instead of an integer quotient.
        m_sliderExp.value = (float)missile.ExpInCurrentLevel / maxExp;

        m_txtMissileInfo.text = missile.GetDescription();

        // Stars beyond the rating are disabled: rating 4 enables stars 1–4, and any rating of 6 or
        // more enables all six.
        for (int i = 0; i < m_imgStarList.Count; i++)
        {
            m_imgStarList[i].enabled = (i < rating);
        }


        // Content height is the baseline plus the new description height minus the prefab
        // description height. With a baseline of 600 and 80, a 200-high text gives 720. The view
        // then resets to the top.
        m_scrollMissileInformation.content.sizeDelta = new Vector2(m_scrollMissileInformation.content.sizeDelta.x, m_scrollMissileInformationHieght + m_txtMissileInfo.preferredHeight - m_txtMissileInfoHeight);
        m_scrollMissileInformation.verticalNormalizedPosition = 1;

        // Without added experience, the whole preview area is hidden.
        if (addedExp == 0)
        {
            m_panPowerChange.SetActive(false);
            m_panLevelChange.SetActive(false);
            m_txtExpChange.gameObject.SetActive(false);
        }
        else
        {
            m_panPowerChange.SetActive(true);
            m_panLevelChange.SetActive(true);
            m_txtExpChange.gameObject.SetActive(true);


            // The preview starts from the missile's total Exp, not the in-level amount, plus
            // addedExp, and spends it row by row from level 0.
            long exp = missile.Exp + addedExp;
            int level = 0;
            long expAfterLevel = 0;
            long nextLevelExp = 0;

            // For example, rows needing 100, 200 and 400 with exp 350: row 0 leaves 250 at level
            // 1, row 1 leaves 50 at level 2, and row 2 stops, showing 50/400. If exp covers every
            // row, the last row's requirement becomes the next-level figure.
            for (int i = 0; i < DataMgr.Instance.MissileLevelExpData.Count; i++)
            {
                long requiredExp = (int)DataMgr.Instance.MissileLevelExpData[i][colName];
                if (exp >= requiredExp)
                {
                    exp -= requiredExp;
                    level = i + 1;
                    expAfterLevel = exp;
                    nextLevelExp = requiredExp;
                }
                else
                {
                    expAfterLevel = exp;
                    nextLevelExp = requiredExp;
                    break;
                }
            }

            // Same power formula as the current power, applied to the preview level.
            m_txtPowerChange.text = ((level - 1) * growthPower / 10 + basePower).ToString();
            m_txtLevelChange.text = level.ToString();
            m_txtExpChange.text = expAfterLevel + "/" + nextLevelExp;
        }
    }
}
