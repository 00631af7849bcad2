/*
 * Runs the top-level game flow. Start wires up logging, the shared canvas and camera references,
 * and data loading, then opens the splash scene. OnEnterGame fetches pay items, then the player
 * record, and moves to either the home scene or the tutorial, depending on the server response.
 * OnApplicationPause reports session end and start to the analytics helper and re-syncs coins on
 * resume. After two hours away, it falls back to the server list. Local push entries are collected
 * in a shared JSON array built by AddLocalPush. Instance exposes this component globally once
 * Start has run.
 */
using UnityEngine;
using System;
using System.Collections;
using Britero;
using Britero.Core;
using DraroMex;

public class Game : MonoBehaviour
{
    /// <summary>
    /// Set only at the end of Start, so pause and resume events arriving before initialisation
    /// finishes are ignored.
    /// </summary>
    bool m_isGameStart;
    LitJson.JsonData m_localPushData;
    DateTime m_pauseTime;

    void Start ()
    {
        GameUtils.EnableLog = Config.ENABLE_LOG;
        GameUtils.EnableLogError = Config.ENABLE_LOG_ERROR;
        // Assigned before the lookups and loads below, so code they trigger can already reach
        // Game.Instance.
        Instance = this;

        CanvasObject = GameObject.Find ("Canvas");
        PopupCanvasObject = GameObject.Find ("PopupCanvas");
        MainCamera = GameObject.Find ("Main Camera");

        SDKTools.InitPlatformParams ();

        // Static data and text must be loaded before any scene is shown, because scenes read them.
        DataMgr.Instance.LoadAll ();
        BattleDataMgr.Instance.Preload ();

        TextData.Instance.loadText (Language.zhHans);

        SceneManager.Instance.ChangeToScene ("SplashScene", null, null);

        m_isGameStart = true;
    }

    public void OnApplicationPause (bool isPause)
    {
        if (!m_isGameStart)
            return;
        if (isPause) {
            SendLocalPush ();

            TalkingGameManager.OnEnd ();

            // Taken when the app goes to the background, and compared on resume to measure how
            // long it was away.
            m_pauseTime = Watch.Instance.Now;
        } else {
            TalkingGameManager.OnStart ();

            TalkingGameManager.SetAccount ();
            TalkingGameManager.SetLevel ();

            // Coins are only checked once a player is logged in, meaning the player id is neither
            // null nor empty.
            if (GameData.Instance.MyPlayerData.mPlayerInfo.id != null && GameData.Instance.MyPlayerData.mPlayerInfo.id != string.Empty) {
                HttpClient.CheckPlayerCoins (delegate(LitJson.JsonData data) {
                    BattleScene battleScene = SceneManager.Instance.CurrentScene as BattleScene;
                    //if in battle, do not update all player data
                    if (battleScene == null)
                        GameData.Instance.CurrentPlayerData.UpdateAll (data);

                    // Uses the same watch as the pause timestamp. Two or more hours away discards
                    // player data and returns to the server list.
                    if ((Watch.Instance.Now - m_pauseTime).TotalHours >= 2) {
                        ExitToServerList ();
                    }
                }, null);
            }
        }
    }

    /// <summary>
    /// Appends one entry of type 1 to m_localPushData. Entries accumulate across calls, and nothing
    /// in this class removes them.
    /// </summary>
    public void AddLocalPush (int id, string title, string text, string time)
    {
        LitJson.JsonData data = new LitJson.JsonData ();
        data ["id"] = id;
        data ["type"] = 1; 
        data ["title"] = title;
        data ["text"] = text;
        data ["time"] = time;
        // The array is created lazily. Setting its JSON type to Array makes Add append elements
        // instead of failing on an untyped node.
        if (m_localPushData == null) {
            m_localPushData = new LitJson.JsonData ();
            m_localPushData.SetJsonType (LitJson.JsonType.Array);
        }
        m_localPushData.Add (data);
    }

