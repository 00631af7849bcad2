/*
 * First tutorial black-screen popup, created on the popup canvas in the tutorial cache group.
 * Enter adds nothing beyond the base behaviour.
 */
using Britero;
using System.Collections.Generic;
using UnityEngine;

public class TutorialBlackScreen1Scene : Britero.Scene
{
    public TutorialBlackScreen1Scene()
    {
        CacheGroupName = "toturial";
    }

    public override GameObject Create()
    {
        GameObject rootObject = CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Tutorial/balckscreen_1");

        return RootObject;
    }

    override public void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
    }
}
