/*
 * Popup showing details of one award, choosing a panel by which key the scene data holds: missile,
 * equipment, fighter, gift package or fighter material, checked in that order. Each panel is built
 * on first use and reused on later visits. The panel from the previous visit is hidden before a
 * new one is chosen. The chosen panel is then moved onto the holder_information anchor and shown.
 */
using System.Collections.Generic;
using UnityEngine;
using Britero;

public class CampaignAwardInformationScene : Scene
{

	MissileInformationPan m_missileInformationPan;
	EquipmentInformationPan m_equipmentInformationPan;
	LineupInformationFighterInformationPan m_fighterInformationPan;
	BlackmarketGiftInfoPan m_blackmarketGiftInfoPan;
	/// <summary>
	/// Panel shown on the last Enter, hidden at the start of the next one.
	/// </summary>
	GameObject m_currentInformation;

	public CampaignAwardInformationScene ()
	{
		CacheGroupName = "campaign";
	}

	#region implemented methods

	public override GameObject Create ()
	{
		CreateFromPrefab (Game.Instance.PopupCanvasObject, "UI/Campaign/campaign_award_information");

		this.AddButtonAction ("btn_confirm", () => {
			SceneManager.Instance.PopScene ();
		});

		return RootObject;
	}

	public override void Enter (string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);

		if (m_currentInformation != null) {
			m_currentInformation.SetActive (false);
		}
		// If several keys are present, only the first match in this chain is used.
		if (data.ContainsKey ("missile")) {
			if (m_missileInformationPan == null) {
				m_missileInformationPan = new MissileInformationPan ();
				// Create runs once per panel type; later visits reuse its ObjectInstance.
				m_currentInformation = m_missileInformationPan.Create (this);
			} else {
				m_currentInformation = m_missileInformationPan.ObjectInstance;
			}
			m_missileInformationPan.RefreshData ((Missile)data ["missile"], 0);
		} else if (data.ContainsKey ("equipment")) {
			if (m_equipmentInformationPan == null) {
				m_equipmentInformationPan = new EquipmentInformationPan ();
				m_currentInformation = m_equipmentInformationPan.Create (this);
			} else {
				m_currentInformation = m_equipmentInformationPan.ObjectInstance;
			}
			m_equipmentInformationPan.RefreshData ((Equipment)data ["equipment"]);
		} else if (data.ContainsKey ("fighter")) {
			if (m_fighterInformationPan == null) {
				m_fighterInformationPan = new LineupInformationFighterInformationPan ();
				m_currentInformation = m_fighterInformationPan.Create (this, RootObject);
			} else {
				m_currentInformation = m_fighterInformationPan.ObjectInstance;
			}
			m_fighterInformationPan.RefreshData ((Fighter)data ["fighter"], false, true);
		} else if (data.ContainsKey ("giftPackage")) {
			if (m_blackmarketGiftInfoPan == null) {
				m_blackmarketGiftInfoPan = new BlackmarketGiftInfoPan ();
				m_currentInformation = m_blackmarketGiftInfoPan.Create (this);
			} else {
				m_currentInformation = m_blackmarketGiftInfoPan.ObjectInstance;
			}
			m_blackmarketGiftInfoPan.RefreshData ((Item)data ["giftPackage"]);
		} else if (data.ContainsKey ("fighterMaterial")) {
			// Shares the fighter case's panel and differs only in passing true as RefreshData's
			// second argument.
			if (m_fighterInformationPan == null) {
				m_fighterInformationPan = new LineupInformationFighterInformationPan ();
				m_currentInformation = m_fighterInformationPan.Create (this, RootObject);
			} else {
				m_currentInformation = m_fighterInformationPan.ObjectInstance;
			}
			m_fighterInformationPan.RefreshData ((Fighter)data ["fighterMaterial"], true, true);
		}

		var informationHolder = FindChildObject ("holder_information");
		// Copies world position, rotation and local scale from the holder, so every panel type
		// appears in the same spot.
		m_currentInformation.transform.position = informationHolder.transform.position;
		m_currentInformation.transform.rotation = informationHolder.transform.rotation;
		m_currentInformation.transform.localScale = informationHolder.transform.localScale;
		m_currentInformation.SetActive (true);
	}

	public override void Exit ()
	{
		m_anim.SetTrigger ("out");
	}

	#endregion
}
