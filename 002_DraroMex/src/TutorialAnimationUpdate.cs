/*
 * When the animation ends, replaces the current scene with the tutorial backdrop and pushes the
 * first-fighter picker over it.
 */
using UnityEngine;
using Britero;

public class TutorialAnimationUpdate : MonoBehaviour
{
    void OnAnimEnd()
    {
        SceneManager.Instance.ChangeToScene("TutorialBaseScene");
        SceneManager.Instance.PushScene("TutorialChooseFirstFighterScene");
    }
}
