/*
 * Sends JSON POST requests to the current server and routes the replies back. Request starts a
 * coroutine on the engine that wraps the command with a header, posts it with WWW and passes the
 * reply to OnResponse, which reads the error code, message, data and server timestamp. Each reply
 * goes through ProcessCommonError, which shows a message box for codes -1, 9001 and 5001, before
 * the caller's handler runs. Request then sends code 0 to onSuccess and any other code to onFail.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using LitJson;
using Britero.Core;

public class HttpManager
{
    /// <summary>
    /// Created lazily on the first access to Instance.
    /// </summary>
    private static HttpManager s_instance = null;

    /// <summary>
    /// The device fields are filled once and cached; playerId and sk are rewritten on every call,
    /// so the same JsonData object is reused for all requests.
    /// </summary>
    private JsonData m_header = null;

    public string PlayerId
    {
        get;
        set;
    }

    /// <summary>
    /// 处理服务器返回的响应包
    /// </summary>
    /// <param name="errorCode">-1为服务器错误或者客户端断网，0为成功</param>
    /// <param name="data">服务器返回的数据</param>
    public delegate void ResponseHandler(int errorCode, JsonData data);

    public delegate void SuccessHandler(JsonData data);

    public delegate void FailHandler(int errorCode);


    private HttpManager()
    {
    }

    public static HttpManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new HttpManager();
            }
            return s_instance;
        }
    }

    private JsonData GetHeader()
    {
        if (m_header == null)
        {
            m_header = new JsonData();

            m_header["whiteVersion"] = 0;
            m_header["deviceId"] = SystemInfo.deviceUniqueIdentifier;
            m_header["mac"] = SystemInfo.deviceUniqueIdentifier;
            m_header["deviceType"] = SystemInfo.deviceModel;
            m_header["osType"] = Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android";//android , ios
            m_header["osVersion"] = "0";
            Resolution resolution = Screen.currentResolution;
            m_header["resolution"] = string.Format("{0}x{1}", resolution.width, resolution.height);

            // 语言
            m_header["locale"] = "zh-hans";
            m_header["localeZone"] = "cn";

            // 登录后有的信息
            m_header["agent"] = DraroMex.AppCenter.Agent;
            m_header["channel"] = DraroMex.AppCenter.Channel;
        }

        // These fields are updated on every call because they depend on the logged-in session.
        m_header["playerId"] = PlayerId;

        m_header["sk"] = DraroMex.UserCenter.Instance.LoginedUser.Data["sk"];
        return m_header;
    }

    /// <summary>
    /// 服务器回包
    /// </summary>
    /// <param name="www"></param>
    /// <param name="handler"></param>
    private void OnResponse(WWW www, ResponseHandler handler)
    {
        // A transport error is reported as -1 with null data.
        if (www.error != null)
        {
            ProcessCommonError(-1);
            handler(-1, null);
        }
        else
        {
            GameUtils.Log(www.text);
            // A body that is not valid JSON is reported as -1, the same as a transport error.
            JsonData json;
            try
            {
                json = JsonMapper.ToObject(www.text);
            }
            catch (JsonException)
            {
                ProcessCommonError(-1);
                handler(-1, null);
                return;
            }

            // Stays -1 when the reply has no "error" field, so such a reply is treated as a
            // failure.
            int errorCode = -1;
            string errorMsg = null;
            JsonData data = null;

            if (((IDictionary)json).Contains("error"))
            {
                errorCode = (int)json["error"];
            }            

            if (((IDictionary)json).Contains("errorMsg"))
            {
                errorMsg = (string)json["errorMsg"];
            }

            if (((IDictionary)json).Contains("data"))
            {
                data = json["data"];
            }

            // 校准服务器时间
            if (((IDictionary)json).Contains("timestamp"))
            {
                // The server timestamp, in milliseconds, resynchronises the Watch clock on every
                // reply that carries one.
                long milliTimeSpec = (long)json["timestamp"];
                Watch.Instance.Reinit(milliTimeSpec);
            }


            // Common error handling runs before the caller's handler on every parsed reply; code 0
            // matches none of its cases.
            ProcessCommonError(errorCode, errorMsg);
            handler(errorCode, data);
        }
    }

    private void ProcessCommonError(int errorCode, string errorMsg = null)
    {
        // The exit path leaves a running battle if the current scene is a BattleScene, then
        // returns to the server list.
        UnityEngine.Events.UnityAction callback = delegate()
        {
            var currentScene = Britero.SceneManager.Instance.CurrentScene as BattleScene;
            if (currentScene != null)
            {
                BattleManager.Instance.ExitBattle();
            }
            Game.Instance.ExitToServerList();
        };

        if (errorCode == -1)
        {            
            UIUtils.ShowMessageBox(TextData.Instance["common_network_error"], TextData.Instance["confirm"], delegate()
            {
                // For -1 and 9001 the exit path runs only while the tutorial is not finished;
                // otherwise the box just closes. For 5001 the server's message is shown and the
                // exit path always runs.
                if (!TutorialManager.Instance.IsFinish())
                {
                    callback();
                }
            });
        }
        else if (errorCode == 9001)
        {            
            UIUtils.ShowMessageBox(TextData.Instance["server_exception_error"], TextData.Instance["confirm"], delegate()
            {
                if (!TutorialManager.Instance.IsFinish())
                {
                    callback();
                }
            });
        }
        else if (errorCode == 5001)
        {
            UIUtils.ShowMessageBox(errorMsg, TextData.Instance["confirm"], callback);
        }
    }

    private IEnumerator ConnectCoroutine(string protocolName, JsonData reqCommandData, ResponseHandler handler, bool showWaiting)
    {
        if (showWaiting)
        {
            UIUtils.ShowWaiting();
        }

        // The URL is the current server's "url" value with the protocol name appended directly.
        string url = string.Format("{0}{1}", DraroMex.AppCenter.Instance.CurrentServer["url"], protocolName);

        // 建立协议
        JsonData reqData = new JsonData();
        reqData["header"] = GetHeader();
        if (reqCommandData != null)
        {
            reqData["command"] = reqCommandData;
        }

        byte[] postData = Encoding.UTF8.GetBytes(reqData.ToJson());


        GameUtils.Log(string.Format("Request protocol:{0}", url));

        WWW www = new WWW(url, postData);

        yield return www;

        // The waiting indicator is hidden before the reply is handled, so handlers run with it
        // already gone.
        if (showWaiting)
        {
            UIUtils.HideWaiting();
        }

        OnResponse(www, handler);
    }

    public void Request(string protocolName, JsonData reqCommandData, SuccessHandler onSuccess, FailHandler onFail, bool showWaiting = true)
    {
        // The coroutine runs on the engine instance, so the callbacks fire later, after the
        // request completes, not during this call.
        Britero.Engine.Instance.StartCoroutine(ConnectCoroutine(protocolName, reqCommandData, (int errorCode, JsonData data) =>
        {
            if (errorCode == 0)
            {
                if (onSuccess != null)
                {
                    onSuccess(data);
                }
            }
            else
            {
                if (onFail != null)
                {
                    onFail(errorCode);
                }
            }
        }, showWaiting));
    }
}
