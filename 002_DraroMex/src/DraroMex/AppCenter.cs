/*
 * Holds app-wide server state. Init sets the request host and the agent and channel, then loads
 * the saved login record from disk. AppStart asks the server for update info, service URLs, the
 * server list and ad switches, then reconciles the saved logged-in server list against that list
 * and picks a current server. SaveUserLoginInfo moves the current server to the end of the saved
 * list and writes the record back. Init must run before AppStart, because SetupLoginedServers
 * reads the LoginedServers that LoadLoginedInfo sets.
 */
using System;
using System.Collections.Generic;

using LitJson;
using Britero.Core;


namespace DraroMex
{
    public class AppCenter
    {
        // Singleton
        static AppCenter s_instance = null;
        private AppCenter() { }
        /// <summary>
        /// Created on first access and kept for the rest of the process.
        /// </summary>
        public static AppCenter Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new AppCenter();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Static so that HttpUtils.FillCommonParameters and PCHttpClient can read them for every
        /// request once Init has set them.
        /// </summary>
        public static string Agent { get; private set; }
        public static string Channel { get; private set; }

        public JsonData AppUpdateInfo { get; private set; }
        /// <summary>
        /// The same JsonData array as m_loginedInfo["loginedServers"], so edits made through this
        /// property change what SaveLoginedInfo writes.
        /// </summary>
        public JsonData LoginedServers { get; private set; }
        public JsonData GameServers { get; private set; }

        /// <summary>
        /// Points at an entry of LoginedServers or GameServers rather than a copy. PCHttpClient
        /// reads its serverId and subServerId.
        /// </summary>
        public JsonData CurrentServer { get; set; }

        public string UCUrl { get; private set; }
        public string PayUrl { get; private set; }
        public string CSUrl { get; private set; }
        public string NoticeUrl { get; private set; }
        public string SuperSdkUserUrl { get; private set; }
        public string SuperSdkPayUrl { get; private set; }

        public JsonData Ads { get; private set; }

        private JsonData m_loginedInfo;

        // 最新应用程序的情况
        public const int AppNoUpdate = 0; // 无需更新
        public const int AppHasUpdate = 1; // 有新版本问题，可升级
        public const int AppHasForceUpdate = 2; // 有新版本问题，需要升级
        // AppStart
        public void Init(string host, string agent, string channel)
        {
            // Must run before any ACHttpClient request, since it sets their host.
            ACHttpClient.Host = host;
            AppCenter.Agent = agent;
            AppCenter.Channel = channel;

            LoadLoginedInfo();
        }

        /// <summary>
        /// onSuccess and onFail run later, from the HTTP reply. Code 0 is success, and any other
        /// code goes to onFail with the server message.
        /// </summary>
        public void AppStart(string localVersion, HttpUtils.SuccessHandler onSuccess, HttpUtils.FailHandler onFail)
        {
            ACHttpClient.AppStart(localVersion, delegate(int code, JsonData data, string msg)
            {
                if (code == 0)
                {
                   this.AppUpdateInfo = new JsonData();
                   // Each cast throws if the field is missing or holds another JSON type, in which
                   // case neither onSuccess nor onFail is called.
                   this.AppUpdateInfo["updateState"] = (int)data["updateState"];
                   this.AppUpdateInfo["newVersion"] = (float)data["newVersion"];
                   this.AppUpdateInfo["marketUrl"] = (string)data["marketUrl"];
                   this.AppUpdateInfo["downloadUrl"] = (string)data["downloadUrl"];
                   this.AppUpdateInfo["evaluateUrl"] = (string)data["evaluateUrl"];

                   UCUrl = (string)data["ucUrl"];
                   PayUrl = (string)data["payUrl"];
                   CSUrl = (string)data["csUrl"];                  
                   NoticeUrl = (string)data["noticeUrl"];
                   // Only these two URLs are optional: a missing key is logged and the property
                   // keeps its previous value.
                   if (((System.Collections.IDictionary)data).Contains("superSdkUser"))
                   {
                       SuperSdkUserUrl = (string)data["superSdkUser"];
                   }
                   else
                   {
                       GameUtils.LogError("superSdkUser not found!");
                   }
                   if (((System.Collections.IDictionary)data).Contains("superSdkPay"))
                   {
                       SuperSdkPayUrl = (string)data["superSdkPay"];
                   }
                   else
                   {
                       GameUtils.LogError("superSdkPay not found!");
                   }
                    GameServers = data["servers"];
                    Ads = data["ads"];

                    // Needs GameServers and the loaded LoginedServers, so it must follow the
                    // assignments above.
                    SetupLoginedServers();
           
                    if (onSuccess != null)
                    {
                        onSuccess(data);
                    }
                }
                else
                {
                    if (onFail != null)
                    {
                        onFail(code, msg);
                    }
                }
            });
        }

        /// <summary>
        /// Gives the empty record shape used when no save file exists, so the readers below always
        /// find all three keys.
        /// </summary>
        private void resetLoginedInfo()
        {
            m_loginedInfo = new JsonData();
            m_loginedInfo["userName"] = string.Empty;
            m_loginedInfo["userTicket"] = string.Empty;
            m_loginedInfo["loginedServers"] = JsonMapper.ToObject("[]");
        }

        private void LoadLoginedInfo()
        {            
            // A null result means no usable save, and the record is reset.
            JsonData data = SaveFile.Load(kSaveFilename);
            if (data != null)
            {
                m_loginedInfo = data;
            }
            else
            {
                resetLoginedInfo();
            }

            // Taken after the load or reset so it aliases the array inside m_loginedInfo.
            LoginedServers = m_loginedInfo["loginedServers"];                     
        }

