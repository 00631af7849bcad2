/*
 * Wraps one instance of the research fighter button prefab. Create instantiates the prefab and
 * caches its child widgets. RefreshData binds the tap action and draws the fighter.
 * ChangeSelectState switches between the selected and unselected looks. Create must run first,
 * because the other two methods use the cached fields.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;
using Britero;

public class ResearchFighterButtonPan
{
	////////////////////// UI //////////////////////
	
	private Button m_btnMinus;
	private Button m_btnFighter;
	private Image m_imgFighter;
	private Image m_imgTop;
	private Text m_txtLevel;
	private Text m_txtFighterNameShadow;
	private Text m_txtFighterName;

	private Image m_btnBg;

	////////////////////// UI //////////////////////

	private static readonly Color defaultSelectedBgColor = new Color(48f / 255.0f, 176f / 255.0f, 168f / 255.0f, 180f / 255.0f);

	public ResearchFighterButtonPan()
	{
	}
	
	public GameObject Create(Scene scene, GameObject parent)
	{
		GameObject gameObjectInstance = scene.InstantiatePrefab(parent, "UI/Research/research_fighter_button");

		m_btnMinus = Scene.FindChildObject(gameObjectInstance, "btn_minus").GetComponent<Button>();
		m_btnFighter = Scene.FindChildObject(gameObjectInstance, "btn_fighter").GetComponent<Button>();
		
		m_imgFighter = Scene.FindChildObject(gameObjectInstance, "img_fighter").GetComponent<Image>();
		m_imgTop = Scene.FindChildObject(gameObjectInstance, "img_top").GetComponent<Image>();
		m_txtLevel = Scene.FindChildObject(gameObjectInstance, "txt_level").GetComponent<Text>();
		m_txtFighterNameShadow = Scene.FindChildObject(gameObjectInstance, "txt_fighter_name_shadow").GetComponent<Text>();
		m_txtFighterName = Scene.FindChildObject(gameObjectInstance, "txt_fighter_name").GetComponent<Text>();
		
		// The Image on the fighter button itself, which ChangeSelectState recolors.
		m_btnBg = m_btnFighter.gameObject.GetComponent<Image>();

		return gameObjectInstance;
	}
	
	public void RefreshData(Fighter fighter, UnityAction action)
	{
		// The card and the minus button get the same action, so both run the scene's toggle
		// handler; a null action leaves both unbound.
		if(action != null) {
			// “-”按钮和按钮面板复用，一个按钮可以选中一个卡牌和取消选中该卡牌
			Scene.AddButtonAction(m_btnFighter, action);
			Scene.AddButtonAction(m_btnMinus, action);
		}

		int rating = (int)fighter.StaticData["rating"];
		
		m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
		m_imgTop.sprite = UIUtils.GetRatingSmallEdgeSprite(rating);
		m_txtLevel.text = fighter.Level.ToString();
		m_txtFighterNameShadow.text = fighter.GetName();
		// The shadow text is always black, while the main name takes the color for the fighter's
		// rating.
		m_txtFighterNameShadow.color = Color.black;
		m_txtFighterName.text = fighter.GetName();
		m_txtFighterName.color = UIUtils.GetRatingColor(rating);

		// Refreshing always hides the minus button but does not reset the background color.
		m_btnMinus.gameObject.SetActive(false);
	}

	public void ChangeSelectState(bool isSelect)
	{
		// Being selected shows the tint and the minus button; being unselected shows black and
		// hides it.
		if(isSelect) {
			m_btnBg.color = defaultSelectedBgColor;
			m_btnMinus.gameObject.SetActive(true);
		}
		else {
			m_btnBg.color = Color.black;
			m_btnMinus.gameObject.SetActive(false);
		}
	}
}
