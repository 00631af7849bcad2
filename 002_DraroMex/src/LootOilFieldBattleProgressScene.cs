/*
 * Shows a popup that lists oil field battle reports as a stack of progress bars inside a scroll
 * rect. Create caches the widgets and wires the confirm button to pop the scene. Each Enter clears
 * the content, rebuilds one bar per report with separators between bars, sizes the content to fit
 * and shows the scroll arrow hints.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;
using Britero.Core;
using LitJson;

public class LootOilFieldBattleProgressScene : Scene
{
	// scroll rect has progress bar's content
	private ScrollRect m_scrollRect;

	// pan for indictaing scroll rect's status
	private GameObject m_panTopArrowIcon;
	private GameObject m_panDownArrowIcon;

	// confirm button 
	private Button m_btnConfirm;

	/// <summary>
	/// Height of the scroll rect's own rect, read once in Create; Enter uses it as the minimum
	/// content height so a short list still fills the view.
	/// </summary>
	private float m_contentHeight;

	public LootOilFieldBattleProgressScene()
		: base()
	{
		CacheGroupName = "lootOilField";
	}

	// create scene
	public override GameObject Create()
	{
		// load gameobject from preload file
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/LootOilField/loot_oil_field_battle_progress");
		m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
		m_panTopArrowIcon = FindChildObject("pan_top_arrow_icon");
		m_panDownArrowIcon = FindChildObject("pan_down_arrow_icon");
		m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
		
		AddButtonAction(m_btnConfirm, () => {
			// pop top scene quickly
			SceneManager.Instance.PopScene(false);
		});

		m_contentHeight = ((RectTransform)m_scrollRect.transform).rect.height;

		return RootObject;
	}

	// enter current scene
	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		JsonData oilFieldReportListData = (JsonData)data["oilFieldReportList"];

		// remove all progress bar
		RemoveAllChildren(m_scrollRect.content.gameObject);

		// add progress bar
		float totalHeight = 0;
		// Walks the reports from last to first, so the last entry ends up at the top. Each element
		// is placed at the running offset, which then drops by its height: two bars of 100 with a
		// 10 separator end at -210.
		for(int i = oilFieldReportListData.Count - 1; i >= 0 ; i--)
		{
			LootOilFieldProgressBarPan progressBarPan = new LootOilFieldProgressBarPan();
			GameObject progressBarObject = progressBarPan.Create(this, m_scrollRect.content.gameObject);
			progressBarObject.transform.localPosition = new Vector3(0.0f, totalHeight, 0.0f);
			progressBarPan.RefreshData(oilFieldReportListData[i]);
			totalHeight -= ((RectTransform)progressBarObject.transform).rect.height;

			// add separate after progress bar
			if(i > 0)
			{
				totalHeight = AddSeparate(totalHeight);
			}
		}

		// Content takes the larger of the stacked height and the view height, so 210 stacked in a
		// 400 view stays 400.
		totalHeight = -totalHeight > m_contentHeight ? -totalHeight : m_contentHeight;
		m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, totalHeight);
		
		// focus on top of scrollrect
		m_scrollRect.verticalNormalizedPosition = 1.0f;
				
		// add listener to scroll rect
		UIUtils.SetScrollRrectListener(m_scrollRect, m_panTopArrowIcon, m_panDownArrowIcon, true);
	}
	
	// exit current scene
	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}

	/// <summary>
	/// Places one separator at the given offset and returns the offset moved down by its height,
	/// for the next element.
	/// </summary>
	private float AddSeparate(float totalHeight)
	{
		GameObject panSeparateObject = InstantiatePrefab(m_scrollRect.content.gameObject, "UI/LootOilField/loot_oil_field_progress_separate");
		float height = ((RectTransform)panSeparateObject.transform).rect.height;
		panSeparateObject.transform.localPosition = new Vector3(0.0f, totalHeight, 0.0f);
		return totalHeight - height;
	}
}
