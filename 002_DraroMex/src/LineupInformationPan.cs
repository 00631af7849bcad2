/*
 * Drives the lineup information screen: a column of eight fighter slots, the missile and equipment
 * cells of the selected slot, and a fighter detail panel. Create instantiates the prefab and
 * builds every fixed widget once through the Init methods; RefreshData re-reads the player's
 * lineup slots from GameData and repaints fighter slots, missile cells, equipment cells and the
 * detail panel. The selection lives in m_currentLineupSlotIndex and m_currentLineupSlotFighterId;
 * fighter button clicks change it and call RefreshData again. The action handlers open other
 * scenes with parameter dictionaries, or, for auto mount, send chosen item ids to the server and
 * refresh on the reply.
 */
using System.Collections.Generic;
using UnityEngine;
using Britero;

public class LineupInformationPan
{
	/// <summary>
	/// Numbers of widget pairs built at creation; RefreshFighterSlot indexes lineup slots 0 to 7,
	/// so player data must hold at least eight slots.
	/// </summary>
	private const int MAX_FIGHTER_SLOT_NUMBER = 8;
	private const int MAX_MISSILE_SLOT_NUMBER = 3;
	private const int MAX_EQUIPMENT_SLOT_NUMBER = 3;

	private GameObject m_holderFighterButon;
	private GameObject m_panMissileAndEquipment;
	private GameObject m_holderMissileStart;
	private GameObject m_holderEquipmentStart;

	/// <summary>
	/// Parallel lists: entry i of each belongs to lineup slot i, and only one of the two is shown
	/// at a time.
	/// </summary>
	private List<LineupInformationFighterButtonPan> m_fighterButtonPanList;
	private List<LineupInformationUnlockButtonPan> m_unlockButtonPanList;
	private List<MissileCellPan> m_missileCellList;
	private List<MissileCellEmptyPan> m_missileCellEmptyList;
	private List<EquipmentCellPan> m_equipmentCellList;
	/// <summary>
	/// Empty equipment cells reuse the missile empty-cell type.
	/// </summary>
	private List<MissileCellEmptyPan> m_equipmentCellEmptyList;

	private LineupInformationFighterInformationPan m_lineupInformationFighterInformationPan;

	#region 对象

	private GameObject ObjectInstance { get; set; }

	#endregion

	private Scene m_scene;

	/// <summary>
	/// Selected slot index; the stored fighter id lets the selection follow that fighter when it
	/// moves to another slot.
	/// </summary>
	private int m_currentLineupSlotIndex;
	/// <summary>
	/// Currently highlighted button, kept so the previous one can be unhighlighted on a new
	/// selection.
	/// </summary>
	private LineupInformationFighterButtonPan m_currentFighterButtonPan;
	private string m_currentLineupSlotFighterId;

	public void Create(Scene scene)
	{
		m_scene = scene;
		ObjectInstance = scene.InstantiatePrefab(scene.RootObject, "UI/Lineup/lineup_information_pan");

		m_holderFighterButon = Scene.FindChildObject(ObjectInstance, "holder_fighter_button");
		m_panMissileAndEquipment = Scene.FindChildObject(ObjectInstance, "pan_missile_and_equipment");
		m_holderMissileStart = Scene.FindChildObject(ObjectInstance, "holder_missile_start");
		m_holderEquipmentStart = Scene.FindChildObject(ObjectInstance, "holder_equipment_start");

		// The lists must exist before the Init methods, which add to them.
		m_fighterButtonPanList = new List<LineupInformationFighterButtonPan>();
		m_unlockButtonPanList = new List<LineupInformationUnlockButtonPan>();
		InitFighterSlot();
		m_missileCellList = new List<MissileCellPan>();
		m_missileCellEmptyList = new List<MissileCellEmptyPan>();
        InitMissileSlot();
		m_equipmentCellList = new List<EquipmentCellPan>();
		m_equipmentCellEmptyList = new List<MissileCellEmptyPan>();
		InitEquipmentSlot();
		m_lineupInformationFighterInformationPan = new LineupInformationFighterInformationPan();
		m_lineupInformationFighterInformationPan.Create(scene, ObjectInstance);

		// Selection starts at slot 0 with no fighter id, so RefreshFighterSlot selects by index
		// until a fighter id is stored.
		m_currentLineupSlotIndex = 0;
		m_currentFighterButtonPan = null;
		m_currentLineupSlotFighterId = string.Empty;
	}

