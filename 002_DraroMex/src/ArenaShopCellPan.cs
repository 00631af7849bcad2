/*
 * One row of the arena shop list. It reuses the black-market gift cell prefab, re-anchored to its
 * parent's top edge. Create caches the cell's parts, RefreshData fills them from one store entry
 * and attaches the tap action, and SetSelected swaps the colour scheme to mark the chosen row.
 * Create must run before the other two methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;
using Britero;
using Britero.Core;

public class ArenaShopCellPan
{
	/// <summary>
	/// Background and price-label colours for the unselected scheme. SetSelected switches back to
	/// these.
	/// </summary>
	private static readonly Color defaultBlackColor = new Color (0.0f, 0.0f, 0.0f, 0.7058824f);
	private static readonly Color defaultWhiteColor = new Color (1.0f, 1.0f, 1.0f, 0.7058824f);
	private static readonly Color defaultBlueColor = new Color (0.29803923f, 0.99215686F, 0.9490196f, 1.0f);
	private static readonly Color defaultRedColor = new Color (0.9882353f, 0.35686275f, 0.49803922f, 1.0f);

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

	public GameObject ObjectInstance;

	private Scene m_scene;

	public GameObject Create (Scene scene, GameObject prent)
	{
		m_scene = scene;
		ObjectInstance = scene.InstantiatePrefab (prent, "UI/Blackmarket/blackmarket_gift_cell");
		RectTransform rectTransform = ObjectInstance.transform as RectTransform;
		// Pinning the anchors and pivot to the top lets the list place rows by their top edge.
		rectTransform.anchorMin = new Vector2 (rectTransform.anchorMin.x, 1.0f);
		rectTransform.anchorMax = new Vector2 (rectTransform.anchorMax.x, 1.0f);
		rectTransform.pivot = new Vector2 (rectTransform.pivot.x, 1.0f);
		
		m_btnItem = ObjectInstance.GetComponent<Button> ();
		m_imgBg = ObjectInstance.GetComponent<Image> ();
		m_holderItem = Scene.FindChildObject (ObjectInstance, "holder_item");
		m_holderGift = Scene.FindChildObject (ObjectInstance, "holder_gift");
		m_txtVip = Scene.FindChildObject (ObjectInstance, "txt_vip").GetComponent<Text> ();
		m_strOnSaleTimeRemain = Scene.FindChildObject (ObjectInstance, "str_on_sale_time_remain").GetComponent<Text> ();
		m_txtOnSaleTimeRemain = Scene.FindChildObject (ObjectInstance, "txt_on_sale_time_remain").GetComponent<Text> ();
		m_txtBuyLimit = Scene.FindChildObject (ObjectInstance, "txt_buy_limit").GetComponent<Text> ();
		m_txtTimesNow = Scene.FindChildObject (ObjectInstance, "txt_times_now").GetComponent<Text> ();
		m_txtTimesAll = Scene.FindChildObject (ObjectInstance, "txt_times_all").GetComponent<Text> ();
		m_txtName = Scene.FindChildObject (ObjectInstance, "txt_name").GetComponent<Text> ();
		m_txtDescription = Scene.FindChildObject (ObjectInstance, "txt_description").GetComponent<Text> ();
		m_strCoinUsed = Scene.FindChildObject (ObjectInstance, "str_coin_used").GetComponent<Text> ();
		m_txtCoinUsed = Scene.FindChildObject (ObjectInstance, "txt_coin_used").GetComponent<Text> ();
		m_strOnSaleCoins = Scene.FindChildObject (ObjectInstance, "str_on_sale_coins").GetComponent<Text> ();
		m_txtOnSaleCoins = Scene.FindChildObject (ObjectInstance, "txt_on_sale_coins").GetComponent<Text> ();
		return ObjectInstance;
	}

	/// <summary>
	/// Reads one store entry: rank limit, point cost, prize type id and count, and the daily and
	/// total buy limits. A limit of -1 means unlimited.
	/// </summary>
	public void RefreshData (JsonData storePvpItem, int dailyBuyCount, int totalBuyCount, UnityAction action)
	{
		int vipLimit = (int)storePvpItem ["rank_limit"];
		int pointNeeded = (int)storePvpItem ["point_needed"];
		string itemTypeId = (string)storePvpItem ["id_prize"];
		int itemCount = (int)storePvpItem ["prize_num"];
		int dailyBuyLimit = (int)storePvpItem ["daily_limit"];
		int totalBuyLimit = (int)storePvpItem ["total_limit"];

		// Item
		GameObject itemCell = UIUtils.CreateCellByType (m_scene, ObjectInstance, itemTypeId, itemCount, true);
		itemCell.transform.localPosition = m_holderItem.transform.localPosition;

		// OnSale
		m_strOnSaleTimeRemain.gameObject.SetActive (false);
		m_txtOnSaleTimeRemain.gameObject.SetActive (false);

		// Vip
		if (vipLimit > 0) {
			m_txtVip.gameObject.SetActive (true);
			m_txtVip.text = string.Format (TextData.Instance ["pvp_store_rank_limit"], vipLimit);
		} else {
			m_txtVip.gameObject.SetActive (false);
		}

		// Limit Buy
		if (dailyBuyLimit == -1 && totalBuyLimit == -1) {
			m_txtBuyLimit.gameObject.SetActive (false);
			m_txtTimesNow.gameObject.SetActive (false);
			m_txtTimesAll.gameObject.SetActive (false);
		} else if (dailyBuyLimit > 0) {
			m_txtBuyLimit.gameObject.SetActive (true);
			m_txtTimesNow.gameObject.SetActive (true);
			m_txtTimesAll.gameObject.SetActive (true);
			m_txtBuyLimit.text = TextData.Instance ["today_buy_limit"];
			m_txtTimesNow.text = dailyBuyCount.ToString ();
			m_txtTimesAll.text = "/" + dailyBuyLimit;
		} else if (totalBuyLimit > 0) {
			m_txtBuyLimit.gameObject.SetActive (true);
			m_txtTimesNow.gameObject.SetActive (true);
			m_txtTimesAll.gameObject.SetActive (true);
			m_txtBuyLimit.text = TextData.Instance ["total_buy_limit"];
			m_txtTimesNow.text = totalBuyCount.ToString ();
			m_txtTimesAll.text = "/" + totalBuyLimit.ToString ();
		}
		
		// Item
		int typeKey = int.Parse (itemTypeId.Substring (0, itemTypeId.Length - 4));
		if (typeKey == (int)DataMgr.Instance.TypeData ["item"]) {
			m_txtDescription.text = TextData.Instance ["desc_" + itemTypeId];
		} else {
			m_txtDescription.text = TextData.Instance ["desc_pvp_" + itemTypeId];
		}

		// Name
		m_txtName.text = GameUtils.GetNameByTypeId (itemTypeId);

		// Coins Used
		m_txtCoinUsed.text = pointNeeded.ToString ();
		m_txtOnSaleCoins.text = pointNeeded.ToString ();
		
		// String
		m_strCoinUsed.text = TextData.Instance ["pvp_score_used"];
		m_strOnSaleCoins.gameObject.SetActive (false);
		m_txtOnSaleCoins.gameObject.SetActive (false);

		// The tap action comes from the caller; this row does not change its own selection.
		Scene.AddButtonAction (m_btnItem, action);
	}

	/// <summary>
	/// Selected rows get a light background with black text. Unselected rows get a dark translucent
	/// background with white text, a blue cost label and a red cost value.
	/// </summary>
	public void SetSelected (bool isSelected)
	{
		if (isSelected) {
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
