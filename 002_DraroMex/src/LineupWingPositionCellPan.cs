/*
 * Shows one occupied wing position: the fighter's name, nickname, level, flag, icon and rating
 * stars, plus the position's buff attribute. Create instantiates the prefab and caches every child
 * widget. RefreshData binds a fighter by id and sets the tap action. ChangeSelectState switches
 * between a highlighted and a normal color scheme; it looks the fighter up again from m_fighterId,
 * so RefreshData must run before it.
 */
using System.Collections.Generic;

using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LineupWingPositionCellPan
{
    public GameObject ObjectInstance { get; private set; }

    private Image m_imgBoard;

    private Image m_imgFormationColor;

    private Text m_txtAttribute;

    private Text m_txtFighterName;
    private Text m_txtFighterNickname;

    private Image m_imgTriangleBoard;

    private Text m_strLevelSign;
    private Text m_txtLevel;

    private Image m_imgFlag;

    private Image m_imgFighter;

    /// <summary>
    /// Six star images in order; RefreshData shows the first rating of them.
    /// </summary>
    private List<Image> m_imgStarList;

    private Britero.Scene m_scene;

    private int m_index;

    /// <summary>
    /// Attribute text color in the unselected state.
    /// </summary>
    private readonly static Color defaultBlueTextColor = new Color(0.3294118f, 0.9490196f, 0.9098039f);

    /// <summary>
    /// Set by RefreshData and read by ChangeSelectState to find the fighter again.
    /// </summary>
    public string m_fighterId;

    public GameObject Create(Britero.Scene scene, GameObject parent, int index)
    {
        m_scene = scene;
        m_index = index;
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Lineup/lineup_wing_position_cell", true);
        m_imgBoard = ObjectInstance.GetComponent<Image>();
        m_imgFormationColor = Britero.Scene.FindChildObject(ObjectInstance, "img_formation_color").GetComponent<Image>();
        m_txtAttribute = Britero.Scene.FindChildObject(ObjectInstance, "txt_attribute").GetComponent<Text>();
        m_txtFighterName = Britero.Scene.FindChildObject(ObjectInstance, "txt_fighter_name").GetComponent<Text>();
        m_txtFighterNickname = Britero.Scene.FindChildObject(ObjectInstance, "txt_fighter_nickname").GetComponent<Text>();
        m_imgTriangleBoard = Britero.Scene.FindChildObject(ObjectInstance, "img_triangle_board").GetComponent<Image>();
        m_strLevelSign = Britero.Scene.FindChildObject(ObjectInstance, "str_level_sign").GetComponent<Text>();
        m_txtLevel = Britero.Scene.FindChildObject(ObjectInstance, "txt_level").GetComponent<Text>();
        m_imgFlag = Britero.Scene.FindChildObject(ObjectInstance, "img_flag").GetComponent<Image>();
        m_imgFighter = Britero.Scene.FindChildObject(ObjectInstance, "img_fighter").GetComponent<Image>();
        m_imgStarList = new List<UnityEngine.UI.Image>();
        m_imgStarList.Add(Britero.Scene.FindChildObject(ObjectInstance, "img_star1").GetComponent<Image>());
        m_imgStarList.Add(Britero.Scene.FindChildObject(ObjectInstance, "img_star2").GetComponent<Image>());
        m_imgStarList.Add(Britero.Scene.FindChildObject(ObjectInstance, "img_star3").GetComponent<Image>());
        m_imgStarList.Add(Britero.Scene.FindChildObject(ObjectInstance, "img_star4").GetComponent<Image>());
        m_imgStarList.Add(Britero.Scene.FindChildObject(ObjectInstance, "img_star5").GetComponent<Image>());
        m_imgStarList.Add(Britero.Scene.FindChildObject(ObjectInstance, "img_star6").GetComponent<Image>());
        return ObjectInstance;
    }
    /// <summary>
    /// Fills the cell from the fighter's static data and the wing position's buff type, then
    /// attaches OnClick to the cell's button.
    /// </summary>
    public void RefreshData(string fighterId, UnityAction OnClick)
    {
        m_fighterId = fighterId;
        Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(fighterId);
        int rating = (int)fighter.StaticData["rating"];

        int country = (int)fighter.StaticData["country"];

        JsonData wingPositionStaticData = DataMgr.Instance.WingPositionData[m_index];
        int buffType = (int)wingPositionStaticData["buff_type"];
        // The formation edge and both name colors are chosen from the fighter's rating.
        m_imgFormationColor.sprite = UIUtils.GetRatingFormationEdgeSprite(rating);
        m_txtAttribute.text = TextData.Instance["equipment_main_attr_" + buffType];
        m_txtFighterName.text = fighter.GetName();
        m_txtFighterName.color = UIUtils.GetRatingColor(rating);

        m_txtFighterNickname.text = fighter.GetNickName();
        m_txtFighterNickname.color = UIUtils.GetRatingColor(rating);

        m_txtLevel.text = fighter.Level.ToString();
        m_imgFlag.sprite = UIUtils.GetFlagSprite(country);
        m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);

        // Shows one star per rating point. Example: rating 4 enables stars 1–4 and hides 5 and 6;
        // a rating above six shows all six.
        for (int i = 0; i < m_imgStarList.Count; i++)
        {
            m_imgStarList[i].enabled = i < rating;
        }

        Britero.Scene.AddButtonAction(ObjectInstance.GetComponent<Button>(), OnClick, true);
    }

    public void SetActive(bool isActive)
    {
        ObjectInstance.SetActive(isActive);
    }

    /// <summary>
    /// Selected: white board and triangle with black text and stars. Unselected: black board and
    /// triangle, blue attribute text, rating-colored names, and white level and stars; the name
    /// colors match what RefreshData set.
    /// </summary>
    public void ChangeSelectState(bool isSelect)
    {
        Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(m_fighterId);
        int rating = (int)fighter.StaticData["rating"];
        int country = (int)fighter.StaticData["country"];

        if (isSelect)
        {
            m_imgBoard.color = Color.white;
            m_txtAttribute.color = Color.black;
            m_txtFighterName.color = Color.black;
            m_txtFighterNickname.color = Color.black;
            m_imgTriangleBoard.color = Color.white;
            m_strLevelSign.color = Color.black;
            m_txtLevel.color = Color.black;
            for (int i = 0; i < m_imgStarList.Count; i++)
            {
                m_imgStarList[i].color = Color.black;
            }
        }
        else
        {
            m_imgBoard.color = Color.black;
            m_txtAttribute.color = defaultBlueTextColor;
            m_txtFighterName.color = UIUtils.GetRatingColor(rating);
            m_txtFighterNickname.color = UIUtils.GetRatingColor(rating);
            m_imgTriangleBoard.color = Color.black;
            m_strLevelSign.color = Color.white;
            m_txtLevel.color = Color.white;
            for (int i = 0; i < m_imgStarList.Count; i++)
            {
                m_imgStarList[i].color = Color.white;
            }
        }
    }
}
