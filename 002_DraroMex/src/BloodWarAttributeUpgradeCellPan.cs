/*
 * Drives one selectable attribute card on the blood war upgrade screen. Create instantiates the
 * card under the given parent and caches the card's own background image and button, plus its
 * child images and texts. RefreshData labels the card for one attribute and attaches the click
 * action, and SetSelected swaps its color scheme. The upgrade scene calls RefreshData on each card
 * and then SetSelected(false).
 */
using Britero;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LitJson;
using UnityEngine.Events;

public class BloodWarAttributeUpgradeCellPan
{
    private Image m_imgCellBg;
    private Button m_btnCellButton;
    private Image m_imgSeparate1;
    private Image m_imgSeparate2;
    private Text m_strStarCost;
    private Text m_txtMode;
    private Image m_imgBg;
    private Text m_txtStarNumber;
    private Text m_txtAdditionPercent;

    /// <summary>
    /// Semi-transparent background tints; the selected state uses the white one and the unselected
    /// state the black one.
    /// </summary>
    private static readonly Color defaultBlackColor = new Color(0, 0, 0, 0.7058824f);
    private static readonly Color defaultWhiteColor = new Color(1, 1, 1, 0.7058824f);
    private static readonly Color defaultGreenColor = new Color(0.6666667f, 0.9803922f, 0.6470588f);

    public GameObject ObjectInstance { get; private set; }

    // 创建
    public GameObject Create(Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Bloodwar/bloodwar_attribute_upgrade_cell", true);
        m_imgCellBg = ObjectInstance.GetComponent<Image>();
        m_btnCellButton = ObjectInstance.GetComponent<Button>();
        m_imgSeparate1 = Scene.FindChildObject(ObjectInstance, "img_separate1").GetComponent<Image>();
        m_imgSeparate2 = Scene.FindChildObject(ObjectInstance, "img_separate2").GetComponent<Image>();
        m_strStarCost = Scene.FindChildObject(ObjectInstance, "str_star_cost").GetComponent<Text>();
        m_txtMode = Scene.FindChildObject(ObjectInstance, "txt_mode").GetComponent<Text>();
        m_imgBg = Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
        m_txtStarNumber = Scene.FindChildObject(ObjectInstance, "txt_star_number").GetComponent<Text>();
        m_txtAdditionPercent = Scene.FindChildObject(ObjectInstance, "txt_addition_percent").GetComponent<Text>();
        return ObjectInstance;
    }

    // 刷新
    public void RefreshData(int attributeIndex, int index, int starNeeded, bool isHideStarNumber, UnityAction action = null)
    {
        // attributeIndex picks both the text key and the sprite, so 2 reads
        // attribute_upgrade_name_2 and board_bloodwar_2.
        m_txtMode.text = TextData.Instance["attribute_upgrade_name_" + attributeIndex];
        // The percent label shows starNeeded itself, so the displayed bonus equals the star cost.
        m_txtAdditionPercent.text = starNeeded + "%";
        m_imgBg.sprite = UIUtils.GetUISprite("board_bloodwar_" + attributeIndex);

        // The cost caption and the cost number are always shown or hidden together.
        if (!isHideStarNumber)
        {
            m_strStarCost.gameObject.SetActive(true);
            m_txtStarNumber.gameObject.SetActive(true);
            m_txtStarNumber.text = starNeeded.ToString();
        }
        else
        {
            m_strStarCost.gameObject.SetActive(false);
            m_txtStarNumber.gameObject.SetActive(false);
        }

        // This is called on every refresh, so a pooled card gets the current action attached again
        // each time it is reused.
        Scene.AddButtonAction(m_btnCellButton, action, true);
    }

    // 设置选中或非选中
    public void SetSelected(bool isSelected)
    {
        // Selected cards get a light background with black text and separators, and unselected
        // cards get the reverse. Both branches must cover the same parts when a new part is added.
        if (isSelected)
        {
            m_imgCellBg.color = defaultWhiteColor;
            m_imgSeparate1.color = Color.black;
            m_imgSeparate2.color = Color.black;
            m_strStarCost.color = Color.black;
            m_txtMode.color = Color.black;
            m_txtStarNumber.color = Color.black;
            m_txtAdditionPercent.color = Color.black;
        }
        else
        {
            m_imgCellBg.color = defaultBlackColor;
            m_imgSeparate1.color = Color.white;
            m_imgSeparate2.color = Color.white;
            m_strStarCost.color = Color.white;
            m_txtMode.color = Color.white;
            m_txtStarNumber.color = Color.white;
            m_txtAdditionPercent.color = Color.white;
        }
    }
}
