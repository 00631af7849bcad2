/*
 * Tutorial scene shared alongside the backdrop, built on the main canvas and pushed to the back of
 * its siblings on every Enter.
 */
using Britero;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialSharedScene : Britero.Scene
{
    public TutorialSharedScene()
    {
        CacheGroupName = "toturial";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Tutorial/tutorial_shared");

        return RootObject;
    }

    override public void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // Unity UI draws earlier siblings first, so moving the root to first sibling places it
        // behind every other child of the same parent.
        RootObject.transform.SetAsFirstSibling();
    }
}
