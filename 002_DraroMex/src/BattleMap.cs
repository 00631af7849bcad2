/*
 * Scrolls three ground patches toward negative z each frame so the battlefield appears endless.
 * Start derives the recycle distance from the patches' z spread. Update moves every patch by speed
 * × deltaTime and jumps the front patch ahead each time that distance is covered, cycling through
 * the patches in array order.
 */
using UnityEngine;

/// <summary>
/// 战斗战场地图
/// </summary>
public class BattleMap : MonoBehaviour
{
	/// <summary>
	/// 三个地方块
	/// </summary>
	public Transform[] m_patches = new Transform[3];

	/// <summary>
	/// 滚动速度
	/// </summary>
	public float m_scrollSpeed = 1.0f;

	private int m_firstPatchIndex = 0;

	/// <summary>
	/// 最大移动距离
	/// </summary>
	private float m_maxMoveDistance;

	/// <summary>
	/// 当前移动距离
	/// </summary>
	private float m_moveDistance = 0.0f;

	private void Start()
	{
		float z0 = m_patches[0].transform.localPosition.z;
		float z1 = m_patches[1].transform.localPosition.z;
		float z2 = m_patches[2].transform.localPosition.z;
		float min = Mathf.Min(z0, z1, z2);
		float max = Mathf.Max(z0, z1, z2);
		// Half the spread equals the spacing of evenly spaced patches. Example: z 0, 10 and 20
		// give 10, so every 10 units the front patch jumps 30 forward, to sit behind the other
		// two.
		this.m_maxMoveDistance = (max - min) / 2;
		
		Reset();
	}
	
	public void Reset()
	{
		m_moveDistance = 0.0f;
		m_firstPatchIndex = 0;
	}
	
	void Update()
	{
		float moveDistance = m_scrollSpeed * (Time.deltaTime);
		m_moveDistance += moveDistance;
		
		for (int i = 0; i < 3; ++i)
		{
			m_patches[i].transform.Translate(new Vector3(0, 0, -moveDistance));
		}

		if (m_moveDistance >= m_maxMoveDistance)
		{
			// Index 0 is recycled first, so the patches are expected in ascending z order.
			m_patches[m_firstPatchIndex].transform.Translate(new Vector3(0, 0, m_maxMoveDistance * 3));
			m_firstPatchIndex++;
			if (m_firstPatchIndex >= 3)
			{
				m_firstPatchIndex = 0;
			}
			// Subtracting keeps any overshoot, so the next recycle stays on schedule.
			m_moveDistance = m_moveDistance - m_maxMoveDistance;
		}
	}
}
