/*
 * Shows the arena ranking panel: the player's rank, the challenges left today, and a scrolling
 * list of ranked opponents. The list is a DynamicList that builds each row's UI through
 * CreateRankingUICell. Tapping a row stores the selection in m_currentPvpRanking and
 * m_currentArenaRankingCellPan, and OnLineupInformation and OnFight read that selection. Create
 * must run before RefreshData. RefreshData rebuilds the list and clears the selection each time.
 * The refresh-time text object is handed this panel so it can trigger RefreshData after new pvp
 * info arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using LitJson;
using Britero;
using Britero.Core;

public class ArenaRankingPan
{
	private Text m_txtCurrentRanking;
	private Text m_txtChallengeTimeRemain;
	private Text m_txtNextRefreshTime;

	private ScrollRect m_scrollRect;
	private GameObject m_panDownIconTop;
	private GameObject m_panDownIconDown;

	/// <summary>
	/// Holds the row data and row positions. It creates row UI through CreateCellUIFunc, which
	/// FillRankingList assigns.
	/// </summary>
	private DynamicList m_contentList = new DynamicList ();
	
	public GameObject ObjectInstance;

	private Scene m_scene;
	/// <summary>
	/// The selected row's pane and its ranking entry. Both are null until a row is tapped, and both
	/// are reset on every list rebuild.
	/// </summary>
	private ArenaRankingCellPan m_currentArenaRankingCellPan;
	private PvpRanking m_currentPvpRanking;

	public GameObject Create (Scene scene, GameObject prent)
	{
		m_scene = scene;
		ObjectInstance = scene.InstantiatePrefab (prent, "UI/Arena/arena_ranking");
		m_txtCurrentRanking = Scene.FindChildObject (ObjectInstance, "txt_current_ranking").GetComponent<Text> ();
		m_txtChallengeTimeRemain = Scene.FindChildObject (ObjectInstance, "txt_challenge_time_remain").GetComponent<Text> ();
		m_txtNextRefreshTime = Scene.FindChildObject (ObjectInstance, "txt_next_refresh_time").GetComponent<Text> ();

		m_scrollRect = Scene.FindChildObject (ObjectInstance, "scroll_rect").GetComponent<ScrollRect> ();
		m_panDownIconTop = Scene.FindChildObject (ObjectInstance, "pan_down_icon_top");
		m_panDownIconDown = Scene.FindChildObject (ObjectInstance, "pan_down_icon_down");
		
		// Passes this panel to whatever component on the refresh-time text handles SetCallback,
		// such as ArenaRefreshTimeUpdate, so that component can call RefreshData after it fetches
		// pvp info.
		m_txtNextRefreshTime.gameObject.SendMessage ("SetCallback", this);
		m_contentList.SetScrollRect (m_scrollRect);

		return ObjectInstance;
	}

	public void UnloadList ()
	{
		m_contentList.UnloadList ();
	}

	/// <summary>
	/// The challenges left are the VIP level's pvp_num minus today's count. For example, pvp_num 5
	/// with 3 fights done shows "2".
	/// </summary>
	public void RefreshData ()
	{
		PlayerPvpState playerPvpState = GameData.Instance.CurrentPlayerData.mPlayerPvpState;
		PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
		JsonData vipdata = DataMgr.Instance.VipData [playerInfo.vip];
		int maxTiemesAttackPvpPerDay = (int)vipdata ["pvp_num"];
		m_txtCurrentRanking.text = playerPvpState.CurrentRank.ToString ();
		m_txtChallengeTimeRemain.text = (maxTiemesAttackPvpPerDay - playerInfo.PvpDailyCount).ToString ();

		// List
		FillRankingList ();
	}

	public void SetActive (bool isActive)
	{
		ObjectInstance.SetActive (isActive);
	}

	/// <summary>
	/// Three guards run in order, and each shows a prompt and returns: nothing selected, the
	/// selection is not in the top-ten list, or the selection is an NPC. Only a real top-ten player
	/// reaches the request.
	/// </summary>
	public void OnLineupInformation ()
	{
		if (m_currentPvpRanking == null) {
			GameObject obj = m_scene.InstantiatePrefab (m_scene.RootObject, "UI/Common/prompt");
			obj.SendMessage ("init", TextData.Instance ["please_select_defender"]);
			return;
		}
		
		List<PvpRanking> pvpRankingList = GameData.Instance.CurrentPlayerData.mPvpRankingTopTen.TopTenList;
		if (pvpRankingList.Contains (m_currentPvpRanking) == false) {
			GameObject obj = m_scene.InstantiatePrefab (m_scene.RootObject, "UI/Common/prompt");
			obj.SendMessage ("init", TextData.Instance ["check_lineup_information_warning"]);
			return;
		}
		
		if (m_currentPvpRanking.IsNpc == 1) {
			GameObject obj = m_scene.InstantiatePrefab (m_scene.RootObject, "UI/Common/prompt");
			obj.SendMessage ("init", TextData.Instance ["can_not_check_npc_lineup"]);
			return;
		}
		
		string playerId = m_currentPvpRanking.PlayerId;
		HttpClient.GetPlayerByPlayerId (playerId, (JsonData jsonData) => {
			// UseEnemyPlayerData is called before UpdateAll. This order means the fetched player
			// is written through CurrentPlayerData after the switch, and then the lineup scene
			// opens with reinit and resetUsePlayerData set to 0.
			GameData.Instance.UseEnemyPlayerData ();
			GameData.Instance.CurrentPlayerData.UpdateAll (jsonData);
			Dictionary<string, object> sceneParam = new Dictionary<string, object> ();
			sceneParam ["reinit"] = 0;
			sceneParam ["resetUsePlayerData"] = 0;
			SceneManager.Instance.ChangeToScene ("LineupBaseScene", null, sceneParam);
		}, null);
	}
	
	/// <summary>
	/// Checks run in order before a fight: a target is selected, the daily attack count is below
	/// the VIP limit, pvp energy is at least 2, and the target is in the top or bottom attackable
	/// list. Each failed check prompts and returns. If all pass, the server supplies both sides and
	/// the result, and the battle is replayed locally.
	/// </summary>
	public void OnFight ()
	{
		if (m_currentPvpRanking == null) {
			GameObject obj = m_scene.InstantiatePrefab (m_scene.RootObject, "UI/Common/prompt");
			obj.SendMessage ("init", TextData.Instance ["please_select_defender"]);
			return;
		}
		
		PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
		JsonData vipdata = DataMgr.Instance.VipData [playerInfo.vip];
		int maxTiemesAttackPvpPerDay = (int)vipdata ["pvp_num"];
		// The daily limit has been reached. If the player owns item 210028, they are offered the
		// chance to use it; otherwise they are offered a jump to the black market.
		if (maxTiemesAttackPvpPerDay <= playerInfo.PvpDailyCount) {
			PlayerItems playerItems = GameData.Instance.CurrentPlayerData.mPlayerItems;
			Item badgeItem = playerItems.GetItemByTypeId ("210028");
			// A dummy item stands in when none is owned, so the message can still show the item's
			// name.
			if (badgeItem == null)
				badgeItem = Item.MakeDummyItem ("210028");
			if (badgeItem.Count <= 0) {
				UIUtils.ShowMessageBoxTwoButton (string.Format (TextData.Instance ["warning_get_pvp_badge"], badgeItem.GetName ()), () => {
					Dictionary<string, object> sceneParam = new Dictionary<string, object> ();
					sceneParam ["reinit"] = 1;
					SceneManager.Instance.BackToAndChangeToScene ("HomeScene", "BlackmarketBaseScene", null, sceneParam);
				}, true);
			} else {
				UIUtils.ShowMessageBoxTwoButton (string.Format (TextData.Instance ["warning_use_pvp_badge"], badgeItem.GetName (), badgeItem.Count), () => {
					// After the item is used, the returned player data is applied and the panel is
					// redrawn, so the remaining-count text reflects the new state.
					HttpClient.UsePvpBadge ((JsonData jsonData) => {
						SceneManager.Instance.PopScene ();
						GameData.Instance.CurrentPlayerData.UpdateAll (jsonData);
						RefreshData ();
					});
				}, true);
			}
			return;
		}
		
		// A fight needs at least 2 pvp energy here. If energy is short, item 210017 is offered the
		// same way as the badge.
		if (playerInfo.pvpEnergy < 2) {
			PlayerItems playerItems = GameData.Instance.CurrentPlayerData.mPlayerItems;
			Item pvpEnergyItem = playerItems.GetItemByTypeId ("210017");
			if (pvpEnergyItem == null)
				pvpEnergyItem = Item.MakeDummyItem ("210017");
			if (pvpEnergyItem.Count <= 0) {
				UIUtils.ShowMessageBoxTwoButton (string.Format (TextData.Instance ["warning_get_pvp_energy"], pvpEnergyItem.GetName ()), () => {
					Dictionary<string, object> sceneParam = new Dictionary<string, object> ();
					sceneParam ["reinit"] = 1;
					SceneManager.Instance.BackToAndChangeToScene ("HomeScene", "BlackmarketBaseScene", null, sceneParam);
				}, true);
			} else {
				UIUtils.ShowMessageBoxTwoButton (string.Format (TextData.Instance ["warning_use_pvp_energy"], pvpEnergyItem.GetName (), pvpEnergyItem.Count), () => {
					HttpClient.UsePvpEnergyItem (pvpEnergyItem.ItemKey, (JsonData jsonData) => {
						SceneManager.Instance.PopScene ();
						GameData.Instance.CurrentPlayerData.UpdateAll (jsonData);
						RefreshData ();
					});
				}, true);
			}
			return;
		}
		
		PlayerPvpState playerPvpState = GameData.Instance.CurrentPlayerData.mPlayerPvpState;
		List<PvpRanking> topPvpRankingList = playerPvpState.TopPvpRank;
		List<PvpRanking> bottomPvpRankingList = playerPvpState.BottomPvpRank;
		// Only opponents in the player's top or bottom rank lists can be attacked. A top-ten entry
		// outside both lists is rejected.
		if (topPvpRankingList.Contains (m_currentPvpRanking) == false &&
			bottomPvpRankingList.Contains (m_currentPvpRanking) == false) {
			GameObject obj = m_scene.InstantiatePrefab (m_scene.RootObject, "UI/Common/prompt");
			obj.SendMessage ("init", TextData.Instance ["can_not_attack_this_player"]);
			return;
		}
		
		HttpClient.GetPvpPlayerDataAndResult (m_currentPvpRanking.Id, (JsonData jsonData) => {
			// Slot 0 is always our side, built from MyPlayerData. Slot 1 is the enemy, built from
			// the level data named by npcLevelKey for an NPC, or from the enemyPlayer JSON for a
			// real player.
			BattleFighterGroup ourFighterGroup = new BattleFighterGroup ();
			ourFighterGroup.Init (0);
			ourFighterGroup.SetFromPlayerData (GameData.Instance.MyPlayerData, 0, 0, 0, 0, 0);
			BattleManager.Instance.SetFighterGroup (0, ourFighterGroup);
			if (m_currentPvpRanking.IsNpc == 1) {
				string levelKey = (string)jsonData ["npcLevelKey"];
				JsonData enemyJson = DataMgr.Instance.LevelDataById [levelKey];
				
				BattleFighterGroup enemyFighterGroup = new BattleFighterGroup ();
				enemyFighterGroup.Init (1);
				enemyFighterGroup.SetFromLevelData (enemyJson, m_currentPvpRanking.PlayerData.Name);
				BattleManager.Instance.SetFighterGroup (1, enemyFighterGroup);
			} else {
				GameData.Instance.EnemyPlayerData.UpdateAll (jsonData ["enemyPlayer"]);
				
				BattleFighterGroup enemyFighterGroup = new BattleFighterGroup ();
				enemyFighterGroup.Init (1);
				enemyFighterGroup.SetFromPlayerData (GameData.Instance.EnemyPlayerData, 0, 0, 0, 0, 0);
				BattleManager.Instance.SetFighterGroup (1, enemyFighterGroup);
			}
			
			// The score and level are captured before the battle. The end callback applies
			// jsonData and compares against them. For example, a score of 120 rising to 135 gives
			// pvpScoreGet 15, and any level increase sets levelUp.
			int oldPvpScore = GameData.Instance.CurrentPlayerData.mPlayerInfo.pvpScore;
			int oldLevel = GameData.Instance.CurrentPlayerData.mPlayerInfo.level;
			BattleManager.Instance.PlayEndCallback = new BattlePlayEndDelegate (() => {
				GameData.Instance.CurrentPlayerData.UpdateAll (jsonData);
				int pvpScoreGet = GameData.Instance.CurrentPlayerData.mPlayerInfo.pvpScore - oldPvpScore;

				SceneManager.Instance.GoBack ();
				Dictionary<string, object> sceneParam = new Dictionary<string, object> ();
				sceneParam ["result"] = jsonData ["result"];
				sceneParam ["pvpScoreGet"] = pvpScoreGet;
				sceneParam ["levelUp"] = GameData.Instance.CurrentPlayerData.mPlayerInfo.level > oldLevel;
				SceneManager.Instance.PushScene ("CampaignFightWinScene", null, sceneParam, true);
			});
			// A server result of 0 maps to the first argument 1, and any other result maps to 0.
			// The battle seed from the server drives the replay, and Star takes the raw result
			// value.
			BattleManager.Instance.SetServerComputeResult ((((int)jsonData ["result"] ["result"]) == 0 ? 1 : 0), (int)jsonData ["result"] ["battleDamage"]);
			BattleManager.Instance.EnterBattle ((long)jsonData ["result"] ["battleSeed"], BattleManager.BattleType.Arena, false);
			BattleManager.Instance.Star = (int)jsonData ["result"] ["result"];
		}, (int errorCode) => {
			// Only error 2043 shows the defender-locked prompt; any other error code produces no
			// message here.
			if (errorCode == 2043) {
				GameObject obj = m_scene.InstantiatePrefab (m_scene.RootObject, "UI/Common/prompt");
				obj.SendMessage ("init", TextData.Instance ["defender_locked"]);
			}
		});
	}

	/// <summary>
	/// Rows are stacked downward from y = 0 and each row subtracts cellHeight. The order is: the
	/// top-ten entries, with the player's own row placed at its rank; then the top attackable list
	/// in reverse, skipping top-ten duplicates; then the self row if it was not placed yet; then
	/// the bottom list, also skipping duplicates.
	/// </summary>
	private void FillRankingList ()
	{
		// The selection is cleared because ClearList drops the rows that the old selection
		// referred to.
		m_currentPvpRanking = null;
		m_currentArenaRankingCellPan = null;
		m_contentList.CreateCellUIFunc = CreateRankingUICell;
		m_contentList.ClearList ();

		List<PvpRanking> topTenList = GameData.Instance.CurrentPlayerData.mPvpRankingTopTen.TopTenList;
		PlayerPvpState playerPvpState = GameData.Instance.CurrentPlayerData.mPlayerPvpState;
		List<PvpRanking> topPvpRankingList = playerPvpState.TopPvpRank;
		List<PvpRanking> bottomPvpRankingList = playerPvpState.BottomPvpRank;

		float selfY = 0.0f;
		float totalY = 0.0f;
		float selfHeight = 0.0f;
		
		RectTransform ContentTM = m_scrollRect.transform as RectTransform;
		Rect contentRect = ContentTM.rect;
		float contentWidth = contentRect.width;
		
		// Row size and anchors are read from the prefab asset rather than an instance. The pivot
		// passed on is the midpoint of the anchors.
		GameObject cell = Britero.PrefabManager.Instance.GetPrefab ("UI/Arena/arena_ranking_cell") as GameObject;
		RectTransform selfTransform = cell.GetComponent<RectTransform> ();
		float cellWidth = selfTransform.rect.width;
		float cellHeight = selfTransform.rect.height;
		float pivotX = (selfTransform.anchorMin.x + selfTransform.anchorMax.x) / 2.0f;
		float pivotY = (selfTransform.anchorMin.y + selfTransform.anchorMax.y) / 2.0f;
		for (int i = 0; i < topTenList.Count; i++) {
			PvpRanking pvpRanking = topTenList [i];
			// A top-ten entry whose Id equals the player's current rank marks the player's own
			// position, so the self row goes there instead of the entry.
			if (pvpRanking.Id == playerPvpState.CurrentRank) {
				selfY = totalY;
				m_contentList.AddCell (playerPvpState, 0.0f, totalY, cellWidth, cellHeight, pivotX, pivotY);
				totalY -= cellHeight;
				// A non-zero selfHeight records that the self row has been placed. The check after
				// the top list relies on this.
				selfHeight = selfY - totalY;
				continue;
			}

			// NPC entries in the top ten are shown only when they are also attackable. Non-NPC
			// entries are always shown.
			if (pvpRanking.IsNpc != 0 && 
				topPvpRankingList.Contains (pvpRanking) == false &&
				bottomPvpRankingList.Contains (pvpRanking) == false)
				continue;
			m_contentList.AddCell (pvpRanking, 0.0f, totalY, cellWidth, cellHeight, pivotX, pivotY);
			totalY -= cellHeight;
		}

		for (int i = topPvpRankingList.Count - 1; i >= 0; i--) {
			PvpRanking pvpRanking = topPvpRankingList [i];
			if (topTenList.Contains (pvpRanking))
				continue;
			m_contentList.AddCell (topPvpRankingList [i], 0.0f, totalY, cellWidth, cellHeight, pivotX, pivotY);
			totalY -= cellHeight;
		}
		
		if (selfHeight == 0.0f) {
			selfY = totalY;
			m_contentList.AddCell (playerPvpState, 0.0f, totalY, cellWidth, cellHeight, pivotX, pivotY);
			totalY -= cellHeight;
			selfHeight = selfY - totalY;
		}

		for (int i = 0; i < bottomPvpRankingList.Count; i++) {
			PvpRanking pvpRanking = bottomPvpRankingList [i];
			if (topTenList.Contains (pvpRanking))
				continue;
			m_contentList.AddCell (bottomPvpRankingList [i], 0.0f, totalY, cellWidth, cellHeight, pivotX, pivotY);
			totalY -= cellHeight;
		}

		float contentHeight = ((RectTransform)m_scrollRect.transform).rect.height;
		// This chooses the scroll position that centres the self row, where 1 is the top. For
		// example, with viewport 600, selfY -500, selfHeight 100 and totalY -1500, the result is 1
		// - (-250 / -900), about 0.72. The value is then clamped to 0..1.
		float factor = 1.0f - (selfY + contentHeight / 2.0f - selfHeight / 2.0f) / (totalY + contentHeight);
		factor = factor < 0.0f ? 0.0f : (factor > 1.0f ? 1.0f : factor);
		// The content height is -totalY, the summed height of all rows.
		m_contentList.EndFillList (new Vector2 (m_scrollRect.content.sizeDelta.x, -totalY), factor);

		// Wires the top and bottom arrow indicators to the scroll rect.
		UIUtils.SetScrollRrectListener (m_scrollRect, m_panDownIconTop, m_panDownIconDown, true);
	}
	
	/// <summary>
	/// A row's data is either the player's PlayerPvpState, which gives the self row, or a
	/// PvpRanking, which gives an opponent row. The self check runs first.
	/// </summary>
	private GameObject CreateRankingUICell (GameObject parent, DynamicListCell cell)
	{
		PlayerPvpState playerPvpState = cell.cellData as PlayerPvpState;
		PvpRanking pvpRanking = null;
		if (playerPvpState == null)
			pvpRanking = cell.cellData as PvpRanking;
		GameObject cellUI = null;
		if (pvpRanking != null) {
			cellUI = AddArenaRankingCell (cell.y, pvpRanking);
		} else {
			cellUI = AddArenaSelfRankingCell (cell.y, playerPvpState);
		}
		return cellUI;
	}
	
	private GameObject AddArenaRankingCell (float y, PvpRanking pvpRanking)
	{
		ArenaRankingCellPan arenaRankingCellPan = new ArenaRankingCellPan ();
		GameObject cellUI = arenaRankingCellPan.Create (m_scene, m_scrollRect.content.gameObject);
		// The click handler does nothing when the row is already selected. Otherwise it deselects
		// the previous row and records this row and its ranking entry.
		arenaRankingCellPan.RefreshData (pvpRanking, delegate() {
			if (m_currentArenaRankingCellPan == arenaRankingCellPan)
				return;
			if (m_currentArenaRankingCellPan != null)
				m_currentArenaRankingCellPan.SetSelected (false);
			m_currentPvpRanking = pvpRanking;
			m_currentArenaRankingCellPan = arenaRankingCellPan;
			m_currentArenaRankingCellPan.SetSelected (true);
		});
		// Only y is replaced; x keeps the prefab's position.
		cellUI.transform.localPosition = new Vector3 (cellUI.transform.localPosition.x, y, 0.0f);
		return cellUI;
	}

	private GameObject AddArenaSelfRankingCell (float y, PlayerPvpState playerPvpState)
	{
		ArenaRankingCellPan arenaRankingCellPan = new ArenaRankingCellPan ();
		GameObject cellUI = arenaRankingCellPan.Create (m_scene, m_scrollRect.content.gameObject);
		// Tapping the self row refetches pvp info and rebuilds the whole panel.
		arenaRankingCellPan.RefreshSelfData (playerPvpState, () => {
			HttpClient.GetPvpInfo ((JsonData jsonData) => {
				GameData.Instance.CurrentPlayerData.UpdateAll (jsonData);
				RefreshData ();
			});
		});
		cellUI.transform.localPosition = new Vector3 (cellUI.transform.localPosition.x, y, 0.0f);
		return cellUI;
	}
}
