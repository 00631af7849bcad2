/*
 * Plays a 3D cinematic of the chosen fighter behind a screen with a back button. Enter switches
 * the main camera to depth-only clearing before starting the cinematic. Exit stops it and restores
 * solid-colour clearing, so the two calls must stay paired.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Britero;
using LitJson;

public class LookFighterScene : global::Britero.Scene
{
    public LookFighterScene()
    {
        CacheGroupName = "Fighter";
    }
    
    public override GameObject Create()
    {
        CreateFromPrefab( Game.Instance.CanvasObject, "UI/Fighter/fighter_look" );

        AddButtonAction( "btn_back", new UnityEngine.Events.UnityAction( () => {
            SceneManager.Instance.PopScene( false );
        }), true );

        return RootObject;
    }
    
    public override void Enter(string option, Dictionary<string,object> data)
    {
        UIUtils.SetMainCameraClearFlag( CameraClearFlags.Depth );
        
        base.Enter(option, data);

        // Requires a Fighter under "fighter" in data; only its FighterKey is passed on to the
        // cinematic.
        Fighter fighter = (Fighter)data[ "fighter" ];
        CinematicPlayer.Instance.Play( this, "3d/missile_actions/manushow_1/menushow_1", fighter.FighterKey );
        CinematicPlayer.Instance.HideFighterParticles();
    }

    public override void Exit()
    {
        CinematicPlayer.Instance.Stop();
        UIUtils.SetMainCameraClearFlag( CameraClearFlags.SolidColor );
        m_anim.SetTrigger("out");
    }
    public override void DidIn()
    {
    }
    public override void DidOut()
    {
        Hide();
    }
}
