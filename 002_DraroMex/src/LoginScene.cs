/*
 * Lets a user log in with a name and password through the user center, then returns to the scene
 * that opened it. Create builds the prefab once and wires the buttons. Enter runs each time the
 * scene is shown: it clears both fields and sets their placeholder text. OnLogin rejects empty
 * input locally, shows a waiting indicator and passes two callbacks to UserLogin. Both callbacks
 * hide the indicator. On success the logged-in user's name and ticket are stored, and confirming
 * the message box goes back.
 */
using System.Collections.Generic;
using Britero;
using UnityEngine;
using UnityEngine.UI;

public class LoginScene : Scene
{
    private InputField m_inputName;
    private InputField m_inputPassword;
    public LoginScene()
        : base()
    {
        // This is the same cache group name as the register, password, server list, splash and
        // start scenes.
        CacheGroupName = "login";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Login/loginPage");

        m_inputName = FindChildObject("input_name").GetComponent<InputField>();
        m_inputPassword = FindChildObject("input_password").GetComponent<InputField>();

        AddButtonAction("btn_register", OnRegister);
        AddButtonAction("btn_modify_password", OnModifyPwd);
        AddButtonAction("btn_login", OnLogin);
        AddButtonAction("btn_back", () => { SceneManager.Instance.GoBack(); });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // The shared background is requested on every entry. The other login-flow scenes do the
        // same.
        SceneManager.Instance.AddSharedScene("StartBg");

        m_inputName.text = "";
        m_inputPassword.text = "";
        ((Text)m_inputName.placeholder).text = TextData.Instance["input_user_name_here"];
        ((Text)m_inputPassword.placeholder).text = TextData.Instance["input_pwd_here"];
    }

    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }

    private void OnLogin()
    {
        string userName = m_inputName.text;
        string password = m_inputPassword.text;

        // Only exactly empty strings are rejected here, so a name made of spaces is still sent to
        // the server.
        if (userName == "" || password == "")
        {
            OnLoginInputInvalid();
            return;
        }

        UIUtils.ShowWaiting();
        DraroMex.UserCenter.Instance.UserLogin(userName,
            password,
            new DraroMex.HttpUtils.SuccessHandler(OnLoginSuccess),
            new DraroMex.HttpUtils.FailHandler(OnLoginFail));
    }

    private void OnRegister()
    {
        SceneManager.Instance.ChangeToScene("RegisterScene");
    }

    private void OnModifyPwd()
    {
        SceneManager.Instance.ChangeToScene("ModifyPwdScene");
    }

    public void OnLoginInputInvalid()
    {
        UIUtils.ShowMessageBox(TextData.Instance["login_input_error"], "OK");
    }

    public void OnLoginSuccess(LitJson.JsonData data)
    {
        UIUtils.HideWaiting();

        DraroMex.UCUser user = DraroMex.UserCenter.Instance.LoginedUser;
        // The name and ticket come from the user center's LoginedUser, not from the callback's
        // data, and both are cast to string. StartScene later reads back the saved name and ticket
        // through GetSavedUserName and GetSavedUserTicket.
        DraroMex.AppCenter.Instance.SaveUserLoginInfo((string)user.Data["userName"], (string)user.Data["ticket"]);

        UIUtils.ShowMessageBox(TextData.Instance["login_success"], TextData.Instance["confirm"], () =>
        {
            SceneManager.Instance.GoBack();
        });
    }

    public void OnLoginFail(int code, string message)
    {
        UIUtils.HideWaiting();
        // The server's message is shown as it is and the code is ignored. The fields keep their
        // input so the user can try again.
        UIUtils.ShowMessageBox(message, "OK");
    }
}
