/*
 * Popup that shows one oil field's output, occupant and remaining time, and lets the current
 * player extend or cancel their own occupation, or occupy the field. Enter reads the field's JSON
 * and passes it to RefreshData, which combines it with the player's OilFieldInfo for the same id
 * and chooses which buttons to show. Successful server replies update CurrentPlayerData and
 * usually call RefreshData again with the same JSON, so the view is rebuilt in place. Occupying a
 * field held by another player first runs a battle, and the battle-end callback pushes this scene
 * again when the result is positive.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Britero;
using Britero.Core;
using LitJson;

public class LootOilFieldInformationScene : Scene {
	Text m_txtEarnings;
	Text m_txtOccupy8hoursGet;
	Text m_txtOccupyPlayer;
	Text m_txtRemainingTime;
	Text m_txtTipEnergy;
	Text m_txtTipCoins;
	Button m_btnExtendOccupy;
	Button m_btnCancelOccupy;
	Button m_btnOccupy;
	Button m_btnConfirm;
	GameObject m_holderOilFieldButton;
	/// <summary>
	/// Built on the first RefreshData call and reused by later calls, so the embedded button panel
	/// is instantiated only once per scene object.
	/// </summary>
	private LootOilFieldButtonPan m_lootOilFieldButtonPan;

	public LootOilFieldInformationScene() {
		CacheGroupName = "lootOilField";
	}
	
	public override GameObject Create() {
		// Each child name looked up below must exist in this prefab.
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/LootOilField/loot_oil_field_information");
		m_txtEarnings = FindChildObject("txt_earnings").GetComponent<Text>();
		m_txtOccupy8hoursGet = FindChildObject("txt_occupy_8hours_get").GetComponent<Text>();
		m_txtOccupyPlayer = FindChildObject("txt_occupy_player").GetComponent<Text>();
		m_txtRemainingTime = FindChildObject("txt_remaining_time").GetComponent<Text>();
		m_txtTipEnergy = FindChildObject("txt_tip_energy").GetComponent<Text>();
		m_txtTipCoins = FindChildObject("txt_tip_coins").GetComponent<Text>();
		m_btnExtendOccupy = FindChildObject("btn_extend_occupy").GetComponent<Button>();
		m_btnCancelOccupy = FindChildObject("btn_cancel_occupy").GetComponent<Button>();
		m_btnOccupy = FindChildObject("btn_occupy").GetComponent<Button>();
		m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
		m_holderOilFieldButton = FindChildObject("holder_oil_field_button");
		return RootObject;
	}
	
	public override void Enter(string option, Dictionary<string, object> data) {
        base.Enter(option, data);
		// The caller must put the field's JSON under "oilFieldData"; a missing key makes the
		// dictionary indexer throw before anything is shown.
		JsonData oilFieldData = (JsonData)data["oilFieldData"];
		RefreshData(oilFieldData);
	}

	public override void Exit() {
		m_anim.SetTrigger("out");
	}
	
	/// <summary>
	/// Reads static field values from the JSON and live occupation state from the player's
	/// OilFieldInfo with the same id, fills the labels, then binds the buttons for either the owner
	/// or a non-owner.
	/// </summary>
	public void RefreshData(JsonData oilFieldData) {
		string key = (string)oilFieldData["id"];
		int type = (int)oilFieldData["type"];
		int number = (int)oilFieldData["number"];
		int zone = (int)oilFieldData["zone"];
		int output = (int)oilFieldData["output"];
		OilFieldInfos oilFieldInfos = GameData.Instance.CurrentPlayerData.mOilFieldInfos;
		OilFieldInfo oilFieldInfo = oilFieldInfos.GetOilFieldInfoByTypeKey(key);
		PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
		// The field counts as the player's own only if the ids match and the occupation has not
		// yet ended; an expired occupation of their own is treated like any free field.
		bool isMine = playerInfo.id == oilFieldInfo.PlayerId && oilFieldInfo.EndTime > Watch.Instance.Now;
		m_txtEarnings.text = string.Format(TextData.Instance["oil_output"], output);
		// Player levels start at 1 and map to rows starting at 0: level 1 reads row 0.
		float output_mul = (float)DataMgr.Instance.PlayerLevelExps[playerInfo.level - 1]["oil_field_output_mul"];
		// Eight hours of output scaled by the level multiplier and truncated: output 100 with
		// multiplier 1.5 shows 1200, and 1.55 gives 1240 after truncation.
		m_txtOccupy8hoursGet.text = ((int)(output * 8 * output_mul)).ToString();
		// A PlayerId of "-1" or an end time already reached both mean the field is unoccupied.
		if (oilFieldInfo.PlayerId == "-1" || oilFieldInfo.EndTime <= Watch.Instance.Now) {
			m_txtOccupyPlayer.text = TextData.Instance["none"];
			m_txtRemainingTime.text = TextData.Instance["none"];
			// An empty parameter list is sent to the remaining-time object, and
			// DontRequireReceiver keeps this from failing when no component handles the message.
			m_txtRemainingTime.gameObject.SendMessage("SetParam", new object[0], SendMessageOptions.DontRequireReceiver);
		} else {
			m_txtOccupyPlayer.text = oilFieldInfo.NickName;
			TimeSpan diffTime = oilFieldInfo.EndTime - Watch.Instance.Now;
			m_txtRemainingTime.text = string.Format(TextData.Instance["oil_field_remaining_time_with_buy_times"]
			                                        , diffTime.Hours, diffTime.Minutes, diffTime.Seconds, oilFieldInfo.BuyTimes);
			// Hands the label, field info, this scene and the JSON to whatever component on the
			// label handles SetParam.
			m_txtRemainingTime.gameObject.SendMessage("SetParam", new object[]{m_txtRemainingTime
			                                                                   , oilFieldInfo
			                                                                   , this
			                                                                   , oilFieldData}, SendMessageOptions.DontRequireReceiver);
		}
		if (m_lootOilFieldButtonPan == null) {
			m_lootOilFieldButtonPan = new LootOilFieldButtonPan();
			GameObject buttonPanObject = m_lootOilFieldButtonPan.Create(this, m_holderOilFieldButton.transform.parent.gameObject);
			// Copies only x and y from the placeholder, so the panel sits where the holder is but
			// with z forced to 0.
			buttonPanObject.transform.localPosition = new Vector3(m_holderOilFieldButton.transform.localPosition.x
			                                                      , m_holderOilFieldButton.transform.localPosition.y
			                                                      , 0);
		}
		m_lootOilFieldButtonPan.RefreshData(oilFieldData, false, null);
		// Hides the three action buttons so that only those for the branch below are shown; the
		// confirm button is left as it is.
		DisableAllButton();
		if (isMine) {
			m_txtTipEnergy.text = TextData.Instance["oil_field_extend_cash"];
			m_txtTipCoins.text = TextData.Instance["oil_field_extend_coins"];
			m_txtTipCoins.gameObject.SetActive(true);
			AddButtonAction(m_btnConfirm, () => {
				SceneManager.Instance.PopScene();
			});
			m_btnExtendOccupy.gameObject.SetActive(true);
			AddButtonAction(m_btnExtendOccupy, () => {
				// An occupation may be extended at most twice; BuyTimes of 2 or more is refused
				// here, before any price or energy check.
				if (oilFieldInfo.BuyTimes >= 2) {
					UIUtils.ShowPrompt(this, "can_not_extend_any_more");
					return;
				}
				JsonData gameServerConfig = DataMgr.Instance.GameServerConfig;
				int oilFieldExtendPrice = (int)gameServerConfig["extend_occupy_oil_field_gold"];
				if (oilFieldExtendPrice > playerInfo.coins) {
					UIUtils.ShowPrompt(this, "need_more_coins");
					return;
				}
				// Fewer than 2 PvP energy stops the extension. The player is offered either a trip
				// to the black market, when they hold no energy item, or the use of one.
				if (playerInfo.pvpEnergy < 2) {
					PlayerItems playerItems = GameData.Instance.CurrentPlayerData.mPlayerItems;
					Item item = playerItems.GetItemByTypeId("210017");
					if (item == null) {
						// A dummy item with count 0 stands in when the player has none, so its
						// name can still appear in the message and the count check below takes the
						// black-market branch.
						item = Item.MakeDummyItem("210017");
					}
					if (item.Count <= 0) {
						UIUtils.ShowMessageBoxTwoButton(string.Format(TextData.Instance["warning_get_pvp_energy"], item.GetName()), () => {
							Dictionary<string , object> dt = new Dictionary<string, object>();
							dt["reinit"] = 1;
							SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, dt);
						});
					} else {
						// This popup is closed before the use-item prompt appears, so after the
						// item is used the player has to reopen the field.
						SceneManager.Instance.PopScene();
						UIUtils.ShowMessageBoxTwoButton(string.Format(TextData.Instance["warning_use_pvp_energy"], item.GetName(), item.Count), () => {
							HttpClient.UsePvpEnergyItem(item.ItemKey, (JsonData jsonData) => {
								SceneManager.Instance.PopScene();
								GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
							}, null);
						});
					}
					// Neither energy branch sends the extension request.
					return;
				}
				HttpClient.ExtendOilField(oilFieldInfo.Id, oilFieldExtendPrice, (JsonData jsonData) => {
					int cmd = (int)jsonData["cmd"];
					// A cmd of 1 only syncs player data and closes the popup; any other value
					// shows the success prompt and redraws this popup.
					if (cmd == 1) {
						GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
						SceneManager.Instance.PopScene(true);
					} else {
						// Reports the purchase using the configured price, read again from the
						// server config.
						TalkingGameManager.OnPurchase("extendOccupyOilField", 1, (int)gameServerConfig["extend_occupy_oil_field_gold"]);
						UIUtils.ShowPrompt(this, "extend_occupy_successed");
						GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
						RefreshData(oilFieldData);
					}
				}, null);
			});
			m_btnCancelOccupy.gameObject.SetActive(true);
			AddButtonAction(m_btnCancelOccupy, () => {
				HttpClient.CancelOilField(oilFieldInfo.Id, (JsonData jsonData) => {
					int cmd = (int)jsonData["cmd"];
					if (cmd == 1) {
						GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
						SceneManager.Instance.PopScene(true);
					} else {
						UIUtils.ShowPrompt(this, "cancel_occupy_successed");
						GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
						// Unlike extension, a successful cancel redraws and then closes the popup.
						RefreshData(oilFieldData);
						SceneManager.Instance.PopScene();
					}
				}, null);
			});
		} else {
			m_txtTipEnergy.text = TextData.Instance["oil_field_occupy_cash"];
			m_txtTipCoins.text = TextData.Instance["oil_field_occupy_coins"];
			// The coins tip is shown only for zone 1, the only zone where occupying has a coin
			// price.
			m_txtTipCoins.gameObject.SetActive(zone == 1);
			AddButtonAction(m_btnConfirm, () => {
				SceneManager.Instance.PopScene();
			});
			m_btnOccupy.gameObject.SetActive(true);
			AddButtonAction(m_btnOccupy, () => {
				List<OilFieldInfo> oilFieldInfoList = oilFieldInfos.MyOilFieldInfoList;
				int count = 0;
				string occupyingId = string.Empty;
				// Captures the occupant at the time RefreshData ran; "-1" is later used to decide
				// whether a battle is needed.
				string playerId = oilFieldInfo.PlayerId;
				// Counts the player's occupations that have not yet ended and remembers the id of
				// the last one found.
				for (int i = 0; i < oilFieldInfoList.Count; i++) {
					if (oilFieldInfoList[i].EndTime > Watch.Instance.Now) {
						++count;
						occupyingId = oilFieldInfoList[i].Id;
					}
				}
				if (count >= 2) {
					UIUtils.ShowPrompt(this, "can_only_occupy_one_same_type_oil_field");
					return;
				}
				// With one active occupation, a second one must be in another zone: holding a zone
				// 1 field blocks another zone 1 field but allows zone 2.
				if (count == 1 && zone == (int)BattleDataMgr.Instance.OilFieldData[occupyingId]["zone"]) {
					UIUtils.ShowPrompt(this, "can_only_occupy_one_same_type_oil_field");
					return;
				}
				JsonData gameServerConfig = DataMgr.Instance.GameServerConfig;
				// Zones other than 1 cost nothing, so the coin check below passes for them.
				int oilFieldPrice = zone == 1 ? (int)gameServerConfig["occupy_oil_field_gold"] : 0;
				if (oilFieldPrice > playerInfo.coins) {
					UIUtils.ShowPrompt(this, "need_more_coins");
					return;
				}
				if (playerInfo.pvpEnergy < 2) {
					PlayerItems playerItems = GameData.Instance.CurrentPlayerData.mPlayerItems;
					Item item = playerItems.GetItemByTypeId("210017");
					if (item == null) {
						item = Item.MakeDummyItem("210017");
					}
					if (item.Count <= 0) {
						UIUtils.ShowMessageBoxTwoButton(string.Format(TextData.Instance["warning_get_pvp_energy"], item.GetName()), () => {
							Dictionary<string , object> dt = new Dictionary<string, object>();
							dt["reinit"] = 1;
							SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, dt);
						});
					} else {
						SceneManager.Instance.PopScene();
						UIUtils.ShowMessageBoxTwoButton(string.Format(TextData.Instance["warning_use_pvp_energy"], item.GetName(), item.Count), () => {
							HttpClient.UsePvpEnergyItem(item.ItemKey, (JsonData jsonData) => {
								SceneManager.Instance.PopScene();
								GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
							}, null);
						});
					}
					return;
				}
				// Sends the captured occupant id along with the price.
				HttpClient.OccupyOilField(oilFieldInfo.Id, playerId, oilFieldPrice, (JsonData jsonData) => {
					int cmd = (int)jsonData["cmd"];
					if (cmd == 1) {
						GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
						SceneManager.Instance.PopScene(true);
					} else {
						if (zone == 1) {
							TalkingGameManager.OnPurchase("occupyOilField", 1, (int)gameServerConfig["occupy_oil_field_gold"]);
						}
						// A free field needs no battle: the player's data is updated and this
						// popup is redrawn at once.
						if (playerId == "-1") {
							UIUtils.ShowPrompt(this, "occupy_successed");
							GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
							RefreshData(oilFieldData);
						} else {
							// Fetches the occupant's data to build the enemy side, then starts a
							// battle whose outcome is already fixed by the server's "result"
							// object.
							HttpClient.GetPlayerByPlayerId(playerId, (JsonData innerjsonData) => {
								GameData.Instance.EnemyPlayerData.UpdateAll(innerjsonData);
								BattleFighterGroup myGroup = new BattleFighterGroup();
								// Group 0 is the current player and group 1 the occupant, matching
								// the slots given to SetFighterGroup.
								myGroup.Init(0);
								myGroup.SetFromPlayerData(GameData.Instance.MyPlayerData);
								BattleFighterGroup enemyGroup = new BattleFighterGroup();
								enemyGroup.Init(1);
								enemyGroup.SetFromPlayerData(GameData.Instance.EnemyPlayerData);
								BattleManager.Instance.SetFighterGroup(0, myGroup);
								BattleManager.Instance.SetFighterGroup(1, enemyGroup);
								// The player data is updated only when the battle playback ends,
								// not when the server replies.
								BattleManager.Instance.PlayEndCallback = () => {
									GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
									SceneManager.Instance.GoBack();
									int loseIsNegative = (int)jsonData["result"]["result"];
									// A positive result reopens this popup for the same field;
									// zero or a negative value shows the failure prompt.
									if (loseIsNegative > 0) {
										Dictionary<string, object> d = new Dictionary<string, object>();
										d["oilFieldData"] = oilFieldData;
										SceneManager.Instance.PushScene("LootOilFieldInformationScene", null, d, true, false);
									} else {
										UIUtils.ShowPrompt(null, "oil_field_occupy_failed");
									}
								};
								// The first argument is 1 when result is 0 and 0 for any other
								// result, followed by the damage the server computed.
								BattleManager.Instance.SetServerComputeResult((int)jsonData["result"]["result"] == 0 ? 1 : 0
								                                              , (int)jsonData["result"]["battleDamage"]);
								BattleManager.Instance.EnterBattle((long)jsonData["result"]["battleSeed"]
								                                   , BattleManager.BattleType.LootOil);
								// Star is set to the same result value after EnterBattle has been
								// called.
								BattleManager.Instance.Star = (int)jsonData["result"]["result"];
							}, null);
						}
					}
				}, null);
			});
		}
	}
	
	/// <summary>
	/// The confirm button is left out because both branches of RefreshData bind and keep it.
	/// </summary>
	void DisableAllButton() {
		m_btnExtendOccupy.gameObject.SetActive(false);
		m_btnCancelOccupy.gameObject.SetActive(false);
		m_btnOccupy.gameObject.SetActive(false);
	}
}
