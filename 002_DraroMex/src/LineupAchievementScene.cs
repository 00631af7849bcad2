/*
 * Shows achievements for the lineup screen. LineupAchievementScrollView builds one
 * LineupAchievementCellPan per entry of the achievement type config, laid out in pages of eight.
 * Each cell's button pushes LineupAchievementInformationScene with the achievement index, its
 * per-level config array and the player's level. The information scene shows the current bonus,
 * the next level's bonus and the upgrade or unlock condition, then grows its scroll content to fit
 * the condition text.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Britero;
using LitJson;

public class LineupAchievementCellPan
{
	public GameObject ObjectInstance
	{get; private set;}

	
	Image m_imgBg;	
	Text m_txtAchievementName;		
	Text m_txtValue;		
	GameObject m_imgBlack;	
	Button m_btnAchievement;		

	public GameObject Create(Scene scene, GameObject parent)
	{
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/Lineup/lineup_achievement_cell");
		
		m_imgBg = Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
		m_txtAchievementName = Scene.FindChildObject(ObjectInstance, "txt_achievement_name").GetComponent<Text>();
		m_txtValue = Scene.FindChildObject(ObjectInstance, "txt_value").GetComponent<Text>();
		m_imgBlack = Scene.FindChildObject(ObjectInstance, "img_black");
		m_btnAchievement = Scene.FindChildObject(ObjectInstance, "btn_achievement").GetComponent<Button>();

		return ObjectInstance;
	}

	/// <summary>
	/// A level of 0 means the achievement is not yet earned: the cell gets a dark overlay and still
	/// shows level 1.
	/// </summary>
	public void RefreshData(int index, int level, UnityEngine.Events.UnityAction OnChooseFighter){
		m_imgBg.sprite = UIUtils.GetAchievementSprite (index);
		m_txtAchievementName.text = TextData.Instance ["name_achievement_" + index];
		m_imgBlack.SetActive (level == 0);
		level = level == 0 ? 1 : level;
		m_txtValue.text = level.ToString();
		Scene.AddButtonAction (m_btnAchievement, OnChooseFighter);
	}
}
public class LineupAchievementInformationScene : Scene
{
	public LineupAchievementInformationScene ()
	{
		CacheGroupName = "linup";
	}
	
	Text m_txtAchievement;
	ScrollRect m_scrollRect;
	Text m_txtLevelValue;
	Text m_txtMomentum;
	GameObject m_imgLevelupMomentum;
	Text m_txtLevelUpMomentum;
	GameObject m_imgUpgradeCondition;
	Text m_txtUpgradeConditionTitle;
	Text m_txtUpgradeCondition;
	Text m_txtAlreadyHad;
	Image m_imgAchievement;
	GameObject m_panDownIcon;

	float m_scrollRectHeight;
	float m_upgradeConditionHeight;
	
	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Lineup/lineup_achievement_information");

		m_txtAchievement = FindChildObject("txt_achievement").GetComponent<Text>();
		m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
		m_txtLevelValue = FindChildObject("txt_level_value").GetComponent<Text>();
		m_txtMomentum = FindChildObject("txt_momentum").GetComponent<Text>();
		m_imgLevelupMomentum = FindChildObject("img_levelup_momentum");
		m_txtLevelUpMomentum = FindChildObject("txt_levelup_momentum").GetComponent<Text>();
		m_imgUpgradeCondition = FindChildObject("img_upgrade_condition");
		m_txtUpgradeConditionTitle = FindChildObject("txt_upgrade_condition_title").GetComponent<Text>();
		m_txtUpgradeCondition = FindChildObject("txt_upgrade_condition").GetComponent<Text>();
		m_txtAlreadyHad = FindChildObject("txt_already_had").GetComponent<Text>();
		m_imgAchievement = FindChildObject("img_achievement").GetComponent<Image>();
		m_panDownIcon = FindChildObject("pan_down_icon");

		AddButtonAction("btn_back", () =>
		{
			SceneManager.Instance.PopScene(false);
		});

		// These heights are taken from the prefab once, so Enter can measure how far the condition
		// text grows beyond its designed size.
		m_scrollRectHeight = (m_scrollRect.transform as RectTransform).rect.height;
		m_upgradeConditionHeight = (m_txtUpgradeCondition.transform as RectTransform).rect.height;
		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		// data must hold "index" and "level" as boxed ints, and "achievementTypeDatas" as a JSON
		// array with one config per level, level 1 first.
		int index = (int)data["index"];
		JsonData achievementTypeDatas = (JsonData)data["achievementTypeDatas"];
		int level = (int)data["level"];

		bool isLearned = level > 0;

		JsonData achievementTypeConfig = null;
		JsonData achievementTypeNextConfig = null;
		// At level n, the current config is entry n-1 and the next is entry n. At the top level
		// there is no next entry, so the bonus preview and the condition are hidden.
		if (isLearned) {
			achievementTypeConfig = achievementTypeDatas [level - 1];
			if (level < achievementTypeDatas.Count) {
				achievementTypeNextConfig = achievementTypeDatas [level]; 
			}
		} else {
			// An unearned achievement shows level 1 and uses the first entry both as the current
			// config and as the target to earn. The level-up bonus image stays hidden because
			// isLearned is false.
			level = 1;
			achievementTypeConfig = achievementTypeDatas [level - 1];
			achievementTypeNextConfig = achievementTypeDatas [level - 1];
		}


		m_txtAchievement.text = TextData.Instance ["name_achievement_" + index];
		m_txtLevelValue.text = level.ToString();
		m_txtMomentum.text = ((int)achievementTypeConfig["bonus_total"]).ToString();
		m_imgLevelupMomentum.SetActive (achievementTypeNextConfig != null && isLearned);
		if (achievementTypeNextConfig != null) {
			m_txtLevelUpMomentum.text = ((int)achievementTypeNextConfig["bonus_total"]).ToString();
		}

		m_txtAlreadyHad.text = TextData.Instance [isLearned ? "already_get" : "not_get"];
		m_imgAchievement.sprite = UIUtils.GetAchievementSprite (index);
		if (achievementTypeNextConfig != null) {
			string template = TextData.Instance ["desc_achievement_" + index];
			if(index == 0){
				// param packs two values in its decimal digits: for 12345, lv is 2345 / 100 = 23
				// and exp is 45.
				int param  = (int)achievementTypeNextConfig["param"];
				int lv = (param % 10000) / 100;
				int exp = param % 100;
				template = string.Format(template, (int)achievementTypeNextConfig["level"], lv, exp);
			}

			// Index 13 inserts the name of the item whose type id is param; the else branch
			// inserts param as a plain number.
			if(index == 13){
				Item temp = Item.MakeDummyItem(((int)achievementTypeNextConfig["param"]).ToString());
				template = string.Format(template, (int)achievementTypeNextConfig["level"], temp.GetName());
			}else{
				template = string.Format(template, (int)achievementTypeNextConfig["level"], (int)achievementTypeNextConfig["param"]);
			}

			m_txtUpgradeConditionTitle.text = TextData.Instance [isLearned ? "achievement_upgrade_condition" : "achievement_get_condition"];
			m_txtUpgradeCondition.text = template;

			m_imgUpgradeCondition.SetActive (true);
			m_txtUpgradeCondition.gameObject.SetActive (true);
		} else {
			m_imgUpgradeCondition.SetActive (false);
			m_txtUpgradeCondition.gameObject.SetActive (false);
		}

		// Grows the content by how much the condition text's preferred height exceeds its designed
		// height, but never below the viewport. With a viewport of 400 and a designed height of
		// 60, a preferred height of 140 makes the content 480, while a preferred height of 30
		// leaves it at 400.
		float targetHeight = m_scrollRectHeight + m_txtUpgradeCondition.preferredHeight - m_upgradeConditionHeight;
		targetHeight = targetHeight > m_scrollRectHeight ? targetHeight : m_scrollRectHeight;
		m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, targetHeight);

		UIUtils.SetScrollRrectListener (m_scrollRect, null, m_panDownIcon, true);
	}

	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}
}
public class LineupAchievementScrollView
{
	public GameObject ObjectInstance {get; private set;}

	ScrollRect m_scrollRect;
	GameObject m_panDownIconLeft;
	GameObject m_panDownIconRight;
	Scene m_scene;

	public GameObject Create(Scene scene)
	{
		m_scene = scene;
		ObjectInstance = scene.InstantiatePrefab(scene.RootObject, "UI/Lineup/lineup_achievement_scroll_view");
		
		m_scrollRect = Scene.FindChildObject(ObjectInstance, "scroll_rect").GetComponent<ScrollRect>();
		m_panDownIconLeft = Scene.FindChildObject(ObjectInstance, "pan_down_icon_left");
		m_panDownIconRight = Scene.FindChildObject(ObjectInstance, "pan_down_icon_right");

		return ObjectInstance;
	}

	public void RefreshData()
	{
		Scene.RemoveAllChildren(m_scrollRect.content.gameObject);
		
		JsonData achievementType = DataMgr.Instance.AchievementType;
		List<int> playerAchievementLevelList = GameData.Instance.CurrentPlayerData.mPlayerAchievements.LevelList;
		RectTransform scrollRectTransform = m_scrollRect.transform as RectTransform;
		Rect scrollRect = scrollRectTransform.rect;
		float widt = scrollRect.width;
		
		GameObject prefab = PrefabManager.Instance.GetPrefab ("UI/Lineup/lineup_achievement_cell") as GameObject;
		Rect achievementRect = prefab.GetComponent<RectTransform>().rect;
		float achievementWidth = achievementRect.width;
		float achievementHeight = achievementRect.height;
		int cellCountPerPage = 8;			// 每个page8个cell
		int count = achievementType.Count;
	
		// Each page is half the viewport wide, so two pages fit in view at once.
		float pageWidth = widt / 2;

		float xPos = 0 ;
		float yPos = 0;

		for (int i = 0; i < count; i++) {
			// Slots 0 to 7 of a page map to a 3x3 grid read row by row. Slot 7 would land in the
			// centre of the bottom row, so it is moved to that row's right, leaving the centre
			// empty.
			int cellIndexRow = i % 8 / 3;
			int cellIndexCol = i % 8 % 3;

			if(cellIndexRow == 2 && cellIndexCol == 1){
				cellIndexCol = 2;
			}

			// Columns sit 0.75 of a cell width apart around the page centre, and the middle column
			// is dropped by half a cell height. For slot 4 (row 1, column 1) y is -h/2, and for
			// slots 3 and 5 it is 0.
			xPos = (i / cellCountPerPage + 0.5f) * pageWidth;
			xPos += (cellIndexCol - 1) * achievementWidth * 0.75f;
			yPos = -((cellIndexRow - 1) * achievementHeight + (cellIndexCol % 2) * (achievementHeight / 2));
			LineupAchievementCellPan cell = new LineupAchievementCellPan();
			GameObject cellView = cell.Create(m_scene, m_scrollRect.content.gameObject);
			// This copies the loop variable so each closure keeps its own index. The level list
			// itself is read when the button is pressed.
			int index = i;
			// The player's level list is indexed in step with the config, so it needs at least as
			// many entries as achievementType has.
			cell.RefreshData(i, playerAchievementLevelList[i], ()=>{
				Dictionary<string, object> passData = new Dictionary<string, object>();
				passData ["index"] = index;
				// The per-level config is looked up using the index as a string key.
				passData ["achievementTypeDatas"] = achievementType [index.ToString ()];
				passData ["level"] = playerAchievementLevelList [index];
				SceneManager.Instance.PushScene ("LineupAchievementInformationScene", null, passData);
			});
			cellView.transform.localPosition = new Vector2(xPos, yPos);
		}

		UIUtils.SetScrollRrectListener (m_scrollRect, m_panDownIconRight, m_panDownIconLeft);
	}

	public void SetActive(bool isActive)
	{
		ObjectInstance.SetActive(isActive);
	}
}
