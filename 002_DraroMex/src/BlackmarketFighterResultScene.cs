/*
 * Shows the outcome of a black-market fighter draw as a popup, one result at a time. Create builds
 * the popup and caches its widgets, and Enter reads the "draftResultList" entry from the scene
 * data. A single result is shown with a confirm button that closes the popup. For several results,
 * RefreshData runs once per entry on a one-second timer, and then the scene replaces itself with
 * BlackmarketFighterMultiResultScene, passing the same data. RefreshData sets every widget from
 * one key/value pair, so each call fully replaces what the previous call showed.
 */
using LitJson;
using Britero;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BlackmarketFighterResultScene : Scene
{
    /// <summary>
    /// Background sprites indexed by rating minus two, so ratings 2 through 6 are valid; rating 3
    /// selects "board_fighter_bg_3star", and a rating outside that range makes the lookup throw.
    /// </summary>
    public static readonly string[] ImageBgList = new string[] { "board_fighter_bg_2star", "board_fighter_bg_3star", "board_blackmarket_junior", "board_blackmarket_middle", "board_blackmarket_senior" };

    private Image m_imgBg;
    private Text m_txtSearchedResult;
    private Text m_txtFighterName;
    private GameObject m_panMaterial;
    private Text m_txtMaterialAmount;
    private GameObject m_txtItemInformation;
    private Image m_imgFighter;
    private Button m_btnConfirm;
    private Button m_btnCheck;
    private Button m_btnContinue;
    private GameObject m_panEff3starFighter;
    private GameObject m_panEff4starFighter;
    private GameObject m_panEff5starFighter;
    /// <summary>
    /// Six star images in order; RefreshData enables the first rating-many of them and disables the
    /// rest.
    /// </summary>
    private List<Image> m_imgStarList;

    public BlackmarketFighterResultScene()
    {
        CacheGroupName = "blackmarket";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Blackmarket/blackmarket_fighter_result");

        m_imgBg = FindChildObject("img_bg").GetComponent<Image>();
        m_txtSearchedResult = FindChildObject("txt_searched_result").GetComponent<Text>();
        m_txtFighterName = FindChildObject("txt_fighter_name").GetComponent<Text>();
        m_panMaterial = FindChildObject("pan_material");
        m_txtMaterialAmount = FindChildObject("txt_material_amount").GetComponent<Text>();
        m_txtItemInformation = FindChildObject("txt_item_information");
        m_imgFighter = FindChildObject("img_fighter").GetComponent<Image>();
        m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
        m_btnCheck = FindChildObject("btn_check").GetComponent<Button>();
        m_btnContinue = FindChildObject("btn_continue").GetComponent<Button>();
        m_panEff3starFighter = FindChildObject("eff_3star_fighter");
        m_panEff4starFighter = FindChildObject("eff_4star_fighter");
        m_panEff5starFighter = FindChildObject("eff_5star_fighter");

        m_imgStarList = new List<Image>();
        m_imgStarList.Add(FindChildObject("img_star1").GetComponent<Image>());
        m_imgStarList.Add(FindChildObject("img_star2").GetComponent<Image>());
        m_imgStarList.Add(FindChildObject("img_star3").GetComponent<Image>());
        m_imgStarList.Add(FindChildObject("img_star4").GetComponent<Image>());
        m_imgStarList.Add(FindChildObject("img_star5").GetComponent<Image>());
        m_imgStarList.Add(FindChildObject("img_star6").GetComponent<Image>());

        // Confirm only closes this popup; Enter decides whether it is visible, while check and
        // continue stay hidden.
        AddButtonAction(m_btnConfirm, delegate()
        {
            SceneManager.Instance.PopScene();
        }, true);

        m_btnCheck.gameObject.SetActive(false);
        m_btnContinue.gameObject.SetActive(false);

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        JsonData draftResultList = (JsonData)data["draftResultList"];

        // Both branches read entry 0, so the list needs at least one entry.
        int count = draftResultList.Count;
        if (count == 1)
        {
            m_btnConfirm.gameObject.SetActive(true);
            RefreshData(draftResultList[0]);
        }
        else
        {
            m_btnConfirm.gameObject.SetActive(false);
            RefreshData(draftResultList[0]);
            // Entry i appears i seconds after entry 0; with three entries they show at 0, 1 and 2
            // seconds.
            for (int i = 1; i < count; ++i)
            {
                GameUtils.DelayCall(1.0f*i, RefreshData, draftResultList[i]);
            }

            // Fires one second after the last entry, at count seconds, swapping this popup for the
            // multi-result scene, which receives the same data dictionary.
            GameUtils.DelayCall(1.0f*count, delegate(JsonData jsonData)
            {
                SceneManager.Instance.PopScene();
                SceneManager.Instance.PushScene("BlackmarketFighterMultiResultScene", null, data, true, false);
            }, null);
        }
    }

    public override void Exit()
    {
        // Exit only starts the "out" animation trigger.
        m_anim.SetTrigger("out");
    }

    private void RefreshData(JsonData draftResult)
    {
        // "key" is an object id and "value" an amount; a negative amount marks a whole fighter,
        // while zero or more marks a stack of fighter material with that count.
        string objId = (string)draftResult["key"];
        int amount = (int)draftResult["value"];

        Fighter fighter = null;
        string name = null;

        if (amount < 0)
        {
            fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(objId);
            name = fighter.GetName();

            m_txtMaterialAmount.gameObject.SetActive(false);
        }
        else
        {
            // A material has no fighter of its own, so the material's dummy fighter supplies the
            // rating, name and icon.
            FighterMaterial fighterMaterial = GameData.Instance.CurrentPlayerData.mPlayerFighterMaterials.GetMaterialByObjId(objId);
            fighter = fighterMaterial.DummyFighter;
            name = fighter.GetMaterialName();

            m_txtMaterialAmount.gameObject.SetActive(true);
            m_txtMaterialAmount.text = "X" + amount;
        }

        int rating = (int)fighter.StaticData["rating"];

        m_imgBg.sprite = UIUtils.GetUISprite(ImageBgList[rating - 2]);
        m_txtSearchedResult.text = TextData.Instance["searched_result"];
        m_txtFighterName.text = name;
        m_txtFighterName.color = UIUtils.GetRatingColor(rating);
        m_panMaterial.SetActive(amount >= 0);
        m_txtItemInformation.SetActive(false);
        m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);

        // All three effects are turned off before the matching one is enabled, so ratings other
        // than 3, 4 and 5 show no effect.
        m_panEff3starFighter.SetActive(false);
        m_panEff4starFighter.SetActive(false);
        m_panEff5starFighter.SetActive(false);

        m_panEff3starFighter.SetActive(rating == 3);
        m_panEff4starFighter.SetActive(rating == 4);
        m_panEff5starFighter.SetActive(rating == 5);

        for (int i = 0; i < m_imgStarList.Count; ++i)
        {
            m_imgStarList[i].enabled = i < rating;
        }

        // The pickup sound is also chosen by rating.
        AudioManager.Instance.PlaySoundGetFighter(rating);
    }
}
