/*
 * Builds one fighter button for the lineup list from a prefab and fills it from a lineup slot.
 * Create instantiates the prefab and caches its child widgets and root Animator, so it must run
 * before any other method here. RefreshData looks up the slot's fighter in the current player's
 * fighter collection and shows its icon, rating frame, one-based slot number, level and name, and
 * attaches or disables the click. SetSelected later reuses the fighter id stored by RefreshData to
 * switch the highlight state and the name colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class LineupInformationFighterButtonPan
{
	private Image m_imgFighter;
	private Image m_imgTop;
	private Text m_txtIndex;
	private Text m_txtLevel;
	private Text m_txtFighterNameShadow;
	private Text m_txtFighterName;

	private Animator m_rootAnimator;
	private GameObject m_imgPromptEffect;

	#region 对象

	private GameObject ObjectInstance { get; set; }

	#endregion

	private Britero.Scene m_scene;

	private int m_index;
	private string m_fighterId;

	public GameObject Create(Britero.Scene scene, GameObject holder)
	{
		m_scene = scene;
		// The instance is parented to the holder's parent, so it is a sibling of the holder rather
		// than its child.
		ObjectInstance = scene.InstantiatePrefab(holder.transform.parent.gameObject, "UI/Lineup/lineup_information_fighter_button");

		m_imgFighter = Britero.Scene.FindChildObject(ObjectInstance, "img_fighter").GetComponent<Image>();
		m_imgTop = Britero.Scene.FindChildObject(ObjectInstance, "img_top").GetComponent<Image>();
		m_txtIndex = Britero.Scene.FindChildObject(ObjectInstance, "txt_index").GetComponent<Text>();
		m_txtLevel = Britero.Scene.FindChildObject(ObjectInstance, "txt_level").GetComponent<Text>();
		m_txtFighterNameShadow = Britero.Scene.FindChildObject(ObjectInstance, "txt_fighter_name_shadow").GetComponent<Text>();
		m_txtFighterName = Britero.Scene.FindChildObject(ObjectInstance, "txt_fighter_name").GetComponent<Text>();
		m_imgPromptEffect = Britero.Scene.FindChildObject(ObjectInstance, "img_prompt_effect");

		m_rootAnimator = ObjectInstance.GetComponent<Animator>();

		return ObjectInstance;
	}

	public void RefreshData(LineupSlot lineupSlot, bool isLevelUp = false, UnityEngine.Events.UnityAction OnSelectFighter = null)
	{
		m_fighterId = lineupSlot.FighterId;

		Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(m_fighterId);
		m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
		m_imgTop.sprite = UIUtils.GetRatingSmallEdgeSprite((int)fighter.StaticData["rating"]);
		// SlotIndex is zero-based, so slot 0 shows "1".
		m_txtIndex.text = (lineupSlot.SlotIndex + 1).ToString();
		// With isLevelUp the level shown is one below the fighter's current level, e.g. a level 5
		// fighter shows "4".
		m_txtLevel.text = (isLevelUp ? fighter.Level - 1 : fighter.Level).ToString();
		m_txtFighterNameShadow.text = fighter.GetName();
		m_txtFighterName.text = fighter.GetName();
		m_txtFighterName.color = UIUtils.GetRatingColor((int)fighter.StaticData["rating"]); ;

		// Without a callback the button is made non-interactable instead of getting an action.
		if (OnSelectFighter == null)
		{
            ObjectInstance.GetComponent<Button>().interactable = false;
        }
		else
		{
			Britero.Scene.AddButtonAction(ObjectInstance.GetComponent<Button>(), OnSelectFighter);
		}
		// The red dot is hidden on every refresh; the owning panel sets it afterwards through
		// SetRedDotActive.
		m_imgPromptEffect.SetActive(false);
	}

	public void SetActive(bool isActive)
	{
		ObjectInstance.SetActive(isActive);
	}

	public void SetSelected(bool isSelected)
	{
		// The fighter is looked up now and captured by the deferred action below.
		Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(m_fighterId);
		// The animator triggers and colour change are applied on the next frame through the scene.
		m_scene.CallNextFrame(() =>
		{
			if (isSelected)
			{
				// The opposite trigger is reset first so a pending one cannot fire after this
				// state is set.
				m_rootAnimator.ResetTrigger("Normal");
				m_rootAnimator.SetTrigger("Highlighted");
				// Selected names turn black; deselection restores the rating colour that
				// RefreshData set.
				m_txtFighterName.color = Color.black;
			}
			else
			{
				m_rootAnimator.ResetTrigger("Highlighted");
				m_rootAnimator.SetTrigger("Normal");
				if (fighter!=null)
				{
					m_txtFighterName.color = UIUtils.GetRatingColor((int)fighter.StaticData["rating"]);
				}
			}
		});
	}

	public void SetRedDotActive(bool isActive)
	{
		m_imgPromptEffect.SetActive(isActive);
	}
}
