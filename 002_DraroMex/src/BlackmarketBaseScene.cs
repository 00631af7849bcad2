/*
 * Builds the black-market main screen: five tab toggles, each with its own content panel, plus
 * four shared action buttons. ChangeTab calls every tab handler and passes true only for the
 * chosen tab. That handler hides all panels and buttons, creates its panel on first use, refreshes
 * and shows it, and binds the shared buttons it needs to that panel. The other handlers only reset
 * their label colour. m_currentTab is kept between entries, and DidOut unloads the lists of the
 * item, gift-package and recharge panels after the exit animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

public class BlackmarketBaseScene : Scene
{
	private Toggle m_toggleFighter;
	private Toggle m_toggleItem;
	private Toggle m_toggleGiftPackage;
	private Toggle m_toggleRecharge;
	private Toggle m_toggleVip;
	private Text m_strFighter;
	private Text m_strItem;
	private Text m_strGiftPackage;
	private Text m_strRecharge;
	private Text m_strVip;
	private GameObject m_panContent;
	private Button m_btnSearchOnce;
	private Button m_btnSearchTen;
	private Button m_btnInformation;
	private Button m_btnBuy;


	public enum TabType
	{
		FIGHTER,
		ITEM,
		GIFTPACKAGE,
		RECHARGE,
		VIP,
	};
	/// <summary>
	/// Last selected tab; it survives Exit and re-Enter, so the screen reopens on the same tab
	/// unless Enter's data overrides it.
	/// </summary>
	private TabType m_currentTab;

	/// <summary>
	/// Panels start null and are each created once, on the first time their tab is selected, then
	/// reused.
	/// </summary>
	private BlackmarketFighterPan m_blackmarketFighterPan;
	private BlackmarketItemPan m_blackmarketItemPan;
	private BlackmarketItemPan m_blackmarketGiftPackagePan;
	private BlackmarketRechargePan m_blackmarketRechargePan;
	private BlackmarketVipListPan m_blackmarketVipListPan;

	public BlackmarketBaseScene()
	{
		CacheGroupName = "blackmarket";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Blackmarket/blackmarket_base");
		
		m_toggleFighter = FindChildObject("toggle_fighter").GetComponent<Toggle>();
		m_toggleItem = FindChildObject("toggle_item").GetComponent<Toggle>();
		m_toggleGiftPackage = FindChildObject("toggle_gift_package").GetComponent<Toggle>();
		m_toggleRecharge = FindChildObject("toggle_recharge").GetComponent<Toggle>();
		m_toggleVip = FindChildObject("toggle_vip").GetComponent<Toggle>();
		m_strFighter = FindChildObject("str_fighter").GetComponent<Text>();
		m_strItem = FindChildObject("str_item").GetComponent<Text>();
		m_strGiftPackage = FindChildObject("str_gift_package").GetComponent<Text>();
		m_strRecharge = FindChildObject("str_recharge").GetComponent<Text>();
		m_strVip = FindChildObject("str_vip").GetComponent<Text>();
		m_panContent = FindChildObject("pan_content");
		m_btnSearchOnce = FindChildObject("btn_search_once").GetComponent<Button>();
		m_btnSearchTen = FindChildObject("btn_search_ten").GetComponent<Button>();
		m_btnInformation = FindChildObject("btn_information").GetComponent<Button>();
		m_btnBuy = FindChildObject("btn_buy").GetComponent<Button>();

		AddToggleAction(m_toggleFighter, OnTabFighter);
		AddToggleAction(m_toggleItem, OnTabItem);
		AddToggleAction(m_toggleGiftPackage, OnTabGiftPackage);
		AddToggleAction(m_toggleRecharge, OnTabRecharge);
		AddToggleAction(m_toggleVip, OnTabVip);

		AddButtonAction("btn_back", () => {
			SceneManager.Instance.GoBack();
		}, true);

		// Default tab for the first Enter after the prefab is built.
		m_currentTab = TabType.FIGHTER;

		return RootObject;
	}

	/// <summary>
	/// Label colour for an unselected tab; the selected tab's label is set to black.
	/// </summary>
	private static readonly Color defaultToggleTextColor = new Color (255.0f/255.0f, 249.0f/255.0f, 186.0f/255.0f);

	public override void Enter (string option, Dictionary<string,object> data)
	{
		base.Enter (option, data);

		SceneManager.Instance.AddSharedScene ("TopBlackBg", null, null);
		SceneManager.Instance.AddSharedScene ("LoginBg", null, null);
		SceneManager.Instance.AddSharedScene ("TopInfoBar", null, null);
		// A non-null data must carry an int under "reinit": 0 forces the fighter tab, 1 the item
		// tab, and any other value keeps m_currentTab.
		if (data != null)
		{
			if((int)data["reinit"] == 0)
			{
				m_currentTab = TabType.FIGHTER;
			}else if((int)data["reinit"] == 1)
			{
				m_currentTab = TabType.ITEM;
			}
		}
		// The tab handlers run even if the toggles were already in this state, so the panel is
		// refreshed on every Enter.
		ChangeTab (m_currentTab);
	}

	public override void Exit ()
	{
		m_anim.SetTrigger ("out");
	}

	/// <summary>
	/// Only the fighter panel is told about losing or regaining the top of the scene stack, and
	/// only while it is shown.
	/// </summary>
	public override void OnLostTop(bool needRefresh)
	{
		if (m_blackmarketFighterPan != null && m_blackmarketFighterPan.GetActive())
		{
			m_blackmarketFighterPan.OnLostTop ();
		}
	}

	public override void OnBecomeTop(bool needRefresh)
	{
		if (m_blackmarketFighterPan != null && m_blackmarketFighterPan.GetActive())
		{
			m_blackmarketFighterPan.OnBecomeTop ();
		}
	}

	public override void DidOut()
	{
		Hide ();
		if(m_blackmarketItemPan != null)
		{
			m_blackmarketItemPan.UnloadList ();
		}
		if(m_blackmarketGiftPackagePan != null)
		{
			m_blackmarketGiftPackagePan.UnloadList ();
		}
		if(m_blackmarketRechargePan != null)
		{
			m_blackmarketRechargePan.UnloadList ();
		}
	}

	public void ChangeTab(TabType tabType)
	{
		// Each handler gets false for the tabs not chosen, which resets their label colour; the
		// chosen one then hides everything else itself.
		OnTabFighter (tabType == TabType.FIGHTER);
		OnTabItem (tabType == TabType.ITEM);
		OnTabGiftPackage (tabType == TabType.GIFTPACKAGE);
		OnTabRecharge (tabType == TabType.RECHARGE);
		OnTabVip (tabType == TabType.VIP);
	}

	private void DisableAllPan()
	{
		if (m_blackmarketFighterPan != null)
		{
			m_blackmarketFighterPan.SetActive (false);
		}
		if (m_blackmarketItemPan != null)
		{
			m_blackmarketItemPan.SetActive (false);
		}
		if (m_blackmarketGiftPackagePan != null)
		{
			m_blackmarketGiftPackagePan.SetActive (false);
		}
		if (m_blackmarketRechargePan != null)
		{
			m_blackmarketRechargePan.SetActive (false);
		}
		if (m_blackmarketVipListPan != null)
		{
			m_blackmarketVipListPan.SetActive (false);
		}
	}

	private void DisableAllButton()
	{
		m_btnSearchOnce.gameObject.SetActive (false);
		m_btnSearchTen.gameObject.SetActive (false);
		m_btnInformation.gameObject.SetActive (false);
		m_btnBuy.gameObject.SetActive (false);
	}
	
	private void OnTabFighter(bool isOn)
	{
		if(isOn)
		{
			m_currentTab = TabType.FIGHTER;
			// Setting isOn on a toggle already on does not re-fire it; the toggle group presumably
			// turns the previous toggle off, which calls its handler with false.
			m_toggleFighter.isOn = isOn;
			m_strFighter.color = Color.black;

			DisableAllButton ();
			m_btnSearchOnce.gameObject.SetActive(true);
			m_btnSearchTen.gameObject.SetActive(true);
			// Re-enables the ten-search button's component, which the fighter panel receives in
			// Create and may disable.
			m_btnSearchTen.enabled = true;

			DisableAllPan();
			if (m_blackmarketFighterPan == null) {
				m_blackmarketFighterPan = new BlackmarketFighterPan ();
				m_blackmarketFighterPan.Create (this, m_btnSearchTen);
			}
			m_blackmarketFighterPan.RefreshData ();
			m_blackmarketFighterPan.SetActive (true);

			// Binds the shared search buttons to the fighter panel's handlers each time this tab
			// opens.
			AddButtonAction (m_btnSearchOnce, m_blackmarketFighterPan.OnSearchOnce, true);
			AddButtonAction (m_btnSearchTen, m_blackmarketFighterPan.OnSearchTen, true);
		}
		else
		{
			m_strFighter.color = defaultToggleTextColor;
		}
	}

	private void OnTabItem(bool isOn)
	{
		if(isOn)
		{
			m_currentTab = TabType.ITEM;
			m_toggleItem.isOn = isOn;
			m_strItem.color = Color.black;

			DisableAllButton ();
			m_btnBuy.gameObject.SetActive (true);
			// The item tab shows only Buy, centred at x = 0, and shifts Information left by the
			// same distance so both keep their spacing. For example, with Buy at 100 and
			// Information at -100, moveLen is 200: Buy moves to 0 and Information to -200.
			float buyButtonX = m_btnBuy.transform.localPosition.x;
			float informationButtonX = m_btnInformation.transform.localPosition.x;
			float moveLen = buyButtonX - informationButtonX;
			// A Buy x of 0 means the item layout is already applied, so the move is skipped and
			// not repeated.
			if (buyButtonX != 0.0f)
			{
				m_btnBuy.transform.localPosition = new Vector3 (0.0f, m_btnBuy.transform.localPosition.y, m_btnBuy.transform.localPosition.z);
				m_btnInformation.transform.localPosition = new Vector3 (-moveLen, m_btnInformation.transform.localPosition.y, m_btnInformation.transform.localPosition.z);
			}

			DisableAllPan();
			if (m_blackmarketItemPan == null) {
				m_blackmarketItemPan = new BlackmarketItemPan ();
				// The item and gift-package tabs share the BlackmarketItemPan class as two
				// separate instances, told apart by PanType.
				m_blackmarketItemPan.Create (this, BlackmarketItemPan.PanType.ITEM);
			}
			m_blackmarketItemPan.RefreshData ();
			m_blackmarketItemPan.SetActive (true);

			AddButtonAction (m_btnBuy, m_blackmarketItemPan.OnBuy, true);
        }
		else
		{
			m_strItem.color = defaultToggleTextColor;
		}
	}

	private void OnTabGiftPackage(bool isOn)
	{
		if(isOn)
		{
			m_currentTab = TabType.GIFTPACKAGE;
			m_toggleGiftPackage.isOn = isOn;
			m_strGiftPackage.color = Color.black;

			DisableAllButton ();
			m_btnInformation.gameObject.SetActive(true);
			m_btnBuy.gameObject.SetActive (true);
			float buyButtonX = m_btnBuy.transform.localPosition.x;
			float informationButtonX = m_btnInformation.transform.localPosition.x;
			// This undoes the item layout by shifting both buttons right by half their gap. For
			// example, with Buy at 0 and Information at -200, moveLen is 100, so Buy goes to 100
			// and Information to -100.
			float moveLen = (buyButtonX - informationButtonX) / 2.0f;
			// Buy at 0 only after the item layout, so the shift runs at most once per switch from
			// the item tab.
			if (buyButtonX == 0.0f)
			{
				m_btnBuy.transform.localPosition = new Vector3 (buyButtonX + moveLen, m_btnBuy.transform.localPosition.y, m_btnBuy.transform.localPosition.z);
				m_btnInformation.transform.localPosition = new Vector3 (informationButtonX + moveLen, m_btnInformation.transform.localPosition.y, m_btnInformation.transform.localPosition.z);
			}

			DisableAllPan();
			if (m_blackmarketGiftPackagePan == null) {
				m_blackmarketGiftPackagePan = new BlackmarketItemPan ();
				m_blackmarketGiftPackagePan.Create (this, BlackmarketItemPan.PanType.GIFTPACKAGE);
			}
			m_blackmarketGiftPackagePan.RefreshData ();
			m_blackmarketGiftPackagePan.SetActive (true);

			AddButtonAction (m_btnInformation, m_blackmarketGiftPackagePan.OnInforamtion, true);
			AddButtonAction (m_btnBuy, m_blackmarketGiftPackagePan.OnBuy, true);
		}
		else
		{
			m_strGiftPackage.color = defaultToggleTextColor;
		}
	}

	/// <summary>
	/// Without the channel SDK (own-account build) no pay can be answered: turning this tab on only
	/// shows a prompt, and does not set m_currentTab, the toggle state or the panel.
	/// </summary>
	private void OnTabRecharge(bool isOn)
	{
		if(isOn && !SDKTools.UseChannelLogin())
		{
			UIUtils.ShowPrompt (this, "recharge_close");
		}
		else if(isOn)
		{
			m_currentTab = TabType.RECHARGE;
			m_toggleRecharge.isOn = isOn;
			m_strRecharge.color = Color.black;

			// The recharge and VIP tabs use none of the shared action buttons, so all four stay
			// hidden.
			DisableAllButton ();

			DisableAllPan();
			if (m_blackmarketRechargePan == null) {
				m_blackmarketRechargePan = new BlackmarketRechargePan ();
				m_blackmarketRechargePan.Create (this);
			}
			m_blackmarketRechargePan.RefreshData ();
			m_blackmarketRechargePan.SetActive (true);
		}
		else
		{
			m_strRecharge.color = defaultToggleTextColor;
		}
	}

	private void OnTabVip(bool isOn)
	{
		if(isOn)
		{
			m_currentTab = TabType.VIP;
			m_toggleVip.isOn = isOn;
			m_strVip.color = Color.black;
			
			DisableAllButton ();
			
			DisableAllPan();
			if (m_blackmarketVipListPan == null) {
				m_blackmarketVipListPan = new BlackmarketVipListPan ();
				m_blackmarketVipListPan.Create (this);
			}
			m_blackmarketVipListPan.RefreshData ();
			m_blackmarketVipListPan.SetActive (true);
		}
		else
		{
			m_strVip.color = defaultToggleTextColor;
		}
	}
}
