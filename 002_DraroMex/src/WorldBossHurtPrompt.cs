/*
 * Floating damage label: init sets its text, and an animation-end event destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldBossHurtPrompt : MonoBehaviour {

	public void init(string content)
	{
		transform.FindChild("txt_hurt").GetComponent<Text>().text = content;
	}

	private void OnAnimationEnd()
	{
		GameObject.Destroy(this.gameObject);
	}
}