	public void RefreshData(bool reinit = false)
	{
		List<LineupSlot> lineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.LineupSlots;
		// On reinit the selection moves to the first slot holding a fighter, e.g. slots ["", "f7",
		// ...] give index 1 and id "f7"; with no fighter anywhere it stays at index 0 with an
		// empty id.
		if (reinit)
		{
			m_currentLineupSlotIndex = 0;
			m_currentLineupSlotFighterId = string.Empty;
			for (int lineupSlotIndex = 0; lineupSlotIndex < lineupSlots.Count; lineupSlotIndex++)
			{
				if (lineupSlots[lineupSlotIndex].FighterId != null && lineupSlots[lineupSlotIndex].FighterId != string.Empty)
				{
					m_currentLineupSlotIndex = lineupSlotIndex;
					m_currentLineupSlotFighterId = lineupSlots[lineupSlotIndex].FighterId;
					break;
				}
			}
		}

		// Fighter slots refresh first because they may move m_currentLineupSlotIndex to where the
		// selected fighter now sits, and the missile and equipment cells read that index.
		RefreshFighterSlot();
		RefreshMissileSlot();
		RefreshEquipmentSlot();

		LineupSlot lineupSlot = lineupSlots[m_currentLineupSlotIndex];
		string fighterId = lineupSlot.FighterId;
		Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(fighterId);

		m_lineupInformationFighterInformationPan.RefreshData(fighter, false, false);
	}

	public void SetActive(bool isActive)
	{
		ObjectInstance.SetActive(isActive);
	}

	public void OnAdvance()
	{
		List<LineupSlot> lineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.LineupSlots;
		LineupSlot lineupSlot = lineupSlots[m_currentLineupSlotIndex];
		string fighterId = lineupSlot.FighterId;
		Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(fighterId);
		// The material key is "1" joined to the fighter's static id, e.g. id "205" gives "1205".
		FighterMaterial fighterMaterial = GameData.Instance.CurrentPlayerData.mPlayerFighterMaterials.GetFighterMaterialByTypeKey("1" + (string)fighter.StaticData["id"]);
		if (fighterMaterial == null)
		{
			// When the player owns no such material a dummy one is built from the fighter, so the
			// advance scene always receives a material.
			fighterMaterial = FighterMaterial.MakeDummyFighterMaterial(fighter);
		}
		Dictionary<string, object> parameter = new Dictionary<string, object>();
		parameter["material"] = fighterMaterial;
		SceneManager.Instance.PushScene("FighterAdvance", null, parameter);
	}

	public void OnReplace()
	{
		PlayerLineupSlots playerLineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots;
		List<LineupSlot> lineupSlots = playerLineupSlots.LineupSlots;
		LineupSlot lineupSlot = lineupSlots[m_currentLineupSlotIndex];
		Dictionary<string, object> parameter = new Dictionary<string, object>();
		// The fighter select scene is told which slot to fill by its slot id.
		parameter["lineupSlotId"] = lineupSlot.Id;
		SceneManager.Instance.ChangeToScene("LineupFighterSelectScene", null, parameter);
	}

