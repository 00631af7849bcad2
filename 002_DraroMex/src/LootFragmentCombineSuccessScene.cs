/*
 * Popup shown after a fragment combine. Enter reads the filter type and the chosen missile and
 * engine from the data, then fills the name, image and rating stars from whichever one the filter
 * selects; the confirm button pops the scene. Create must run first so the widgets and star list
 * exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Britero;

public class LootFragmentCombineSuccessScene : Scene
{
    #region widgets
    Text m_txtFragmentName;
    Text m_txtFragmentInformation;
    Image m_imgFragment;
    Button m_btnConfirm;
    List<Image> m_imgStarList;
    #endregion

    public LootFragmentCombineSuccessScene()
    {
        this.CacheGroupName = "lootFragment";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/LootFragment/loot_fragment_combine_success");

        m_txtFragmentName = FindChildObject("txt_fragment_name").GetComponent<Text>();
        m_txtFragmentInformation = FindChildObject("txt_fragment_information").GetComponent<Text>();
        m_imgFragment = FindChildObject("img_fragment").GetComponent<Image>();
        m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();

        m_imgStarList = new List<Image>();
        m_imgStarList.Add(FindChildObject("img_star1").GetComponent<Image>());
        m_imgStarList.Add(FindChildObject("img_star2").GetComponent<Image>());
        m_imgStarList.Add(FindChildObject("img_star3").GetComponent<Image>());
        m_imgStarList.Add(FindChildObject("img_star4").GetComponent<Image>());
        m_imgStarList.Add(FindChildObject("img_star5").GetComponent<Image>());
        m_imgStarList.Add(FindChildObject("img_star6").GetComponent<Image>());

        Scene.AddButtonAction(m_btnConfirm, () =>
            {
                SceneManager.Instance.PopScene();
            }, true);

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // All three keys must be present, since the dictionary indexer throws on a missing key.
        // The item for the other filter is read but not used, and a null value casts without
        // error.
        LootFragmentBaseScene.FilterType currentFilterType = (LootFragmentBaseScene.FilterType)data["currentFilterType"];
        Missile missile = (Missile)data["selectedMissile"];
        Equipment engine = (Equipment)data["selectedEngine"];

        // Stays 0 if the filter matches neither branch, giving no stars and the rating-0 color.
        int rating = 0;

        if(currentFilterType == LootFragmentBaseScene.FilterType.Missile)
        {
            m_txtFragmentName.text = missile.GetName();
            m_txtFragmentInformation.text = missile.GetDescription();
            // The description text is filled, but its object is hidden in both branches.
            m_txtFragmentInformation.gameObject.SetActive(false);
            m_imgFragment.sprite = UIUtils.GetMissileSprite(missile);
            // SetNativeSize resizes the image to the new sprite's own pixel size.
            m_imgFragment.SetNativeSize();
            rating = (int)missile.StaticData["rating"];
        }
        else if (currentFilterType == LootFragmentBaseScene.FilterType.Engine)
        {
            m_txtFragmentName.text = engine.GetName();
            m_txtFragmentInformation.text = engine.GetDescription();
            m_txtFragmentInformation.gameObject.SetActive(false);
            m_imgFragment.sprite = UIUtils.GetEquipmentIconSprite(engine);
            m_imgFragment.SetNativeSize();
            rating = (int)engine.StaticData["rating"];
        }

        m_txtFragmentName.color = UIUtils.GetRatingColor(rating);

        // A rating of 5 shows stars 0 to 4 and hides the sixth.
        for (int i = 0; i < m_imgStarList.Count; i++)
        {
            m_imgStarList[i].enabled = i < rating;
        }
    }

    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }
}
