/*
 * List cell for one missile, showing its name in rating color, power, attack mode, background and
 * icon, with a selected look and a half-transparent state. Create caches the child components, and
 * RefreshData fills them from a Missile and its static data. ChangeSelectState switches the cell
 * to black text on white overlays when selected and back to the normal colors otherwise. Both
 * methods set the name color, so whichever runs last decides it.
 */
using Britero;
using Britero.Core;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MissileCellPan
{
    /// <summary>
    /// Attack-mode text color when the cell is not selected; ChangeSelectState restores it on
    /// deselect.
    /// </summary>
    private static readonly Color defaultCombatModeTextColor = new Color(0.29803923f, 0.99215686f, 0.9490196f );//#4CFDF2FF

    private CanvasGroup m_canvasGroup;

	private GameObject m_imgEffect;
	private Button m_btnMissile;

    private Image m_imgBg;
    private Image m_imgMissileIcon;
    private Image m_imgBlackBig;
    private Image m_imgBlackSmall;
	private GameObject m_panEquipped;
	private Text m_txtMissileName;
    private Text m_txtValue;
    private Text m_txtCombatMode;

    public GameObject ObjectInstance { get; private set; }

    public GameObject Create(Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Missile/missile_cell");
        m_canvasGroup = ObjectInstance.GetComponent<CanvasGroup>();
        m_imgEffect = Scene.FindChildObject(ObjectInstance, "img_effect");
        m_btnMissile = Scene.FindChildObject(ObjectInstance, "btn_missile").GetComponent<Button>();

        m_imgBg = Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
        m_imgMissileIcon = Scene.FindChildObject(ObjectInstance, "img_missile_icon").GetComponent<Image>();
        m_imgBlackBig = Scene.FindChildObject(ObjectInstance, "img_black_big").GetComponent<Image>();
        m_imgBlackSmall = Scene.FindChildObject(ObjectInstance, "img_black_small").GetComponent<Image>();
        m_panEquipped = Scene.FindChildObject(ObjectInstance, "pan_equipped");
        m_txtMissileName = Scene.FindChildObject(ObjectInstance, "txt_missile_name").GetComponent<Text>();
        m_txtValue = Scene.FindChildObject(ObjectInstance, "txt_value").GetComponent<Text>();
        m_txtCombatMode = Scene.FindChildObject(ObjectInstance, "txt_combat_mode").GetComponent<Text>();

        return ObjectInstance;
    }

    public void RefreshData(Missile missile, UnityAction action = null)
    {
        // With no action, this method leaves the button's listeners alone.
        if (action != null)
        {
            Scene.AddButtonAction(m_btnMissile, action);
        }

        int rating = (int)missile.StaticData["rating"];
        int type = (int)missile.StaticData["type"];

        m_txtMissileName.color = UIUtils.GetRatingColor(rating);
        m_txtMissileName.text = missile.GetName();

        // An empty LineupSlotId means the missile is not in a lineup; any other value shows the
        // equipped marker.
        m_panEquipped.SetActive(missile.LineupSlotId != string.Empty);

        // Types below 2 show as single attack, and type 2 and up as multi attack.
        string combatModeStr = type < 2? TextData.Instance["single_attack"]: TextData.Instance["multi_attack"];
        m_txtCombatMode.text = combatModeStr;
        m_txtValue.text = missile.Power.ToString();

        m_imgBg.sprite = UIUtils.GetMissileBgSprite(missile);
        // SetNativeSize resizes each image to its new sprite, since the background and icon
        // sprites depend on the missile.
        m_imgBg.SetNativeSize();
        m_imgMissileIcon.sprite = UIUtils.GetMissileIconSprite(missile);
        m_imgMissileIcon.SetNativeSize();
    }

    /// <summary>
    /// When selected, the effect shows, both overlays turn white and all three texts turn black.
    /// Deselecting restores black overlays, the rating color for the name, the default color for
    /// the mode and white for the value. The missile is read only for its rating.
    /// </summary>
    public void ChangeSelectState(bool isSelect, Missile missile)
    {
        m_imgEffect.SetActive(isSelect);

        m_imgBlackBig.color = isSelect ? Color.white : Color.black; 
        m_imgBlackSmall.color = isSelect ? Color.white : Color.black; 

        int rating = (int)missile.StaticData["rating"];
        m_txtMissileName.color = isSelect ? Color.black : UIUtils.GetRatingColor(rating);
        m_txtCombatMode.color = isSelect? Color.black : defaultCombatModeTextColor;
        m_txtValue.color = isSelect ? Color.black : Color.white;
    }

    public void SetActive(bool isActive)
    {
        ObjectInstance.SetActive(isActive);
    }

    public void SetAlpha(bool isAlpha)
    {
        // The CanvasGroup alpha dims every child at once: 0.5 when true, fully opaque when false.
        m_canvasGroup.alpha = isAlpha? 0.5f:1.0f;
    }
}
