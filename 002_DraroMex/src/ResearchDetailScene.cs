/*
 * Lists the player's unassigned fighters and their materials in two horizontally scrolling grids
 * of three rows, and lets the player pick them as inputs for the research at m_index. The picks
 * live in m_selectedFighterList and m_selectedMaterialMap. Each tap changes them and passes them
 * to m_researchButtonPan.RefreshData, which shows a preview. The confirm button turns the picks
 * into JSON arrays, clears them and calls HttpClient.UpgradeResearch. On success, the callback
 * merges the reply into player data and rebuilds both grids. Enter must supply an "index" entry.
 * DidOut hides the scene and unloads both lists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using Britero;

public class ResearchDetailScene : Scene
{
	////////////////////// UI //////////////////////
	
	private ScrollRect m_scrollFighter;
	private ScrollRect m_scrollMaterial;
	
	private GameObject m_panDownIconUpRight;
	private GameObject m_panDownIconUpLeft;
	private GameObject m_panDownIconDownRight;
	private GameObject m_panDownIconDownLeft;
	private GameObject m_panResearchModeButton;

	////////////////////// UI //////////////////////

	private DynamicList m_contentFighterList = new DynamicList();
	private DynamicList m_contentMaterialList = new DynamicList();

	private ResearchButtonPan m_researchButtonPan;

	/// <summary>
	/// Index into mPlayerResearches.Researches, taken from the "index" entry in Enter; every
	/// preview and the confirm handler read it at the time they run.
	/// </summary>
	private int m_index;

	/// <summary>
	/// Fighters picked as research input; each tap on a fighter cell toggles one entry.
	/// </summary>
	private List<Fighter> m_selectedFighterList;
	/// <summary>
	/// Picked material to chosen count; the cell handlers keep each count between 1 and
	/// material.Count and remove the key when it would reach 0.
	/// </summary>
	private Dictionary<FighterMaterial, int> m_selectedMaterialMap;

	public ResearchDetailScene() : base()
	{
		CacheGroupName = "research";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Research/research_detail");

		m_scrollFighter = FindChildObject("scroll_fighter").GetComponent<ScrollRect>();
		m_scrollMaterial = FindChildObject("scroll_material").GetComponent<ScrollRect>();

		m_panDownIconUpRight = FindChildObject("pan_down_icon_up_right");
		m_panDownIconUpLeft = FindChildObject("pan_down_icon_up_left");
		m_panDownIconDownRight = FindChildObject("pan_down_icon_down_right");
		m_panDownIconDownLeft = FindChildObject("pan_down_icon_down_left");

		m_panResearchModeButton = FindChildObject("research_mode_button");

		m_contentFighterList.SetScrollRect(m_scrollFighter);
		m_contentMaterialList.SetScrollRect(m_scrollMaterial);

		// 返回按钮
		AddButtonAction("btn_back", delegate() {
			SceneManager.Instance.GoBack();
		}, true);

		m_researchButtonPan = new ResearchButtonPan();
		m_researchButtonPan.Create(this, FindChildObject("holder_research_information"));

		m_selectedFighterList = new List<Fighter>();
		m_selectedMaterialMap = new Dictionary<FighterMaterial, int>();

		// 研究按钮
		AddButtonAction("btn_confirm", delegate() {
			// With nothing picked, the prompt is shown and no request is sent.
			if(m_selectedFighterList.Count == 0 && m_selectedMaterialMap.Count == 0) {
				// 没有选择任何武将或材料，UI提示
				GameObject obj = InstantiatePrefab(RootObject, "UI/Common/prompt");
				obj.SendMessage("init", TextData.Instance["please_choose_fighter_or_material"]);
				return;
			}

			Research research = GameData.Instance.CurrentPlayerData.mPlayerResearches.Researches[m_index];

			// The picks are copied into JSON and cleared before the request is sent, so they are
			// already empty while the reply is pending.
			JsonData fighterIdsData = new JsonData();
			fighterIdsData.SetJsonType(JsonType.Array);
			for(int i = 0; i < m_selectedFighterList.Count; i++)
			{
				fighterIdsData.Add(m_selectedFighterList[i].Id);
			}
			m_selectedFighterList.Clear();

			JsonData materialsData = new JsonData();
			materialsData.SetJsonType(JsonType.Array);
			// Each material becomes one object; picking two of one material adds {"id": its Id,
			// "count": 2}.
			foreach(KeyValuePair<FighterMaterial, int> pair in m_selectedMaterialMap)
			{
				JsonData materialData = new JsonData();
				materialData["id"] = pair.Key.Id;
				materialData["count"] = pair.Value;
				materialsData.Add(materialData);
			}
			m_selectedMaterialMap.Clear();

			HttpClient.UpgradeResearch(
				research.Id, 
				fighterIdsData, 
				materialsData, 
				delegate(JsonData jsonData){
					// The reply is merged into player data before RefreshData, so the rebuilt
					// grids no longer show the consumed fighters and materials.
					UIUtils.AddUIEffect(this, m_researchButtonPan.ObjectInstance, 
					    "eff_fighter_research", 0, 0, 2);

					GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

					m_selectedFighterList.Clear();
					m_selectedMaterialMap.Clear();
					RefreshData();
				});
		}, true);

		return RootObject;
	}
	
	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");

		// The unboxing cast requires data to hold an "index" key with a boxed int;
		// ResearchListScene passes one. A missing key or another type throws.
		m_index = (int)data["index"];
		// Picks from an earlier visit are dropped, because the cached scene instance keeps its
		// fields between visits.
		m_selectedFighterList.Clear();
		m_selectedMaterialMap.Clear();

		RefreshData();
	}

	public override void Exit()
	{
		// Exit only fires the "out" animation trigger; hiding the scene and unloading the lists
		// happen in DidOut.
		m_anim.SetTrigger("out");
	}

	public override void DidOut()
	{
		Hide();
		UnloadList();
	}
	
	private void UnloadList()
	{
		m_contentFighterList.UnloadList();
		m_contentMaterialList.UnloadList();
	}

	/****************************
	 * 
	 * 显示
	 * 
	*****************************/

	private void RefreshData()
	{
		// Null picks make the panel show the research with no preview.
		m_researchButtonPan.RefreshData(m_index, 
		                                null, null, null);

		FillFighterList();
		FillMaterialList();
	}

	private void FillFighterList()
	{
		// The cell factory is set before ClearList and AddCell, so DynamicList builds the cells of
		// this grid through CreateFighterUICell.
		m_contentFighterList.CreateCellUIFunc = CreateFighterUICell;
		m_contentFighterList.ClearList();

		PlayerFighters playerFighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;

		// Sorting comes before reading Fighters, so the cells follow the order that
		// SortByRatingDescFunc gives.
		playerFighters.Sort(Fighter.SortByRatingDescFunc);

		List<Fighter> list = playerFighters.Fighters;

		// 准备出战卡牌不能成为研究材料
		List<Fighter> filterList = new List<Fighter>();
		for(int i = 0; i < list.Count; ++i) {
			Fighter fighter = list[i];

			// Only fighters with an empty lineup slot id and a WingPositionIndex of -1 are kept;
			// the rest cannot be research input.
			if(fighter.LineupSlotId == string.Empty && fighter.WingPositionIndex == -1) {
				filterList.Add(fighter);
			}
		}

		float width = m_scrollFighter.content.rect.width;
		float height = m_scrollFighter.content.rect.height;
		float sep = 10;

		GameObject fighterDetailButton = PrefabManager.Instance.GetPrefab("UI/Research/research_fighter_button") as GameObject;
		float buttonWidth = fighterDetailButton.GetComponent<RectTransform>().rect.width;
		float buttonHeight = fighterDetailButton.GetComponent<RectTransform>().rect.height;

		for (int i = 0; i < filterList.Count; ++i) {
			// The cells fill column by column, three per column. For example, i = 7 gives column
			// 2, row 1, so posX = 2 * (buttonWidth + 10) and posY = 0.
			int idxHor = i / 3;
			int idxVer = i % 3;

			float posX = idxHor * (buttonWidth + sep);
			// Row 0 is placed at +height/3, row 1 at 0 and row 2 at -height/3, relative to the
			// vertical middle of the content.
			float posY = (height / 3) * (-1) * (idxVer - 1);

			m_contentFighterList.AddCell(
				filterList[i], posX, posY, buttonWidth, buttonHeight, 0, 0.5f);
		}

		// The integer division (Count + 2) / 3 rounds the column count up. For example, 7 fighters
		// give 3 columns, so the width is 3 * (buttonWidth + 10) + 10. The width never falls below
		// the visible content width.
		float listWidth = (filterList.Count + 2) / 3 * (buttonWidth + sep) + sep;
		listWidth = (listWidth > width ? listWidth : width);

		m_contentFighterList.EndFillList(
			new Vector2(listWidth, m_scrollFighter.content.sizeDelta.y), -1);

		// Links the upper list's scroll to its pair of indicator icons.
		UIUtils.SetScrollRrectListener(
			m_scrollFighter, m_panDownIconUpRight, m_panDownIconUpLeft);
	}

	/// <summary>
	/// Builds one fighter cell from the ResearchFighterButtonPan prefab and places it at the cell
	/// position. Its tap handler deselects the fighter if it is picked, and otherwise tries to pick
	/// it.
	/// </summary>
	private GameObject CreateFighterUICell(GameObject parent, DynamicListCell cell) {
		float posX = cell.x;
		float posY = cell.y;
		
		Fighter fighter = cell.cellData as Fighter;

		ResearchFighterButtonPan buttonPan = new ResearchFighterButtonPan();
		GameObject gameObjectInstance = buttonPan.Create(this, parent);

		buttonPan.RefreshData(fighter, delegate() {
			// A tap on a picked fighter removes it with no checks and updates the preview.
			if(m_selectedFighterList.Contains(fighter)) {
				m_selectedFighterList.Remove(fighter);
				buttonPan.ChangeSelectState(false);
				
				// 更新研究所界面
				m_researchButtonPan.RefreshData(m_index, 
				                                m_selectedFighterList, m_selectedMaterialMap, null);
			} 
			else {
				int playerLevel = GameData.Instance.CurrentPlayerData.mPlayerInfo.level;
				// Element [1] of GetUpdatedLevel is the previewed level for the current picks,
				// before this fighter is added.
				int level = (int)m_researchButtonPan.GetUpdatedLevel(m_index, 
				                                                     m_selectedFighterList, m_selectedMaterialMap)[1];
				
				// Once the previewed level reaches the player's level, nothing more can be added.
				// For example, at player level 30, a preview of 30 shows the prompt and the tap is
				// refused.
				if(level >= playerLevel) {
					UIUtils.ShowPrompt(this, "research_large_than_player_level");
					return;
				}

				// Only one warning is shown: the Exp check comes first, so a rating-5 fighter with
				// Exp > 0 gets only the experience warning. In both warning cases, the fighter is
				// added only if the player confirms.
				if(fighter.Exp > 0) {
					// 用于研究的卡牌带有经验值，会失去经验值，UI提示
					UIUtils.ShowMessageBoxTwoButton(TextData.Instance["research_fighter_level_warning"], delegate() {
						// The confirm callback first pops the message box scene and then records
						// the pick.
						SceneManager.Instance.PopScene(false);
						
						m_selectedFighterList.Add(fighter);
						buttonPan.ChangeSelectState(true);
						
						// 更新研究所界面
						m_researchButtonPan.RefreshData(m_index, 
						                                m_selectedFighterList, m_selectedMaterialMap, null);
					}, true);
				}
				else if((int)fighter.StaticData["rating"] == 5) {
					// 用于研究的带有金色边框的卡牌，会失去边框，UI提示
					UIUtils.ShowMessageBoxTwoButton(TextData.Instance["research_fighter_rating_warning"], delegate() {
						SceneManager.Instance.PopScene(false);
						
						m_selectedFighterList.Add(fighter);
						buttonPan.ChangeSelectState(true);
						
						// 更新研究所界面
						m_researchButtonPan.RefreshData(m_index, 
						                                m_selectedFighterList, m_selectedMaterialMap, null);
					}, true);
				}
				else {
					m_selectedFighterList.Add(fighter);
					buttonPan.ChangeSelectState(true);
					
					// 更新研究所界面
					m_researchButtonPan.RefreshData(m_index, 
					                                m_selectedFighterList, m_selectedMaterialMap, null);
				}
			}
		});

		// Places the instance at the cell's coordinates, which were computed in FillFighterList.
		gameObjectInstance.transform.localPosition = new Vector2(posX, posY);

		return gameObjectInstance;
	}

	private void FillMaterialList()
	{
		// The same scheme as the fighter grid, with CreateMaterialUICell as the factory.
		m_contentMaterialList.CreateCellUIFunc = CreateMaterialUICell;
		m_contentMaterialList.ClearList();
		
		PlayerFighterMaterials playerFighterMaterials = GameData.Instance.CurrentPlayerData.mPlayerFighterMaterials;

		playerFighterMaterials.Sort(FighterMaterial.SortByRatingDescFunc);
		
		List<FighterMaterial> list = playerFighterMaterials.Materials;
		
		float width = m_scrollMaterial.content.rect.width;
		float height = m_scrollMaterial.content.rect.height;
		float sep = 10;
		
		GameObject materialButton = PrefabManager.Instance.GetPrefab("UI/Research/research_material_button") as GameObject;
		RectTransform rectTransform = materialButton.GetComponent<RectTransform>();
		float cellWidth = rectTransform.rect.width;
		float cellHeight = rectTransform.rect.height;

		// The cell anchors use the midpoint of the prefab's anchors, where the fighter grid uses
		// the fixed values 0 and 0.5.
		float ap_x = (rectTransform.anchorMin.x + rectTransform.anchorMax.x) / 2.0f;
		float ap_y = (rectTransform.anchorMin.y + rectTransform.anchorMax.y) / 2.0f;

		for (int i = 0; i < list.Count; ++i) 
		{
			int idxHor = i / 3;
			int idxVer = i % 3;
			
			float posX = idxHor * (cellWidth + sep);
			float posY = (height / 3) * (-1) * (idxVer - 1);
			
			m_contentMaterialList.AddCell(
				list[i], posX, posY, cellWidth, cellHeight, ap_x, ap_y);
		}
		
		// The same rounded-up column count as the fighter grid. For example, 4 materials give 2
		// columns.
		float listWidth = (list.Count + 2) / 3 * (cellWidth + sep) + sep;
		listWidth = (listWidth > width ? listWidth : width);
		
		m_contentMaterialList.EndFillList(
			new Vector2(listWidth, m_scrollMaterial.content.sizeDelta.y), -1);

		UIUtils.SetScrollRrectListener(
			m_scrollMaterial, m_panDownIconDownRight, m_panDownIconDownLeft);
	}

	private GameObject CreateMaterialUICell(GameObject parent, DynamicListCell cell)
	{
		float posX = cell.x;
		float posY = cell.y;

		FighterMaterial material = cell.cellData as FighterMaterial;

		ResearchMaterialButtonPan buttonPan = new ResearchMaterialButtonPan();
		GameObject gameObjectInstance = buttonPan.Create(this, parent);
		
		// The first delegate adds one unit of the material and the second removes one.
		buttonPan.RefreshData(material, delegate() {
			// The level limit is checked on every add, including taps that only raise the count of
			// a material already picked.
			int playerLevel = GameData.Instance.CurrentPlayerData.mPlayerInfo.level;
			int level = (int)m_researchButtonPan.GetUpdatedLevel(m_index, 
			                                                     m_selectedFighterList, m_selectedMaterialMap)[1];

			if(level >= playerLevel) {
				UIUtils.ShowPrompt(this, "research_large_than_player_level");
				return;
			}

			int count = 1;

			if(m_selectedMaterialMap.ContainsKey(material)) {
				count = m_selectedMaterialMap[material];
				
				// The pre-increment is stored only while it stays within material.Count. For
				// example, with Count 3 and 3 already picked, the count would become 4 and the tap
				// does nothing.
				if(++count <= material.Count) {
					m_selectedMaterialMap[material] = count;
					
					// The second argument is the number of units left, which the cell shows as its
					// amount.
					buttonPan.ChangeSelectState(true, material.Count - count);
					
					// 更新研究所界面
					m_researchButtonPan.RefreshData(m_index, 
					                                m_selectedFighterList, m_selectedMaterialMap, null);
				}
			} 
			else {
				// The rating-5 warning only appears on the first pick of a material; later
				// increments skip it.
				if((int)material.DummyFighter.StaticData["rating"] == 5) {
					// 标记为“可用于研究”的卡牌成为研究材料时失去标记，UI提示
					UIUtils.ShowMessageBoxTwoButton(TextData.Instance["research_material_rating_warning"], delegate() {
						SceneManager.Instance.PopScene(false);
						
						m_selectedMaterialMap.Add(material, count);
						
						buttonPan.ChangeSelectState(true, material.Count - count);
						
						// 更新研究所界面
						m_researchButtonPan.RefreshData(m_index, 
						                                m_selectedFighterList, m_selectedMaterialMap, null);
					}, true);
				}
				else {
					m_selectedMaterialMap.Add(material, count);
					
					buttonPan.ChangeSelectState(true, material.Count - count);

					// 更新研究所界面
					m_researchButtonPan.RefreshData(m_index, 
					                                m_selectedFighterList, m_selectedMaterialMap, null);
				}
			}
		}, 
		delegate() {
			// Removing a unit works only for a material already picked. Reaching 0 removes the key
			// and deselects the cell. For example, with Count 3 and 1 picked, the cell goes back
			// to showing 3.
			if(m_selectedMaterialMap.ContainsKey(material)) {
				int count = m_selectedMaterialMap[material];
				
				if(--count > 0) {
					m_selectedMaterialMap[material] = count;
					
					buttonPan.ChangeSelectState(true, material.Count - count);
				}
				else {
					m_selectedMaterialMap.Remove(material);
					
					buttonPan.ChangeSelectState(false, material.Count - count);
				}
				
				// 更新研究所界面
				m_researchButtonPan.RefreshData(m_index, 
				                                m_selectedFighterList, m_selectedMaterialMap, null);
			}
		});
		
		gameObjectInstance.transform.localPosition = new Vector2(posX, posY);

		return gameObjectInstance;
	}
}
