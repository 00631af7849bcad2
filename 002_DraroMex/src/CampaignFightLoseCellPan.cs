/*
 * Wraps one fight-lose cell prefab. Create instantiates it and reads its button, image and label,
 * and it must precede RefreshData, which wires the click action and picks the sprite named
 * btn_fightlose_ plus the index.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignFightLoseCellPan {
	
	private Button m_btnFightLose;
	private Image m_imgFightLose;
	private Text m_txtFightLose;
	
	public GameObject ObjectInstance { get; private set; }
	public CampaignFightLoseCellPan() {}
	
	public GameObject Create(Britero.Scene scene, GameObject parent) {		
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/Campaign/campaign_fight_lose_cell" , true);
		
		m_btnFightLose = Britero.Scene.FindChildObject(ObjectInstance, "btn_fight_lose").GetComponent<Button>();
		// The Image and the Button both come from the same btn_fight_lose object.
		m_imgFightLose = Britero.Scene.FindChildObject(ObjectInstance, "btn_fight_lose").GetComponent<Image>();
		m_txtFightLose = Britero.Scene.FindChildObject(ObjectInstance, "txt_fight_lose").GetComponent<Text>();
		
		return ObjectInstance;
	}
	
	public void RefreshData(int index, string name, UnityEngine.Events.UnityAction action) {
		
		Britero.Scene.AddButtonAction(m_btnFightLose, action, true);
		
		m_imgFightLose.sprite = UIUtils.GetUISprite("btn_fightlose_" + index);
		m_txtFightLose.text = name;
	}
}
