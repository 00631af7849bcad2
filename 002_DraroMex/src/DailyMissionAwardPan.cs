/*
 * Fills a scrollable list of reward cells inside a gift-info panel. Create instantiates the panel
 * under the scene root. RefreshData either parses an award string or takes a list, then stacks
 * separators and reward cells from the top down and sizes the scroll content to fit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;
using LitJson;

using static HttpManager;

public class DailyMissionAwardPan {

	public GameObject ObjectInstance { get; set; }
	private Text m_txtGiftInformation;
	private ScrollRect m_scrollRect;
	private GameObject m_panDownIconDown;

	private Britero.Scene m_scene;
	
	public GameObject Create(Britero.Scene scene) {

		m_scene = scene;

		ObjectInstance = scene.InstantiatePrefab(scene.RootObject, "UI/Blackmarket/blackmarket_gift_info_pan");
		
		m_txtGiftInformation = Scene.FindChildObject(ObjectInstance, "txt_gift_information").GetComponent<Text>();
		m_scrollRect = Scene.FindChildObject(ObjectInstance, "scroll_rect").GetComponent<ScrollRect>();
		m_panDownIconDown = Scene.FindChildObject(ObjectInstance, "pan_downIcon_down");
		
		return ObjectInstance;
	}

	public void RefreshData(string award) {
		List<AwardData> awardDataList = new List<AwardData>();
		// Expects entries like "a:3,b:5", which gives two awards; an entry without ':' or with a
		// non-integer count throws.
		string[] awards = award.Split(new char[]{','});
		for (int i=0; i<awards.Length; i++) {
			string[] items = awards[i].Split(new char[]{':'});
			awardDataList.Add(new AwardData(items[0], int.Parse(items[1])));
		}

		RefreshData(awardDataList);
		m_txtGiftInformation.text = TextData.Instance["bloodwar_reward_information"];
	}

	public void RefreshData(List<AwardData> awardDataList) {
		Scene.RemoveAllChildren(m_scrollRect.content.gameObject);
		// Resets the scroll to the top-left so that a refill starts at the first reward.
		m_scrollRect.horizontalNormalizedPosition = 0;
		m_scrollRect.verticalNormalizedPosition = 1;

		// Running offset that goes downward from zero. Each element is centred at the offset minus
		// half its height, and the offset then drops by that height.
		float totalHeight = 0;

		for (int i=0; i<awardDataList.Count; i++) {
			string typeId = awardDataList[i].id;
			int count = awardDataList[i].count;

			totalHeight = AddSeparate(totalHeight);
			
			BlackmarketGiftCellPan item = new BlackmarketGiftCellPan();
			GameObject itemInstance = item.Create(m_scene, m_scrollRect.content.gameObject);
			item.RefreshData(typeId, count);
			
			float height = itemInstance.GetComponent<RectTransform>().rect.height;
			itemInstance.transform.localPosition = new Vector3(0, totalHeight - height/2, 0);
			totalHeight -= height;
		}

		// A trailing separator closes the list. With one award, 10-high separators and a 100-high
		// cell, the offsets are -10, -110 and -120.
		totalHeight = AddSeparate(totalHeight);

		float contentHeight = m_scrollRect.transform.GetComponent<RectTransform>().rect.height;
		// The content is at least as tall as the scroll view; a stacked height of 120 in a
		// 300-high view stays at 300.
		if (-totalHeight > contentHeight) {
			contentHeight = -totalHeight;
		}
		m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, contentHeight);
		UIUtils.SetScrollRrectListener(m_scrollRect, null, m_panDownIconDown);

		m_txtGiftInformation.text = TextData.Instance["bloodwar_reward_information"];
	}

	private float AddSeparate(float totalHeight) {
		GameObject sparte = m_scene.InstantiatePrefab(m_scrollRect.content.gameObject, "UI/Blackmarket/blackmarket_gift_info_separate");
		float height = sparte.GetComponent<RectTransform>().rect.height;
		sparte.transform.localPosition = new Vector3(0, totalHeight - height/2, 0);
		totalHeight -= height;

		return totalHeight;
	}
}
