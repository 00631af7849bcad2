/*
 * Wraps one row of the blood war ranking list. Create instantiates the row prefab and caches its
 * widgets, so it must run before RefreshData or SetSelected. RefreshData fills the row from one
 * ranking JSON entry and binds the click action. SetSelected swaps between two colour palettes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LitJson;
using Britero;

public class BloodWarRankingCellPan
{
    /// <summary>
    /// All three colours share the same alpha, so the selected and unselected backgrounds are
    /// equally translucent.
    /// </summary>
    private readonly static Color defaultBlueColor = new Color(0.29803923f, 0.99215686f, 0.9490196f, 0.7058824f);
    private readonly static Color defaultBlackColor = new Color(0, 0, 0, 0.7058824f);
    private readonly static Color defaultWhiteColor = new Color(1, 1, 1, 0.7058824f);

    /// <summary>
    /// Set by Create; null until then.
    /// </summary>
    public GameObject ObjectInstance { get; private set; }
    private Button m_btnCell;
    private Image m_imgBg;
    private Image m_imgNumber;
    private Text m_txtNumber;
    private Text m_txtPlayername;
    private Text m_strLevelSign;
    private Text m_txtLevel;
    private Text m_txtPassLevel;
    private Text m_txtStarNumber;
    private Text m_txtTimesInRanking;

    public GameObject Create(Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Bloodwar/bloodwar_ranking_cell");

        // components
        m_btnCell = ObjectInstance.GetComponent<Button>();
        m_imgBg = Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
        m_imgNumber = Scene.FindChildObject(ObjectInstance, "img_number").GetComponent<Image>();
        m_txtNumber = Scene.FindChildObject(ObjectInstance, "txt_number").GetComponent<Text>();
        m_txtPlayername = Scene.FindChildObject(ObjectInstance, "txt_playername").GetComponent<Text>();
        m_strLevelSign = Scene.FindChildObject(ObjectInstance, "str_level_sign").GetComponent<Text>();
        m_txtLevel = Scene.FindChildObject(ObjectInstance, "txt_level").GetComponent<Text>();
        m_txtPassLevel = Scene.FindChildObject(ObjectInstance, "txt_pass_level").GetComponent<Text>();
        m_txtStarNumber = Scene.FindChildObject(ObjectInstance, "txt_star_number").GetComponent<Text>();
        m_txtTimesInRanking = Scene.FindChildObject(ObjectInstance, "txt_times_in_ranking").GetComponent<Text>();

        return ObjectInstance;
    }

    /// <summary>
    /// index is zero-based, so the displayed rank is index + 1 and the top entry shows "1". The
    /// entry must hold nickName, playerLevel, level, score and timesInRanking, and each is read
    /// with a direct cast.
    /// </summary>
    public void RefreshData(int index, JsonData rankingData, UnityAction action)
    {
        // data
        string nickName = (string)rankingData["nickName"];
        int playerLevel = (int)rankingData["playerLevel"];
        int level = (int)rankingData["level"];
        int score = (int)rankingData["score"];
        int timesInRanking = (int)rankingData["timesInRanking"];

        m_txtNumber.text = (index + 1).ToString();
        m_txtPlayername.text = nickName.ToString();
        m_txtLevel.text = playerLevel.ToString();
        m_txtPassLevel.text = level.ToString();
        m_txtStarNumber.text = score.ToString();
        m_txtTimesInRanking.text = timesInRanking.ToString();

        // action
        Scene.AddButtonAction(m_btnCell, action, true);
    }

    /// <summary>
    /// Selected rows get light backgrounds with black text. Unselected rows get dark backgrounds
    /// with white text and a blue rank number. str_level_sign is recoloured too, so the whole row
    /// switches at once.
    /// </summary>
    public void SetSelected(bool isSelected)
    {
        if (isSelected)
        {
            m_imgBg.color = defaultWhiteColor;
            m_imgNumber.color = defaultWhiteColor;
            m_txtNumber.color = Color.black;
            m_txtPlayername.color = Color.black;
            m_strLevelSign.color = Color.black;
            m_txtLevel.color = Color.black;
            m_txtPassLevel.color = Color.black;
            m_txtStarNumber.color = Color.black;
            m_txtTimesInRanking.color = Color.black;
        }
        else
        {
            m_imgBg.color = defaultBlackColor;
            m_imgNumber.color = defaultBlackColor;
            m_txtNumber.color = defaultBlueColor;
            m_txtPlayername.color = Color.white;
            m_strLevelSign.color = Color.white;
            m_txtLevel.color = Color.white;
            m_txtPassLevel.color = Color.white;
            m_txtStarNumber.color = Color.white;
            m_txtTimesInRanking.color = Color.white;
        }
    }
}
