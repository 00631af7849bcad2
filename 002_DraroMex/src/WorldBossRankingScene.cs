/*
 * Shows the world boss ranking popup: Create builds it from a prefab and caches its texts, scroll
 * view, arrow icons and back button, and Enter then fills it from a data dictionary. A "type" of
 * 0, 1 or 2 picks the visible header, the description text and where the back button leads. Enter
 * rebuilds the list each time, stacking an optional last-hitter cell and then one cell per ranked
 * entry downward, and resizes the scroll content to fit. Exit only starts the "out" animation.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Britero;

public class WorldBossRankingScene : Scene
{
	private Text m_strWorldBossLastRanking;
	private Text m_txtWorldBossLastDesc;
	private Text m_strWorldBossRanking;
	private Text m_txtWorldBossDesc;
	private Text m_strWorldBossCurrentRanking;
	
	private ScrollRect m_scrollRect;
	private GameObject m_panTopArrowIcon;
	private GameObject m_panDownArrowIcon;
	
	private Button m_btnBack;
	
	/// <summary>
	/// Content height from the prefab, read once in Create and used as the minimum list height in
	/// Enter.
	/// </summary>
	private float m_contentHeight;
	
	public WorldBossRankingScene()
	{
		CacheGroupName = "worldBoss";
	}
	
	public override UnityEngine.GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/WorldBoss/world_boss_ranking");
		
		m_strWorldBossLastRanking = FindChildObject("str_world_boss_last_ranking").GetComponent<Text>();
		m_txtWorldBossLastDesc = FindChildObject("txt_world_boss_last_desc").GetComponent<Text>();
		m_strWorldBossRanking = FindChildObject("str_world_boss_ranking").GetComponent<Text>();
		m_txtWorldBossDesc = FindChildObject("txt_world_boss_dead_desc").GetComponent<Text>();
		m_strWorldBossCurrentRanking = FindChildObject("str_world_boss_current_ranking").GetComponent<Text>();
		
		m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
		m_panTopArrowIcon = FindChildObject("pan_top_arrow_icon");
		m_panDownArrowIcon = FindChildObject("pan_down_arrow_icon");
		
		m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
		
		m_contentHeight = m_scrollRect.content.rect.height;
		
		return RootObject;
	}
	
	public override void Enter(string option, Dictionary<string, System.Object> data)
	{
		base.Enter(option, data);
		
		// Dictionary lookups throw when a key is absent, so "bossTopRankList" and "type" are
		// always required, and types 1 and 2 also need the keys they read below.
		JsonData rankArr = (JsonData)data["bossTopRankList"];
		int type = (int)data["type"];
		
		JsonData lastHiter = null;
		if (data.ContainsKey("lastHiter"))
		{
			lastHiter = (JsonData)data["lastHiter"];
		}
		
		// Type 2 returns straight to ChallengeHomeScene; every other type just pops this scene.
		AddButtonAction(m_btnBack, delegate {
			if (type == 2)
			{
				SceneManager.Instance.BackToScene("ChallengeHomeScene", null);
			}
			else
			{
				SceneManager.Instance.PopScene();
			}
		});
		
		// Hides every header first so only the current type's ones show; a type other than 0, 1 or
		// 2 leaves them all hidden.
		DisableAll();
		
		if (type == 0)
		{
			m_strWorldBossCurrentRanking.gameObject.SetActive(true);
		}
		else if (type == 1)
		{
			m_strWorldBossLastRanking.gameObject.SetActive(true);
			m_txtWorldBossLastDesc.gameObject.SetActive(true);
			m_txtWorldBossLastDesc.text = string.Format(TextData.Instance["world_boss_last_desc"], (long)data["lastMinute"], (int)data["bossLevel"]);
			
		}
		else if (type == 2)
		{
			m_strWorldBossRanking.gameObject.SetActive(true);
			m_txtWorldBossDesc.gameObject.SetActive(true);
			
			int myRank = (int)data["myRank"];
			JsonData playerWorldBoss = (JsonData)data["playerWorldBoss"];
			// A rank of -1 shows the out-of-rank text instead of a number.
			string rank = (myRank == -1) ? TextData.Instance["world_boss_out_of_rank"] : myRank.ToString();
			m_txtWorldBossDesc.text = string.Format(TextData.Instance["world_boss_dead_desc"],
			                                        (long)data["lastMinute"], (int)playerWorldBoss["times"], (long)playerWorldBoss["damage"],
			                                        (int)data["award"], (int)data["cash"], rank);
		}
		
		// Removes cells left from an earlier Enter so entries do not pile up.
		Scene.RemoveAllChildren(m_scrollRect.content.gameObject);
		
		float contentY = 0;

        // Cells stack downward from y 0 by each cell's height, e.g. an 80-high last-hitter cell
        // and three 100-high rank cells sit at 0, -80, -180 and -280, leaving contentY at -380.
        if (type == 1 || type == 2 )
        {
            if (lastHiter != null) {
                WorldBossRankingCellPan worldBossRankingCellPan = new WorldBossRankingCellPan();
                GameObject cellPanObj = worldBossRankingCellPan.Create(this, m_scrollRect.content.gameObject);
                cellPanObj.transform.localPosition = new Vector3(0, contentY, 0);
                worldBossRankingCellPan.RefreshData(lastHiter, TextData.Instance["last_hiter"]);
                contentY -= ((RectTransform)cellPanObj.transform).rect.height;
            }
        }

		for (int i = 0; i < rankArr.Count; i++)
		{
			WorldBossRankingCellPan worldBossRankingCellPan = new WorldBossRankingCellPan();
			GameObject cellPanObj = worldBossRankingCellPan.Create(this, m_scrollRect.content.gameObject);
			cellPanObj.transform.localPosition = new Vector3(0, contentY, 0);
			// Rank labels start at 1 for the first array entry.
			worldBossRankingCellPan.RefreshData(rankArr[i], (i + 1).ToString());
			contentY -= ((RectTransform)cellPanObj.transform).rect.height;
		}
		
		// The content takes the larger of the stacked and original heights, e.g. 380 against 500
		// gives 500, so a short list still fills the original area.
		contentY = (-contentY > m_contentHeight) ? -contentY : m_contentHeight;
		
		m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, contentY);
		
		// A value of 1 scrolls the list to its top.
		m_scrollRect.verticalNormalizedPosition = 1;
		UIUtils.SetScrollRrectListener(m_scrollRect, m_panTopArrowIcon, m_panDownArrowIcon);
	}
	
	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}
	
	private void DisableAll()
	{
		m_strWorldBossLastRanking.gameObject.SetActive(false);
		m_txtWorldBossLastDesc.gameObject.SetActive(false);
		m_strWorldBossRanking.gameObject.SetActive(false);
		m_txtWorldBossDesc.gameObject.SetActive(false);
		m_strWorldBossCurrentRanking.gameObject.SetActive(false);
		
	}
}
