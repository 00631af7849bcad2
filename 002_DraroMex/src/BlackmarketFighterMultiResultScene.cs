/*
 * Popup listing the results of a multi-draw as fighter buttons laid out in three rows. Enter
 * reuses buttons made on earlier entries, creates more when needed, and hides any extra buttons.
 * Each result pairs an instance id with a count. A negative count means an owned fighter;
 * otherwise it is a material shown with that count. Tapping a button pushes a detail-only fighter
 * info screen, and this popup hides while that screen is on top.
 */
using Britero;
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class BlackmarketFighterMultiResultScene : Scene
{
	private Button m_btnConfirm;
	private GameObject m_holderBtnFighter;
	/// <summary>
	/// Both lists are kept index-aligned: entry i is the button wrapper and its GameObject.
	/// </summary>
	private List<FighterButton> m_fighterButtonList;
	private List<GameObject> m_fighterButtonObjectList;

	public BlackmarketFighterMultiResultScene()
	{
		CacheGroupName = "blackmarket";
	}

	public override GameObject Create ()
	{
		CreateFromPrefab (Game.Instance.PopupCanvasObject, "UI/Blackmarket/blackmarket_fighter_multi_result");

		m_btnConfirm = FindChildObject ("btn_confirm").GetComponent<Button> ();
		m_holderBtnFighter = FindChildObject ("holder_btn_fighter");

		AddButtonAction (m_btnConfirm, () => {
			SceneManager.Instance.PopScene(false);
		}, true);
		m_fighterButtonList = new List<FighterButton> ();
		m_fighterButtonObjectList = new List<GameObject> ();
		
		return RootObject;
	}
	
	public override void Enter (string option, Dictionary<string,object> data)
	{
		base.Enter (option, data);

		JsonData draftResultList = (JsonData)data ["draftResultList"];
		int resultCount = draftResultList.Count;
		for (int i = 0; i < resultCount; i++) {
			FighterButton fighterButton = null;

			if(i < m_fighterButtonList.Count)
			{
				fighterButton = m_fighterButtonList[i];
				m_fighterButtonObjectList[i].SetActive(true);
			}
			else
			{
				// New buttons are placed under the holder's parent, offset from the holder's
				// position. Rows hold 3, 4 and then the rest; the middle row is shifted 150 left.
				// For example, i = 4 gives row 1, col 1, so x = holder.x + 300 − 150 and y =
				// holder.y − 200.
				GameObject btnFighterObject = InstantiatePrefab(m_holderBtnFighter.transform.parent.gameObject, "UI/Fighter/pan_btn_fighter", true);
				int row = 0;
				int col = 0;
				int offset = 0;
				if(i < 3)
				{
					row = 0;
					col = i;
				}
				else if(i > 6)
				{
					row = 2;
					col = i - 7;
				}
				else
				{
					row = 1;
					col = i - 3;
					offset = -150;
				}
				btnFighterObject.transform.localPosition = new Vector3(m_holderBtnFighter.transform.localPosition.x + col * 300 + offset, m_holderBtnFighter.transform.localPosition.y - row * 200, 0);
				btnFighterObject.transform.localScale = m_holderBtnFighter.transform.localScale;

				fighterButton = new FighterButton ();
				fighterButton.Create (btnFighterObject);
				m_fighterButtonList.Add(fighterButton);
				m_fighterButtonObjectList.Add(btnFighterObject);
			}
			string instanceId = (string)draftResultList[i]["key"];
			int count = (int)draftResultList[i]["value"];

			Fighter fighter = null;
			// A negative count marks a fighter already owned; zero or more means a material found
			// by its object id, shown through its dummy fighter.
			if(count < 0)
			{
				fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(instanceId);
			}
			else
			{
				FighterMaterial fighterMatrial = GameData.Instance.CurrentPlayerData.mPlayerFighterMaterials.GetMaterialByObjId(instanceId);
				fighter = fighterMatrial.DummyFighter;
			}
			
			fighterButton.RefreshData(fighter);
			// The lambda captures this iteration's fighter, so each button opens its own result.
			fighterButton.SetButtonAction(() => {
				Dictionary<string, object> dataDic = new Dictionary<string, object>();
				dataDic["fighter"] = fighter;
				dataDic["op"] = GameOpType.Op_ShowDetail_Only;
				SceneManager.Instance.PushScene("FighterInfo", null, dataDic, true, true);
			});
			if(count >= 0)
			{
				fighterButton.ShowAsMaterial();
				fighterButton.SetMaterialCount(count, -1);
			}
		}
		// Buttons left over from a larger earlier draw are hidden, not destroyed.
		for (int j = resultCount; j < m_fighterButtonObjectList.Count; j++) {
			m_fighterButtonObjectList[j].SetActive(false);
		}
	}
	
	public override void Exit ()
	{
		m_anim.SetTrigger ("out");
	}
	
	public override void OnLostTop(bool isHide)
	{
		// Hides the popup while another scene, such as FighterInfo, is on top, and shows it again
		// when that scene is popped.
		RootObject.SetActive (false);
	}
	
	public override void OnBecomeTop(bool needRefresh)
	{
		RootObject.SetActive (true);
	}
}
