using UnityEngine;

/// <summary>
/// Passes triggers to the Animator on the same object.
/// </summary>
public class MyAnimation : MonoBehaviour
{
	public void SetTrigger(string name)
	{
		GetComponent<Animator>().SetTrigger(name);
	}
}
