/*
 * Base step of a sequence run by BattleDirector. Play ends by calling OnEnd, which clears
 * m_isPlaying and fires the optional end callback, and then Next, which asks the director for the
 * following action. Stop and Skip do nothing here.
 */
using LitJson;
using UnityEngine;

public class BattleAction {
	public delegate void OnActionEnd();
	
	protected BattleDirector m_director;
	protected bool m_isPlaying;
	
	private OnActionEnd m_endCallback;
	
	public BattleAction() {
		m_director = BattleManager.Instance.Director;
		m_isPlaying = false;
	}

	public virtual void Play() {
		m_isPlaying = true;
		OnEnd();
		Next();
	}
	
	public virtual void Next() {
		m_director.PlayNextAction();
	}
	
	public virtual void Stop() {
	}
	
	public virtual void Skip() {
	}
	
	public void SetEndCallback(OnActionEnd callback) {
		m_endCallback = callback;
	}
	
	public void OnEnd() {
		m_isPlaying = false;
		if (m_endCallback != null) {
			m_endCallback();
		}
	}
	
	/// <summary>
	/// Text starting with "-" uses the float_text prefab and anything else the skill_text one; side
	/// 0 takes the plain prefab and other sides the "_r" variant.
	/// </summary>
	protected GameObject ShowFloatText(int side, string content, Vector3 pos) {
		BattleManager bm = BattleManager.Instance;
		string path;
		if (content.StartsWith("-")) {
			path = side == 0 ? "UI/Battle/float_text" : "UI/Battle/float_text_r";
		} else {
			path = side == 0 ? "UI/Battle/skill_text" : "UI/Battle/skill_text_r";
		}
		GameObject floatText = bm.CreateSideUI(side, path);
		bm.PlaceSideUIOnWorld(floatText, side, pos);
		UnityEngine.UI.Text textSprite = floatText.GetComponentInChildren<UnityEngine.UI.Text>();
		textSprite.text = content;
		return floatText;
	}
}
