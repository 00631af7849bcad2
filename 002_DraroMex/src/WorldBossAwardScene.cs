/*
 * Popup reporting the result of a world boss fight: the total damage dealt and the PVP score
 * gained, both passed in the Enter data. Confirm pops the scene, and Exit plays the out transition
 * through the animator trigger.
 */
using Britero;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class WorldBossAwardScene : Britero.Scene
{
    private Text m_txtAllOutputDamage;
    private Text m_txtGetPvpScore;
    private Button m_btnConfirm;

    public WorldBossAwardScene()
    {
        CacheGroupName = "worldBoss";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/WorldBoss/world_boss_award");
        m_txtAllOutputDamage = FindChildObject("txt_all_output_damage").GetComponent<Text>();
        m_txtGetPvpScore = FindChildObject("txt_get_pvp_score").GetComponent<Text>();
        m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();

        AddButtonAction(m_btnConfirm, delegate()
            {
                SceneManager.Instance.PopScene(true);
            });

        return RootObject;
    }

    override public void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // data must hold pvpAdded boxed as an int and damage boxed as a long. Unboxing a value
        // stored as any other type throws InvalidCastException.
        var pvpAdded = (int)data["pvpAdded"];
        var damage = (long)data["damage"];
        m_txtAllOutputDamage.text = damage.ToString();
        m_txtGetPvpScore.text = pvpAdded.ToString();
    }

    /// <summary>
    /// Starts the out transition by setting the animator's "out" trigger.
    /// </summary>
    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }
}
