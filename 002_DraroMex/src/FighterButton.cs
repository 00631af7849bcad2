/*
 * Drives one fighter cell from a prefab, filling its text, icons and markers from a Fighter.
 * Create must run first with the cell's root. It looks up every child widget by name under the
 * "btn_fighter" button and caches it in the fields, which all start null. RefreshData then fills
 * the cell from the fighter's static data and state. The other methods switch single parts on or
 * off for a given screen, such as material counts, the exp label, the square material background
 * or the selection ring. SetInGallery must be called before RefreshData for it to change which
 * icon is shown.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LitJson;
using Britero;

public class FighterButton {
    /// <summary>
    /// The root button. Every other widget is searched for beneath this object, so Create resolves
    /// it first.
    /// </summary>
    private Button m_btnFighter           = null;
    private Image m_imgColorEdge          = null; // 顏色框條
    private GameObject m_imgFighterBox    = null; // 圓底
    private GameObject m_imgMaterialBox   = null; // 正方形底
    private Image m_imgFlag               = null; // 國旗

    private Text m_txtFighterName         = null; // 選手姓名
    private Text m_txtAdvanceTime         = null; // 進化等級
    private Text m_txtFighterNickname     = null; // 選手綽號

    private Image m_imgLineup             = null; // 已上場圏圏
    private Text m_txtHasLineup           = null; // 已上場

    private Text m_txtLevel               = null; // 等級
    private Text m_txtQuality              = null; // 品格

    /// <summary>
    /// The six star objects, img_star01 to img_star06 in that order, which UIUtils.ShowRating
    /// switches on or off by rating.
    /// </summary>
    private GameObject[] m_ratingImgs     = null; // 星星

    private Image m_imgFighter            = null;

    private GameObject m_strExp           = null;
    private Text m_txtExp                 = null; // 可提供經驗值

    private GameObject m_materialIcon     = null;
    private Text m_txtMaterialCount       = null; // 素材數量 文字
    private Text m_txtMaterialNeedCount   = null; // 素材必要數量 文字

    /// <summary>
    /// Read only by RefreshData. When true, a fighter the player's gallery lacks gets a shadow icon
    /// instead of its portrait.
    /// </summary>
    private bool m_isInGallery            = false;

    public void SetInGallery(bool isInGallery) {
        m_isInGallery = isInGallery;
    }

    /// <summary>
    /// All widgets are found by child name, so renaming a child in the prefab needs the matching
    /// string changed here.
    /// </summary>
    public void Create(GameObject rootObj) {
        m_btnFighter = Scene.FindChildObject(rootObj, "btn_fighter").GetComponent<Button>();
        m_imgColorEdge = Scene.FindChildObject(m_btnFighter.gameObject, "img_color_edge").GetComponent<Image>();
        m_imgFighterBox = Scene.FindChildObject(m_btnFighter.gameObject, "img_fighter_box");
        m_imgMaterialBox = Scene.FindChildObject(m_btnFighter.gameObject, "img_material_box");
        m_imgFlag = Scene.FindChildObject(m_btnFighter.gameObject, "img_flag").GetComponent<Image>();
        m_txtFighterName = Scene.FindChildObject(m_btnFighter.gameObject, "txt_fighter_name").GetComponent<Text>();
        m_txtAdvanceTime = Scene.FindChildObject(m_btnFighter.gameObject, "txt_advance_time").GetComponent<Text>();
        m_txtFighterNickname = Scene.FindChildObject(m_btnFighter.gameObject, "txt_fighter_nickname").GetComponent<Text>();
        m_imgLineup = Scene.FindChildObject(m_btnFighter.gameObject, "img_lineup").GetComponent<Image>();
        m_txtHasLineup = Scene.FindChildObject(m_btnFighter.gameObject, "txt_has_lineup").GetComponent<Text>();
        m_txtLevel = Scene.FindChildObject(m_btnFighter.gameObject, "txt_level").GetComponent<Text>();
        m_txtQuality = Scene.FindChildObject(m_btnFighter.gameObject, "txt_quality").GetComponent<Text>();
        m_ratingImgs = new GameObject[6];
        // The fixed "0" in the format only fits indices 1 to 6, giving img_star01 up to
        // img_star06.
        for (int i = 0; i < 6; ++i) {
            m_ratingImgs[i] = Scene.FindChildObject(m_btnFighter.gameObject, string.Format("img_star0{0}", i + 1));
        }
        m_imgFighter = Scene.FindChildObject(m_btnFighter.gameObject, "img_fighter").GetComponent<Image>();
        m_strExp = Scene.FindChildObject(m_btnFighter.gameObject, "str_exp_colon");
        m_txtExp = Scene.FindChildObject(m_btnFighter.gameObject, "txt_exp").GetComponent<Text>();
        m_materialIcon = Scene.FindChildObject(m_btnFighter.gameObject, "img_material_icon"); 
        m_txtMaterialCount = Scene.FindChildObject(m_btnFighter.gameObject, "txt_material_count").GetComponent<Text>();
        m_txtMaterialNeedCount = Scene.FindChildObject(m_btnFighter.gameObject, "txt_material_need_count").GetComponent<Text>();
    }

    /// <summary>
    /// A null fighter returns at once and leaves whatever the cell last showed. The rating is read
    /// once from StaticData and drives the edge sprite, the name and nickname colour and the star
    /// count.
    /// </summary>
    public void RefreshData(Fighter fighter) {
        if (fighter == null) return;

        int rating = (int)fighter.StaticData["rating"];

        m_imgColorEdge.sprite = UIUtils.GetRatingListCellEdgeSprite(rating);
        m_imgColorEdge.SetNativeSize();
        m_imgFlag.sprite = UIUtils.GetFlagSprite((int)fighter.StaticData["country"]);
        m_imgFlag.SetNativeSize();
        if (m_isInGallery) {
            // In gallery mode the real portrait appears only for fighters already recorded in the
            // player's gallery.
            if (GameData.Instance.MyPlayerData.mPlayerGallery.IsFighterInGallery(fighter.FighterKey)) {
                m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
            }
            else {
                // An unknown fighter gets a shared shadow sprite drawn at half alpha.
                m_imgFighter.sprite = Resources.Load<Sprite>("img/fighter/fighter_icon_shadow");
                Color c = m_imgFighter.color;
                c.a = 0.5f;
                m_imgFighter.color = c;
            }
        }
        else {
            m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
        }
        // SetNativeSize runs after either sprite branch, so the image takes the size of whichever
        // sprite was assigned.
        m_imgFighter.SetNativeSize();
        m_txtFighterName.text = fighter.GetName();
        m_txtFighterName.color = UIUtils.GetRatingColor(rating);
        // The advance label is hidden for 0 or less. For example, an AdvanceTime of 2 shows "2".
        if (fighter.AdvanceTime > 0) {
            m_txtAdvanceTime.gameObject.SetActive(true);
            m_txtAdvanceTime.text = "" + fighter.AdvanceTime;
        }
        else {
            m_txtAdvanceTime.gameObject.SetActive(false);
        }
        m_txtFighterNickname.text = fighter.GetNickName();
        m_txtFighterNickname.color = UIUtils.GetRatingColor(rating); 

        m_txtLevel.text = "" + fighter.Level;
        m_txtQuality.text = "" + (int)fighter.StaticData["quality"];
        UIUtils.ShowRating(m_ratingImgs, rating);

        // The ring shows when the fighter is in the lineup or on a wing. When both are true, the
        // lineup text below wins over the wing text.
        m_imgLineup.gameObject.SetActive(fighter.IsLineuped() || fighter.IsWing());

        if (fighter.IsLineuped()) {
            m_txtHasLineup.text = TextData.Instance["has_lineup"];
        }
        else if (fighter.IsWing()) {
            m_txtHasLineup.text = TextData.Instance["has_wing"];
        }

        m_txtExp.text = "" + fighter.Exp;
    }

    /// <summary>
    /// A pair of -1 values hides both numbers but keeps the icon. For example, (3, 5) shows "3" and
    /// "/5". A negative need with any other count, such as (3, -1), shows "3" with an empty need
    /// text.
    /// </summary>
    public void SetMaterialCount(int count, int needCount) {
        m_materialIcon.SetActive(true);
        if (count == -1 && needCount == -1) {
            m_txtMaterialCount.gameObject.SetActive(false);
            m_txtMaterialNeedCount.gameObject.SetActive(false);
        }
        else {
            m_txtMaterialCount.gameObject.SetActive(true);
            m_txtMaterialNeedCount.gameObject.SetActive(true);
            m_txtMaterialCount.text = "" + count;
            if (needCount >= 0) {
                m_txtMaterialNeedCount.text = "/" + needCount;
            }
            else {
                m_txtMaterialNeedCount.text = string.Empty;
            }
        }
    }

    public void SetButtonAction(UnityAction action) {
        Scene.AddButtonAction(m_btnFighter, action, true);
    }

    /// <summary>
    /// Only switches on the "exp:" label. The value in m_txtExp is written by RefreshData.
    /// </summary>
    public void ShowExp() {
        m_strExp.SetActive(true);
    }

    /// <summary>
    /// Swaps the round background for the square one.
    /// </summary>
    public void ShowAsMaterial() {
        m_imgFighterBox.SetActive(false);
        m_imgMaterialBox.SetActive(true);
    }

    public Image GetImageFighter() {
        return m_imgFighter;
    }

    /// <summary>
    /// Reuses the lineup ring as a selection marker. The next RefreshData sets it back from the
    /// fighter's lineup or wing state.
    /// </summary>
    public void ChangeSelectState(bool isSelect) {
        m_imgLineup.gameObject.SetActive(isSelect);
    }
}
