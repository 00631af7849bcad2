/*
 * Runs the missile upgrade screen, where up to five spare missiles are spent to add experience to
 * the one missile passed in on entry. The chosen missiles stay in m_expendMissileList between
 * visits, and each change to that list calls RefreshData. RefreshData sums the experience gained,
 * then updates the cost panel, the five staggered cells and the two buttons. Empty cells open
 * MissileSelectScene with the list, auto-choose fills the free slots from the player's missiles,
 * and confirm checks cash, asks again for high-rated missiles and sends the upgrade request. On
 * success it reloads the target missile from the updated player data and clears the list.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class MissileUpgradeScene : Britero.Scene {
	public const int MAX_EXPEND_MISSILE_NUMBER = 5;

	private GameObject m_panExpend;
	private Text m_txtExpendCash;
	private Text m_txtExpendMissileNum;
	private ScrollRect m_scrollMissileScroll;
	private GameObject m_panDownIconRight;
	private Button m_btnConfirm;
	private Button m_btnAutoChoose;

	private MissileInformationPan m_missileInformationPan;
	private Missile m_missile;
	private List<Missile> m_expendMissileList;
	private List<MissileCellPan> m_missileCellPanList;
	private List<MissileCellEmptyPan> m_missileCellEmptyPanList;

	public MissileUpgradeScene() {
		CacheGroupName = "missile";
	}

	public override GameObject Create() {
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/Missile/missile_upgrade");

		AddButtonAction("btn_back",
			delegate() {
				Britero.SceneManager.Instance.GoBack();
			},
			true);

		// Every child lookup below has to succeed before the scene can refresh, because
		// RefreshData and its helpers use these fields without null checks.
		m_panExpend = FindChildObject("pan_expend");
		m_txtExpendCash = FindChildObject("txt_expend_cash").GetComponent<Text>();
		m_txtExpendMissileNum = FindChildObject("txt_expend_missile_num").GetComponent<Text>();
		m_scrollMissileScroll = FindChildObject("scroll_missile_scroll").GetComponent<ScrollRect>();
		m_panDownIconRight = FindChildObject("pan_down_icon_right");
		m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
		m_btnAutoChoose = FindChildObject("btn_auto_choose").GetComponent<Button>();

		// Listeners are cleared first so that creating the scene again does not stack a second
		// handler on the same ScrollRect.
		m_scrollMissileScroll.onValueChanged.RemoveAllListeners();
		m_scrollMissileScroll.onValueChanged.AddListener(
			delegate(Vector2 data) {
				// The value is the scroll's normalized position, and the down hint shows while y
				// is above 0, the bottom edge.
				m_panDownIconRight.SetActive(data.y > 0);
			});

		AddButtonAction("btn_confirm", OnConfirm, true);
		AddButtonAction("btn_auto_choose", OnAutoChoose, true);

		m_missileInformationPan = new MissileInformationPan();
		// The pan is laid out like the placeholder object by copying its local position, rotation,
		// scale and anchors.
		GameObject missileInformationPanObject = m_missileInformationPan.Create(this);
		GameObject holderRightTopInformation = FindChildObject("holder_missile_information");
		RectTransform missileInformationPanRoot = (missileInformationPanObject.transform as RectTransform);
		RectTransform holderRightTopInformationRoot = (holderRightTopInformation.transform as RectTransform);
		missileInformationPanRoot.localPosition = holderRightTopInformationRoot.localPosition;
		missileInformationPanRoot.localRotation = holderRightTopInformationRoot.localRotation;
		missileInformationPanRoot.localScale = holderRightTopInformationRoot.localScale;
		missileInformationPanRoot.anchorMin = holderRightTopInformationRoot.anchorMin;
		missileInformationPanRoot.anchorMax = holderRightTopInformationRoot.anchorMax;

		m_expendMissileList = new List<Missile>();
		m_missileCellPanList = new List<MissileCellPan>();
		m_missileCellEmptyPanList = new List<MissileCellEmptyPan>();

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data) {
		base.Enter(option, data);

		Britero.SceneManager.Instance.AddSharedScene("TopBlackBg", null, null);
		Britero.SceneManager.Instance.AddSharedScene("LoginBg", null, null);
		Britero.SceneManager.Instance.AddSharedScene("TopInfoBar", null, null);

		if(data != null) {
			if(data.ContainsKey("missile")) {
				m_missile = (Missile)data["missile"];
			}
			// The chosen list is kept across visits so that choices made in MissileSelectScene
			// survive coming back; only an explicit isReinit of true empties it.
			if(data.ContainsKey("isReinit") && (bool)data["isReinit"]) {
				m_expendMissileList.Clear();
			}
		}
		RefreshData();
	}

	public override void Exit() {
		m_anim.SetTrigger("out");
	}

	private void UpdateWarning() {
		// The cost for each missile is read from the level row of the experience table under the
		// rating key, e.g. rating 3 at level 2 reads row 2's "rating_3_money".
		int size = m_expendMissileList.Count;
		if(size > 0) {
			m_panExpend.SetActive(true);
			int cash = 0;
			for(int i = 0; i < size; i++) {
				int rating = (int)m_expendMissileList[i].StaticData["rating"];
				cash += (int)DataMgr.Instance.MissileLevelExpData[m_expendMissileList[i].Level]["rating_" + rating + "_money"];
			}
			m_txtExpendCash.text = cash.ToString();
			m_txtExpendMissileNum.text = size.ToString();
		} else {
			m_panExpend.SetActive(false);
		}
	}

	/// <summary>
	/// Cell objects are pooled by slot index: a slot reuses the filled or empty cell already made
	/// at that index, creates one if there is none, and hides the other kind at that index.
	/// </summary>
	private void UpdateMissileScrollRect() {
		int expendMissileListSize = m_expendMissileList.Count;
		int missileCellPanListSize = m_missileCellPanList.Count;
		int missileCellEmptyPanListSize = m_missileCellEmptyPanList.Count;

		for(int i = 0; i < MAX_EXPEND_MISSILE_NUMBER; i++) {
			GameObject parentObject = null;
			MissileCellPan missileCellPan = null;
			MissileCellEmptyPan missileCellEmptyPan = null;

			if(i < expendMissileListSize) {
				if(i < missileCellPanListSize) {
					missileCellPan = m_missileCellPanList[i];
					missileCellPan.SetActive(true);
				} else {
					missileCellPan = new MissileCellPan();
					missileCellPan.Create(this, m_scrollMissileScroll.content.gameObject);
					m_missileCellPanList.Add(missileCellPan);
				}
				parentObject = missileCellPan.ObjectInstance;

				if(i < missileCellEmptyPanListSize) {
					m_missileCellEmptyPanList[i].SetActive(false);
				}
			} else {
				if(i < missileCellEmptyPanListSize) {
					missileCellEmptyPan = m_missileCellEmptyPanList[i];
					missileCellEmptyPan.SetActive(true);
				} else {
					missileCellEmptyPan = new MissileCellEmptyPan();
					missileCellEmptyPan.Create(this, m_scrollMissileScroll.content.gameObject);
					m_missileCellEmptyPanList.Add(missileCellEmptyPan);
				}
				parentObject = missileCellEmptyPan.ObjectInstance;

				if(i < missileCellPanListSize) {
					m_missileCellPanList[i].SetActive(false);
				}
			}

			// Five slots map to two rows, and slot 4 moves from column 1 to column 2, so the
			// columns are 0,1,2 and then 0,2.
			int rowIndex = i / 3;
			int columnIndex = i % 3;
			if(rowIndex == 1 && columnIndex == 1) {
				columnIndex = 2;
			}
			float cellWidth = parentObject.GetComponent<RectTransform>().rect.width;
			float cellHeight = parentObject.GetComponent<RectTransform>().rect.height;
			// Columns sit 0.75 cell widths apart around x = 0, and the odd middle column drops
			// half a cell, e.g. slot 1 lies h/2 below slots 0 and 2.
			float x = (columnIndex - 1) * cellWidth * 0.75f;
			float y = -(m_scrollMissileScroll.content.rect.height / 2 + cellHeight / 2) - ((rowIndex - 1) * cellHeight + (columnIndex % 2) * (cellHeight / 2));

			if(i < expendMissileListSize) {
				Missile missile = m_expendMissileList[i];
				missileCellPan.RefreshData(missile,
					delegate() {
						// Removing the captured missile and refreshing rebuilds the whole grid, so
						// later cells shift down one slot.
						m_expendMissileList.Remove(missile);
						RefreshData();
					});
				parentObject.transform.localPosition = new Vector2(x, y);
			} else {
				missileCellEmptyPan.RefreshData(true, null,
					delegate() {
						Dictionary<string, object> data = new Dictionary<string, object>();
						data["missile"] = m_missile;
						// The live list object itself is passed, not a copy.
						data["expendMissileList"] = m_expendMissileList;

						Britero.SceneManager.Instance.ChangeToScene("MissileSelectScene", null, data);
					});
				parentObject.transform.localPosition = new Vector2(x, y);
			}
		}
	}

	private void RefreshData() {
		// A missile whose exp_missile flag is 0 gives the table's "rating_N_exp_gain" for its
		// level; any other value gives its own static "exp".
		int expExpend = 0;
		for(int i = 0; i < m_expendMissileList.Count; i++) {
			if((int)m_expendMissileList[i].StaticData["exp_missile"] == 0) {
				int rating = (int)m_expendMissileList[i].StaticData["rating"];
				expExpend += (int)DataMgr.Instance.MissileLevelExpData[m_expendMissileList[i].Level]["rating_" + rating + "_exp_gain"];
			} else {
				expExpend += (int)m_expendMissileList[i].StaticData["exp"];
			}
		}
		m_missileInformationPan.RefreshData(m_missile, expExpend);

		UpdateWarning();
		UpdateMissileScrollRect();
		UpdateButtonState();
	}

	/// <summary>
	/// The total is worked out the same way as in UpdateWarning and is checked against the player's
	/// cash before any request is made.
	/// </summary>
	private void OnConfirm() {
		int size = m_expendMissileList.Count;
		int totalCash = 0;
		for(int i = 0; i < size; i++) {
			int rating = (int)m_expendMissileList[i].StaticData["rating"];
			totalCash += (int)DataMgr.Instance.MissileLevelExpData[m_expendMissileList[i].Level]["rating_" + rating + "_money"];
		}

		if(totalCash > GameData.Instance.CurrentPlayerData.mPlayerInfo.cash) {
			GameObject promptObject = InstantiatePrefab(RootObject, "UI/Common/prompt");
			promptObject.SendMessage("init", TextData.Instance["not_enough_cash"]);
			return;
		}
		JsonData destroyedMissileIdList = new JsonData();
		for(int i = 0; i < m_expendMissileList.Count; i++) {
			destroyedMissileIdList.Add(m_expendMissileList[i].Id);
		}

		// The request is wrapped in a delegate so that it can run either at once or from the
		// confirmation box's button.
		UnityEngine.Events.UnityAction action = delegate() {
			HttpClient.UpgradeMissile(
				m_missile.Id,
				destroyedMissileIdList,
				delegate(JsonData data) {
					UIUtils.AddUIEffect(this, m_missileInformationPan.ObjectInstance, "eff_missile_upgrade", 0, 0, 2);
					AudioManager.Instance.PlaySoundEffect("ui/missile_upgrade");
						
					GameData.Instance.CurrentPlayerData.UpdateAll(data);
					PlayerMissiles mPlayerMissiles = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
					// The missile is looked up again by id after UpdateAll so that the screen
					// shows the reloaded object with its new level and experience.
					m_missile = mPlayerMissiles.GetMissileByObjectId(m_missile.Id);
					m_expendMissileList.Clear();
					RefreshData();
				});
		};

		for(int i = 0; i < m_expendMissileList.Count; i++) {
			// A single missile rated 5 or higher is enough to show the warning box; return stops
			// the loop so only one box appears and the request waits for its confirm button.
			if((int)m_expendMissileList[i].StaticData["rating"] >= 5) {
				UIUtils.ShowMessageBoxTwoButton(
					TextData.Instance["warning_delete_high_rating_missile"],
					delegate() {
						// The scene is popped before the request is sent.
						Britero.SceneManager.Instance.PopScene(false);
						
						action();
					},
					true);
				return;
			}
		}

		action();
	}

	private void OnAutoChoose() {
		int size = m_expendMissileList.Count;
		PlayerMissiles mPlayerMissiles = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
		// The player's missile list is sorted in place by SortByRatingUpFunc and then walked from
		// its last element.
		mPlayerMissiles.Sort(Missile.SortByRatingUpFunc);
		List<Missile> missileList = mPlayerMissiles.Missiles;
		int missileListSize = missileList.Count;
		int addCount = 0;
		for(int i = missileListSize - 1; i >= 0; i--) {
			Missile missile = missileList[i];
			// A candidate must have no lineup slot, must not be innate, must not be chosen already
			// and must not be the missile being upgraded.
			if(missile.LineupSlotId == string.Empty && 
				missile.IsInnateMissile == 0 &&
				m_expendMissileList.Contains(missile) == false &&
				missile.Id.Equals(m_missile.Id) == false) {
				m_expendMissileList.Add(missile);
				// Missiles are added until the free slots counted at entry are filled, e.g. with 2
				// already chosen it stops after 3 more.
				if(++addCount == MAX_EXPEND_MISSILE_NUMBER - size) {
					break;
				}
			}
		}

		// The screen refreshes only if at least one missile was added.
		if(size != m_expendMissileList.Count) {
			RefreshData();
		}
	}

	private void UpdateButtonState() {
		int expendMissileListSize = m_expendMissileList.Count;

		// The Button components are enabled or disabled: confirm needs at least one chosen
		// missile, and auto-choose needs a free slot.
		m_btnConfirm.enabled = expendMissileListSize > 0;
		m_btnAutoChoose.enabled = expendMissileListSize < MAX_EXPEND_MISSILE_NUMBER;
	}
}
