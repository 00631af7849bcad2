/*
 * Drives one research mode button: it places the button prefab, fills it from the player's
 * research data and previews how selected fighters and materials would change that research's
 * experience and level. Either Create overload has to run first, because both call init to look up
 * the child widgets that RefreshData writes to. RefreshData calls GetUpdatedLevel, which adds the
 * experience of the selected items to the stored value and finds the matching level in the
 * research level table. The panel is then drawn as locked or as an unlocked panel with progress
 * and a bonus value.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ResearchButtonPan {
	private const int MAX_PET_ONE_ROW = 4;

	private Text m_txtAttribute;
	private Image m_imgResearchMode;
	private Text m_txtLevel;
	private Slider m_sliderExp;
	private Text m_txtExp;
	private Text m_txtTeamAttributeAddition;
	private Text m_txtTeamAttributeAdditionValue;
	private GameObject m_panInformation;
	private GameObject m_panLock;
	private Text m_txtLevelUnlock;
	private CanvasGroup m_canvasGroup;
	private Button m_button;

	public GameObject ObjectInstance;

	public void Create(Britero.Scene scene, GameObject parent, int index) {
		// The parent width is split into eight half-slots, so index 0 to 3 lands at -3, -1, 1 and
		// 3 half-slots, e.g. width 800 places index 0 at x = -300.
		float size = ((parent.transform as RectTransform).rect.width) / (MAX_PET_ONE_ROW * 2);
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/Research/research_mode_button");
		ObjectInstance.transform.localPosition = new Vector2((index * 2 - 3) * size, 0);

		init(ObjectInstance);
	}

	public void Create(Britero.Scene scene, GameObject holder) {
		// The button is created beside the holder, under the same parent, and takes over its
		// anchors, position, rotation and scale.
		ObjectInstance = scene.InstantiatePrefab(holder.transform.parent.gameObject, "UI/Research/research_mode_button");
		RectTransform rectTransform = (ObjectInstance.transform as RectTransform);
		rectTransform.anchorMin = (holder.transform as RectTransform).anchorMin;
		rectTransform.anchorMax = (holder.transform as RectTransform).anchorMax;
		ObjectInstance.transform.localPosition = new Vector3(holder.transform.localPosition.x,
			holder.transform.localPosition.y, holder.transform.localPosition.z);
		ObjectInstance.transform.localRotation = new Quaternion(holder.transform.localRotation.x,
			holder.transform.localRotation.y, holder.transform.localRotation.z, holder.transform.localRotation.w);
		ObjectInstance.transform.localScale = new Vector3(holder.transform.localScale.x, holder.transform.localScale.y,
			holder.transform.localScale.z);

		init(ObjectInstance);
	}

	public void RefreshData(int index, List<Fighter> selectedFighterList = null, Dictionary<FighterMaterial, int> selectedMaterialMap = null,
		UnityEngine.Events.UnityAction action = null) {
		Research research = GameData.Instance.CurrentPlayerData.mPlayerResearches.Researches[index];
		int requiredLevel = (int)research.StaticData["level"];
		m_imgResearchMode.sprite = UIUtils.GetUISprite("board_research_" + (int)research.StaticData["type"]);

		// A research locks while the player's level is below its "level" value; the panel is then
		// faded, shows the unlock text and does not bind the action.
		if(requiredLevel > GameData.Instance.CurrentPlayerData.mPlayerInfo.level) {
			m_panInformation.SetActive(false);
			m_panLock.SetActive(true);

			m_canvasGroup.alpha = 0.5f;
			m_txtAttribute.text = research.GetName();
			m_txtLevelUnlock.text = string.Format(TextData.Instance["reach_level_to_unlock"], requiredLevel);
		} else {
			m_panInformation.SetActive(true);
			m_panLock.SetActive(false);

			m_canvasGroup.alpha = 1.0f;
			// The action is bound only when it is given and the research is unlocked.
			if(action != null) {
				Britero.Scene.AddButtonAction(m_button, action, true);
			}

			JsonData researchLevelExpTable = DataMgr.Instance.ResearchLevelExpData;
			long[] updateData = GetUpdatedLevel(index, selectedFighterList, selectedMaterialMap);
			long researchExp = updateData[0];
			int researchLevel = (int)updateData[1];
			// Progress is measured inside the current level, e.g. table exp 100 and 250, total 160
			// gives 60/150; at the last row the bar is shown full.
			long researchCurrentLevelExp = (long)researchLevelExpTable[researchLevel]["exp"];
			long researchNextLevelExp = researchLevel + 1 < researchLevelExpTable.Count
				? (long)researchLevelExpTable[researchLevel + 1]["exp"] : researchExp;
			long researchExpCur = researchExp - researchCurrentLevelExp;
			long researchExpAdd = researchNextLevelExp - researchCurrentLevelExp;

			m_txtLevel.text = researchLevel.ToString();
			m_sliderExp.value = researchExpAdd > 0 ? researchExpCur / (float)researchExpAdd : 1f;
			m_txtExp.text = researchExpCur + "/" + researchExpAdd;

			m_txtAttribute.text = research.GetName();
			m_txtTeamAttributeAddition.text = research.GetDescription();
			// The bonus shown is the level times the sum of the four buffs, e.g. level 3 with
			// buffs 10, 5, 0 and 0 shows 45.
			m_txtTeamAttributeAdditionValue.text = (researchLevel * (int)research.StaticData["buff_hp"] +
												  researchLevel * (int)research.StaticData["buff_attack"] +
												  researchLevel * (int)research.StaticData["buff_defence"] +
												  researchLevel * (int)research.StaticData["buff_energy"]).ToString();
		}
	}

	/*
	 * return: x0-随增加材料格子后的经验值; x1--经验值对应的等级
	 */
	public long[] GetUpdatedLevel(int index, List<Fighter> selectedFighterList = null, Dictionary<FighterMaterial, int> selectedMaterialMap = null) {
		// The research is found by list position, so index must be in range of the player's
		// Researches list.
		Research research = GameData.Instance.CurrentPlayerData.mPlayerResearches.Researches[index];
		JsonData fighterRatingData = DataMgr.Instance.FighterRatingData;
		int researchExpChange = 0;

		if(selectedFighterList != null) {
			for(int i = 0; i < selectedFighterList.Count; i++) {
				Fighter fighter = selectedFighterList[i];
				int rating = (int)fighter.StaticData["rating"];
				// Rating rows are keyed by the rating as a string.
				JsonData ratingData = fighterRatingData[rating + ""];
				int researchExpNeeded = (int)ratingData["material_research_center_xp_add"];
				int expMul = (int)ratingData["material_mul"];

				// Each fighter adds material_mul times material_research_center_xp_add, e.g. mul 2
				// and xp_add 50 add 100.
				researchExpChange += expMul * researchExpNeeded;
			}
		}

		if(selectedMaterialMap != null) {
			foreach(KeyValuePair<FighterMaterial, int> kvp in selectedMaterialMap) {
				FighterMaterial material = kvp.Key;
				int count = kvp.Value;
				int materialRating = (int)material.DummyFighter.StaticData["rating"];
				JsonData materialRatingData = fighterRatingData[materialRating + ""];
				int researchMaterialExpNeeded = (int)materialRatingData["material_research_center_xp_add"];

				// Materials add count times xp_add with no multiplier, e.g. 3 items with xp_add 20
				// add 60.
				researchExpChange += count * researchMaterialExpNeeded;
			}
		}

		JsonData researchLevelExpTable = DataMgr.Instance.ResearchLevelExpData;
		long researchExp = research.Exp;
		int researchLevel = research.Level;
		// With no change, the stored level is returned unchanged and the table is not read.
		if(researchExpChange != 0) {
			researchExp += researchExpChange;
			// The level becomes the last row whose exp is not above the total, e.g. rows 0, 100
			// and 250 with total 160 give level 1.
			for(int j = 0; j < researchLevelExpTable.Count; j++) {
				long exp = (long)researchLevelExpTable[j]["exp"];
				if(researchExp < exp) {
					break;
				}
				researchLevel = j;
			}
		}

		return new long[] { researchExp, researchLevel };
	}

	private void init(GameObject prefab) {
		m_txtAttribute = Britero.Scene.FindChildObject(prefab, "txt_attribute").GetComponent<Text>();
		m_imgResearchMode = Britero.Scene.FindChildObject(prefab, "img_research_mode").GetComponent<Image>();
		m_txtLevel = Britero.Scene.FindChildObject(prefab, "txt_level").GetComponent<Text>();
		m_sliderExp = Britero.Scene.FindChildObject(prefab, "slider_exp").GetComponent<Slider>();
		m_txtExp = Britero.Scene.FindChildObject(prefab, "txt_exp").GetComponent<Text>();
		m_txtTeamAttributeAddition = Britero.Scene.FindChildObject(prefab, "txt_team_attribute_addition").GetComponent<Text>();
		m_txtTeamAttributeAdditionValue = Britero.Scene.FindChildObject(prefab, "txt_team_attribute_addition_value").GetComponent<Text>();
		m_panInformation = Britero.Scene.FindChildObject(prefab, "pan_information");
		m_panLock = Britero.Scene.FindChildObject(prefab, "pan_lock");
		m_txtLevelUnlock = Britero.Scene.FindChildObject(prefab, "txt_level_unlock").GetComponent<Text>();

		// The fade and the click target are components on the root object itself, not on children.
		m_canvasGroup = prefab.GetComponent<CanvasGroup>();
		m_button = prefab.GetComponent<Button>();
	}
}
