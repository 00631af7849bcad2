/*
 * Holds two UI pieces: ItemCellPan fills an item cell prefab with an item's background, icon and
 * name, and ItemPackScene is a popup that lists a pack's contents. The popup reads a title and a
 * "typeId:count" list from the data passed to Enter. It rebuilds the scroll content with a
 * separator before each entry and one at the end, then sizes the content to fit. Confirm pops the
 * popup; losing top with hide deactivates it, and becoming top again reactivates it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Britero;
using LitJson;
public class ItemCellPan
{
	public GameObject ObjectInstance
	{get; private set;}

	
	Image m_imgBg;	
	Image m_imgItemIcon;			
	Text m_txtItemName;		
	Text m_txtItemCount;		

	public GameObject Create(Scene scene, GameObject parent)
	{
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/Item/item_cell");
		
		m_imgBg = Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
		m_imgItemIcon = Scene.FindChildObject(ObjectInstance, "img_item_icon").GetComponent<Image>();
		m_txtItemName = Scene.FindChildObject(ObjectInstance, "txt_item_name").GetComponent<Text>();
		m_txtItemCount = Scene.FindChildObject(ObjectInstance, "txt_item_count").GetComponent<Text>();
		
		return ObjectInstance;
	}

	public void RefreshData(Item item, UnityEngine.Events.UnityAction action = null)
	{
		m_imgBg.sprite = UIUtils.GetItemBgSprite(item);
		m_imgItemIcon.sprite = UIUtils.GetItemIconSprite(item);
		m_txtItemName.text = item.GetName();
		// The count label is hidden whatever the item.
		m_txtItemCount.gameObject.SetActive(false);
	}
}
public class ItemPackScene : Scene
{
	public ItemPackScene ()
	{
		CacheGroupName = "global";
	}

	Text m_txtGiftInformation;
	ScrollRect m_scrollRect;
	GameObject m_panDownIconDown;
	float m_contentHeight;

	public override GameObject Create()
	{
		// Of the four buttons in the prefab, only confirm is shown. The info panel is instantiated
		// under the root and moved onto the holder's position.
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Blackmarket/blackmarket_gift_info");

		GameObject btnConfirm = FindChildObject("btn_confirm");
		btnConfirm.SetActive(true);

		GameObject btnBack = FindChildObject("btn_back");
		btnBack.SetActive(false);

		GameObject btnBuy = FindChildObject("btn_buy");
		btnBuy.SetActive(false);

		GameObject btnGet = FindChildObject("btn_get");
		btnGet.SetActive(false);

		GameObject holderInformationPan = FindChildObject("holder_gift_info_pan");
		GameObject packInformationPan = InstantiatePrefab(RootObject, "UI/Blackmarket/blackmarket_gift_info_pan");
		packInformationPan.transform.localPosition = holderInformationPan.transform.localPosition;

		m_txtGiftInformation = Scene.FindChildObject(packInformationPan, "txt_gift_information").GetComponent<Text>();
		m_scrollRect = Scene.FindChildObject(packInformationPan, "scroll_rect").GetComponent<ScrollRect>();
		m_panDownIconDown = Scene.FindChildObject(packInformationPan, "pan_downIcon_down");

		m_scrollRect.onValueChanged.AddListener((Vector2 data)=>{
			// The down arrow shows while the view is not at the bottom, meaning y is above 0.
			if (data.y <= 0) {
				m_panDownIconDown.SetActive(false);
			}else{
				m_panDownIconDown.SetActive(true);
			}
		});

		// This is the content height as laid out in the prefab, kept as the minimum content height
		// for RefreshData.
		m_contentHeight = m_scrollRect.content.rect.height;
		AddButtonAction("btn_confirm", () =>
		{
			SceneManager.Instance.PopScene(false);
		});
		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		string content = (string)data["content"];
		m_txtGiftInformation.text = (string)data["title"];
		RefreshData(content);
	}

	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}

	public override void OnLostTop(bool isHide)
	{
		if (isHide)
		{
			RootObject.SetActive(false);
		}
	}

	public override void OnBecomeTop(bool needRefresh)
	{
		RootObject.SetActive(true);
	}

	public void RefreshData(string packContent)
	{
		// Old cells and separators are removed, and the view jumps back to the top-left before
		// rebuilding.
		RemoveAllChildren(m_scrollRect.content.gameObject);

		m_scrollRect.horizontalNormalizedPosition = 0;
		m_scrollRect.verticalNormalizedPosition = 1;

		float totalHeight = 0;

		// Expects "id:count" pairs separated by commas. An entry without ':' or with a non-numeric
		// count throws. An empty string throws as well, since it splits into one empty entry.
		string[] itemStrArray = packContent.Split(',');

		for(int i = 0; i < itemStrArray.Length; i++){
			string[] items = itemStrArray[i].Split(':');
			string itemSubTypeId = items[0];
			int count = int.Parse(items[1]);

			// totalHeight runs downwards from 0 as a negative y, and each element is centred half
			// its height below the current value. With separators of 10 and one cell of 80, the
			// separator sits at -5, the cell at -50 and the last separator at -95, and totalHeight
			// ends at -100.
			totalHeight = AddSeparate(totalHeight);

			BlackmarketGiftCellPan cell = new BlackmarketGiftCellPan ();
			GameObject cellView = cell.Create(this, m_scrollRect.content.gameObject);
			cell.RefreshData(itemSubTypeId, count);

			float height = (cellView.transform as RectTransform).rect.height;
			cellView.transform.localPosition = new Vector3(0, totalHeight - height / 2, 0);
			totalHeight -= height;
		}
		totalHeight = AddSeparate(totalHeight);

		// Flips the sign back and keeps at least the prefab's height, so a total of 100 against a
		// prefab height of 300 yields 300.
		totalHeight = -totalHeight > m_contentHeight ? -totalHeight : m_contentHeight;
		m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, totalHeight);
	}
	private float AddSeparate(float totalHeight){
		GameObject tabSeparate = InstantiatePrefab(m_scrollRect.content.gameObject, "UI/Blackmarket/blackmarket_gift_info_separate");
		float height = (tabSeparate.transform as RectTransform).rect.height;
		tabSeparate.transform.localPosition = new Vector3(0, totalHeight - height/ 2, 0);
		return totalHeight - height;
	}
}
