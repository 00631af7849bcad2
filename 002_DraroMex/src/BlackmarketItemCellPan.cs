/*
 * Builds and fills one row of the black-market item list from a prefab instance. Create must run
 * first, because it instantiates the row and caches every child widget that RefreshData and
 * ChangeSelectState later write to. RefreshData turns a StoreItemBuy into an icon, a name and a
 * description, a purchase-limit counter and a price block, using the item's type data and the
 * player's current VIP level. ChangeSelectState only recolours the cached widgets to show a
 * highlighted or a normal row. The owning list pan decides when a row is selected and calls it.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Britero;

public class BlackmarketItemCellPan
{
	private Button m_btnItem;
	private Image m_imgBg;
	private Text m_txtVip;
	private GameObject m_holderItem;
	private GameObject m_holderGift;
	private Text m_strOnSaleTimeRemain;
	private Text m_txtOnSaleTimeRemain;
	private Text m_txtBuyLimit;
	private Text m_txtTimesNow;
	private Text m_txtTimesAll;
	private Text m_txtName;
	private Text m_txtDescription;
	private Text m_strCoinUsed;
	private Text m_txtCoinUsed;
	private Text m_strOnSaleCoins;
	private Text m_txtOnSaleCoins;

	private ItemCellPan m_itemCellPan;

	private Scene m_scene;

	public GameObject ObjectInstance {
		get;
		private set;
	}
	
	/// <summary>
	/// Colours applied by ChangeSelectState. The two background colours have alpha below 1, so the
	/// row background stays partly see-through.
	/// </summary>
	private static readonly Color defaultBlackColor = new Color(0, 0, 0, 0.7058824f);
	private static readonly Color defaultWhiteColor = new Color(1, 1, 1, 0.7058824f);
	private static readonly Color defaultBlueColor = new Color(0.2980392f, 0.9921569f, 0.9490196f, 1.0f);
	private static readonly Color defaultRedColor = new Color(0.9882353f, 0.3568628f, 0.4980392f, 1.0f);
	
	/// <summary>
	/// Instantiates the row prefab under parent and caches its widgets. Each child is looked up by
	/// name, so renaming a child in the prefab breaks this lookup. Returns the new instance so the
	/// caller can position it.
	/// </summary>
	public GameObject Create(Scene scene, GameObject parent)
	{
		m_scene = scene;
		
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/Blackmarket/blackmarket_gift_cell");
		
		m_btnItem = ObjectInstance.GetComponent<Button>();
		m_imgBg = ObjectInstance.GetComponent<Image>();
		m_holderItem = Scene.FindChildObject(ObjectInstance, "holder_item");
		m_holderGift = Scene.FindChildObject(ObjectInstance, "holder_gift");
		m_txtVip = Scene.FindChildObject(ObjectInstance, "txt_vip").GetComponent<Text>();
		m_strOnSaleTimeRemain = Scene.FindChildObject(ObjectInstance, "str_on_sale_time_remain").GetComponent<Text>();
		m_txtOnSaleTimeRemain = Scene.FindChildObject(ObjectInstance, "txt_on_sale_time_remain").GetComponent<Text>();
		m_txtBuyLimit = Scene.FindChildObject(ObjectInstance, "txt_buy_limit").GetComponent<Text>();
		m_txtTimesNow = Scene.FindChildObject(ObjectInstance, "txt_times_now").GetComponent<Text>();
		m_txtTimesAll = Scene.FindChildObject(ObjectInstance, "txt_times_all").GetComponent<Text>();
		m_txtName = Scene.FindChildObject(ObjectInstance, "txt_name").GetComponent<Text>();
		m_txtDescription = Scene.FindChildObject(ObjectInstance, "txt_description").GetComponent<Text>();
		m_strCoinUsed = Scene.FindChildObject(ObjectInstance, "str_coin_used").GetComponent<Text>();
		m_txtCoinUsed = Scene.FindChildObject(ObjectInstance, "txt_coin_used").GetComponent<Text>();
		m_strOnSaleCoins = Scene.FindChildObject(ObjectInstance, "str_on_sale_coins").GetComponent<Text>();
		m_txtOnSaleCoins = Scene.FindChildObject(ObjectInstance, "txt_on_sale_coins").GetComponent<Text>();
		
		return ObjectInstance;
	}
	
	/// <summary>
	/// Writes one StoreItemBuy into the row. The click action is only registered when it is
	/// non-null.
	/// </summary>
	public void RefreshData(StoreItemBuy storeItemBuy, BlackmarketItemPan.PanType panType, UnityAction action = null)
	{
		if (action != null)
		{
			Scene.AddButtonAction(m_btnItem, action, true);
		}
		
		int nPlayerVip = GameData.Instance.CurrentPlayerData.mPlayerInfo.vip;
		
		// The item's type entry is looked up by the store entry's TypeKey. A throwaway Item is
		// built from its id only to query names and limits.
		JsonData itemTypeJd = DataMgr.Instance.ItemType[storeItemBuy.TypeKey];
		
		Item item = Item.MakeDummyItem((string)itemTypeJd["id"]);
		
		// A fresh icon cell is created on every call and placed where the prefab's holder_item
		// marker sits.
		GameObject goItem = UIUtils.CreateCellByType(m_scene, ObjectInstance, item.ItemKey, 1, true);
		goItem.transform.localPosition = m_holderItem.transform.localPosition;

		// The sale-time labels are hidden every time and nothing here turns them back on.
		m_strOnSaleTimeRemain.gameObject.SetActive(false);
		m_txtOnSaleTimeRemain.gameObject.SetActive(false);
		
		// A daily limit takes precedence over a total limit when the item has both, and the
		// counter shows only one of them. With no limit at all, the VIP and counter widgets are
		// hidden.
		if (!(item.HaveDailyBuyLimit() || item.HaveTotalBuyLimit()))
		{
			m_txtVip.gameObject.SetActive(false);
			m_txtBuyLimit.gameObject.SetActive(false);
			m_txtTimesNow.gameObject.SetActive(false);
			m_txtTimesAll.gameObject.SetActive(false);
		} else if (item.HaveDailyBuyLimit())
		{
			m_txtBuyLimit.gameObject.SetActive(true);
			m_txtTimesNow.gameObject.SetActive(true);
			m_txtTimesAll.gameObject.SetActive(true);
			
			int nDailyBuyVipMinLevel = item.GetDailyBuyVipMinLevel();
			// A minimum VIP level of 0 means no VIP requirement, so the unlock hint is hidden.
			if (nDailyBuyVipMinLevel != 0)
			{
				m_txtVip.gameObject.SetActive(true);
                m_txtVip.text = string.Format(TextData.Instance["vip_level_to_unlock"], nDailyBuyVipMinLevel);
			} else {
				m_txtVip.gameObject.SetActive(false);
			}

            m_txtBuyLimit.text = TextData.Instance["today_buy_limit"];
			// Counter reads as bought over allowed at the player's VIP level. For example,
			// DailyBuy 2 with a limit of 5 shows "2" and "/5".
			m_txtTimesNow.text = storeItemBuy.DailyBuy.ToString();
			m_txtTimesAll.text = "/" + item.GetDailyLimitValueByVip(nPlayerVip);
		} else if (item.HaveTotalBuyLimit()) {
			m_txtBuyLimit.gameObject.SetActive(true);
			m_txtTimesNow.gameObject.SetActive(true);
			m_txtTimesAll.gameObject.SetActive(true);

			int nTotalBuyVipMinLevel = item.GetTotalBuyVipMinLevel();
			if (nTotalBuyVipMinLevel != 0)
			{
				m_txtVip.gameObject.SetActive(true);
                m_txtVip.text = string.Format(TextData.Instance["vip_level_to_unlock"], nTotalBuyVipMinLevel);
			} else {
				m_txtVip.gameObject.SetActive(false);
			}

            m_txtBuyLimit.text = TextData.Instance["total_buy_limit"];
			m_txtTimesNow.text = storeItemBuy.TotalBuy.ToString();
			m_txtTimesAll.text = "/" + item.GetTotalLimitValueByVip(nPlayerVip);
		}

		m_txtName.text = item.GetName();
		
		m_txtDescription.text = item.GetDescription();
		
		m_txtCoinUsed.text = storeItemBuy.OriginalCoins.ToString();
		
		m_txtOnSaleCoins.text = storeItemBuy.Coins.ToString();
		
		// A price change switches the layout. For example, OriginalCoins 100 and Coins 80 labels
		// 100 as the original price and shows 80 beside it. Equal prices show only the first
		// figure, labelled as the cost.
		if (storeItemBuy.OriginalCoins != storeItemBuy.Coins)
		{
            m_strCoinUsed.text = TextData.Instance["ori_coins"];
			m_strOnSaleCoins.gameObject.SetActive(true);
			m_txtOnSaleCoins.gameObject.SetActive(true);
		} else {
			m_strCoinUsed.text = TextData.Instance["coin_used"];
			m_strOnSaleCoins.gameObject.SetActive(false);
			m_txtOnSaleCoins.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Selected rows get a light background with all-black text. Unselected rows get a dark
	/// background with white text and blue/red price accents. Until the first call, the prefab's
	/// own colours are shown.
	/// </summary>
	public void ChangeSelectState(bool isSelect)
	{
		if (isSelect)
		{
			m_imgBg.color = defaultWhiteColor;
			m_txtVip.color = Color.black;
			m_txtName.color = Color.black;
			m_txtDescription.color = Color.black;
			m_strOnSaleTimeRemain.color = Color.black;
			m_txtOnSaleTimeRemain.color = Color.black;
			m_txtBuyLimit.color = Color.black;
			m_txtTimesNow.color = Color.black;
			m_txtTimesAll.color = Color.black;
			m_strCoinUsed.color = Color.black;
			m_txtCoinUsed.color = Color.black;
			m_strOnSaleCoins.color = Color.black;
			m_txtOnSaleCoins.color = Color.black;
		} else {
			m_imgBg.color = defaultBlackColor;
			m_txtVip.color = Color.white;
			m_txtName.color = Color.white;
			m_txtDescription.color = Color.white;
			m_strOnSaleTimeRemain.color = Color.white;
			m_txtOnSaleTimeRemain.color = Color.white;
			m_txtBuyLimit.color = Color.white;
			m_txtTimesNow.color = Color.white;
			m_txtTimesAll.color = Color.white;
			m_strCoinUsed.color = defaultBlueColor;
			m_txtCoinUsed.color = defaultRedColor;
			m_strOnSaleCoins.color = defaultBlueColor;
			m_txtOnSaleCoins.color = Color.white;
		}
	}
}
