/*
 * Builds one recharge offer row and runs its payment flow. RefreshData reads a PayItem by index
 * and splits its coin total into a base amount, price × 10, and a bonus, the remainder. The button
 * hands the purchase to the SDK and reacts to its result. On success it reloads the player's coins
 * from the server before calling the owner's callback, which rebuilds the list.
 */
using LitJson;
using UnityEngine; 
using UnityEngine.Events;
using UnityEngine.UI;
using Britero;
using supersdkUnity;

public class BlackmarketRechargeCellPan
{
	private Text m_txtMoney;
	private Text m_txtBuyCoins;
	private Text m_txtAddedCoins;
	private Text m_txtActivityInfo;
	private Button m_btnRecharge;
	private GameObject m_panFirstRechargeRewardTip;

	private Scene m_scene;

	private GameObject ObjectInstance {
		get;
		set;
	}
	
	public GameObject Create(Scene scene, GameObject parent)
	{
		m_scene = scene;
		
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/Blackmarket/blackmarket_recharge_cell");
		
		m_txtMoney = Scene.FindChildObject(ObjectInstance, "txt_money").GetComponent<Text>();
		m_txtBuyCoins = Scene.FindChildObject(ObjectInstance, "txt_buy_coins").GetComponent<Text>();
		m_txtAddedCoins = Scene.FindChildObject(ObjectInstance, "txt_added_coins").GetComponent<Text>();
		m_txtActivityInfo = Scene.FindChildObject(ObjectInstance, "txt_activity_info").GetComponent<Text>();
		m_btnRecharge = Scene.FindChildObject(ObjectInstance, "btn_recharge").GetComponent<Button>();
		m_panFirstRechargeRewardTip = Scene.FindChildObject(ObjectInstance, "pan_first_recharge_reward_tip");

    	return ObjectInstance;
	}
	
	/// <summary>
	/// index must be a valid position in PayCenter.Instance.PayItems.
	/// </summary>
	public void RefreshData(int index, UnityAction callback)
	{
		DraroMex.PayItem payItem = DraroMex.PayCenter.Instance.PayItems[index];

		m_txtMoney.text = payItem.PriceTitle;
		// For example, StatPrice 6 and Bucks 70 show 60 base coins and 10 added.
		m_txtBuyCoins.text = (payItem.StatPrice * 10f).ToString();
		m_txtAddedCoins.text = (payItem.Bucks - payItem.StatPrice * 10f).ToString();
		
		m_txtActivityInfo.gameObject.SetActive(false);

    	Scene.AddButtonAction(m_btnRecharge, () => {
			// The waiting overlay is hidden as soon as the SDK reports any result. Results other
			// than the four handled leave only that effect.
			UIUtils.ShowWaiting();
			SDKHelper.Pay(payItem.ProductId, payItem.Bucks, payItem.StatPrice, (supersdkUnity.SuperSDKPayAction result) => {
				UIUtils.HideWaiting();
				if (result == SuperSDKPayAction.PaySuccess)
				{
					// On success, coins are re-fetched, player data is updated and a message box
					// is shown, and only then does the callback run.
					HttpClient.CheckPlayerCoins((LitJson.JsonData data) => {
						GameData.Instance.CurrentPlayerData.UpdateAll(data);
			            UIUtils.ShowMessageBox(TextData.Instance["pay_success"], "OK");
			            callback();
					});
				} else if (result == SuperSDKPayAction.PayFail) {
					UIUtils.ShowPrompt(m_scene, "pay_fail_buy");
				} else if (result == SuperSDKPayAction.WxPaying) {
					SuperSDKTools.OnPaying();
				} else if (result == SuperSDKPayAction.WxPayCheck) {
					SuperSDKTools.OnPayWaitCheck();
				}
			});
    	}, true);
	}

	public void SetActive(bool isActive)
	{
		ObjectInstance.SetActive(isActive);
	}
}
