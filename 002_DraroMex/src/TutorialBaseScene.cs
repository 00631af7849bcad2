/*
 * Tutorial backdrop scene, built on the main canvas rather than the popup canvas. Each Enter also
 * adds the shared tutorial scene, and Exit only sets the animator's out trigger.
 */
using Britero;
using System.Collections.Generic;
using UnityEngine;

public class TutorialBaseScene : Britero.Scene
{
    public TutorialBaseScene()
    {
        CacheGroupName = "toturial";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Tutorial/tutorial_base");

        return RootObject;
    }

    override public void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("TutorialSharedScene");
    }

    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }
}
