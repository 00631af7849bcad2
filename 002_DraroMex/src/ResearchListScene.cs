/*
 * Shows four research entry panels. It creates them on the first RefreshData and reuses them on
 * later visits. Each Enter adds the shared background and info-bar scenes and then refreshes every
 * panel. A tap on a panel opens ResearchDetailScene and passes that panel's research index as
 * "index".
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using LitJson;
using Britero;

public class ResearchListScene : Scene {

	/////////////////////////// UI ////////////////////////////
	
	GameObject m_panContent;

	/////////////////////////// UI ////////////////////////////
	
	private List<ResearchButtonPan> m_researchButtonPanList;

	public ResearchListScene() : base()
	{
		CacheGroupName = "research";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Research/research_list");
		
		m_panContent = FindChildObject("pan_content");

		AddButtonAction("btn_back", delegate() {
			SceneManager.Instance.GoBack();
		}, true);

		AddButtonAction("btn_help", delegate() {
			UIUtils.ShowHelp("help_research_centre");
		}, true);

		// Starts empty; RefreshData fills it up to four panels.
		m_researchButtonPanList = new List<ResearchButtonPan>();

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");

		RefreshData();
	}

	public override void Exit()
	{
		// Exit only fires the "out" animation trigger.
		m_anim.SetTrigger("out");
	}

	/////////////////////////// functions ////////////////////////////

	private void RefreshData()
	{
		JsonData data = DataMgr.Instance.ResearchType;
		
		// Maps panel slot i to research index: slot 1 opens research 3 and slot 3 opens research
		// 1, while slots 0 and 2 keep their own numbers.
		int[] posindex_fixed = new int[] {0, 3, 2, 1};
		
		for (int i = 0; i < 4; ++i)
		{
			ResearchButtonPan researchButtonPan = null;
			
			// New panels are created only while the list has fewer than four, so a later Enter
			// refreshes the existing panels rather than duplicating them.
			if(i >= m_researchButtonPanList.Count) {
				researchButtonPan = new ResearchButtonPan();
				researchButtonPan.Create(this, m_panContent, i);
				m_researchButtonPanList.Add(researchButtonPan);
			}
			else {
				researchButtonPan = m_researchButtonPanList[i];
			}
			
			// index is declared inside the loop body, so each tap delegate captures its own value
			// and not the final one.
			int index = posindex_fixed[i];
			
			researchButtonPan.RefreshData(index, 
			                              null, null, delegate() {
	
				Dictionary<string, object> param = new Dictionary<string, object>();
				// ResearchDetailScene.Enter unboxes this as an int.
				param["index"] = index;
				
				SceneManager.Instance.ChangeToScene("ResearchDetailScene", null, param);
			});
		}
	}
}
