/*
 * Builds the challenge hub screen from a prefab and wires five entry buttons to UIUtils entry
 * helpers, plus a back button that returns through the scene manager. On each Enter it adds three
 * shared scenes, resets the horizontal scroll to its start and attaches the listener that drives
 * the left and right pan hint icons. Exit only fires the "out" animation trigger.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeHomeScene : Britero.Scene
{
	private ScrollRect m_scrollRect = null;
    private GameObject m_panDownIconLeft = null;
    private GameObject m_panDownIconRight = null;

	public ChallengeHomeScene()
	{
		CacheGroupName = "challenge";
	}

    /// <summary>
    /// Create must run before Enter, because Enter uses the ScrollRect and icons cached here.
    /// </summary>
    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Challenge/challenge_home");

        m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        m_panDownIconLeft = FindChildObject("pan_down_icon_left");
        m_panDownIconRight = FindChildObject("pan_down_icon_right");

        AddButtonAction("btn_arena", delegate ()
        {
            UIUtils.EnterArena(this);
        });
        AddButtonAction("btn_bloodwar", delegate ()
        {
            UIUtils.EnterBloodWar(this);
        });
		AddButtonAction("btn_world_boss", delegate ()
		{
            UIUtils.EnterWorldBoss(this);
		});
        AddButtonAction("btn_loot_fragment", delegate ()
        {
            UIUtils.EnterLootFragment(this);
        });
        AddButtonAction("btn_loot_oil_field", delegate ()
        {
            UIUtils.EnterLootOilField(this);
        });

        AddButtonAction("btn_back", delegate ()
        {
            Britero.SceneManager.Instance.GoBack();
        });

        return RootObject;
    }

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

	    Britero.SceneManager.Instance.AddSharedScene("TopBlackBg");
		Britero.SceneManager.Instance.AddSharedScene("LoginBg");
		Britero.SceneManager.Instance.AddSharedScene("TopInfoBar");

        // Reset before the listener is attached, so every visit starts at the leftmost entry and
        // the icons reflect that position.
        m_scrollRect.horizontalNormalizedPosition = 0;
        UIUtils.SetScrollRrectListener(m_scrollRect, m_panDownIconRight, m_panDownIconLeft);
	}

	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}
}
