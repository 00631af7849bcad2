/*
 * Overlay built on the popup canvas. Each Enter moves it to the last sibling, so it draws above
 * the other children of its parent.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;
using System.Collections.Generic;

public class WaitingScreen : Scene
{
    public WaitingScreen()
    {
        CacheGroupName = "global";
    }

    public override UnityEngine.GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Common/waitingScreen");

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        RootObject.transform.SetAsLastSibling();
    }
}
