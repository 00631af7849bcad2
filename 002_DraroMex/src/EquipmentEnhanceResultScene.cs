/*
 * Popup that shows the result of one enhancement. Create builds it on the popup canvas and binds
 * the confirm button to pop this scene. Enter takes the equipment, its level before the
 * enhancement and a critical flag from the data dictionary. RefreshData then shows the old and new
 * attribute values and levels side by side.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;
using System.Collections.Generic;

public class EquipmentEnhanceResultScene : Scene
{
    private GameObject m_imgCriticalBg;
    private Text m_txtAttrName;
    private Text m_txtAttrValue;
    private Text m_txtAttrValueNew;
    private Text m_txtLevel;
    private Text m_txtLevelNew;
    private Button m_btnConfirm;

    public EquipmentEnhanceResultScene()
    {
        CacheGroupName = "equipment";
    }

    public override GameObject Create()
    {
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Equipment/equipment_enhance_result");

		m_imgCriticalBg = FindChildObject("img_critical_bg");
		m_txtAttrName = FindChildObject("txt_attr_name").GetComponent<Text>();
		m_txtAttrValue = FindChildObject("txt_attr_value").GetComponent<Text>();
		m_txtAttrValueNew = FindChildObject("txt_attr_value_new").GetComponent<Text>();
		m_txtLevel = FindChildObject("txt_level").GetComponent<Text>();
		m_txtLevelNew = FindChildObject("txt_level_new").GetComponent<Text>();

		AddButtonAction("btn_confirm", ()=> { SceneManager.Instance.PopScene(); });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        Equipment equipment = (Equipment)data["equipment"];
        int levelOld = (int)data["levelOld"];
        // This flag only permits the critical display. RefreshData also requires a gain of more
        // than one level.
        bool bShowCritical = (bool)data["enableCritical"];
        RefreshData(equipment, levelOld, bShowCritical);
    }

    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }

    public void RefreshData(Equipment equipment, int levelOld, bool showCritical)
    {
        int type = (int)equipment.StaticData["type"];
        // The critical look needs a jump of two or more levels. For example, 5 to 7 shows it,
        // while 5 to 6 does not.
        showCritical &= equipment.Level - levelOld > 1;
        m_imgCriticalBg.SetActive(showCritical);
        if (showCritical)
        {
            UIUtils.AddUIEffect(this, RootObject, "eff_equipment_enhance_crit", 0, 0, 2);
        }

        m_txtAttrName.text = TextData.Instance["equipment_main_attr_full_"+type];
        // The old value is recomputed from levelOld, because the equipment already holds its new
        // level.
        m_txtAttrValue.text = "+" + Equipment.GetEquipmentBufDataInLevel(equipment, levelOld);
        m_txtAttrValueNew.text = "+" + equipment.BufValue;
        m_txtLevel.text = levelOld.ToString();
        m_txtLevelNew.text = equipment.Level.ToString();
    }
}
