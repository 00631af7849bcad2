/*
 * Shows one equipment item as a cell in a list. Create instantiates the cell prefab under a parent
 * and caches its child widgets. RefreshData fills those widgets from an Equipment, and
 * ChangeSelectState recolors them for the selected or unselected look. RefreshData,
 * ChangeSelectState and SetActive all read the references that Create stores, so Create must run
 * first on each instance. ChangeSelectState and RefreshData both set the name color, and the last
 * call wins.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;

public class EquipmentCellPan
{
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

    /// <summary>
    /// The combat-mode text takes this color when a cell is deselected. Only ChangeSelectState
    /// applies it, so a cell that was never selected keeps the prefab's own color.
    /// </summary>
    private static readonly Color defaultCombatModeTextColor = new Color(0.29803923f, 0.99215686f, 0.9490196f);

    /// <summary>
    /// Root of the instantiated cell. It stays null until Create runs.
    /// </summary>
    public GameObject ObjectInstance
    {
        get;
        private set;
    }

    /// <summary>
    /// Finds each widget by its child name under the new instance and returns the same object that
    /// it stores in ObjectInstance.
    /// </summary>
    public GameObject Create(Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Missile/missile_cell");

        m_imgEffect = Scene.FindChildObject(ObjectInstance, "img_effect");
        m_btnMissile = Scene.FindChildObject(ObjectInstance, "btn_missile").GetComponent<Button>();
        m_imgBg = Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
        m_imgMissileIcon = Scene.FindChildObject(ObjectInstance, "img_missile_icon").GetComponent<Image>();
        m_imgBlackBig = Scene.FindChildObject(ObjectInstance, "img_black_big").GetComponent<Image>();
        m_imgBlackSmall = Scene.FindChildObject(ObjectInstance, "img_black_small").GetComponent<Image>();
        m_panEquipped = Scene.FindChildObject(ObjectInstance, "pan_equipped");
        m_txtMissileName = Scene.FindChildObject(ObjectInstance, "txt_missile_name").GetComponent<Text>();
        m_txtValue = Scene.FindChildObject(ObjectInstance, "txt_value").GetComponent<Text>();
		m_txtCombatMode = Scene.FindChildObject (ObjectInstance, "txt_combat_mode").GetComponent<Text> ();

        return ObjectInstance;
    }

    public void RefreshData(Equipment equipment, UnityEngine.Events.UnityAction action=null)
    {
        // The click handler is added only when one is given, so refreshing with a null action
        // leaves the button's existing handlers alone.
        if(action != null)
        {
            Scene.AddButtonAction(m_btnMissile, action);
        }

        int rating = (int)equipment.StaticData["rating"];
        int type = (int)equipment.StaticData["type"];
        m_txtMissileName.color = UIUtils.GetRatingColor(rating);
        m_txtMissileName.text = equipment.GetName();
        // The equipped marker shows whenever LineupSlotId differs from the empty string, that is,
        // whenever the item sits in a lineup slot.
        m_panEquipped.SetActive((equipment.LineupSlotId != string.Empty));
		// The text key is built from the numeric type. For example, type 2 reads
		// "equipment_main_attr_2".
		m_txtCombatMode.text = TextData.Instance ["equipment_main_attr_" + type];
        m_txtValue.text = equipment.BufValue.ToString();
        m_imgBg.sprite = UIUtils.GetEquipmentBgSprite(equipment);
        // The image is resized to the new sprite's own pixel size, because the sprite changes per
        // equipment.
        m_imgBg.SetNativeSize();
        m_imgMissileIcon.sprite = UIUtils.GetEquipmentIconSprite(equipment);
        m_imgMissileIcon.SetNativeSize();
    }

    /// <summary>
    /// Selecting shows the effect object, turns both dark overlays white and makes all three texts
    /// black. Deselecting restores the rating color on the name, defaultCombatModeTextColor on the
    /// combat mode and white on the value. The equipment argument is used only for its rating.
    /// </summary>
    public void ChangeSelectState(bool isSelect, Equipment equipment)
    {
        m_imgEffect.SetActive(isSelect);
        m_imgBlackBig.color = (isSelect ? Color.white : Color.black);
        m_imgBlackSmall.color = (isSelect ? Color.white : Color.black);
        int rating = (int)equipment.StaticData["rating"];
        m_txtMissileName.color = (isSelect ? Color.black : UIUtils.GetRatingColor(rating));
        m_txtCombatMode.color = (isSelect ? Color.black : defaultCombatModeTextColor);
        m_txtValue.color = (isSelect ? Color.black : Color.white);
    }

    public void SetActive(bool isActive)
    {
        ObjectInstance.SetActive(isActive);
    }
}
