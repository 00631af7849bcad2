/*
 * A background panel built from the "UI/Challenge/pan_worldboss" prefab in its own "worldBoss"
 * cache group. Each Enter makes it the first sibling, so it draws behind the other children of its
 * canvas.
 */
using UnityEngine;
using Britero;
using System.Collections.Generic;

public class WorldBossBg : Scene
{
    public WorldBossBg()
        : base()
    {
        CacheGroupName = "worldBoss";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Challenge/pan_worldboss");
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        RootObject.transform.SetAsFirstSibling();
    }

    public override void Exit()
    {
        Hide();
    }
}
