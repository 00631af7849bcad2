/*
 * Shows one owned fragment. Create finds the cell's widgets once, and one of the two refresh
 * methods fills them with a background, icon, count, numbered fragment label and item name.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;

public class LootFragmentCellPan
{
    #region widgets
    Image m_imgBg;
    Text m_txtCount;
    Image m_imgMissileIcon;
    Text m_txtMissileFragmentName;
    Text m_txtMissileName;
    #endregion

    public GameObject ObjectInstance {get; set;}
    public GameObject Create(Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/LootFragment/loot_fragment_cell");
        m_imgBg = Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
        m_txtCount = Scene.FindChildObject(ObjectInstance, "txt_count").GetComponent<Text>();
        m_imgMissileIcon = Scene.FindChildObject(ObjectInstance, "img_missile_icon").GetComponent<Image>();
        m_txtMissileFragmentName = Scene.FindChildObject(ObjectInstance, "txt_missile_fragment_name").GetComponent<Text>();
        m_txtMissileName = Scene.FindChildObject(ObjectInstance, "txt_missile_name").GetComponent<Text>();

        return ObjectInstance;
    }

    public void RefreshMissileData(Missile missile, int index, int count)
    {
        m_imgBg.sprite = UIUtils.GetMissileBgSprite(missile);
        // count is shown as is; index is appended to the localized fragment text for the label.
        m_txtCount.text = count.ToString();
        m_imgMissileIcon.sprite = UIUtils.GetMissileIconSprite(missile);
        m_txtMissileFragmentName.text = TextData.Instance["fragment"] + index;
        m_txtMissileName.text = missile.GetName();
    }

    /// <summary>
    /// Fills the same widgets as RefreshMissileData, using engine sprites from the equipment
    /// helpers; the missile-named icon and name fields serve both kinds.
    /// </summary>
    public void RefreshEngineData(Equipment engine, int index, int count)
    {
        m_imgBg.sprite = UIUtils.GetEquipmentBgSprite(engine);
        m_txtCount.text = count.ToString();
        m_imgMissileIcon.sprite = UIUtils.GetEquipmentIconSprite(engine);
        m_txtMissileFragmentName.text = TextData.Instance["fragment"] + index;
        m_txtMissileName.text = engine.GetName();
    }
}
