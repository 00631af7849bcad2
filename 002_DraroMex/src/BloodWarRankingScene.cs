/*
 * Shows blood-war rankings split by team size, with one toggle for each size from 5 to 8 fighters.
 * Enter takes the ranking JSON from the scene data, writes yesterday's and today's rank, then
 * applies the remembered filter. Each toggle handler recolours its label; when a toggle is
 * switched on, the handler also makes that size current and rebuilds the list. FillRankingList
 * recreates every row, tracks the tapped row through m_selectedPlayerId and
 * m_bloodWarRankingCellPan, and binds the check button to load the selected player and open the
 * lineup scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;
using Britero;

public class BloodWarRankingScene : Scene
{

	private Toggle m_toggle5fighterTeam;
	private Toggle m_toggle6fighterTeam;
	private Toggle m_toggle7fighterTeam;
	private Toggle m_toggle8fighterTeam;
	private Text m_str5fighterTeam;
	private Text m_str6fighterTeam;
	private Text m_str7fighterTeam;
	private Text m_str8fighterTeam;

	private Text m_txtYesterdayRank;
	private Text m_txtTodayRank;
	private ScrollRect m_scrollRect;
	private GameObject m_panDownIconTop;
	private GameObject m_panDownIconDown;
	private Button m_btnBack;
	private Button m_btnCheck;

	/// <summary>
	/// Ranking payload from Enter's "rankingData" entry; an Enter whose data lacks that entry keeps
	/// the previous payload.
	/// </summary>
	private JsonData m_rankingData;
	/// <summary>
	/// Offset from 5, so its int value plus 5 is the team size used for JSON keys and state
	/// comparisons.
	/// </summary>
	private FilterType m_currentFilter;
	/// <summary>
	/// Content height at creation, used as the minimum content height after each rebuild.
	/// </summary>
	private float m_contentHeight;

	private string m_selectedPlayerId;
	/// <summary>
	/// Currently highlighted row, compared by reference so tapping the same row twice changes
	/// nothing.
	/// </summary>
	BloodWarRankingCellPan m_bloodWarRankingCellPan;

	public BloodWarRankingScene ()
	{
		CacheGroupName = "bloodwar";
	}

	/// <summary>
	/// Label colour for unselected toggles; the selected toggle's label is black.
	/// </summary>
	private static readonly Color defaultToggleTextColor = new Color (0xFF / 255f, 0xF9 / 255f, 0xBA / 255f);

	#region implemented methods

	public override GameObject Create ()
	{
		CreateFromPrefab (Game.Instance.CanvasObject, "UI/Bloodwar/bloodwar_ranking");

		m_txtYesterdayRank = FindChildObject ("txt_yesterday_rank").GetComponent<Text> ();
		m_txtTodayRank = FindChildObject ("txt_today_rank").GetComponent<Text> ();
		m_scrollRect = FindChildObject ("scroll_rect").GetComponent<ScrollRect> ();
		m_panDownIconTop = FindChildObject ("pan_down_icon_top");
		m_panDownIconDown = FindChildObject ("pan_down_icon_down");
		m_btnBack = FindChildObject ("btn_back").GetComponent<Button> ();
		m_btnCheck = FindChildObject ("btn_check").GetComponent<Button> ();

		m_toggle5fighterTeam = FindChildObject ("toggle_5fighter_team").GetComponent<Toggle> ();
		AddToggleAction (m_toggle5fighterTeam, OnToggle5FighterTeam);
		m_str5fighterTeam = FindChildObject ("str_5fighter_team").GetComponent<Text> ();

		m_toggle6fighterTeam = FindChildObject ("toggle_6fighter_team").GetComponent<Toggle> ();
		AddToggleAction (m_toggle6fighterTeam, OnToggle6FighterTeam);
		m_str6fighterTeam = FindChildObject ("str_6fighter_team").GetComponent<Text> ();

		m_toggle7fighterTeam = FindChildObject ("toggle_7fighter_team").GetComponent<Toggle> ();
		AddToggleAction (m_toggle7fighterTeam, OnToggle7FighterTeam);
		m_str7fighterTeam = FindChildObject ("str_7fighter_team").GetComponent<Text> ();

		m_toggle8fighterTeam = FindChildObject ("toggle_8fighter_team").GetComponent<Toggle> ();
		AddToggleAction (m_toggle8fighterTeam, OnToggle8FighterTeam);
		m_str8fighterTeam = FindChildObject ("str_8fighter_team").GetComponent<Text> ();

		AddButtonAction (m_btnBack, () => {
			SceneManager.Instance.GoBack ();
		});

		// init
		m_currentFilter = FilterType.Type5FighterTeam;
		// The filter set just above persists across visits, because Enter only reapplies it and
		// never resets it.
		m_contentHeight = m_scrollRect.content.rect.height;

		return RootObject;
	}

	public override void Enter (string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);

		SceneManager.Instance.AddSharedScene ("BloodwarBg");
		SceneManager.Instance.AddSharedScene ("LoginBg");
		SceneManager.Instance.AddSharedScene ("TopInfoBar");

		if (data != null) {
			if (data.ContainsKey ("rankingData")) {
				m_rankingData = (JsonData)data ["rankingData"];
			}
		}

		// Yesterday's rank is read from the payload and today's from this state; in both, 0 means
		// unranked and gets the out-of-ranking text.
		PlayerBloodWarState playerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;

		// rank yesterday
		int rankLast = (int)m_rankingData ["myLastRanking"];
		if (rankLast == 0) { // out of ranking
			m_txtYesterdayRank.text = string.Format (TextData.Instance ["yesterday_rank"], TextData.Instance ["out_of_ranking"]);
		} else {
			m_txtYesterdayRank.text = string.Format (TextData.Instance ["yesterday_rank"], rankLast);
		}

		// rank today
		int rankCurrent = playerBloodWarState.RankingCurrent;
		if (rankCurrent == 0) { // out of ranking
			m_txtTodayRank.text = string.Format (TextData.Instance ["today_rank"], TextData.Instance ["out_of_ranking"]);
		} else {
			m_txtTodayRank.text = string.Format (TextData.Instance ["today_rank"], rankCurrent);
		}


		// Rebuilds the list for the remembered size even if its toggle is already on, so fresh
		// payload data is shown.
		ChangeFilter (m_currentFilter);
	}

	public override void Exit ()
	{
		m_anim.SetTrigger("out");
	}

	#endregion

	private void FillRankingList ()
	{
		RemoveAllChildren (m_scrollRect.content.gameObject);

		PlayerBloodWarState playerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
		// Each rank line shows only when the player's team size for that day matches the selected
		// size: with Type6FighterTeam selected, today's rank shows only when Type is 6.
		m_txtYesterdayRank.gameObject.SetActive (playerBloodWarState.TypeLast == (5 + (int)m_currentFilter));
		m_txtTodayRank.gameObject.SetActive (playerBloodWarState.Type == (5 + (int)m_currentFilter));

		// The key is built from the team size, e.g. "bloodWarRanking7".
		JsonData ranking = m_rankingData ["bloodWarRanking" + (5 + (int)m_currentFilter)];
		float spacingY = 10f;
		// Rows start one spacing below the top and each advances by its height plus 10: three
		// 80-high rows sit at -10, -100 and -190, leaving totalHeight at -280.
		float totalHeight = -spacingY;
		for (int i = 0; i < ranking.Count; i++) {
			var item = new BloodWarRankingCellPan ();
			var itemObj = item.Create (this, m_scrollRect.content.gameObject);
			itemObj.transform.localPosition = new Vector3 (itemObj.transform.localPosition.x, totalHeight, itemObj.transform.localPosition.z);
			totalHeight -= ((RectTransform)itemObj.transform).rect.height + spacingY;
			// Copy of the counter for the closure; a C# for-loop variable is shared across
			// iterations, so capturing i would read its final value when a row is tapped.
			int index = i;
			item.RefreshData (i, ranking [i], delegate {
				// The tapped row's player id is what the check button later loads.
				m_selectedPlayerId = (string)ranking[index]["playerId"];

				// selected sprite
				if (m_bloodWarRankingCellPan == item) {
					return;
				} else if (m_bloodWarRankingCellPan != null) {
					m_bloodWarRankingCellPan.SetSelected (false);
				}
				m_bloodWarRankingCellPan = item;
				m_bloodWarRankingCellPan.SetSelected (true);
			});
		}

		// The content height is the list's length or the starting height, whichever is larger.
		totalHeight = -totalHeight > m_contentHeight ? -totalHeight : m_contentHeight; 
		m_scrollRect.content.sizeDelta = new Vector2 (m_scrollRect.content.sizeDelta.x, totalHeight);

		// scroll view event
		UIUtils.SetScrollRrectListener (m_scrollRect, m_panDownIconTop, m_panDownIconDown, true);

		// select clear
		m_selectedPlayerId = null;
		// Selection is cleared because the old rows were destroyed; otherwise the check button
		// could load a player from a different team size.
		m_bloodWarRankingCellPan = null;

		// Rebound on every rebuild; the closure reads m_selectedPlayerId when tapped, not when
		// bound.
		AddButtonAction (m_btnCheck, () => {
			if (m_selectedPlayerId == null) {
				var prompt = InstantiatePrefab (RootObject, "UI/Common/prompt");
				prompt.SendMessage ("init", TextData.Instance ["please_select_ranking_player"]);
				return;
			}
			HttpClient.GetPlayerByPlayerId (m_selectedPlayerId, (JsonData jsonData) => {
				// UseEnemyPlayerData runs before UpdateAll, so the fetched JSON lands in whatever
				// CurrentPlayerData refers to after the switch.
				GameData.Instance.UseEnemyPlayerData ();
				GameData.Instance.CurrentPlayerData.UpdateAll (jsonData);

				var dic1 = new Dictionary<string, object> ();
				dic1 ["reinit"] = 0;
				dic1 ["resetUsePlayerData"] = 0;
				SceneManager.Instance.ChangeToScene ("LineupBaseScene", null, dic1);
			});
		});
	}

	/// <summary>
	/// Calls every handler with only the matching one true, so one label turns black, the others
	/// revert, and the list is rebuilt once.
	/// </summary>
	private void ChangeFilter (FilterType filterType)
	{
		OnToggle5FighterTeam (filterType == FilterType.Type5FighterTeam);
		OnToggle6FighterTeam (filterType == FilterType.Type6FighterTeam);
		OnToggle7FighterTeam (filterType == FilterType.Type7FighterTeam);
		OnToggle8FighterTeam (filterType == FilterType.Type8FighterTeam);
	}

	/// <summary>
	/// Also the toggle's change callback; an off event only restores the label colour and leaves
	/// the list alone.
	/// </summary>
	private void OnToggle5FighterTeam (bool isOn)
	{
		if (isOn) {
			m_currentFilter = FilterType.Type5FighterTeam;
			m_str5fighterTeam.color = Color.black;
			FillRankingList ();
		} else {
			m_str5fighterTeam.color = defaultToggleTextColor;
		}
	}

	private void OnToggle6FighterTeam (bool isOn)
	{
		if (isOn) {
			m_currentFilter = FilterType.Type6FighterTeam;
			m_str6fighterTeam.color = Color.black;
			FillRankingList ();
		} else {
			m_str6fighterTeam.color = defaultToggleTextColor;
		}
	}

	private void OnToggle7FighterTeam (bool isOn)
	{
		if (isOn) {
			m_currentFilter = FilterType.Type7FighterTeam;
			m_str7fighterTeam.color = Color.black;
			FillRankingList ();
		} else {
			m_str7fighterTeam.color = defaultToggleTextColor;
		}
	}

	private void OnToggle8FighterTeam (bool isOn)
	{
		if (isOn) {
			m_currentFilter = FilterType.Type8FighterTeam;
			m_str8fighterTeam.color = Color.black;
			FillRankingList ();
		} else {
			m_str8fighterTeam.color = defaultToggleTextColor;
		}
	}

	private enum FilterType
	{
		Type5FighterTeam,
		Type6FighterTeam,
		Type7FighterTeam,
		Type8FighterTeam
	}
}
