/*
 * Tutorial screen where the player picks a starting fighter from four cells and confirms the
 * choice. Enter reads a comma-separated list of fighter type keys from the game server config and
 * builds one cell panel per holder, pairing holder i with key i. Clicking a cell deselects the
 * previous one, highlights the new one and records its key. The confirm button then pops this
 * scene and pushes the force-creation scene, passing the key under "selected_fighter_key".
 */
using Britero;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Wraps one fighter cell prefab. Create must run before RefreshData and SetSelected, because those
/// use the components it looks up.
/// </summary>
public class TutorialChooseFirstFighterCellPan
{
    private static readonly Color defaultWhiteColor = new Color(1f, 1f, 1f, 0.7058824f);
    private static readonly Color defaultWhiteAlphaColor = new Color(1f, 1f, 1f, 0.5019608f);
    private static readonly Color defaultBlackColor = new Color(0f, 0f, 0f, 0.7058824f);

    private Button m_btnCell;
    private Image m_imgCellBg;
    private Image m_imgBg;
    private Image m_imgFighter;
    private Animation m_animationFighter;
    private Image m_imgFlag;
    private Text m_txtFighterName;
    private Text m_txtFighterNickname;
    private Text m_txtFighterInformation;
    /// <summary>
    /// Rating cached by RefreshData so that SetSelected(false) can restore the rating-coloured name
    /// and nickname.
    /// </summary>
    private int rating;

    public GameObject ObjectInstance { get; set; }

    public GameObject Create(Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Tutorial/tutorial_choose_first_fighter_cell");

        m_btnCell = ObjectInstance.GetComponent<Button>();
        m_imgCellBg = ObjectInstance.GetComponent<Image>();
        m_imgBg = Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
        m_imgFighter = Scene.FindChildObject(ObjectInstance, "img_fighter").GetComponent<Image>();
        m_animationFighter = Scene.FindChildObject(ObjectInstance, "img_fighter").GetComponent<Animation>();
        m_imgFlag = Scene.FindChildObject(ObjectInstance, "img_flag").GetComponent<Image>();
        m_txtFighterName = Scene.FindChildObject(ObjectInstance, "txt_fighter_name").GetComponent<Text>();
        m_txtFighterNickname = Scene.FindChildObject(ObjectInstance, "txt_fighter_nickname").GetComponent<Text>();
        m_txtFighterInformation = Scene.FindChildObject(ObjectInstance, "txt_fighter_information").GetComponent<Text>();

        return ObjectInstance;
    }

    /// <summary>
    /// Fills the cell from a dummy fighter built from typeKey: icon, country flag, and name and
    /// nickname coloured by rating. The description text comes from the key
    /// "select_first_fighter_desc_" plus typeKey. The portrait animation is stopped until the cell
    /// is selected.
    /// </summary>
    public void RefreshData(int index, string typeKey, UnityEngine.Events.UnityAction action = null)
    {
        Fighter fighter = Fighter.MakeDummyFighter(typeKey);

        m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
        m_animationFighter.Stop();
        m_imgFlag.sprite = UIUtils.GetFlagSprite((int)fighter.StaticData["country"]);
        m_txtFighterName.text = fighter.GetName();
        m_txtFighterName.color = UIUtils.GetRatingColor((int)fighter.StaticData["rating"]);
        m_txtFighterNickname.text = fighter.GetNickName();
        m_txtFighterNickname.color = UIUtils.GetRatingColor((int)fighter.StaticData["rating"]);
        m_txtFighterInformation.text = TextData.Instance["select_first_fighter_desc_" + typeKey];

        rating = (int)fighter.StaticData["rating"];

        Scene.AddButtonAction(m_btnCell, action);
    }

