/*
 * Builds and fills a fighter detail panel from a prefab. Create finds each widget once, hooks the
 * scroll view so a down-arrow shows while more content lies below, and records the content's
 * starting height. RefreshData writes a fighter's static and live stats into those widgets. It
 * then lays out a growing pool of tactic texts in a column and partnership texts in a two-column
 * grid inside the scroll content, resizes the content to fit, and wires the portrait and the info
 * button to open the fighter info scene. Create must run before RefreshData, and pooled texts
 * persist between refreshes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

public class LineupInformationFighterInformationPan
{
    UnityEngine.UI.Image m_imgTop;
    Text m_txtFighterName;
    Image m_imgFighter;
    UnityEngine.UI.Button m_btnFighter;
    UnityEngine.UI.Button m_btnInformation;
    Image m_imgFlag;
    UnityEngine.UI.ScrollRect m_scrollRect;
    Text m_txtTrait;
    Text m_txtLevel;
    Text m_txtAdvance;
    Text m_txtHp;
    Text m_txtEnergy;
    Text m_txtAttack;
    Text m_txtDefence;
    Slider m_sliderHp;
    Slider m_sliderEnergy;
    Slider m_sliderAttack;
    Slider m_sliderDefence;
    GameObject m_panDownIcon;
    GameObject m_holderTactics;
    GameObject m_holderPartnership;
    GameObject m_panPartnership;
    /// <summary>
    /// Six star images in order; RefreshData enables the first rating of them.
    /// </summary>
    List<UnityEngine.UI.Image> m_imgStarList;
    /// <summary>
    /// Pools of texts created on demand in RefreshData and reused on later calls, hidden when a
    /// later fighter needs fewer.
    /// </summary>
    List<Text> m_txtTacticList;
    List<Text> m_txtPartnerShipList;
    Scene m_scene;

    /// <summary>
    /// Height of the scroll content as built in the prefab, taken before any pooled text is added,
    /// so each refresh sizes the content from this baseline instead of from the previous fighter's
    /// total.
    /// </summary>
    float m_scrollFighterInformationHieght;

    /// <summary>
    /// Gray applied to partnership names the fighter has not activated.
    /// </summary>
    static readonly Color partnerShipDisableColor = new Color(0.635294139f, 0.635294139f, 0.635294139f);

    public GameObject ObjectInstance { get; set; }
    public GameObject Create(Scene scene, GameObject parent)
    {
        m_scene = scene;
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Lineup/lineup_information_fighter_information");
        m_imgTop = Scene.FindChildObject(ObjectInstance, "img_top").GetComponent<UnityEngine.UI.Image>();
        m_txtFighterName = Scene.FindChildObject(ObjectInstance, "txt_fighter_name").GetComponent<Text>();
        m_imgFighter = Scene.FindChildObject(ObjectInstance, "img_fighter").GetComponent<Image>();
        m_btnFighter = Scene.FindChildObject(ObjectInstance, "img_fighter").GetComponent<UnityEngine.UI.Button>();
        m_btnInformation = Scene.FindChildObject(ObjectInstance, "btn_information").GetComponent<UnityEngine.UI.Button>();
        m_imgFlag = Scene.FindChildObject(ObjectInstance, "img_flag").GetComponent<Image>();
        m_scrollRect = Scene.FindChildObject(ObjectInstance, "scroll_rect").GetComponent<UnityEngine.UI.ScrollRect>();
        m_txtTrait = Scene.FindChildObject(ObjectInstance, "txt_trait").GetComponent<Text>();
        m_txtLevel = Scene.FindChildObject(ObjectInstance, "txt_level").GetComponent<Text>();
        m_txtAdvance = Scene.FindChildObject(ObjectInstance, "txt_advance").GetComponent<Text>();
        m_txtHp = Scene.FindChildObject(ObjectInstance, "txt_hp").GetComponent<Text>();
        m_txtEnergy = Scene.FindChildObject(ObjectInstance, "txt_energy").GetComponent<Text>();
        m_txtAttack = Scene.FindChildObject(ObjectInstance, "txt_attack").GetComponent<Text>();
        m_txtDefence = Scene.FindChildObject(ObjectInstance, "txt_defence").GetComponent<Text>();

        m_panDownIcon = Scene.FindChildObject(ObjectInstance, "pan_down_icon");

        m_holderTactics = Scene.FindChildObject(ObjectInstance, "holder_tactics");
        m_holderPartnership = Scene.FindChildObject(ObjectInstance, "holder_partnership");
        m_panPartnership = Scene.FindChildObject(ObjectInstance, "pan_partnership");

        m_sliderHp = Scene.FindChildObject(ObjectInstance, "slider_hp").GetComponent<Slider>();
        m_sliderEnergy = Scene.FindChildObject(ObjectInstance, "slider_energy").GetComponent<Slider>();
        m_sliderAttack = Scene.FindChildObject(ObjectInstance, "slider_attack").GetComponent<Slider>();
        m_sliderDefence = Scene.FindChildObject(ObjectInstance, "slider_defence").GetComponent<Slider>();

        // Listeners are cleared before adding so the handler is not stacked. ScrollRect reports
        // its normalized position, where y is 1 at the top and 0 at the bottom, so the down icon
        // stays visible until the view is scrolled fully down.
        m_scrollRect.onValueChanged.RemoveAllListeners();
        m_scrollRect.onValueChanged.AddListener((Vector2 data) =>
        {
            m_panDownIcon.SetActive(data.y > 0);
        });

        m_imgStarList = new List<Image>();
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star1").GetComponent<UnityEngine.UI.Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star2").GetComponent<UnityEngine.UI.Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star3").GetComponent<UnityEngine.UI.Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star4").GetComponent<UnityEngine.UI.Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star5").GetComponent<UnityEngine.UI.Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star6").GetComponent<UnityEngine.UI.Image>());

        m_txtTacticList = new List<Text>();
        m_txtPartnerShipList = new List<Text>();

        m_scrollFighterInformationHieght = m_scrollRect.content.rect.height;

        return ObjectInstance;
    }



    /// <summary>
    /// isMaterial switches the shown name to the material name; disableInforamtionButton keeps both
    /// buttons wired but makes their click return at once.
    /// </summary>
    public void RefreshData(Fighter fighter, bool isMaterial = false, bool disableInforamtionButton = false)
    {
        int rating = (int)fighter.StaticData["rating"];
        int country = (int)fighter.StaticData["country"];
        int quality = (int)fighter.StaticData["quality"];

        m_imgTop.sprite = UIUtils.GetFighterRatingTopEdgeSprite(rating);
        m_txtFighterName.text = isMaterial ? fighter.GetMaterialName() : fighter.GetName();
        m_txtFighterName.color = UIUtils.GetRatingColor(rating);
        m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
        m_imgFlag.sprite = UIUtils.GetFlagSprite(country);
        m_txtTrait.text = quality.ToString();
        m_txtLevel.text = fighter.Level.ToString();
        m_txtAdvance.text = fighter.AdvanceTime.ToString(); 
        m_txtHp.text = fighter.Hp.ToString();
        m_txtEnergy.text = fighter.Energy.ToString();
        m_txtAttack.text = fighter.Attack.ToString();
        m_txtDefence.text = fighter.Defence.ToString();
        m_sliderHp.value = fighter.GetHpPercent();
        m_sliderEnergy.value = fighter.GetEnergyPercent();
        m_sliderAttack.value = fighter.GetAttackPercent();
        m_sliderDefence.value = fighter.GetDefencePercent();

        // Rating 4 enables stars 0 to 3 and disables 4 and 5; a rating above six shows all six,
        // and zero or less shows none.
        for (int i = 0; i < m_imgStarList.Count; i++)
        {
            m_imgStarList[i].enabled = i < rating;
        }

        List<string> tacticList = FighterInfo.GetFighterBattleTraitDesptions(fighter);
        int tacticCount = tacticList.Count;
        int currentTacticCount = m_txtTacticList.Count;

        // Loops over the larger of the new and pooled counts so pooled texts beyond this fighter's
        // tactic count are hidden, not left showing stale text.
        int dataCount = tacticCount > currentTacticCount ? tacticCount : currentTacticCount;
        RectTransform holderCell = m_holderTactics.transform as RectTransform;
        float offsetY = 0.0f;
        for (int i = 0; i < dataCount; i++)
        {
            if (i < tacticCount)
            {
                Text text;
                if (i >= currentTacticCount)
                {
                    // The pool grows only when this fighter has more tactics than any earlier one;
                    // new texts go under the scroll content.
                    GameObject go = m_scene.InstantiatePrefab(m_scrollRect.content.gameObject, "UI/Lineup/lineup_tactics_txt");
                    text = go.GetComponent<Text>();
                    m_txtTacticList.Add(text);
                }
                else
                {
                    text = m_txtTacticList[i];
                    text.gameObject.SetActive(true);
                }
                RectTransform tf = text.transform as RectTransform;
                // Each text is placed at the holder's position shifted down by offsetY, the
                // running total of the heights above it.
                tf.localPosition = new Vector3(holderCell.localPosition.x, holderCell.localPosition.y + offsetY, holderCell.localPosition.z);

                text.text = tacticList[i];

                // Spacing is the rendered height plus 10, so wrapped lines push later entries
                // down; with heights 30 and 40, offsetY ends at -90.
                offsetY -= text.preferredHeight + 10;
            }
            else
            {
                m_txtTacticList[i].gameObject.SetActive(false);
            }
        }

        // Extra 15 gap before the partnership panel; in the example above, the panel sits 105
        // below the tactics holder.
        offsetY -= 15;
        m_panPartnership.transform.localPosition = new Vector3(holderCell.transform.localPosition.x, holderCell.transform.localPosition.y + offsetY, holderCell.transform.localPosition.z);
        JsonData partnershiplist = fighter.StaticData["_partnerships"];
        // A missing or non-array partnership entry counts as zero partnerships.
        int PartnerCount = partnershiplist.IsArray ? partnershiplist.Count : 0;
        int currentPartnerShipCount = m_txtPartnerShipList.Count;

        dataCount = PartnerCount > currentPartnerShipCount ? PartnerCount : currentPartnerShipCount;
        holderCell = m_holderPartnership.transform as RectTransform;
        for (int i = 0; i < dataCount; i++)
        {
            if(i < PartnerCount)
            {
                JsonData partner = partnershiplist[i];
                Text text;
                if (i >= currentPartnerShipCount)
                {
                    // New partnership texts are parented next to the holder and positioned only
                    // here, in a two-column grid: i % 2 picks the column and i / 2 the row, so
                    // index 3 goes one cell width right and one cell height down. Reused texts
                    // keep that slot because their index is unchanged.
                    GameObject go = m_scene.InstantiatePrefab(holderCell.parent.gameObject, "UI/Lineup/lineup_partnership_txt");
                    RectTransform tf = go.transform as RectTransform;
                    tf.localPosition = new Vector3(holderCell.localPosition.x + (i % 2) * holderCell.rect.width, holderCell.localPosition.y - (i / 2) * holderCell.rect.height, holderCell.localPosition.z);
                    text = go.GetComponent<Text>();
                    m_txtPartnerShipList.Add(text);
                }
                else
                {
                    text = m_txtPartnerShipList[i];
                    text.gameObject.SetActive(true);
                }

                text.text = GameUtils.GetPartnershipCooperName(partner);
                // A null PartnershipList grays every name; otherwise an entry of 0 at the same
                // index grays that name, and any other value shows it white.
                if (fighter.PartnershipList == null || (int)fighter.PartnershipList[i] == 0)
                {
                    text.color = partnerShipDisableColor;
                }
                else
                {
                    text.color = Color.white;
                }
            }
            else
            {
                m_txtPartnerShipList[i].gameObject.SetActive(false);
            }
        }
        

        // Content height is the baseline plus one row per pair of partnerships plus the tactics
        // block. For example, 3 partnerships give (3 - 1) / 2 + 1 = 2 rows, and because integer
        // division truncates toward zero, 0 partnerships still reserve one row. Since -offsetY is
        // positive, it adds the tactic heights and the 15 gap.
        m_scrollRect.content.sizeDelta = new Vector2(
            m_scrollRect.content.sizeDelta.x,
            m_scrollFighterInformationHieght + ((PartnerCount - 1) / 2 + 1) * holderCell.rect.height - offsetY
        );


        // The closure captures this call's fighter and flag, and pushes the FighterInfo scene with
        // that fighter and the refit-or-fuse operation.
        UnityEngine.Events.UnityAction action = () =>
            {
                if (disableInforamtionButton)
                    return;

                Dictionary<string, object> data = new Dictionary<string, object>();
                data["fighter"] = fighter;
                data["op"] = GameOpType.Op_Fighter_Refit_Or_Fuse;
                SceneManager.Instance.PushScene("FighterInfo", null, data, true);
            };
        Scene.AddButtonAction(m_btnFighter, action, true);
        Scene.AddButtonAction(m_btnInformation, action, true);
    }

}
