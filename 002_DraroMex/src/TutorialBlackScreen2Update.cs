/*
 * When the second black-screen animation ends, the flow moves to HomeScene.
 */
using UnityEngine;
using Britero;

public class TutorialBlackScreen2Update : MonoBehaviour
{
    void OnAnimEnd()
    {
        SceneManager.Instance.ChangeToScene("HomeScene");
    }
}
