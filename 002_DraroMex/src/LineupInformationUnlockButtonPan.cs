/*
 * Builds the placeholder button shown for a lineup slot without a fighter. When UIUtils reports an
 * empty lineup slot, RefreshData invites the player to pick a front or back fighter and attaches
 * the given callback; otherwise it shows the player level needed for the next fighter from the
 * level table. The red dot only shows while that same empty-slot check holds.
 */
using UnityEngine;
using UnityEngine.UI;

public class LineupInformationUnlockButtonPan
{
	private Text m_txtUnlockLevel;
	private GameObject m_imgPromptEffect;

	#region 对象

	private GameObject ObjectInstance { get; set; }

	#endregion

	public GameObject Create(Britero.Scene scene, GameObject holder)
	{
		ObjectInstance = scene.InstantiatePrefab(holder.transform.parent.gameObject, "UI/Lineup/lineup_information_unlock_button"); ;

		m_txtUnlockLevel = Britero.Scene.FindChildObject(ObjectInstance, "txt_unlock_level").GetComponent<Text>();
		m_imgPromptEffect = Britero.Scene.FindChildObject(ObjectInstance, "img_prompt_effect");

		return ObjectInstance;
	}

	public void RefreshData(bool isFront, UnityEngine.Events.UnityAction OnChooseFighter)
	{
		int playerLevel = GameData.Instance.CurrentPlayerData.mPlayerInfo.level;
		// Index of the player's current level entry in the player level fighter table.
		int playerLevelFighterIndex = DataMgr.Instance.GetPlayerLevelFighterIndex(playerLevel);
		if (UIUtils.CheckEmptyLineupSlot())
		{
			m_txtUnlockLevel.text = TextData.Instance[isFront ? "choose_fighter_to_lineup_slot_front" : "choose_fighter_to_lineup_slot_back"];
			Britero.Scene.AddButtonAction(ObjectInstance.GetComponent<Button>(), OnChooseFighter);
		}
		else
		{
			// The entry after the current one gives the next unlock, e.g. index 2 reads entry 3,
			// formatted with its level and fighters values.
			LitJson.JsonData playerLevelFighter = DataMgr.Instance.PlayerLevelFighters[playerLevelFighterIndex + 1];
			m_txtUnlockLevel.text = string.Format(TextData.Instance["level_to_unlock_next_fighter"], (int)playerLevelFighter["level"], (int)playerLevelFighter["fighters"]);
			// The button gets an empty action here instead of the choose callback.
			Britero.Scene.AddButtonAction(ObjectInstance.GetComponent<Button>(), () =>
			{
			});
		}
		m_imgPromptEffect.SetActive(false);
	}

	public void SetActive(bool isActive)
	{
		ObjectInstance.SetActive(isActive);
	}

	public void SetRedDotActive(bool isActive)
	{
		// The red dot needs both the caller's flag and an empty lineup slot.
		m_imgPromptEffect.SetActive(isActive && UIUtils.CheckEmptyLineupSlot());
	}
}
