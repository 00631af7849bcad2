/*
 * Lets the player pick one of four upgrade cells, each offering a percent sized from
 * ScoreMaxLastDay, and sends the pick to the server. Create builds the view and caches its
 * widgets. Enter takes the state from its data, lays out four BloodWarAttributeUpgradeCellPan
 * cells in a row and wires their selection. The addition button sends the selected index, applies
 * the reply to the player data, and replaces this scene with the blood war scene chosen for the
 * new state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

public class BloodWarFirstAttributeUpgradeScene : Britero.Scene
{
	private GameObject m_panMediumUpgrade;
	private GameObject m_panMediumGetAward;
	private Text m_txtBloodwarFirstUpgradeInfo;
	private Button m_btnBack;
	private Button m_btnAddition;
	private GameObject m_holderAttributeUpgradeCell;
	
	private List<BloodWarAttributeUpgradeCellPan> m_bloodWarAttributeUpgradeCellPanList;
	/// <summary>
	/// Index of the selected cell, or -1 while none is selected; this is the value sent to the
	/// server.
	/// </summary>
	private int m_index;
	private BloodWarAttributeUpgradeCellPan m_currentBloodWarAttributeUpgradeCellPan;
	
	public BloodWarFirstAttributeUpgradeScene() : base()
	{
		CacheGroupName = "bloodwar";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Bloodwar/bloodwar_attribute_upgrade");
		
		m_panMediumUpgrade = FindChildObject("pan_medium_upgrade");
		m_panMediumGetAward = FindChildObject("pan_medium_get_award");
		m_txtBloodwarFirstUpgradeInfo = FindChildObject("txt_bloodwar_first_upgrade_info").GetComponent<Text>();
		m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
		m_btnAddition = FindChildObject("btn_addition").GetComponent<Button>();
		m_holderAttributeUpgradeCell = FindChildObject("holder_attribute_upgrade_cell");
		
		m_bloodWarAttributeUpgradeCellPanList = new List<BloodWarAttributeUpgradeCellPan>();
		
		AddButtonAction(m_btnBack, delegate() {
			SceneManager.Instance.GoBack();
		}, true);
		
		return RootObject;
	}
	
	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		
		SceneManager.Instance.AddSharedScene("BloodwarBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");
		
		// Unlike the choose difficulty scene there is no fallback: data must hold
		// playerBloodWarState, or the lookup throws.
		PlayerBloodWarState playerBloodWarState = (PlayerBloodWarState)data["playerBloodWarState"];
		
		// Only the get-award panel is used here; the upgrade panel is hidden.
		m_panMediumUpgrade.SetActive(false);
		m_panMediumGetAward.SetActive(true);
		
		m_txtBloodwarFirstUpgradeInfo.text = string.Format(TextData.Instance["bloodwar_first_upgrade_info"], playerBloodWarState.ScoreMaxLastDay);
		
		
		int attributeCount = 4;
		float cellWidth = m_holderAttributeUpgradeCell.transform.GetComponent<RectTransform>().rect.width;
		// Half the row's total span, which centers the cells on the holder. With width 100 the
		// offset is 150, and the cells sit at holder x -150, -50, 50 and 150.
		float xPosOffset = (attributeCount - 1) * cellWidth / 2.0f;
		for (int index = 0; index < attributeCount; index ++)
		{
			BloodWarAttributeUpgradeCellPan bloodWarAttributeUpgradeCellPan;
			
			// Cells are reused across visits. Since the count is fixed at four, they are created
			// only on the first visit.
			if (index < m_bloodWarAttributeUpgradeCellPanList.Count)
			{
				bloodWarAttributeUpgradeCellPan = m_bloodWarAttributeUpgradeCellPanList[index];
			}
			else
			{
				bloodWarAttributeUpgradeCellPan = new BloodWarAttributeUpgradeCellPan();
				GameObject tempObject = bloodWarAttributeUpgradeCellPan.Create(this, m_holderAttributeUpgradeCell.transform.parent.gameObject);
				tempObject.transform.localPosition = new Vector3(-xPosOffset + m_holderAttributeUpgradeCell.transform.localPosition.x + index * cellWidth, m_holderAttributeUpgradeCell.transform.localPosition.y, 0.0f);
				m_bloodWarAttributeUpgradeCellPanList.Add(bloodWarAttributeUpgradeCellPan);
			}
			
			// Integer division by a server config divisor, which must not be zero; every cell gets
			// the same value. With 25 and divisor 10 this gives 2.
			int attributeUpgradePercent = playerBloodWarState.ScoreMaxLastDay / (int)DataMgr.Instance.GameServerConfig["blood_war_pre_buff_star_divisor"];
			// Kept at least 1: with 5 and divisor 10, the quotient 0 becomes 1.
			attributeUpgradePercent = attributeUpgradePercent < 1 ? 1 : attributeUpgradePercent;
			// A per-iteration copy, because the for loop variable is shared by all the closures.
			int tempIndex = index;
			bloodWarAttributeUpgradeCellPan.RefreshData(index, index, attributeUpgradePercent, true, delegate() {
				// A click on the selected cell does nothing. Otherwise the old cell is deselected,
				// and the new index and cell are recorded and highlighted.
				if (m_currentBloodWarAttributeUpgradeCellPan == bloodWarAttributeUpgradeCellPan)
				{
					//Do nothing.
				}
				else
				{
					if (m_currentBloodWarAttributeUpgradeCellPan != null)
					{
						m_currentBloodWarAttributeUpgradeCellPan.SetSelected(false);
					}
					m_index = tempIndex;
					m_currentBloodWarAttributeUpgradeCellPan = bloodWarAttributeUpgradeCellPan;
					m_currentBloodWarAttributeUpgradeCellPan.SetSelected(true);
				}
			});
			
			bloodWarAttributeUpgradeCellPan.SetSelected(false);
		}
		
		// Cleared after setup so that no cell is preselected.
		m_index = -1;
		m_currentBloodWarAttributeUpgradeCellPan = null;
		AddButtonAction(m_btnAddition, delegate() {
			// No request is made until a cell is picked; a prompt is shown instead.
			if (m_index < 0)
			{
				GameObject obj = InstantiatePrefab(RootObject, "UI/Common/prompt");
				obj.SendMessage("init", TextData.Instance["please_choose_a_upgrade_cell"]);
				return;
			}
			
			HttpClient.GetBloodWarFirstAttributeUpgrade(m_index, delegate (JsonData jsonData) {
				//set new player data.
				GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);                   
				PlayerBloodWarState newPlayerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
				//set new scene name
				string name = BloodWarHelper.GetBloodWarSceneName(newPlayerBloodWarState);
				Dictionary<string, object> newData = new Dictionary<string, object>();
				newData["playerBloodWarState"] = newPlayerBloodWarState;
				// The reply's state decides the next scene, which replaces this one and receives
				// that state under the same key.
				SceneManager.Instance.GoBackAndChangeToScene(name, null, newData);
			});
			
		}, true);
	}
	
	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}
}
