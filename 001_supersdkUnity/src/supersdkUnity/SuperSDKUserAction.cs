namespace supersdkUnity
{
    // The code at the head of a native user callback ("code:json").
    public enum SuperSDKUserAction
    {
        InitSuccess,
        InitFail,
        LoginSuccess,
        LoginFail,
        LoginCancel,
        LogoutSuccess,
        LogoutFail,
        ExitPageSuccess,
        ExitPageFail,
        SwitchAccountSuccess,
        SwitchAccountFail,
        CertificationSuccess,
        CertificationFail,
        BindSuccess,
        BindFail,
        UploadDataSuccess,
        UploadDataFail,
        Action,
    }
}
