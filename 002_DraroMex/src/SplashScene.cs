/*
 * The startup scene. It shows the game-name image, initializes the app center and asks it for app
 * start and update information. The success handler reads updateState: 2 forces a download and
 * quit, 1 offers one through a confirm box, and any other value continues. Continuing means
 * LoginOrStart, which initializes the user and pay centers with URLs taken from the app center,
 * then either hands login to the channel SDK or opens StartScene. A failed AppStart only hides the
 * waiting indicator and logs, so the splash stays on screen.
 */
using System.Collections.Generic;
using Britero;
using UnityEngine;
using UnityEngine.UI;

public class SplashScene : Scene
{
    private Image m_img_game_name;
    public SplashScene()
        : base()
    {
        CacheGroupName = "login";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Login/splash");
        // The sprite path is chosen at runtime by SDKTools and loaded from Resources.
        m_img_game_name = FindChildObject(RootObject, "img_game_name").GetComponent<Image>();
        string name = SDKTools.GetGameNameImage();
        m_img_game_name.sprite = Resources.Load<Sprite>(name);
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // 百度自己有界面，它加的浮动窗口会透出来
        if (SDKTools.Channel == "10000005_ADBAIDU")
        {
            RootObject.SetActive(false);
        }

        // The handler is defined here but only runs as AppStart's success callback, which comes
        // after Init below.
        DraroMex.HttpUtils.SuccessHandler successHandler = (LitJson.JsonData _data) =>
        {
            UIUtils.HideWaiting();
            int updateState = (int)DraroMex.AppCenter.Instance.AppUpdateInfo["updateState"];
            if (updateState == 2) //强制更新
            {
                UIUtils.ShowMessageBox(TextData.Instance["app_force_update"], TextData.Instance["confirm"], () =>
                {
                    // In both update branches the splash is popped before the download starts and
                    // the application quits.
                    SceneManager.Instance.PopScene(false);
                    DraroMex.AppCenter.Instance.DownloadNewVersion();
                    Application.Quit();
                });
            }
            else if (updateState == 1) //提示更新，也许性
            {
                UIUtils.ShowConfirmBox(TextData.Instance["app_get_new_version"], () =>
                {
                    SceneManager.Instance.PopScene(false);
                    DraroMex.AppCenter.Instance.DownloadNewVersion();
                    Application.Quit();
                }, () =>
                {
                    // Declining the optional update continues exactly as if no update were needed.
                    LoginOrStart();
                }, true);
            }
            else //不需要更新，直接执行登录或跳转到开始界面
            {
                LoginOrStart();
            }
        };

        // Init must come before AppStart. AppUpdateInfo, UCUrl and PayUrl are only read inside the
        // success callback.
        DraroMex.AppCenter.Instance.Init(Config.APPCENTER_URL, "wuyou", SDKTools.Channel);
        TalkingGameManager.OnStart();

        UIUtils.ShowWaiting();
        DraroMex.AppCenter.Instance.AppStart(Config.APP_VERSION, successHandler, (int code, string msg) =>
        {
            UIUtils.HideWaiting();
            GameUtils.Log(string.Format("Fail, code={0},msg={1}",code,msg));
        });
    }

    private void LoginOrStart()
    {
        DraroMex.UserCenter.Instance.Init(DraroMex.AppCenter.Instance.UCUrl, new LitJson.JsonData());
        DraroMex.PayCenter.Instance.Init(DraroMex.AppCenter.Instance.PayUrl);

        if (SDKTools.UseChannelLogin())
        {
            SDKHelper.Login();
        }
        else
        {
            SceneManager.Instance.ChangeToScene("StartScene");
        }
    }
}