	/// <summary>
	/// Picks items for the selected slot and sends them all in one request. The fighter's
	/// partnership entries are tried first for the first missile and the armor; a fallback then
	/// picks the first missile, and one pass over all equipment fills cannon, coat and any armor
	/// still unset.
	/// </summary>
	public void OnAutoMount()
	{
		PlayerLineupSlots playerLineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots;
		List<LineupSlot> lineupSlots = playerLineupSlots.LineupSlots;
		LineupSlot lineupSlot = lineupSlots[m_currentLineupSlotIndex];
		Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(lineupSlot.FighterId);

		// The static id_partnership_list is a comma-separated list of keys into the partnership
		// data.
		string[] partnershipIdList = ((string)fighter.StaticData["id_partnership_list"]).Split(',');
		Missile missile = GameData.Instance.CurrentPlayerData.mPlayerMissiles.GetMissileByObjectId(lineupSlot.Missile1Id);

		LitJson.JsonData partnershipStaticData = DataMgr.Instance.PartnershipData;
		
		string newMissile1Id = string.Empty;
		string newMissile2Id = string.Empty;
		string newCannonId = string.Empty;
		string newCoatId = string.Empty;
		string newArmorId = string.Empty;

		PlayerMissiles playerMissiles = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
		PlayerEquipments playerEquipments = GameData.Instance.CurrentPlayerData.mPlayerEquipments;
		for (int partnershipIdIndex = 0; partnershipIdIndex < partnershipIdList.Length; partnershipIdIndex++)
		{
			LitJson.JsonData partnershipData = partnershipStaticData[partnershipIdList[partnershipIdIndex]];
			// A type 1 entry names a missile type key; only the first matching entry is used
			// because newMissile1Id is no longer empty afterwards.
			if ((int)partnershipData["type"] == 1 && newMissile1Id == string.Empty)
			{
				string missileTypeKey = (string)partnershipData["list"];
				// A partner missile of the same key as the current first missile is not chosen
				// again.
				if (missileTypeKey != missile.MissileKey)
				{
					List<Missile> missileList = playerMissiles.GetMissileListByTypeKey(missileTypeKey);
					missileList.Sort(Missile.SortByQualityLevelFunc);

					for (int missileIndex = 0; missileIndex < missileList.Count; missileIndex++)
					{
						Missile currentMissile = missileList[missileIndex];
						if (currentMissile != null && currentMissile.IsInnateMissile == 0)
						{
							// A missile qualifies if it sits in no slot or is this slot's own
							// second missile.
							if ((currentMissile.LineupSlotId == string.Empty || currentMissile.Id == lineupSlot.Missile2Id))
							{
								newMissile1Id = currentMissile.Id;
								break;
							}
						}
					}
				}
			}
			else if ((int)partnershipData["type"] == 2 && newArmorId == string.Empty)
			{
				string equipmentTypeKey = (string)partnershipData["list"];
				List<Equipment> equipmentList = playerEquipments.GetEquipmentListByTypeKey(equipmentTypeKey);
				equipmentList.Sort(Equipment.SortByQualityLevelFunc);
				for (int equipmentIndex = 0; equipmentIndex < equipmentList.Count; equipmentIndex++)
				{
					Equipment currentEquipment = equipmentList[equipmentIndex];
					if (currentEquipment != null)
					{
						// As with missiles, the equipment must be free or already this slot's
						// armor.
						if (currentEquipment.LineupSlotId == string.Empty || currentEquipment.Id == lineupSlot.ArmorId)
						{
							newArmorId = currentEquipment.Id;
							break;
						}
					}
				}
			}
		}

		// Fallback when no partnership missile was found: the first free non-innate missile in
		// quality-level order whose fire_round differs from the current first missile's.
		if (newMissile1Id == string.Empty)
		{
			playerMissiles.Sort(Missile.SortByQualityLevelFunc);
			for (int missileIndex = 0; missileIndex < playerMissiles.Missiles.Count; missileIndex++)
			{
				Missile currentMissile = playerMissiles.Missiles[missileIndex];
				if (currentMissile != null && currentMissile.IsInnateMissile == 0)
				{
					if (currentMissile.LineupSlotId == string.Empty || currentMissile.Id == lineupSlot.Missile2Id)
					{
						if ((int)currentMissile.StaticData["fire_round"] != (int)missile.StaticData["fire_round"])
						{
							newMissile1Id = currentMissile.Id;
							break;
						}
					}
				}
			}
		}

		// One pass in quality-level order; equipment type 0 fills the cannon, 1 the coat, 2 the
		// armor, each only while still empty. After the cannon or coat is taken, continue moves to
		// the next item, so one piece fills one slot at most; an armor already set by a
		// partnership is kept.
		playerEquipments.Sort(Equipment.SortByQualityLevelFunc);
		for (int equipmentIndex = 0; equipmentIndex < playerEquipments.Equipments.Count; equipmentIndex++)
		{
			Equipment currentEquipment = playerEquipments.Equipments[equipmentIndex];
			if (currentEquipment != null)
			{
				if (newCannonId == string.Empty)
				{
					if (currentEquipment.LineupSlotId == string.Empty || currentEquipment.Id == lineupSlot.CannonId)
					{
						if ((int)currentEquipment.StaticData["type"] == 0)
						{
							newCannonId = currentEquipment.Id;
							continue;
						}
					}
				}
				if (newCoatId == string.Empty)
				{
					if (currentEquipment.LineupSlotId == string.Empty || currentEquipment.Id == lineupSlot.CoatId)
					{
						if ((int)currentEquipment.StaticData["type"] == 1)
						{
							newCoatId = currentEquipment.Id;
							continue;
						}
					}
				}
				if (newArmorId == string.Empty)
				{
					if (currentEquipment.LineupSlotId == string.Empty || currentEquipment.Id == lineupSlot.ArmorId)
					{
						if ((int)currentEquipment.StaticData["type"] == 2)
						{
							newArmorId = currentEquipment.Id;
						}
					}
				}
			}
		}
		
		// newMissile2Id is never assigned above, so the second missile goes out as an empty id. On
		// success the reply is merged into player data and the panel redraws with the current
		// selection; no failure callback is given.
		HttpClient.UpdateLineupSlotAll(
			lineupSlot.Id,
			newMissile1Id,
			newMissile2Id,
			newCannonId,
			newCoatId,
			newArmorId,
			(jsonData) =>
			{
                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                RefreshData();
			},
			null);
	}

