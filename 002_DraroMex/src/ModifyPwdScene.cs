/*
 * Changes a user's password through the user center. Enter prefills the name with the saved user
 * name and clears the three password fields. OnModify checks the input locally, then calls
 * UserModifyPassword with a success and a failure callback. On success, confirming the message
 * returns to StartScene. On failure, the server's message is shown and the form stays. Exit only
 * fires the animator's "out" trigger; hiding the root happens in DidOut.
 */
using System.Collections.Generic;
using Britero;
using UnityEngine;
using UnityEngine.UI;

public class ModifyPwdScene : Scene
{
    private InputField m_inputName;
    private InputField m_inputPwd;
    private InputField m_inputNewPwd;
    private InputField m_inputPwd2;
    public ModifyPwdScene()
        : base()
    {
        CacheGroupName = "login";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Login/modifyPassword");

        m_inputName = FindChildObject("input_name").GetComponent<InputField>();
        m_inputPwd = FindChildObject("input_pwd").GetComponent<InputField>();
        m_inputNewPwd = FindChildObject("input_new_pwd").GetComponent<InputField>();
        m_inputPwd2 = FindChildObject("input_pwd2").GetComponent<InputField>();

        AddButtonAction("btn_modify", OnModify);
        AddButtonAction("btn_back", () => { SceneManager.Instance.GoBack(); });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("StartBg");

        // Because the name is prefilled from the saved login info, a user who has logged in before
        // does not need to type it again.
        m_inputName.text = DraroMex.AppCenter.Instance.GetSavedUserName();
        m_inputPwd.text = "";
        m_inputNewPwd.text = "";
        m_inputPwd2.text = "";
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

    private void OnModify()
    {
        string userName = m_inputName.text;
        string pwd = m_inputPwd.text;
        string newPwd = m_inputNewPwd.text;
        string newPwd2 = m_inputPwd2.text;

        // The confirmation field is not tested for empty here, but an empty one fails the match
        // check below. For example, newPwd "abc" with newPwd2 "" shows the mismatch message.
        if (userName == "" || pwd == "" || newPwd == "")
        {
            UIUtils.ShowMessageBox(TextData.Instance["login_input_error"], "OK");
            return;
        }

        if (newPwd != newPwd2)
        {
            UIUtils.ShowMessageBox(TextData.Instance["two_password_not_match"], "OK");
            return;
        }

        UIUtils.ShowWaiting();
        // Both new-password values are sent, even though they are known to be equal at this point.
        DraroMex.UserCenter.Instance.UserModifyPassword(userName,
            pwd,
            newPwd,
            newPwd2,
            new DraroMex.HttpUtils.SuccessHandler(OnModifyPwdSuccess),
            new DraroMex.HttpUtils.FailHandler(OnModifyPwdFail));
    }

    public void OnModifyPwdSuccess(LitJson.JsonData data)
    {
        UIUtils.HideWaiting();
        UIUtils.ShowMessageBox(TextData.Instance["modify_password_success"], "OK", () =>
        {
            // BackToScene jumps straight to StartScene. GoBack would only return to whichever
            // scene opened this one.
            SceneManager.Instance.BackToScene("StartScene");
        });
    }

    public void OnModifyPwdFail(int code, string message)
    {
        UIUtils.HideWaiting();
        UIUtils.ShowMessageBox(message, "OK");
    }
}
