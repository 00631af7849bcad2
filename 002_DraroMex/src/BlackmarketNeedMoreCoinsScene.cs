/*
 * Popup telling the player how many coins they lack. It is built on the popup canvas, and the
 * amount arrives through Enter. Recharge pops the popup and then casts the scene now on top to
 * BlackmarketBaseScene to switch it to the recharge tab. That only works when this popup was
 * pushed over that scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Britero;
using LitJson;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Popup showing how many coins are missing; recharge opens the recharge tab, cancel closes it.
/// </summary>
public class BlackmarketNeedMoreCoinsScene : Scene {
	private Text m_txtCoins;
	private Button m_btnRecharge;
	private Button m_btnCancel;

	public BlackmarketNeedMoreCoinsScene()
	{
		CacheGroupName = "blackmarket";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Blackmarket/blackmarket_need_more_coins");

		m_txtCoins = this.FindChildObject("txt_coins").GetComponent<Text>();
		m_btnRecharge = this.FindChildObject("btn_recharge").GetComponent<Button>();
		m_btnCancel = this.FindChildObject("btn_cancel").GetComponent<Button>();

    	AddButtonAction(m_btnRecharge, () => {
    		SceneManager.Instance.PopScene();
    		((BlackmarketBaseScene)SceneManager.Instance.CurrentScene).ChangeTab(BlackmarketBaseScene.TabType.RECHARGE);
    	}, true);
    	
    	AddButtonAction(m_btnCancel, () => {
    		SceneManager.Instance.PopScene();
    	}, true);

		return RootObject;
	}
	
	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		// data must contain "coinsNeeded" as a boxed int, or the lookup or unboxing throws.
		m_txtCoins.text = ((int)data["coinsNeeded"]).ToString();
    }
    
	public override void Exit()
	{
    	// Exit only fires the animator's "out" trigger and does not call base.Exit.
    	RootObject.GetComponent<Animator>().SetTrigger("out");
	}
}
