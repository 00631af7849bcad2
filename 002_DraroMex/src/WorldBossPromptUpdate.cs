/*
 * Slides this object's local Y from a start to a target over 0.3 s. Roll moves it up by the
 * parent's height. ResetAndRoll brings it from one parent height below back to zero.
 */
using UnityEngine;

public class WorldBossPromptUpdate : MonoBehaviour {

	private const float TotalTime	= 0.3f;
	private float m_startY		= 0;
	private float m_targetY		= 0;
	private float m_time		= 0;

	void Update () {
		if (m_time < TotalTime)
		{
			m_time += Time.deltaTime;
			float proportion = m_time / TotalTime;
			float val = (m_targetY - m_startY) * proportion + m_startY;
			transform.localPosition = new Vector3(transform.localPosition.x, val, transform.localPosition.z);
		}
	}

	public void Roll()
	{
		m_startY = 0;
		m_targetY = ((RectTransform)transform.parent).rect.height;
		m_time = 0;
	}

	public void ResetAndRoll()
	{
		m_startY = -((RectTransform)transform.parent).rect.height;
		m_targetY = 0;
		m_time = 0;
	}
}
