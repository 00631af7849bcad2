/*
 * Popup that shows the fused fighter's icon from the optional "fighter" entry, plays the fusion
 * sound on each Enter, adds the fusion effect in DidIn, and pops itself on confirm.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

public class FuseComplete : Scene
{
	private Image m_imgFighter;

	public FuseComplete()
	{
		CacheGroupName = "fighter";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Fighter/fighter_fuse_complete");

		m_imgFighter = FindChildObject("img_fighter").GetComponent<Image>();

		AddButtonAction("btn_confirm", () => { SceneManager.Instance.PopScene(false); }, true);

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		// Without a fighter entry the image keeps whatever sprite it already had.
		if (data != null && data.ContainsKey("fighter")) {
			Fighter fighter = (Fighter)data["fighter"];
			m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
			m_imgFighter.SetNativeSize();
		}

		AudioManager.Instance.PlaySoundEffect( "ui/fighter_fuse" ); // Resource
	}

	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}

	public override void DidIn()
	{
		UIUtils.AddUIEffect(this, RootObject, "eff_ui_fuse", 0, 0, 2); // Effect name
	}
}