	/// <summary>
	/// Each of the eight slots gets a fighter button and an unlock button at the same spot, shifted
	/// down by the slot index times the holder's height, e.g. height 100 puts slot 3 300 units
	/// below the prefab's own position.
	/// </summary>
	public void InitFighterSlot()
	{
		for (int fighterSlotIndex = 0; fighterSlotIndex < MAX_FIGHTER_SLOT_NUMBER; fighterSlotIndex++)
		{
			LineupInformationFighterButtonPan fighterButtonPan = new LineupInformationFighterButtonPan();
			GameObject fighterButtonPanRootObject = fighterButtonPan.Create(m_scene, m_holderFighterButon);
			
			m_fighterButtonPanList.Add(fighterButtonPan);

			RectTransform fighterButtonPanTransform = m_holderFighterButon.transform as RectTransform;
			RectTransform fighterButtonPanRootTransform = fighterButtonPanRootObject.transform as RectTransform;
			fighterButtonPanRootTransform.localPosition = new Vector3(
				fighterButtonPanRootTransform.localPosition.x,
				fighterButtonPanRootTransform.localPosition.y - fighterSlotIndex * fighterButtonPanTransform.rect.height,
				fighterButtonPanRootTransform.localPosition.z);

			LineupInformationUnlockButtonPan unlockButtonPan = new LineupInformationUnlockButtonPan();
			GameObject unlockButtonPanRootObject = unlockButtonPan.Create(m_scene, m_holderFighterButon);

			m_unlockButtonPanList.Add(unlockButtonPan);
			
			RectTransform unlockButtonPanRootTransform = unlockButtonPanRootObject.transform as RectTransform;
			unlockButtonPanRootTransform.localPosition = new Vector3(
				unlockButtonPanRootTransform.localPosition.x,
				unlockButtonPanRootTransform.localPosition.y - fighterSlotIndex * fighterButtonPanTransform.rect.height,
				unlockButtonPanRootTransform.localPosition.z);
		}
	}

