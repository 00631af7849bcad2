/*
 * Popup for picking one of two spar items, identified by type id, for a fusion. Enter looks both
 * up in the player's items, falling back to a dummy item of the same type id so that icon, name
 * and count can still be drawn, then preselects one. Index 0 means the common spar and 1 the super
 * spar; Confirm hands the chosen Item to the FighterFuse scene's SetFuseSpar and pops this popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

public class FuseChooseSpar : Scene
{
	private Button m_btnSparCommon;
	private Image m_imgCommonFuseSpar;
	private Text m_txtCommonFuseSpar;
	private Text m_txtCommonFuseSparCount;
	private Button m_btnSparSuper;
	private Image m_imgSuperFuseSpar;
	private Text m_txtSuperFuseSpar;
	private Text m_txtSuperFuseSparCount;
	private Button m_btnConfirm;
	private Button m_btnBack;

	/// <summary>
	/// Selected button index, 0 common and 1 super; Enter always overwrites it before the buttons
	/// are shown.
	/// </summary>
	private int m_currentSelect = 1;
	private Item m_superFuseSpar;
	private Item m_commonFuseSpar;

	public FuseChooseSpar()
	{
		CacheGroupName = "fighter";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Fighter/fuse_choose_spar");

		m_btnSparCommon = FindChildObject("btn_spar_common").GetComponent<Button>();
		m_imgCommonFuseSpar = FindChildObject("img_common_fuse_spar").GetComponent<Image>();
		m_txtCommonFuseSpar = FindChildObject("txt_common_fuse_spar").GetComponent<Text>();
		m_txtCommonFuseSparCount = FindChildObject("txt_common_fuse_spar_count").GetComponent<Text>();
		m_btnSparSuper = FindChildObject("btn_spar_super").GetComponent<Button>();
		m_imgSuperFuseSpar = FindChildObject("img_super_fuse_spar").GetComponent<Image>();
		m_txtSuperFuseSpar = FindChildObject("txt_super_fuse_spar").GetComponent<Text>();
		m_txtSuperFuseSparCount = FindChildObject("txt_super_fuse_spar_count").GetComponent<Text>();
		m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
		m_btnBack = FindChildObject("btn_back").GetComponent<Button>();

		Scene.AddButtonAction(m_btnSparCommon, () => { SelectButton(0); }, true);
		Scene.AddButtonAction(m_btnSparSuper, () => { SelectButton(1); }, true);
		// Looks the FighterFuse scene up by name and pushes the chosen item into it before
		// popping, so the choice reaches that scene without return data.
		Scene.AddButtonAction(m_btnConfirm, () => {
			FighterFuse scene = SceneManager.Instance.GetScene("FighterFuse") as FighterFuse;
			scene.SetFuseSpar(m_currentSelect == 0 ? m_commonFuseSpar : m_superFuseSpar);
			SceneManager.Instance.PopScene(false);
		}, true);
		Scene.AddButtonAction(m_btnBack, () => { SceneManager.Instance.PopScene(false); }, true);

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		PlayerItems playerItems = GameData.Instance.CurrentPlayerData.mPlayerItems;
		m_superFuseSpar = playerItems.GetItemByTypeId("210013"); // Data string
		m_commonFuseSpar = playerItems.GetItemByTypeId("210014"); // Data string

		if (m_superFuseSpar == null) {
			m_superFuseSpar = Item.MakeDummyItem("210013"); // Data string
		}
		if (m_commonFuseSpar == null) {
			m_commonFuseSpar = Item.MakeDummyItem("210014"); // Data string
		}

		m_imgCommonFuseSpar.sprite = UIUtils.GetItemIconSprite(m_commonFuseSpar);
		m_imgCommonFuseSpar.SetNativeSize();
		m_txtCommonFuseSpar.text = GameUtils.GetNameByTypeId(m_commonFuseSpar.ItemKey);
		m_txtCommonFuseSparCount.text = string.Empty + m_commonFuseSpar.Count;

		m_imgSuperFuseSpar.sprite = UIUtils.GetItemIconSprite(m_superFuseSpar);
		m_imgSuperFuseSpar.SetNativeSize();
		m_txtSuperFuseSpar.text = GameUtils.GetNameByTypeId(m_superFuseSpar.ItemKey);
		m_txtSuperFuseSparCount.text = string.Empty + m_superFuseSpar.Count;

		// An incoming type id restores an earlier choice: "210014" selects index 0 and any other
		// value index 1. Without it the super spar is preselected when its count is above zero,
		// e.g. 3 owned gives 1.
		if (data.ContainsKey("fuse_spar_type")) {	// Static data string
			string itemType = (string)data["fuse_spar_type"];
			m_currentSelect = itemType == "210014" ? 0 : 1;
		} else {
			m_currentSelect = m_superFuseSpar.Count > 0 ? 1 : 0;
		}

		SelectButton(m_currentSelect);
	}

	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}

	/// <summary>
	/// The selected button gets a grey tint and the other black, both at alpha 0.7; only the color
	/// changes and nothing is disabled.
	/// </summary>
	private void SelectButton(int index)
	{
		m_currentSelect = index;
		if (m_currentSelect == 0) {
			m_btnSparCommon.image.color = new Color( 0.6f, 0.6f, 0.6f, 0.7f );
			m_btnSparSuper.image.color = new Color( 0.0f, 0.0f, 0.0f, 0.7f );
		} else {
			m_btnSparSuper.image.color = new Color( 0.6f, 0.6f, 0.6f, 0.7f );
			m_btnSparCommon.image.color = new Color( 0.0f, 0.0f, 0.0f, 0.7f );
		}
	}
}
