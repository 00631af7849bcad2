/*
 * Receives string messages from the native SDK side and routes them on. The init-failure,
 * login-failure and order handlers forward to SDKTools; an order result is first unwrapped from
 * JSON when it arrives as an object. The SuperSDK handlers split each message into a numeric
 * action code and a JSON body. User actions drive the login chain: init success starts the SDK
 * login, and login success stores the UID, logs into UserCenter and enters StartScene. Each pay
 * action goes to the handler stored by SDKHelper.Pay.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// SDK回调类.
/// </summary>
public class SDKCallback : MonoBehaviour
{
    void Start()
    {
    }

    void initFailed(string obj)
    {
        // Logs locally first, then SDKTools.initFailed logs the raw message as well.
        GameUtils.Log ("SDKCallback initFailed");
        SDKTools.initFailed(obj);
    }

    void loginFialed(string obj)
    {
        SDKTools.loginFialed(obj);
    }

    void orderSuccess(string orderNum)
    {
        // An empty string returns here without forwarding anything.
        if (orderNum.Equals(string.Empty))
            return;

        try
        {
            // A JSON object is reduced to its order field, so {"order":"A1"} is forwarded as A1;
            // plain text is forwarded unchanged.
            if (!orderNum.Equals(string.Empty) && orderNum.StartsWith("{"))
            {
                //编码转换成字符串
                JsonData json = LitJson.JsonMapper.ToObject(orderNum);
                orderNum = json["order"].ToString();
            }
        }
        catch (System.Exception ex)
        {
            // If parsing or the field lookup throws, the error is logged and orderNum keeps its
            // original text, which is still forwarded below.
            Debug.LogError(ex);
        }
        
        SDKTools.orderSuccess(orderNum);
    }

    void orderFailed(string orderNum)
    {
        SDKTools.orderFailed(orderNum);
    }

    //SuperSDK 用户回调
    public void SuperSDKUserCallback(string data)
    {
        GameUtils.Log("+++++ super sdk user callback ++++++");
        GameUtils.Log(data);

        // The message has the form code:body; the text before the first colon is the action code
        // and everything after it is JSON. Without a colon, IndexOf returns -1 and Substring
        // throws.
        int index = data.IndexOf(':');
        string head = data.Substring(0, index);
        string body = data.Substring(index + 1);

        GameUtils.Log("head=" + head);
        GameUtils.Log("msg=" + body);

        JsonData jsonobj = null;
        // An empty body leaves jsonobj null; LoginSuccess reads fields from it, so that action
        // needs a body.
        if(body!=string.Empty) jsonobj = LitJson.JsonMapper.ToObject(body);
        
        int code = int.Parse(head);
        GameUtils.Log("code=" + code);

        // The integer is cast to the action enum without a range check; a code outside its values
        // matches no case and does nothing.
        supersdkUnity.SuperSDKUserAction action = (supersdkUnity.SuperSDKUserAction)code;
        switch (action)
        {
            case supersdkUnity.SuperSDKUserAction.InitSuccess:
                GameUtils.Log("init success");                
                // Init success chains straight into the SDK login, which shows the waiting
                // indicator that the login success and failure cases hide.
                SuperSDKTools.Login();
                break;
            case supersdkUnity.SuperSDKUserAction.InitFail:
                GameUtils.Log("init fail");
                break;
            case supersdkUnity.SuperSDKUserAction.LoginSuccess:
            {
                // The SDK uid is kept for later pay requests. The app_data field is itself a JSON
                // string, parsed a second time and handed to UserCenter as the login result before
                // the switch to StartScene.
                SuperSDKTools.UID = (string)jsonobj["data"]["uid"];
                string strApp = (string)jsonobj["extra"]["app_data"];
                GameUtils.Log(strApp);
                JsonData jsonApp = LitJson.JsonMapper.ToObject(strApp);
                UIUtils.HideWaiting();
                DraroMex.UserCenter.Instance.SetLogin(jsonApp);
                Britero.SceneManager.Instance.ChangeToScene("StartScene", null, null);
                SuperSDKTools.ShowFloatButton();
				break;
            }
            case supersdkUnity.SuperSDKUserAction.LoginFail:
                UIUtils.HideWaiting();
                break;
			case supersdkUnity.SuperSDKUserAction.LoginCancel:
				break;
            case supersdkUnity.SuperSDKUserAction.LogoutSuccess:
                UIUtils.HideWaiting();
                // A successful logout ends the application.
                Application.Quit();
                break;
            case supersdkUnity.SuperSDKUserAction.LogoutFail:
                UIUtils.HideWaiting();
                // A failed logout first leaves any battle in progress, then starts a fresh SDK
                // login.
                BattleScene battleScene = Britero.SceneManager.Instance.CurrentScene as BattleScene;
				if(battleScene!=null)
				{
					BattleManager.Instance.ExitBattle();
				}
                SuperSDKTools.Login();
                break;
            case supersdkUnity.SuperSDKUserAction.ExitPageSuccess:
                //带界面的退出回调
                Application.Quit();
                break;
            case supersdkUnity.SuperSDKUserAction.ExitPageFail:
                break;
            case supersdkUnity.SuperSDKUserAction.SwitchAccountSuccess:
                break;
            case supersdkUnity.SuperSDKUserAction.SwitchAccountFail:
                break;           
            case supersdkUnity.SuperSDKUserAction.CertificationSuccess:
                break;
            case supersdkUnity.SuperSDKUserAction.CertificationFail:
                // Failed certification ends the application.
                Application.Quit();
                break;
            case supersdkUnity.SuperSDKUserAction.BindSuccess:
                break;
            case supersdkUnity.SuperSDKUserAction.BindFail:
                break;
			case supersdkUnity.SuperSDKUserAction.UploadDataSuccess:
				break;
			case supersdkUnity.SuperSDKUserAction.UploadDataFail:
				break;
            case supersdkUnity.SuperSDKUserAction.Action:
                break;
        }
    }

    //SuperSDK 支付回调
    public void SuperSDKPayCallback(string data)
    {
        GameUtils.Log("+++++ super sdk pay callback ++++++");
        GameUtils.Log(data);
        // The same code:body split as the user callback; here the body is only logged.
        int index = data.IndexOf(':');
        string head = data.Substring(0, index);
        string body = data.Substring(index + 1);
        GameUtils.Log(head);
        GameUtils.Log(body);
        int code = int.Parse(head);
        GameUtils.Log("" + code);

        supersdkUnity.SuperSDKPayAction action = (supersdkUnity.SuperSDKPayAction)code;
        // Every pay result code goes to the handler stored by the last SDKHelper.Pay call; the
        // switch below does nothing further for any case.
        SDKHelper.s_PayHandler(action);
        switch (action)
        {
            case supersdkUnity.SuperSDKPayAction.PaySuccess:                
                break;
            case supersdkUnity.SuperSDKPayAction.PayFail:
                break;
            case supersdkUnity.SuperSDKPayAction.PayCancel:
                break;
            case supersdkUnity.SuperSDKPayAction.PayTimeout:
                break;
            case supersdkUnity.SuperSDKPayAction.CreateOrderSuccess:
                break;
            case supersdkUnity.SuperSDKPayAction.CreateOrderFail:
                break;
            case supersdkUnity.SuperSDKPayAction.SandBoxPaySuccess:
                break;
        }
    }
   
}
