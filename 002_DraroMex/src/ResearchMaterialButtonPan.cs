/*
 * Wraps one instance of the research material button prefab, which shows a stack of one material.
 * Create caches the child widgets. RefreshData binds separate add and minus actions and draws the
 * material through its DummyFighter. ChangeSelectState switches the look and shows how many units
 * are left. Create must run before the other two methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;
using Britero;

public class ResearchMaterialButtonPan
{
	////////////////////// UI //////////////////////
	
	private Button m_btnMinus;
	private Button m_btnFighter;
	private Image m_imgFighter;
	private Image m_imgTop;
	private Text m_txtAmount;
	private Text m_txtFighterNameShadow;
	private Text m_txtFighterName;
	
	private Image m_btnBg;

	////////////////////// UI //////////////////////

	private static readonly Color defaultSelectedBgColor = new Color(48f / 255.0f, 176f / 255.0f, 168f / 255.0f, 180f / 255.0f);

	public ResearchMaterialButtonPan()
	{
	}
	
	public GameObject Create(Scene scene, GameObject parent)
	{
		GameObject gameObjectInstance = scene.InstantiatePrefab(parent, "UI/Research/research_material_button");
		
		m_btnMinus = Scene.FindChildObject(gameObjectInstance, "btn_minus").GetComponent<Button>();
		m_btnFighter = Scene.FindChildObject(gameObjectInstance, "btn_fighter").GetComponent<Button>();
		
		m_imgFighter = Scene.FindChildObject(gameObjectInstance, "img_fighter").GetComponent<Image>();
		m_imgTop = Scene.FindChildObject(gameObjectInstance, "img_top").GetComponent<Image>();
		m_txtAmount = Scene.FindChildObject(gameObjectInstance, "txt_amount").GetComponent<Text>();
		m_txtFighterNameShadow = Scene.FindChildObject(gameObjectInstance, "txt_fighter_name_shadow").GetComponent<Text>();
		m_txtFighterName = Scene.FindChildObject(gameObjectInstance, "txt_fighter_name").GetComponent<Text>();
		
		// The Image on the material button itself, which ChangeSelectState recolors.
		m_btnBg = m_btnFighter.gameObject.GetComponent<Image>();
		
		return gameObjectInstance;
	}
	
	public void RefreshData(FighterMaterial fighterMaterial, UnityAction action, UnityAction minusAction)
	{
		// The add and minus actions are bound separately; a null action leaves that button
		// unbound.
		if(action != null) {
            Scene.AddButtonAction(m_btnFighter, action);
        }

		if(minusAction != null) {
            Scene.AddButtonAction(m_btnMinus, minusAction);
        }

		// The material is drawn through its DummyFighter, which supplies the icon, the rating
		// frame and the name.
		Fighter fighter = fighterMaterial.DummyFighter;
		int rating = (int)fighter.StaticData["rating"];
		
		m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
		m_imgTop.sprite = UIUtils.GetRatingSmallEdgeSprite(rating);
		// The initial amount has an "x" prefix; for example, 5 units show as "x5".
		m_txtAmount.text = "x" + fighterMaterial.Count;
		m_txtFighterNameShadow.text = fighter.GetName();
		m_txtFighterNameShadow.color = Color.black;
		m_txtFighterName.text = fighter.GetName();
		m_txtFighterName.color = UIUtils.GetRatingColor(rating);

		// Every refresh starts with the minus button hidden.
		m_btnMinus.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// count is the number of units left after the current picks.
	/// </summary>
	public void ChangeSelectState(bool isSelect, int count)
	{
		if(isSelect) {
			m_btnBg.color = defaultSelectedBgColor;
			m_btnMinus.gameObject.SetActive(true);
		}
		else {
			m_btnBg.color = Color.black;
			m_btnMinus.gameObject.SetActive(false);
		}

		// Unlike RefreshData, this writes the bare number with no "x", so 3 units left show as
		// "3".
		m_txtAmount.text = count.ToString();
	}
}
