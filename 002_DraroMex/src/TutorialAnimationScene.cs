/*
 * Plays the tutorial intro animation on the popup canvas with the tutorial background music, and
 * offers a skip button that jumps the root animator forward through fixed checkpoints. Each press
 * jumps to the first checkpoint still ahead of the playback position. The count of used
 * checkpoints is kept across presses, so they are used in order and never revisited.
 */
using Britero;
using System.Collections.Generic;
using UnityEngine;

public class TutorialAnimationScene : Britero.Scene
{
    /// <summary>
    /// Checkpoints in seconds: dividing by the state length turns each one into Unity's normalized
    /// time.
    /// </summary>
    private static readonly int[] SKIP_TIMES = { 11, 26, 35, 44 };

    private Animator m_rootAnimator;
    private UnityEngine.UI.Button m_btnSkip;
    private int m_nextSkipIndex;

    public TutorialAnimationScene()
    {
        CacheGroupName = "toturial";
    }

    public override GameObject Create()
    {
        GameObject rootObject = CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Tutorial/tutorial_animation");
        m_rootAnimator = RootObject.GetComponent<Animator>();

        m_btnSkip = FindChildObject("btn_skip").GetComponent<UnityEngine.UI.Button>();
        m_nextSkipIndex = 0;
        AddButtonAction(m_btnSkip, delegate()
            {
                // i and m_nextSkipIndex advance together, so each pass uses up one checkpoint.
                // Example: length 50 and normalizedTime 0.3. The value 11/50=0.22 is behind, so it
                // is used up and passed over. The value 26/50=0.52 is ahead, so playback jumps
                // there, and the next press starts at 35.
                for (int i = m_nextSkipIndex; i < SKIP_TIMES.Length; ++i)
                {
                    var stateInfo = m_rootAnimator.GetCurrentAnimatorStateInfo(0);
                    float totalTime = stateInfo.length;
                    float rate = SKIP_TIMES[m_nextSkipIndex++] / totalTime;
                    if (rate > stateInfo.normalizedTime)
                    {
                        m_rootAnimator.Play(stateInfo.nameHash, -1, rate);
                        break;
                    }
                }
            });

        return RootObject;
    }

    override public void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        AudioManager.Instance.PlayBGM("tutorial");
    }
}