    void SendLocalPush ()
    {
        try {
            if (m_localPushData != null && m_localPushData.Count > 0) {                
            }
        } catch (Exception exception) {
            GameUtils.LogError (exception.ToString ());
        }
    }

    void OnDestroy ()
    {
        TalkingGameManager.OnEnd ();
    }

    public void OnEnterGame (UCUser user, HttpManager.FailHandler onFail)
    {
        this.ucUser = user;
        // Runs once the player lookup succeeds. The player data is updated first, so the analytics
        // calls and HttpManager.PlayerId below read the fresh values.
        HttpManager.SuccessHandler onSuccess = delegate(LitJson.JsonData data) {
             
            GameData.Instance.CurrentPlayerData.UpdateAll (data);
            TalkingGameManager.SetAccount ();
            TalkingGameManager.SetLevel ();
            TalkingGameManager.SetGameServer ();

            HttpManager.Instance.PlayerId = GameData.Instance.CurrentPlayerData.mPlayerInfo.id;
            SceneManager.Instance.FreeSceneGroup ("login");
            SceneManager.Instance.ClearHistroy ();

            TutorialManager.Instance.Init ();

            // A response containing playerInfo sends the player to the home scene. Otherwise the
            // tutorial animation plays with the argument "anim=none".
            if (((IDictionary)data).Contains ("playerInfo")) {
                SuperSDKTools.SubmitData (false);
                SceneManager.Instance.ChangeToScene ("HomeScene", null, null);
            } else {
                SceneManager.Instance.ChangeToScene ("TutorialAnimationScene", "anim=none", null);
            }
        };

        // The player lookup starts only inside the pay-item callback, whatever code it reports, so
        // pay items are always requested first.
        DraroMex.PayCenter.Instance.GetPayItemNew (delegate(int code, LitJson.JsonData data, string msg) {
            HttpClient.getPlayerByUserCenterId (ucUser.UIDString, onSuccess, onFail);
        });

        string gameStrName = SDKTools.GetGameName ();
        // Each call to OnEnterGame adds these three entries again, because AddLocalPush never
        // clears earlier ones.
        this.AddLocalPush (1, gameStrName, TextData.Instance ["push_get_supply"], "120000");
        this.AddLocalPush (2, gameStrName, TextData.Instance ["push_world_boss"], "123000");
        this.AddLocalPush (3, gameStrName, TextData.Instance ["push_get_supply"], "180000");
    }

    public void ExitGame ()
    {
        CameraClearFlags flag = this.MainCamera.camera.clearFlags;
        // The camera draws no background of its own when it clears only depth or nothing. The
        // message box receives the negation of that flag.
        bool backgroundImageEnable = flag == CameraClearFlags.Depth || flag == CameraClearFlags.Nothing;
        UIUtils.ShowMessageBoxTwoButton (TextData.Instance ["warning_quit_game"], delegate() {
            Application.Quit ();
        }, !backgroundImageEnable);
    }

    void Update ()
    {
        // Escape on Android corresponds to the hardware back key. The exit goes through SDKHelper
        // rather than ExitGame.
        if (Application.platform == RuntimePlatform.Android &&
            Input.GetKeyUp (KeyCode.Escape)) {
            SDKHelper.ExitGame ();
        }
    }

    public void ExitToServerList ()
    {
        // Player data is reset and every scene group is freed before switching, so StartScene
        // begins without leftover state or back history.
        GameData.Instance.ResetPlayerData ();
        SceneManager.Instance.FreeAllSceneGroup ();
        SceneManager.Instance.ClearHistroy ();
        SceneManager.Instance.ChangeToScene ("StartScene", null, null);
    }

    public static Game Instance { get; private set; }

    public GameObject CanvasObject {
        get;
        private set;
    }

    public GameObject PopupCanvasObject {
        get;
        private set;
    }

    public GameObject MainCamera {
        get;
        private set;
    }

    public UCUser ucUser {
        get;
        private set;
    }
}