        private void SaveLoginedInfo()
        {
            SaveFile.Save(kSaveFilename, m_loginedInfo);
        }

        /// <summary>
        /// Refreshes saved entries from the live server list, drops the ones that no longer exist,
        /// then picks the current server.
        /// </summary>
        private void SetupLoginedServers()
        {
            // 设置logined_servers的基本内容
            for (int i = 0; i < LoginedServers.Count; ++i)
            {
                // Every non-matching server writes an empty url, and a later match overwrites it.
                // With saved subServerId 5 and servers [3, 5], j=0 empties url and j=1 copies url
                // and breaks.
                JsonData ls = LoginedServers[i];
                for (int j = 0; j < GameServers.Count; ++j)
                {
                    JsonData gs = GameServers[j];

                    // If GameServers is empty this inner loop never runs, so an entry with no
                    // saved url key is removed by the check below.
                    if (gs["subServerId"].Equals(ls["subServerId"]))
                    {
                        ls["name"] = gs["name"];
                        ls["url"] = gs["url"];
                        ls["serverId"] = gs["serverId"];
                        ls["maintenance"] = gs["maintenance"];
                        break;
                    }
                    else
                    {
                        ls["url"] = string.Empty;
                    }
                }
            }

            // 移除无效目标列表中不的服务器
            for (int i = LoginedServers.Count - 1; i >= 0; --i)
            {
                // Walks backwards so that RemoveAt does not shift entries still to be visited.
                JsonData ls = LoginedServers[i];
                if (!((System.Collections.IDictionary)ls).Contains("url") || ((string)ls["url"]) == string.Empty)
                {
                    ((System.Collections.IList)LoginedServers).RemoveAt(i);
                }
            }

            // AddLoginedServer appends the most recent server last, so the last surviving entry is
            // preferred. Otherwise the last entry of the server list is used, and with both lists
            // empty CurrentServer is left unchanged.
            if (LoginedServers.Count > 0)
            {
                SetCurrentServer(LoginedServers[LoginedServers.Count - 1]);
            }
            else
            {
                if (GameServers.Count > 0)
                {
                    SetCurrentServer(GameServers[GameServers.Count - 1]);
                }
            }      
        }

        /// <summary>
        /// Stores the reference as given. Logging reads subServerId, so the object must contain
        /// that key.
        /// </summary>
        public void SetCurrentServer(JsonData server)
        {
            CurrentServer = server;
            GameUtils.Log(string.Format("set current server:{0}", server["subServerId"]));
        }

        /// <summary>
        /// Keeps the list unique by subServerId and ordered from oldest to newest. With [A, B, C]
        /// and current B, the result is [A, C, B]. It changes memory only, and SaveUserLoginInfo
        /// writes it to disk.
        /// </summary>
        public void AddLoginedServer()
        {
            if (CurrentServer == null)
            {
                GameUtils.Log("current server is null");
                return;
            }
            //  1. remove the logined server that equal to CurrentserverID
            //  2. add the logined server, place it in the end
            for (int i = LoginedServers.Count - 1; i >= 0; --i)
            {
                // Walking backwards lets every duplicate be removed in one pass.
                JsonData ls = LoginedServers[i];
                if (CurrentServer["subServerId"].Equals(ls["subServerId"]))
                {
                    GameUtils.Log(string.Format("server {0} has already added, remove and re-add", CurrentServer["name"]));
                    ((System.Collections.IList)LoginedServers).RemoveAt(i);
                }
            }
            // Add
            LoginedServers.Add(CurrentServer);

            GameUtils.Log(string.Format("Add logined server:{0},{1}", CurrentServer["subServerId"], CurrentServer["name"]));
        }

        /// <summary>
        /// Updates the name, ticket and server list first, so that the single save writes all
        /// three.
        /// </summary>
        public void SaveUserLoginInfo(string userName, string userTicket)
        {
            m_loginedInfo["userName"] = userName;
            m_loginedInfo["userTicket"] = userTicket;

            AddLoginedServer();

            SaveLoginedInfo();
        }

        public string GetSavedUserName()
        {
            return (string)m_loginedInfo["userName"];
        }

        public string GetSavedUserTicket()
        {
            return (string)m_loginedInfo["userTicket"];
        }

        /// <summary>
        /// Keeps the saved user name and server list, and clears only the ticket on disk.
        /// </summary>
        public void ClearSavedUserTicket()
        {
            m_loginedInfo["userTicket"] = string.Empty;
            SaveLoginedInfo();
        }

        /// <summary>
        /// Gives false when AppStart has not yet filled Ads or the key is absent, and true only for
        /// an integer value above zero.
        /// </summary>
        public bool GetAdsEnable(string key)
        {
            // notice的ads开关返回false
            if (Ads != null && ((System.Collections.IDictionary)Ads).Contains(key))
            {
                return (int)Ads[key] > 0;
            }

            return false;
        }

        /// <summary>
        /// Reads AppUpdateInfo, so it needs a successful AppStart first.
        /// </summary>
        public void DownloadNewVersion()
        {
            // 有市场链接优先用市场链接

            string url = (string)AppUpdateInfo["marketUrl"];
            // An empty or null market URL falls back to the direct download URL.
            if (url == null || url == string.Empty)
            {
                url = (string)AppUpdateInfo["downloadUrl"];
            }
            UnityEngine.Application.OpenURL(url);
        }

        // constants
        private const string kSaveFilename = "appc.save.json";
    }
}
