/*
 * Shows a scene with three tabs: owned fighters, materials for combining and materials for
 * advancing. Each tab has sort toggles and fills one horizontally scrolling DynamicList. Each Fill
 * method installs its own cell-building callback, sorts the player's library in place and lays
 * items out in columns of three. DynamicList then calls the Create*UICell callback to build each
 * cell's UI. ChangeListOrFilter is the one path that refills, and it does nothing when neither the
 * tab nor the sort has changed. RefreshCurrentList forces a refill by clearing the stored tab.
 * Tapping a cell pushes the "FighterInfo" scene with the item and an operation type.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;
using System;
using Britero;

public class FighterListScene : Scene {
	#region widget
	Toggle m_toggleFighter;
	Toggle m_toggleCombine;
	Toggle m_toggleAdvance;
	Text m_strFighter;
	Text m_strCombine;
	Text m_strAdvance;
	
	Toggle m_toggleDefault;
	Toggle m_toggleRating;
	Toggle m_toggleLevel;
	Text m_txtFilterDefault;
	Text m_strRating;
	Text m_strLevel;
	
	ScrollRect m_scrollRect;
	Button m_btnHelp;
	
	GameObject m_panDowniconRight;
	GameObject m_panDowniconLeft;
	#endregion

	/// <summary>
	/// UnInit is used as a stored tab value that never equals a requested one, so the next
	/// ChangeListOrFilter always refills.
	/// </summary>
	enum ListType {
		UnInit,
		FighterList,
		CombineList,
		AdvanceList
	};

	enum FilterType {
		UnInit,
		Default,
		Rating,
		Level
	};

	/// <summary>
	/// One list is shared by all three tabs. Each fill swaps its CreateCellUIFunc and clears it
	/// before adding cells.
	/// </summary>
	DynamicList m_contentList = new DynamicList();
	ListType m_currentListType = ListType.UnInit;
	FilterType m_currentFilter = FilterType.UnInit;

	public FighterListScene() {
		CacheGroupName = "fighter";
	}

	/// <summary>
	/// This is the DynamicList callback for the advance tab. It builds a cell for one
	/// FighterMaterial, showing its owned fighter and the count held against the count needed for
	/// the next advance. A tap opens FighterInfo with the material and Op_Material_Advance.
	/// </summary>
	GameObject CreateAdvanceUICell(GameObject parent, DynamicListCell cell) {
		GameObject go = InstantiatePrefab(parent, "UI/Fighter/fighter_material_advance_list_cell", true);

		// Requires cellData to be a FighterMaterial, which FillAdvanceList guarantees. The as cast
		// gives null for any other type.
		FighterMaterial material = cell.cellData as FighterMaterial;
		Fighter fighter = material.OwnedFighter;

		float currentX = cell.x;
		float currentY = cell.y;
		float cellWidth = cell.width;
		
		#region create ui content
		FighterButton button = new FighterButton();
        button.Create(InstantiatePrefab(go, "UI/Fighter/pan_btn_fighter", true));
        button.RefreshData(fighter);
        button.SetMaterialCount(material.Count, material.NextAdvanceNeedCount);

        button.SetButtonAction(delegate() {
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["material"] = material;
			data["op"] = GameOpType.Op_Material_Advance;
			SceneManager.Instance.PushScene("FighterInfo", null, data, true, false);
		});
        #endregion

		RectTransform rectTrans = go.GetComponent<RectTransform>();
		// cell.x is the column's left edge as accumulated in the fill loop. Adding half the width
		// puts the anchored position at the column's middle.
		rectTrans.anchoredPosition = new Vector2(currentX + cellWidth/2, currentY);

		return go;
	}

	void FillAdvanceList(FighterListScene.FilterType filter) {
		m_contentList.CreateCellUIFunc = this.CreateAdvanceUICell;
		// ClearList runs after the callback swap, so cells added from here on are built by the
		// advance-cell function.
		m_contentList.ClearList();
		Rect contentRect = m_scrollRect.content.rect;
		float listHeight = contentRect.height;
		float currentX = 0;

		// Column width and cell height are read from the prefab's RectTransform, not from any
		// instantiated cell.
		GameObject materialCellPrefab = PrefabManager.Instance.GetPrefab("UI/Fighter/fighter_material_advance_list_cell") as GameObject;
		float cellWidth = materialCellPrefab.GetComponent<RectTransform>().rect.width;
		float cellHeight = materialCellPrefab.GetComponent<RectTransform>().rect.height;
		
		PlayerFighterMaterials materialsLibrary = GameData.Instance.CurrentPlayerData.mPlayerFighterMaterials;
		
		// Sorting reorders the shared material library in place. The default branch also covers
		// Default and UnInit.
		switch(filter) {
		case FilterType.Rating:
			materialsLibrary.Sort(FighterMaterial.SortByRatingFunc);
			break;
		case FilterType.Level:
			materialsLibrary.Sort(FighterMaterial.SortByLevelFunc);
			break;
		default:
			materialsLibrary.Sort(FighterMaterial.SortByProcessFunc);
			break;
		}
		
		List<FighterMaterial> materialsList = materialsLibrary.GetAdvanceMaterials();
		int materialCounts = materialsList.Count;
		// The content height minus 40 is split into three row offsets. For example, a height of
		// 340 gives 100, so rows sit at +100, 0 and -100 around the vertical middle.
		float verticalSpacing = (listHeight-40.0f)/3.0f;
		for (int i=0; i<materialCounts; ++i) {
			int verticalIdx = i % 3;
			float currentY = 0;
			if(verticalIdx == 0) {
				currentY += verticalSpacing;
			}
			else if(verticalIdx == 2) {
				currentY -= verticalSpacing;
			}
			
			m_contentList.AddCell(materialsList[i], currentX, currentY, cellWidth, cellHeight, 0, 0.5f);
			
			// currentX advances after the third cell of a column. If the last item leaves a column
			// partly filled, the width plus a 10 margin is still added. With 4 items of width 150,
			// items 0 to 2 sit at x 0 and item 3 at x 150, so the content width ends at 310. With
			// exactly 3 items it ends at 150, with no margin.
			if(verticalIdx == 2) {
				currentX += cellWidth;
			}
			else if(i == (materialCounts - 1)){
				currentX += cellWidth;
				currentX += 10;
			}
		}
		
		// The content width is the accumulated currentX, and its height is kept. An empty library
		// gives a width of 0.
		m_contentList.EndFillList(new Vector2(currentX, m_scrollRect.content.sizeDelta.y)); 
	}

	/// <summary>
	/// The combine cell shows the material's DummyFighter rather than an owned one. A tap opens
	/// FighterInfo with Op_Material_Combine.
	/// </summary>
	GameObject CreateCombineUICell(GameObject parent, DynamicListCell cell) {
		GameObject go = InstantiatePrefab(parent, "UI/Fighter/fighter_material_combine_list_cell", true);
		
		FighterMaterial material = cell.cellData as FighterMaterial;
		Fighter fighter = material.DummyFighter;
		
		float currentX = cell.x;
		float currentY = cell.y;
		float cellWidth = cell.width;
		
		#region create ui content
		FighterButton button = new FighterButton();
        button.Create(InstantiatePrefab(go, "UI/Fighter/pan_btn_fighter", true));
        button.RefreshData(fighter);
 		button.ShowAsMaterial();       
        button.SetMaterialCount(material.Count, material.CombineNeedCount);

        // The portrait drops to half alpha when the material cannot be combined yet, for example 3
        // held against 10 needed.
        if(material.Count < material.CombineNeedCount) {
        	Image imgFighter = button.GetImageFighter();
        	Color color = imgFighter.color;
        	color.a = 0.5f;
        	imgFighter.color = color;
        }

        button.SetButtonAction(delegate() {
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["material"] = material;
			data["op"] = GameOpType.Op_Material_Combine;
			SceneManager.Instance.PushScene("FighterInfo", null, data, true, false);
		});
		#endregion

		RectTransform rectTrans = go.GetComponent<RectTransform>();
		rectTrans.anchoredPosition = new Vector2(currentX + cellWidth/2, currentY);

		return go;
	}

	void FillCombineList(FighterListScene.FilterType filter) {
		m_contentList.CreateCellUIFunc = this.CreateCombineUICell;
		m_contentList.ClearList();
		Rect contentRect = m_scrollRect.content.rect;
		float listHeight = contentRect.height;
		float currentX = 0;

		GameObject materialCellPrefab = PrefabManager.Instance.GetPrefab("UI/Fighter/fighter_material_combine_list_cell") as GameObject;
		float cellWidth = materialCellPrefab.GetComponent<RectTransform>().rect.width;
		float cellHeight = materialCellPrefab.GetComponent<RectTransform>().rect.height;

		PlayerFighterMaterials materialsLibrary = GameData.Instance.CurrentPlayerData.mPlayerFighterMaterials;
		
		// There is no Level case here, so a Level filter falls to the default sort.
		// OnToggleCombine also switches Level to Default before filling.
		switch(filter) {
		case FilterType.Rating:
			materialsLibrary.Sort(FighterMaterial.SortByRatingFunc);
			break;
		default:
			materialsLibrary.Sort(FighterMaterial.SortByProcessFunc);
			break;
		}

		List<FighterMaterial> materialsList = materialsLibrary.GetCombineMaterials();
		int materialCounts = materialsList.Count;
		float verticalSpacing = (listHeight-40.0f)/3.0f;
		for (int i=0; i<materialCounts; ++i) {
			int verticalIdx = i % 3;
			float currentY = 0;
			if(verticalIdx == 0) {
				currentY += verticalSpacing;
			}
			else if(verticalIdx == 2) {
				currentY -= verticalSpacing;
			}
			
			m_contentList.AddCell(materialsList[i], currentX, currentY, cellWidth, cellHeight, 0, 0.5f);
			
			if(verticalIdx == 2) {
				currentX += cellWidth;
			}
			else if(i == (materialCounts - 1)){
				currentX += cellWidth;
				currentX += 10;
			}
		}
		
		m_contentList.EndFillList(new Vector2(currentX, m_scrollRect.content.sizeDelta.y)); 
	}

	/// <summary>
	/// The fighter cell shows an owned Fighter. A tap opens FighterInfo with the fighter under
	/// "fighter" and Op_Fighter_Refit_Or_Fuse.
	/// </summary>
	GameObject CreateFighterUICell(GameObject parent, DynamicListCell cell) {
		GameObject go = InstantiatePrefab(parent, "UI/Fighter/fighter_list_cell", true);


		Fighter fighter = cell.cellData as Fighter;
		float currentX = cell.x;
		float currentY = cell.y;
		float cellWidth = cell.width;

		#region create ui content
		FighterButton button = new FighterButton();
        button.Create(InstantiatePrefab(go, "UI/Fighter/pan_btn_fighter", true));
        button.RefreshData(fighter);
        
        button.SetButtonAction(delegate() {
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["fighter"] = fighter;
			data["op"] = GameOpType.Op_Fighter_Refit_Or_Fuse;
			SceneManager.Instance.PushScene("FighterInfo", null, data, true, false);
		});
		#endregion

		RectTransform rectTrans = go.GetComponent<RectTransform>();
		rectTrans.anchoredPosition = new Vector2(currentX + cellWidth/2, currentY);

		return go;
	}

	void FillFighterList(FighterListScene.FilterType filter) {
		m_contentList.CreateCellUIFunc = this.CreateFighterUICell;
		m_contentList.ClearList();
		Rect contentRect = m_scrollRect.content.rect;
		float listHeight = contentRect.height;
		float currentX = 0;

		GameObject fighterCellPrefab = PrefabManager.Instance.GetPrefab("UI/Fighter/fighter_list_cell") as GameObject;
		float cellWidth = fighterCellPrefab.GetComponent<RectTransform>().rect.width;
		float cellHeight = fighterCellPrefab.GetComponent<RectTransform>().rect.height;

		PlayerFighters fightersLibrary = GameData.Instance.CurrentPlayerData.mPlayerFighters;
		// Sorting reorders the player's fighters in place, and the default branch uses
		// Fighter.SortFunc.
		switch(filter) {
		case FilterType.Rating:
			fightersLibrary.Sort(Fighter.SortByRatingFunc);
			break;
		case FilterType.Level:
			fightersLibrary.Sort(Fighter.SortByLevelFunc);
			break;
		default:
			fightersLibrary.Sort(Fighter.SortFunc);
			break;
		}

		List<Fighter> fightersList = fightersLibrary.Fighters;
		int fighterCounts = fightersList.Count;
		float verticalSpacing = (listHeight-40.0f)/3.0f;
		// The column layout matches the combine and advance fills: three rows per column, with the
		// same trailing margin on a partial column.
		for (int i=0; i<fighterCounts; ++i) {
			int verticalIdx = i % 3;
			float currentY = 0;
			if(verticalIdx == 0) {
				currentY += verticalSpacing;
			}
			else if(verticalIdx == 2) {
				currentY -= verticalSpacing;
			}
			
			m_contentList.AddCell(fightersList[i], currentX, currentY, cellWidth, cellHeight, 0, 0.5f);
			
			if(verticalIdx == 2) {
				currentX += cellWidth;
			}
			else if(i == (fighterCounts - 1)){
				currentX += cellWidth;
				currentX += 10;
			}
		}

		m_contentList.EndFillList(new Vector2(currentX, m_scrollRect.content.sizeDelta.y)); 
	}
	
	public override GameObject Create () {
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Fighter/fighter_list");

		m_toggleFighter = FindChildObject("toggle_fighter").GetComponent<Toggle>();
		AddToggleAction(m_toggleFighter, delegate(bool isOn) {
			OnToggleFighter(isOn);
		});
		
		m_strFighter = FindChildObject("str_fighter").GetComponent<Text>();
		
		m_toggleCombine = FindChildObject("toggle_combine").GetComponent<Toggle>();
		AddToggleAction(m_toggleCombine, delegate(bool isOn) {
			OnToggleCombine(isOn);
		});
		
		m_strCombine = FindChildObject("str_combine").GetComponent<Text>();
		
		m_toggleAdvance = FindChildObject("toggle_advance").GetComponent<Toggle>();
		AddToggleAction(m_toggleAdvance, delegate(bool isOn) {
			OnToggleAdvance(isOn);
		});
		
		m_strAdvance = FindChildObject("str_advance").GetComponent<Text>();
		
		
		m_toggleDefault = FindChildObject("toggle_default").GetComponent<Toggle>();
		AddToggleAction(m_toggleDefault, delegate(bool isOn) {
			OnToggleDefault(isOn);
		});
		
		m_txtFilterDefault = FindChildObject("txt_filter_default").GetComponent<Text>();
		
		m_toggleRating = FindChildObject("toggle_rating").GetComponent<Toggle>();
		AddToggleAction(m_toggleRating, delegate(bool isOn) {
			OnToggleRating(isOn);
		});
		
		m_strRating = FindChildObject("str_rating").GetComponent<Text>();

		m_toggleLevel = FindChildObject("toggle_level").GetComponent<Toggle>();
		AddToggleAction(m_toggleLevel, delegate(bool isOn) {
			OnToggleLevel(isOn);
		});
		
		m_strLevel = FindChildObject("str_level").GetComponent<Text>();
		

		m_panDowniconRight = FindChildObject("pan_downicon_right");
		m_panDowniconLeft = FindChildObject("pan_downicon_left");

		m_scrollRect = FindChildObject("scroll_view").GetComponent<ScrollRect>();
		m_contentList.SetScrollRect(m_scrollRect);
		// Both scroll indicators are hidden when the content fits inside the viewport. Otherwise
		// data.x is the normalized horizontal position. The right arrow shows until x reaches
		// 0.999 and the left arrow once x passes 0.001, a tolerance that keeps the arrows off at
		// the exact ends.
		m_contentList.ValueChangedFunc = delegate(Vector2 data) {
			RectTransform content = m_scrollRect.content;
			RectTransform viewport = (RectTransform)m_scrollRect.transform;
			if(content.rect.width <= viewport.rect.width) {
				m_panDowniconRight.SetActive(false);
				m_panDowniconLeft.SetActive(false);
			}
			else {
				m_panDowniconRight.SetActive((data.x < 0.999f));
				m_panDowniconLeft.SetActive((data.x > 0.001f));
			}
		};

		AddButtonAction("btn_back", delegate() {
			SceneManager.Instance.GoBack();
		}, true);

		m_btnHelp = FindChildObject("btn_help").GetComponent<Button>();
		// Help exists only for the combine and advance tabs. ChangeListOrFilter hides the button
		// on the fighter tab.
		AddButtonAction(m_btnHelp, delegate() {
			if(m_currentListType == ListType.CombineList) {
				UIUtils.ShowHelp("help_combine");
			}
			else if (m_currentListType == ListType.AdvanceList) {
				UIUtils.ShowHelp("help_advance");
			}
		}, true);

		return RootObject;
	}
	
	public override void Enter (string option, Dictionary<string, object> data) {
		base.Enter(option, data);
		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");

		// Both values are reset so the call below refills even if the scene last showed the
		// fighter tab with Default sort.
		m_currentListType = ListType.UnInit;
		m_currentFilter = FilterType.UnInit;

		// Setting isOn can run the toggle handlers. The explicit call below still leaves the
		// fighter tab shown with Default sort.
		m_toggleFighter.isOn = true;
		m_strFighter.color = Color.black;
		m_toggleDefault.isOn = true;
		m_txtFilterDefault.color = Color.black;

		ChangeListOrFilter(ListType.FighterList, FilterType.Default);
	}
	
	public override void Exit () {
		m_anim.SetTrigger("out");
	}
	
	public override void DidIn () {
		
	}
	
	public override void DidOut () {
		Hide();
		// DidOut releases the list's cell UI once the scene has left. Enter fills it again.
		UnloadList();
	}

	public override void OnBecomeTop (bool needRefresh) {
		// When asked to refresh on becoming top, the current tab and sort are rebuilt from fresh
		// player data.
		if (needRefresh) {
			RefreshCurrentList();
		}
	}

	private void OnToggleFighter(bool isOn) {
		if(isOn) {
			m_strFighter.color = Color.black;
			// The shared sort label reads "default" on the fighter and advance tabs and
			// "complete_percent" on the combine tab.
			m_txtFilterDefault.text = TextData.Instance["default"];

			ChangeListOrFilter(ListType.FighterList, m_currentFilter);
		}
		else {
			m_strFighter.color = Color.white;
		}
	}

	private void OnToggleCombine(bool isOn) {
		if(isOn) {
			// The Level sort is unavailable on the combine tab. If it was active, Default is
			// stored first and the toggles are set to match. Any OnToggleDefault that these writes
			// trigger then finds the old tab and Default unchanged, so it does not refill.
			m_toggleLevel.gameObject.SetActive(false);

			m_strCombine.color = Color.black;
			m_txtFilterDefault.text = TextData.Instance["complete_percent"];

			if(m_currentFilter == FilterType.Level) {
				m_currentFilter = FilterType.Default;
				m_toggleDefault.isOn = true;
				m_toggleRating.isOn = false;
				m_toggleLevel.isOn = false;
			}

			ChangeListOrFilter(ListType.CombineList, m_currentFilter);
		}
		else {
			// Leaving the combine tab brings the Level toggle back.
			m_toggleLevel.gameObject.SetActive(true);

			m_strCombine.color = Color.white;
		}
	}

	private void OnToggleAdvance(bool isOn) {
		if(isOn) {
			m_strAdvance.color = Color.black;
			m_txtFilterDefault.text = TextData.Instance["default"];

			ChangeListOrFilter(ListType.AdvanceList, m_currentFilter);
		}
		else {
			m_strAdvance.color = Color.white;
		}
	}

	private void OnToggleDefault(bool isOn) {
		if(isOn) {
			m_txtFilterDefault.color = Color.black;

			ChangeListOrFilter(m_currentListType, FilterType.Default);
		}
		else {
			// Unselected sort labels return to the same light color used by all three sort
			// handlers.
			m_txtFilterDefault.color = new Color(1.0f, 0.9764706f, 0.7294118f);;
		}
	}

	private void OnToggleRating(bool isOn) {
		if(isOn) {
			m_strRating.color = Color.black;

			ChangeListOrFilter(m_currentListType, FilterType.Rating);
		}
		else {
			m_strRating.color = new Color(1.0f, 0.9764706f, 0.7294118f);;
		}
	}

	private void OnToggleLevel(bool isOn) {
		if(isOn) {
			m_strLevel.color = Color.black;

			ChangeListOrFilter(m_currentListType, FilterType.Level);
		}
		else {
			m_strLevel.color = new Color(1.0f, 0.9764706f, 0.7294118f);;
		}
	}

	private void UnloadList() {
		m_contentList.UnloadList();
	}

	private void ChangeListOrFilter(ListType type, FilterType filter) {
		// The list refills only when the tab or the sort differs from what is stored. UnInit
		// matches no case, so asking for it stores the value without filling anything.
		if (m_currentListType != type || m_currentFilter != filter) {
			m_currentListType = type;
			m_currentFilter = filter;

			switch (m_currentListType) {
			case ListType.FighterList:
				m_btnHelp.gameObject.SetActive(false);

				FillFighterList(m_currentFilter);
				break;
			case ListType.CombineList:
				m_btnHelp.gameObject.SetActive(true);

				FillCombineList(m_currentFilter);
				break;
			case ListType.AdvanceList:
				m_btnHelp.gameObject.SetActive(true);

				FillAdvanceList(m_currentFilter);
				break;
			}
		}
	}

	private void RefreshCurrentList() {
		ListType type = m_currentListType;
		// The stored tab is cleared so the check in ChangeListOrFilter passes. The filter stays as
		// it was.
		m_currentListType = ListType.UnInit;
		ChangeListOrFilter(type, m_currentFilter);
	}
}
