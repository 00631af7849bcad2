/*
 * Drives one enemy row of the blood war choose difficulty list. It builds the row from a prefab,
 * fills it from an EnemyBloodWar entry, and switches it between a selected and an unselected look.
 * Create must run first, since RefreshData and SetSelected use the widgets it caches. The owning
 * scene calls RefreshData with a click action, then SetSelected(false), and calls SetSelected
 * again as the selection moves.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LitJson;

public class BloodWarDifficultyFighterButtonPan
{
	/// <summary>
	/// Channels are given as 0-255 byte values and divided by 255 to get Unity's 0-1 range.
	/// </summary>
	private static readonly Color defaultBlueColor = new Color(0x4C / 255.0f, 0xFD / 255.0f, 0xF2 / 255.0f);
	private static readonly Color defaultGreenColor = new Color(0xAA / 255.0f, 0xFA / 255.0f, 0xA5 / 255.0f);
	
	public GameObject ObjectInstance 
	{
		get;
		private set;
	}
	
	private Image m_imgBg;
	private Button m_btnCellButton;

	private Text m_txtFighterName;
	private Text m_txtBattleDifficulty;
	private Text m_txtNumberVs;
	private Text m_strVs;
	private Text m_txtVsNumber;
	private Text m_txtAward;

	private Image m_imgFighter;
	private Animation m_aniFighter;
	private GameObject m_effFighterSelected;

	public BloodWarDifficultyFighterButtonPan(){}
	
	public GameObject Create(Britero.Scene scene, GameObject parent)
	{
		// The row is created under the given parent through the scene's prefab loader; its root
		// carries the background Image and the click Button.
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/Bloodwar/bloodwar_difficulty_fighter_btn");
		
		m_imgBg = ObjectInstance.GetComponent<Image>();
		m_btnCellButton = ObjectInstance.GetComponent<Button>();
		
		m_txtFighterName = Britero.Scene.FindChildObject(ObjectInstance, "txt_fighter_name").GetComponent<Text>();
		m_txtBattleDifficulty = Britero.Scene.FindChildObject(ObjectInstance, "txt_battle_difficulty").GetComponent<Text>();
		m_txtNumberVs = Britero.Scene.FindChildObject(ObjectInstance, "txt_number_vs").GetComponent<Text>();
		m_strVs = Britero.Scene.FindChildObject(ObjectInstance, "str_vs").GetComponent<Text>();
		m_txtVsNumber = Britero.Scene.FindChildObject(ObjectInstance, "txt_vs_number").GetComponent<Text>();
		m_txtAward = Britero.Scene.FindChildObject(ObjectInstance, "txt_award").GetComponent<Text>();
		
		m_imgFighter = Britero.Scene.FindChildObject(ObjectInstance, "img_fighter").GetComponent<Image>();
		// The portrait object holds both the Image and the Animation that plays while the row is
		// selected.
		m_aniFighter = Britero.Scene.FindChildObject(ObjectInstance, "img_fighter").GetComponent<Animation>();
		m_effFighterSelected = Britero.Scene.FindChildObject(ObjectInstance, "eff_ui_fighter_selected");

		return  ObjectInstance;
	}
	
	public void RefreshData(EnemyBloodWar enemyBloodWar, int index,  UnityAction action = null)
	{	
		// The difficulty label is always left blank.
		m_txtBattleDifficulty.text = string.Empty;
		m_txtNumberVs.text = "" + enemyBloodWar.PlayerCount;
		m_txtVsNumber.text = "" + enemyBloodWar.EnemyCount;
		// The award text is keyed by row position, not by enemy: row 2 reads
		// bloodwar_battle_award_2.
		m_txtAward.text = TextData.Instance["bloodwar_battle_award_" + index];
		
		JsonData data = BattleDataMgr.Instance.BloodWarEnemyData;
		string bloodwarType = enemyBloodWar.Id;
		// The enemy's Id selects its entry in the blood war enemy config, whose enemy_list is a
		// comma-separated list of fighter type ids.
		JsonData param = data[bloodwarType];
		string enemy_list = (string)param["enemy_list"];
		Fighter fighter = new Fighter();
		
		// Only the first entry is shown: for a,b,c the portrait and name come from a.
		fighter.InitForTypeID(enemy_list.Split(',')[0]);
		
		m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
		// Animation and selection effect are reset, but colors stay as they were until SetSelected
		// is called.
		m_aniFighter.Stop();
		m_effFighterSelected.SetActive(false);
		m_txtFighterName.text = fighter.GetName();
		
		// The click action passed by the scene is attached to the whole row's button.
		Britero.Scene.AddButtonAction(m_btnCellButton, action, true);
	}
	
	public void SetSelected(bool isSelected)
	{
		if (isSelected)
		{
			m_imgBg.color = Color.white;
			m_txtFighterName.color = Color.black;
			m_txtBattleDifficulty.color = Color.black;
			m_txtNumberVs.color = Color.black;
			m_strVs.color = Color.black;
			m_txtVsNumber.color = Color.black;
			m_txtAward.color = Color.black;
			m_aniFighter.Play();
			m_effFighterSelected.SetActive(true);
		}
		else
		{
			m_imgBg.color = Color.black;
			m_txtFighterName.color = defaultBlueColor;
			m_txtBattleDifficulty.color = defaultBlueColor;
			m_txtNumberVs.color = Color.white;
			m_strVs.color = defaultGreenColor;
			m_txtVsNumber.color = Color.white;
			m_txtAward.color = Color.white;
			m_aniFighter.Stop();
			m_effFighterSelected.SetActive(false);
		}
	}

}
