/*
 * Creates a new account through the user center. Enter clears all four fields. OnConfirm requires
 * a name and a password, and requires the two password entries to match, before it calls
 * UserRegister. On success the user center's logged-in user has its name and ticket saved, just as
 * LoginScene does after a login, and confirming the message returns to StartScene. On failure the
 * server's message is shown.
 */
using System.Collections.Generic;
using Britero;
using UnityEngine;
using UnityEngine.UI;

public class RegisterScene : Scene
{
    private InputField m_inputName;
    private InputField m_inputPwd;
    private InputField m_inputPwd2;
    private InputField m_inputMail;
    public RegisterScene()
        : base()
    {
        CacheGroupName = "login";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Login/registerPage");

        m_inputName = FindChildObject("input_name").GetComponent<InputField>();
        m_inputPwd = FindChildObject("input_pwd").GetComponent<InputField>();
        m_inputPwd2 = FindChildObject("input_pwd2").GetComponent<InputField>();
        m_inputMail = FindChildObject("input_mail").GetComponent<InputField>();

        AddButtonAction("btn_confirm", OnConfirm);
        AddButtonAction("btn_back", () => { SceneManager.Instance.GoBack(); });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("StartBg");

        m_inputName.text = "";
        m_inputPwd.text = "";
        m_inputPwd2.text = "";
        m_inputMail.text = "";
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

    private void OnConfirm()
    {
        string userName = m_inputName.text;
        string pwd = m_inputPwd.text;
        string pwd2 = m_inputPwd2.text;
        string email = m_inputMail.text;

        // E-mail is not required, so an empty string can be passed on to UserRegister.
        if (userName == "" || pwd == "")
        {
            UIUtils.ShowMessageBox(TextData.Instance["login_input_error"], "OK");
            return;
        }

        // This runs after the empty check. A filled pwd with an empty pwd2 therefore reports a
        // mismatch, not missing input.
        if (pwd != pwd2)
        {
            UIUtils.ShowMessageBox(TextData.Instance["two_password_not_match"], "OK");
            return;
        }

        UIUtils.ShowWaiting();
        DraroMex.UserCenter.Instance.UserRegister(userName,
            pwd,
            pwd2,
            email,
            new DraroMex.HttpUtils.SuccessHandler(OnRegisterSuccess),
            new DraroMex.HttpUtils.FailHandler(OnRegisterFail));
    }

    public void OnRegisterSuccess(LitJson.JsonData data)
    {
        UIUtils.HideWaiting();

        // Saves the name and ticket of LoginedUser, the same values StartScene reads back later
        // when the player taps enter.
        DraroMex.UCUser user = DraroMex.UserCenter.Instance.LoginedUser;
        DraroMex.AppCenter.Instance.SaveUserLoginInfo((string)user.Data["userName"], (string)user.Data["ticket"]);

        UIUtils.ShowMessageBox(TextData.Instance["register_success"], "OK", () =>
        {
            SceneManager.Instance.BackToScene("StartScene");
        });
    }

    /// <summary>
    /// The form keeps its input, so the user can correct it and confirm again.
    /// </summary>
    public void OnRegisterFail(int code, string message)
    {
        UIUtils.HideWaiting();
        UIUtils.ShowMessageBox(message, "OK");
    }
}