    /// <summary>
    /// A selected cell gets light translucent backgrounds, black text and a playing portrait
    /// animation. Deselecting restores a dark cell background, rating-coloured name and nickname,
    /// white description and a stopped animation.
    /// </summary>
    public void SetSelected(bool isSelected)
    {
        if (isSelected)
        {
            m_imgCellBg.color = defaultWhiteColor;
            m_imgBg.color = defaultWhiteAlphaColor;
            m_txtFighterName.color = Color.black;
            m_txtFighterNickname.color = Color.black;
            m_txtFighterInformation.color = Color.black;
            m_animationFighter.Play();
        }
        else
        {
            m_imgCellBg.color = defaultBlackColor;
            m_imgBg.color = Color.white;
            m_txtFighterName.color = UIUtils.GetRatingColor(rating);
            m_txtFighterNickname.color = UIUtils.GetRatingColor(rating);
            m_txtFighterInformation.color = Color.white;
            m_animationFighter.Stop();
        }
    }
}

/// <summary>
/// Owns the four cells and the single current selection shared by their click handlers.
/// </summary>
public class TutorialChooseFirstFighterScene : Britero.Scene
{
    private UnityEngine.UI.Button m_btnConfirm;
    private List<GameObject> m_holderFighterCellList;

    /// <summary>
    /// The highlighted cell and its type key. Both are null until the first click and are reset in
    /// Create.
    /// </summary>
    private TutorialChooseFirstFighterCellPan m_selectFighterCell;
    private string m_selectedFighter;

    public TutorialChooseFirstFighterScene()
    {
        CacheGroupName = "toturial";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Tutorial/tutorial_choose_first_fighter");
        m_btnConfirm = this.FindChildObject("btn_confirm").GetComponent<Button>();

        m_holderFighterCellList = new List<GameObject>();
        m_holderFighterCellList.Add(this.FindChildObject("holder_fighter_cell1"));
        m_holderFighterCellList.Add(this.FindChildObject("holder_fighter_cell2"));
        m_holderFighterCellList.Add(this.FindChildObject("holder_fighter_cell3"));
        m_holderFighterCellList.Add(this.FindChildObject("holder_fighter_cell4"));

        m_selectFighterCell = null;
        m_selectedFighter = null;

        return RootObject;
    }

    override public void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // Holder i shows the i-th key, so the order of keys in the config sets the cell order.
        // With fewer than four keys, the indexing below throws IndexOutOfRangeException.
        string initFightersStr = (string)DataMgr.Instance.GameServerConfig["init_select_fighters"];
        string[] initFighterTypeArray = initFightersStr.Split(new char[] { ',' });
        for (int i = 0; i < m_holderFighterCellList.Count; ++i)
        {
            GameObject item = m_holderFighterCellList[i];
            TutorialChooseFirstFighterCellPan cellPan = new TutorialChooseFirstFighterCellPan();
            cellPan.Create(this, item);

            // A copy of i captured by the click handler, so each cell records its own key rather
            // than the loop's final value.
            int index = i;
            cellPan.RefreshData(i, initFighterTypeArray[i], delegate()
            {
                // A click on the cell that is already selected is ignored.
                if (m_selectFighterCell == cellPan)
                {
                    return;
                }
                if (m_selectFighterCell != null)
                {
                    m_selectFighterCell.SetSelected(false);
                }
                m_selectFighterCell = cellPan;
                m_selectFighterCell.SetSelected(true);
                m_selectedFighter = initFighterTypeArray[index];
            });
        }

        // Confirm needs a selection. Without one, a prompt is shown and the scene stays open.
        AddButtonAction(m_btnConfirm, delegate()
            {
                if (m_selectedFighter == null)
                {
                    UIUtils.ShowPrompt(this, "please_select_first_fighter");
                    return;
                }

                // The picker is popped before the force-creation scene is pushed, so that scene
                // takes its place and reads the key from userData.
                SceneManager.Instance.PopScene(false);

                Dictionary<string, object> userData = new Dictionary<string, object>();
                userData["selected_fighter_key"] = m_selectedFighter;
                SceneManager.Instance.PushScene("TutorialCreateForceScene", null, userData);
            });
    }

    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }
}
