/*
 * The title screen, from which the player logs in, picks a server and enters the game. Each Enter
 * shows the saved user name and the current server. Buttons lead to LoginScene and ServerList. The
 * enter button is coordinated with its animation through two flags. A click that arrives before
 * AnimEndEvent is remembered and acted on when the event fires, and a click that arrives after it
 * acts at once. OnEnter uses the logged-in user if there is one, otherwise a saved ticket, and
 * otherwise asks the player to log in.
 */
using System.Collections.Generic;
using Britero;
using UnityEngine;
using UnityEngine.UI;

public class StartScene : Scene
{
    private Image m_img_game_name;
    private Text m_txtUserName;
    private Text m_txtServerName;
    private bool m_isEnterBtnClicked = false;
    private bool m_isEnterAnimEnd = false;
    UIEventController m_enterAnimController;
    Animator m_btnEnterAnimator;

    public StartScene()
        : base()
    {
        CacheGroupName = "login";
    }

    public override GameObject Create()
    {
        // Under channel login a different prefab is built. Either prefab must contain every child
        // looked up by FindChildObject below.
        if (SDKTools.UseChannelLogin())
        {
            CreateFromPrefab(Game.Instance.CanvasObject, "UI/Login/startPageChannel");
        }
        else
        {
            CreateFromPrefab(Game.Instance.CanvasObject, "UI/Login/startPage");
        }
        m_img_game_name = FindChildObject("img_game_name").GetComponent<Image>();
        string name = SDKTools.GetGameNameImage();
        m_img_game_name.sprite = Resources.Load<Sprite>(name);
        AddButtonAction("btn_login", () => { SceneManager.Instance.ChangeToScene("LoginScene"); });
        AddButtonAction("btn_server", () => { SceneManager.Instance.ChangeToScene("ServerList"); });

        Button btn_enter = FindChildObject("btn_enter").GetComponent<Button>();
        m_btnEnterAnimator = btn_enter.GetComponent<Animator>();
        m_enterAnimController = btn_enter.GetComponent<UIEventController>();
        // If the click came first, the end of the animation triggers OnEnter. Otherwise the end is
        // recorded, and the animator is told through the "anim_end" trigger.
        m_enterAnimController.AnimEndEvent += () =>
        {
            if (m_isEnterBtnClicked)
            {
                m_isEnterBtnClicked = false;
                OnEnter();
            }
            else
            {
                m_isEnterAnimEnd = true;
                m_btnEnterAnimator.SetTrigger("anim_end");
            }
        };
        // Mirrors the handler above, so OnEnter runs when the second of the two events arrives.
        // The sound plays on every click.
        Scene.AddButtonAction(btn_enter, () => {
            if (m_isEnterAnimEnd)
            {
                m_isEnterAnimEnd = false;
                OnEnter();
            }
            else
            {
                m_isEnterBtnClicked = true;
            }
            AudioManager.Instance.PlaySoundEffect("ui/login");
        }, false);

        m_txtUserName = FindChildObject("txt_user_name").GetComponent<Text>();
        m_txtServerName = FindChildObject("txt_server_name").GetComponent<Text>();

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        SceneManager.Instance.AddSharedScene("StartBg");
        // Both flags are reset on each entry, so a click or animation end from an earlier visit
        // cannot carry over.
        m_isEnterBtnClicked = false;
        m_isEnterAnimEnd = false;

        UpdateUserName();
        UpdateServerName();
    }

    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }

    public override void DidIn()
    {
    }

    public override void DidOut()
    {
        Hide();
    }

    private void UpdateUserName()
    {
        string name = DraroMex.AppCenter.Instance.GetSavedUserName();
        // An empty saved name shows the text for "click_here_login" instead of a name.
        if (name == "")
        {
            m_txtUserName.text = TextData.Instance["click_here_login"];
        }
        else
        {
            m_txtUserName.text = name;
        }
    }

    private void UpdateServerName()
    {
        LitJson.JsonData serverData = DraroMex.AppCenter.Instance.CurrentServer;
        if (serverData != null)
        {
            // The id and the name are passed to the format as raw JsonData values.
            m_txtServerName.text = string.Format(TextData.Instance["server_name_fmt"],
                serverData["subServerId"], serverData["name"]);
        }
        else
        {
            m_txtServerName.text = "";
        }
    }

    private void EnterGameFailHandler(int errorCode)
    {
        // Puts the button back in the animation-ended state, so the next click calls OnEnter
        // directly.
        m_isEnterBtnClicked = false;
        m_isEnterAnimEnd = true;
        m_btnEnterAnimator.SetTrigger("anim_end");
    }

    private void OnEnter()
    {
        DraroMex.UCUser user = DraroMex.UserCenter.Instance.LoginedUser;
        if (user != null)
        {
            // Under channel login the name and ticket are saved here. In the other cases they were
            // saved by LoginScene, RegisterScene or the ticket callback below.
            if (SDKTools.UseChannelLogin())
            {
                DraroMex.AppCenter.Instance.SaveUserLoginInfo((string)user.Data["userName"], (string)user.Data["ticket"]);
            }
            Game.Instance.OnEnterGame(user, EnterGameFailHandler);
        }
        else if (DraroMex.AppCenter.Instance.GetSavedUserTicket() != "")
        {
            // No user is logged in this session but a ticket is saved, so it logs in by ticket.
            // Success saves the returned name and ticket and enters the game. Failure asks for a
            // manual login.
            UIUtils.ShowWaiting();
            DraroMex.UserCenter.Instance.UserTicketLogin(DraroMex.AppCenter.Instance.GetSavedUserTicket(), (LitJson.JsonData data) =>
            {
                UIUtils.HideWaiting();
                DraroMex.UCUser _user = DraroMex.UserCenter.Instance.LoginedUser;
                DraroMex.AppCenter.Instance.SaveUserLoginInfo((string)_user.Data["userName"], (string)_user.Data["ticket"]);
                Game.Instance.OnEnterGame(_user, EnterGameFailHandler);
            }, (int code, string msg) =>
            {
                UIUtils.HideWaiting();
                UIUtils.ShowMessageBox(TextData.Instance["pls_login_first"], "OK");
            });
        }
        else
        {
            // Reached when there is neither a logged-in user nor a saved ticket.
            UIUtils.ShowMessageBox(TextData.Instance["pls_login_first"], "OK");
        }
    }
}
