/*
 * Popup that totals the rewards of a melt. Enter reads the playerMeltEquipmentResults array passed
 * in by the list scene, sums cash, al, mg and ti over every entry, and shows each total with a
 * leading plus sign. The confirm button pops the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;

public class EquipmentMeltResultScene : Britero.Scene
{
    private Text m_txtValue;
    private Text m_txtAlValue;
    private Text m_txtMgValue;
    private Text m_txtTiValue;

	public EquipmentMeltResultScene()
	{
		CacheGroupName = "equipment";
	}

	/// <summary>
	/// Built on the popup canvas rather than the main canvas used by the other equipment scenes.
	/// </summary>
	public override GameObject Create ()
	{
		CreateFromPrefab (Game.Instance.PopupCanvasObject, "UI/Equipment/equipment_melt_result");

        m_txtValue = FindChildObject("txt_value").GetComponent<Text>();
        m_txtAlValue = FindChildObject("txt_al_value").GetComponent<Text>();
        m_txtMgValue = FindChildObject("txt_mg_value").GetComponent<Text>();
        m_txtTiValue = FindChildObject("txt_ti_value").GetComponent<Text>();

		AddButtonAction ("btn_confirm", delegate {
			Britero.SceneManager.Instance.PopScene(false);
		}, true);

		return RootObject;
	}

	public override void Enter (string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);

        int value = 0;
        int alValue = 0;
        int mgValue = 0;
        int tiValue = 0;
        // The data dictionary must hold this key, and an empty array shows "+0" everywhere.
        // Example: entries with cash 100 and 50 show "+150".
        JsonData messages = (JsonData)data["playerMeltEquipmentResults"];
		for (int i = 0; i < messages.Count; ++i) {
            JsonData jEquipmentInformation = messages[i];
            value += (int)jEquipmentInformation["cash"];
            alValue += (int)jEquipmentInformation["al"];
            mgValue += (int)jEquipmentInformation["mg"];
            tiValue += (int)jEquipmentInformation["ti"];
		}
        m_txtValue.text = "+" + value;
        m_txtAlValue.text = "+" + alValue;
        m_txtMgValue.text = "+" + mgValue;
        m_txtTiValue.text = "+" + tiValue;
	}

	public override void Exit ()
	{
		m_anim.SetTrigger("out");
	}

    public override void DidIn()
    {
        // Plays the enhance effect once the popup has come in.
        UIUtils.AddUIEffect(this, RootObject, "eff_equipment_enhance", 0, 0, 2);
    }

	public void RefreshData()
	{
	}
}
