/*
 * Lists the reward for each ranking at the player's current team size. Create builds the page once
 * and records the content's starting height. Each Enter clears the list and rebuilds it from
 * BattleDataMgr's rank-bonus table, stacking separators and BloodWarAwardCell rows downward from y
 * = 0 with a running negative offset. It then sizes the scroll content to fit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;
using Britero;

public class BloodWarAwardRuleScene : Scene
{

	private ScrollRect m_scrollRect;
	private GameObject m_panDownIconDown;
	private Button m_btnBack;
	/// <summary>
	/// Content height at creation, kept as the minimum content height so a short list still fills
	/// the view.
	/// </summary>
	private float m_contentHeiht;

	public BloodWarAwardRuleScene ()
	{
		CacheGroupName = "bloodwar";
	}

	#region implemented methods

	public override GameObject Create ()
	{
		CreateFromPrefab (Game.Instance.CanvasObject, "UI/Bloodwar/bloodwar_award_rule");

		m_scrollRect = FindChildObject ("scroll_rect").GetComponent<ScrollRect> ();
		m_panDownIconDown = FindChildObject ("pan_down_icon_down");
		m_btnBack = FindChildObject ("btn_back").GetComponent<Button> ();

		AddButtonAction (m_btnBack, () => {
			SceneManager.Instance.GoBack ();
		});

		m_contentHeiht = m_scrollRect.content.rect.height;
		return RootObject;
	}

	public override void Enter (string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);

		SceneManager.Instance.AddSharedScene ("BloodwarBg");
		SceneManager.Instance.AddSharedScene ("LoginBg");
		SceneManager.Instance.AddSharedScene ("TopInfoBar");

		RemoveAllChildren (m_scrollRect.content.gameObject);

		PlayerBloodWarState playerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
		// Picks which bonus column is read: Type 6, for example, reads "bonus_6_fighters".
		int filterType = playerBloodWarState.Type;

		JsonData ranking = BattleDataMgr.Instance.BloodWarRankBonus;
		float totalHeight = 0f;
		for (int i = 0; i < ranking.Count; i++) {
			totalHeight = AddSeparate (totalHeight);

			int rank = (int)ranking[i]["rank"];
			// The bonus is a comma list of key:value pairs; the first pair's value is the coin
			// count and the second's the stone count, so "a:100,b:5" gives 100 and 5.
			string[] awardInfo = ((string)ranking[i]["bonus_" + filterType + "_fighters"]).Split (',');
			int coinsCount = int.Parse (awardInfo [0].Split (':') [1]);
			int stoneCount = int.Parse (awardInfo [1].Split (':') [1]);
			var item = new BloodWarAwardCell ();
			var itemObj = item.Create (this, m_scrollRect.content.gameObject);
			itemObj.transform.localPosition = new Vector3 (itemObj.transform.localPosition.x, totalHeight, itemObj.transform.localPosition.z);
			totalHeight -= ((RectTransform)itemObj.transform).rect.height;
			item.RefreshData (rank, coinsCount, stoneCount);
		}

		totalHeight = AddSeparate (totalHeight);
		// totalHeight is negative here; its magnitude becomes the content height unless it is
		// smaller than the starting height.
		totalHeight = -totalHeight > m_contentHeiht ? -totalHeight : m_contentHeiht;
		m_scrollRect.content.sizeDelta = new Vector2 (m_scrollRect.content.sizeDelta.x, totalHeight);
		UIUtils.SetScrollRrectListener (m_scrollRect, null, m_panDownIconDown, true);
	}

	public override void Exit ()
	{
		m_anim.SetTrigger("out");
	}

	#endregion

	/// <summary>
	/// Places a separator centred just below totalHeight and returns the offset past it: with
	/// totalHeight 0 and a 4-unit separator it sits at -2 and -4 is returned.
	/// </summary>
	private float AddSeparate (float totalHeight)
	{
		var itemObj = InstantiatePrefab (m_scrollRect.content.gameObject, "UI/Bloodwar/bloodwar_separate");
		var separatetHight = ((RectTransform)itemObj.transform).rect.height;
		itemObj.transform.localPosition = new Vector3 (0, totalHeight - separatetHight / 2f, 0);
		return totalHeight - separatetHight;
	}

}
