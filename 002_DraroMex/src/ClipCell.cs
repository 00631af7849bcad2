/*
 * Pairs an audio clip with a timestamp that the constructor leaves at zero.
 */
using UnityEngine.UI;
using UnityEngine;
using Britero;

using DraroMex;

public class ClipCell
{
	public AudioClip clip;
	public long timeStamp;
	public ClipCell(AudioClip clip)
	{
		this.clip = clip;
	}
}