	/// <summary>
	/// For each slot, a filled one shows its fighter button and hides the unlock button, and an
	/// empty one does the reverse.
	/// </summary>
	public void RefreshFighterSlot()
	{
		PlayerLineupSlots playerLineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots;
		List<LineupSlot> lineupSlots = playerLineupSlots.LineupSlots;
		for (int fighterSlotIndex = 0; fighterSlotIndex < MAX_FIGHTER_SLOT_NUMBER; fighterSlotIndex++)
		{
			LineupInformationFighterButtonPan fighterButtonPan = m_fighterButtonPanList[fighterSlotIndex];
			LineupInformationUnlockButtonPan unlockButtonPan = m_unlockButtonPanList[fighterSlotIndex];
			// The loop index is copied into fighterIndex so each click action keeps its own slot
			// rather than the loop's final value.
			if (lineupSlots[fighterSlotIndex].FighterId != string.Empty)
			{
				int fighterIndex = fighterSlotIndex;
				// A click makes this slot the selection, unhighlights the previous button,
				// highlights this one and repaints the whole panel.
				fighterButtonPan.RefreshData(lineupSlots[fighterSlotIndex], false, () =>
				{
					m_currentLineupSlotIndex = fighterIndex;
					m_currentLineupSlotFighterId = lineupSlots[fighterIndex].FighterId;

					if (m_currentFighterButtonPan != null && m_currentFighterButtonPan != fighterButtonPan)
					{
						m_currentFighterButtonPan.SetSelected(false);
					}
					m_currentFighterButtonPan = fighterButtonPan;
					m_currentFighterButtonPan.SetSelected(true);

					RefreshData();
				});
				// The red dot shows when the second missile, cannon, coat or armor slot is empty
				// and UIUtils reports a usable item of that kind; equipment types 0, 1 and 2 match
				// cannon, coat and armor as in OnAutoMount.
				bool fighterButtonPanRedDotIsActive = ((lineupSlots[fighterSlotIndex].Missile2Id == string.Empty && UIUtils.CheckUsableMissile(false, lineupSlots[fighterSlotIndex].Missile1Id))
					|| (lineupSlots[fighterSlotIndex].CannonId == string.Empty && UIUtils.CheckUsableEquipment(false, 0))
					|| (lineupSlots[fighterSlotIndex].CoatId == string.Empty && UIUtils.CheckUsableEquipment(false, 1))
					|| (lineupSlots[fighterSlotIndex].ArmorId == string.Empty && UIUtils.CheckUsableEquipment(false, 2)));
				fighterButtonPan.SetRedDotActive(fighterButtonPanRedDotIsActive);
				fighterButtonPan.SetActive(true);

				unlockButtonPan.SetActive(false);
				// Selection matches by stored fighter id when one exists, otherwise by index; on a
				// match the index is set to this slot, so a selected fighter that moved keeps its
				// highlight.
				if ((m_currentLineupSlotFighterId != string.Empty && m_currentLineupSlotFighterId == lineupSlots[fighterSlotIndex].FighterId)
					|| ((m_currentLineupSlotFighterId == string.Empty && m_currentLineupSlotIndex == fighterSlotIndex)))
				{
					if (m_currentFighterButtonPan != null && m_currentFighterButtonPan != fighterButtonPan)
					{
						m_currentFighterButtonPan.SetSelected(false);
					}
					m_currentFighterButtonPan = fighterButtonPan;
					m_currentFighterButtonPan.SetSelected(true);
					m_currentLineupSlotIndex = fighterSlotIndex;
				}
			}
			else
			{
				int fighterIndex = fighterSlotIndex;
				// Slots 0 to 3 are passed as front and 4 to 7 as back.
				unlockButtonPan.RefreshData((fighterSlotIndex < 4), () =>
				{
					// Clicks do nothing unless the panel is showing the player's own data.
					if (!GameData.Instance.IsUseMyPlayerData())
					{
						return;
					}
					// Counts filled slots among all eight to limit which empty slots open the
					// select scene.
					int fighterCount = 0;
					for (int currentFighterSlotIndex = 0; currentFighterSlotIndex < MAX_FIGHTER_SLOT_NUMBER; currentFighterSlotIndex++)
					{
						if (lineupSlots[currentFighterSlotIndex].FighterId != string.Empty)
						{
							fighterCount++;
						}
					}
					//限制战士数量
					if (fighterIndex >= 2 && fighterCount == 1)
					{
						return;
					}
					if (fighterIndex >= 3 && fighterCount == 2)
					{
						return;
					}

					Dictionary<string, object> parameter = new Dictionary<string, object>();
					parameter["lineupSlotId"] = lineupSlots[fighterIndex].Id;
					SceneManager.Instance.ChangeToScene("LineupFighterSelectScene", null, parameter);
				});
				// The unlock button's red dot depends on whether any usable fighter exists.
				unlockButtonPan.SetRedDotActive(UIUtils.CheckUsableFighter(false));
				unlockButtonPan.SetActive(true);
				fighterButtonPan.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Cells are placed in two staggered columns from the start holder: the second column moves
	/// right by three quarters of a cell width and down half a cell height. With a 100 by 80 cell,
	/// index 0 sits at the start, index 1 at +75, -40 and index 2 at 0, -80. Filled and empty cells
	/// share each position and are toggled on refresh.
	/// </summary>
	public void InitMissileSlot()
	{
		float startX = m_holderMissileStart.transform.localPosition.x;
		float startY = m_holderMissileStart.transform.localPosition.y;
		for (int missileSlotIndex = 0; missileSlotIndex < MAX_MISSILE_SLOT_NUMBER; missileSlotIndex++)
		{
			MissileCellPan missileCell = new MissileCellPan();
			GameObject missileCellRootObject = missileCell.Create(m_scene, m_panMissileAndEquipment);
			
			m_missileCellList.Add(missileCell);
			
			MissileCellEmptyPan missileCellEmpty = new MissileCellEmptyPan();
			GameObject missileCellEmptyRootObject = missileCellEmpty.Create(m_scene, m_panMissileAndEquipment);

			m_missileCellEmptyList.Add(missileCellEmpty);

			int rowIndex = missileSlotIndex / 2;
			int columnIndex = missileSlotIndex % 2;
			float missileWidth = missileCellRootObject.GetComponent<RectTransform>().rect.width;
			float missileHeight = missileCellRootObject.GetComponent<RectTransform>().rect.height;
			float x = startX + columnIndex * missileWidth * 0.75f;
			float y = startY - (rowIndex * missileHeight + columnIndex * (missileHeight / 2));
			missileCellRootObject.transform.localPosition = new Vector2(x, y);
			missileCellEmptyRootObject.transform.localPosition = new Vector2(x, y);
		}
	}

	/// <summary>
	/// Iterates the selected slot's missile id list, which must not be longer than the three cells
	/// built.
	/// </summary>
	public void RefreshMissileSlot()
	{
		PlayerLineupSlots playerLineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots;
		List<LineupSlot> lineupSlots = playerLineupSlots.LineupSlots;
		LineupSlot lineupSlot = lineupSlots[m_currentLineupSlotIndex];
		for (int missileSlotIndex = 0; missileSlotIndex < lineupSlot.MissileIdList.Count; missileSlotIndex++)
		{
			MissileCellPan missileCell = m_missileCellList[missileSlotIndex];
			MissileCellEmptyPan missileCellEmpty = m_missileCellEmptyList[missileSlotIndex];
			int missileIndex = missileSlotIndex;
			if (lineupSlot.MissileIdList[missileSlotIndex] != string.Empty)
			{
				PlayerMissiles playerMissiles = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
				Missile missile = playerMissiles.GetMissileByObjectId(lineupSlot.MissileIdList[missileSlotIndex]);

				// A filled cell opens the missile information scene with the missile, the slot and
				// the cell index.
				missileCell.RefreshData(missile, () =>
				{
					Dictionary<string, object> parameter = new Dictionary<string, object>();
					parameter["missile"] = missile;
					parameter["lineupSlot"] = lineupSlot;
					parameter["slotIndex"] = missileIndex;
					SceneManager.Instance.PushScene("MissileInformationScene", null, parameter);
				});
				missileCell.SetActive(true);
				
				missileCellEmpty.SetActive(false);
			}
			else
			{
				bool missileCellEmptyRedDotIsActive = false;
				// The third empty cell only shows the missile_unlock_in_next_version text, with no
				// action and no red dot.
				if (missileIndex == 2)
				{
					missileCellEmpty.RefreshData(true, TextData.Instance["missile_unlock_in_next_version"], null);
				}
				else
				{
					// Other empty cells open the missile select scene for this slot and index,
					// with the red dot from CheckUsableMissile.
					missileCellEmpty.RefreshData(true, null, () =>
					{
						Dictionary<string, object> parameter = new Dictionary<string, object>();
						parameter["lineupSlot"] = lineupSlot;
						parameter["slotIndex"] = missileIndex;
						SceneManager.Instance.ChangeToScene("LineupMissileSelectScene", null, parameter);
					});
					missileCellEmptyRedDotIsActive = UIUtils.CheckUsableMissile(false, lineupSlot.Missile1Id);
				}
				missileCellEmpty.SetRedDotActive(missileCellEmptyRedDotIsActive);
				missileCellEmpty.SetActive(true);
				
				missileCell.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Mirrors the missile layout in the opposite direction: the second column moves left and rows
	/// move up, so with a 100 by 80 cell index 1 sits at -75, +40 and index 2 at 0, +80.
	/// </summary>
	public void InitEquipmentSlot()
	{
		float startX = m_holderEquipmentStart.transform.localPosition.x;
		float startY = m_holderEquipmentStart.transform.localPosition.y;
		for (int equipmentSlotIndex = 0; equipmentSlotIndex < MAX_EQUIPMENT_SLOT_NUMBER; equipmentSlotIndex++)
		{
			EquipmentCellPan equipmentCell = new EquipmentCellPan();
			GameObject equipmentCellRootObject = equipmentCell.Create(m_scene, m_panMissileAndEquipment);
			
			m_equipmentCellList.Add(equipmentCell);
			
			MissileCellEmptyPan equipmentCellEmpty = new MissileCellEmptyPan();
			GameObject equipmentCellEmptyRootObject = equipmentCellEmpty.Create(m_scene, m_panMissileAndEquipment);

			m_equipmentCellEmptyList.Add(equipmentCellEmpty);

			int rowIndex = equipmentSlotIndex / 2;
			int columnIndex = equipmentSlotIndex % 2;
			float equipmentWidth = equipmentCellRootObject.GetComponent<RectTransform>().rect.width;
			float equipmentHeight = equipmentCellRootObject.GetComponent<RectTransform>().rect.height;
			float x = startX - columnIndex * equipmentWidth * 0.75f;
			float y = startY + (rowIndex * equipmentHeight + columnIndex * (equipmentHeight / 2));
			equipmentCellRootObject.transform.localPosition = new Vector2(x, y);
			equipmentCellEmptyRootObject.transform.localPosition = new Vector2(x, y);
		}
	}

	/// <summary>
	/// Iterates the selected slot's equipment id list, which must not be longer than the three
	/// cells built.
	/// </summary>
	public void RefreshEquipmentSlot()
	{
		PlayerLineupSlots playerLineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots;
		List<LineupSlot> lineupSlots = playerLineupSlots.LineupSlots;
		LineupSlot lineupSlot = lineupSlots[m_currentLineupSlotIndex];
		for (int equipmentSlotIndex = 0; equipmentSlotIndex < lineupSlot.EquipmentIdList.Count; equipmentSlotIndex++)
		{
			EquipmentCellPan equipmentCell = m_equipmentCellList[equipmentSlotIndex];
			MissileCellEmptyPan equipmentCellEmpty = m_equipmentCellEmptyList[equipmentSlotIndex];
			int equipmentIndex = equipmentSlotIndex;
			if (lineupSlot.EquipmentIdList[equipmentSlotIndex] != string.Empty)
			{
				PlayerEquipments playerEquipments = GameData.Instance.CurrentPlayerData.mPlayerEquipments;
				Equipment equipment = playerEquipments.GetEquipmentByObjectId(lineupSlot.EquipmentIdList[equipmentSlotIndex]);

				equipmentCell.RefreshData(equipment, () =>
				{
					Dictionary<string, object> parameter = new Dictionary<string, object>();
					parameter["equipment"] = equipment;
					parameter["lineupSlot"] = lineupSlot;
					parameter["slotIndex"] = equipmentIndex;
					SceneManager.Instance.PushScene("EquipmentInformationScene", null, parameter);
				});
				equipmentCell.SetActive(true);
				
				equipmentCellEmpty.SetActive(false);
			}
			else
			{
				// The empty cell's label key is "add_equipment" plus the index, e.g.
				// "add_equipment1".
				equipmentCellEmpty.RefreshData(true, TextData.Instance["add_equipment" + equipmentSlotIndex], () =>
				{
					Dictionary<string, object> parameter = new Dictionary<string, object>();
					parameter["lineupSlot"] = lineupSlot;
					parameter["slotIndex"] = equipmentIndex;
					SceneManager.Instance.ChangeToScene("LineupEquipmentSelectScene", null, parameter);
				});
				// The equipment type checked runs in reverse of the cell index: cell 0 checks type
				// 2, cell 1 type 1, cell 2 type 0.
				bool equipmentCellEmptyRedDotIsActive = UIUtils.CheckUsableEquipment(false, MAX_EQUIPMENT_SLOT_NUMBER - 1 - equipmentSlotIndex);
				equipmentCellEmpty.SetRedDotActive(equipmentCellEmptyRedDotIsActive);
				equipmentCellEmpty.SetActive(true);
				
				equipmentCell.SetActive(false);
			}
		}
	}
}
