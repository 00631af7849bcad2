/*
 * Popup for choosing how many of a store item to buy. Enter reads the selected item, the buy
 * limit, the unit gold price and a success callback from data, starts the count at 1, and binds
 * plus, minus and confirm. Plus caps the count at buyLimit, minus floors it at 0, and both refresh
 * the count and the cost shown (count × item Coins). Confirm checks the player's coins against
 * gold × count. If that is short, it closes and shows a prompt; otherwise it sends the purchase,
 * then records it, calls the callback and closes.
 */
using Britero;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlackmarketBuyCountScene : Scene
{
	private Text m_txtBuyCount;
	private Text m_txtCoins;
	private Button m_btnPlus;
	private Button m_btnMinus;
	private Button m_btnConfirm;
	private Button m_btnBack;

	private int m_buyCount;

	public BlackmarketBuyCountScene()
	{
		CacheGroupName = "blackmarket";
	}

	public override GameObject Create ()
	{
		CreateFromPrefab (Game.Instance.PopupCanvasObject, "UI/Blackmarket/blackmarket_buy_count");

		m_txtBuyCount = FindChildObject("txt_buy_count").GetComponent<Text> ();
		m_txtCoins = FindChildObject("txt_coins").GetComponent<Text>();
		m_btnPlus = FindChildObject("btn_plus").GetComponent<Button> ();
		m_btnMinus = FindChildObject("btn_minus").GetComponent<Button> ();
		m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button> ();
		m_btnBack = FindChildObject("btn_back").GetComponent<Button> ();

		AddButtonAction(m_btnBack, () => { 
			SceneManager.Instance.PopScene(false); 
		}, true);

		return RootObject;
	}
	public override void Enter (string option, Dictionary<string,object> data)
	{
		base.Enter (option, data);

		// Every key is required. The buttons are bound here, not in Create, because their lambdas
		// capture this entry's item, limit, price and callback.
		StoreItemBuy storeItemBuySelected = (StoreItemBuy)data ["m_storeItemBuySelected"];
		int buyLimit = (int)data ["buyLimit"];
		int gold = (int)data ["gold"];
		HttpManager.SuccessHandler onSuccess = (HttpManager.SuccessHandler)data ["onSuccess"];

		m_buyCount = 1;
		m_txtBuyCount.text = m_buyCount.ToString ();
		m_txtCoins.text = (m_buyCount * storeItemBuySelected.Coins).ToString ();
		AddButtonAction (m_btnPlus, () => {
			m_buyCount++;
			m_buyCount = m_buyCount > buyLimit ? buyLimit : m_buyCount;
			m_txtBuyCount.text = m_buyCount.ToString ();
			m_txtCoins.text = (m_buyCount * storeItemBuySelected.Coins).ToString ();
		}, true);
		AddButtonAction (m_btnMinus, () => {
			m_buyCount--;
			m_buyCount = m_buyCount < 0 ? 0 : m_buyCount;
			m_txtBuyCount.text = m_buyCount.ToString ();
			m_txtCoins.text = (m_buyCount * storeItemBuySelected.Coins).ToString ();
		}, true);

		AddButtonAction (m_btnConfirm, () => {
			PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
			// For example, with gold 50 and a count of 3, fewer than 150 coins closes the popup
			// before any request is sent.
			if (playerInfo.coins < gold * m_buyCount)
			{
				SceneManager.Instance.PopScene (false);
				UIUtils.ShowPrompt (null, "no_enough_coins");
				return;
			}
			// The popup only closes on a successful purchase; no failure handler is passed.
			HttpClient.BuyStoreItem (storeItemBuySelected.TypeKey, m_buyCount, (LitJson.JsonData jsonData) => { 
				TalkingGameManager.OnPurchase(storeItemBuySelected.TypeKey, m_buyCount, gold);
				onSuccess.Invoke(jsonData);
				SceneManager.Instance.PopScene(false); 
			}, null);
		}, true);

	}
	public override void Exit ()
	{
		m_anim.SetTrigger ("out");
	}
}
