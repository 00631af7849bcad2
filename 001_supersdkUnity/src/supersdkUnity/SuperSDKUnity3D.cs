/*
 * Unity-side bridge to an Android SDK. Plain holder classes collect init, pay and generic-call
 * parameters as strings, and the SuperSDKUnity3D singleton forwards them to the current Unity
 * Android activity through AndroidJavaObject calls. init must run first, because it fetches
 * currentActivity into the static androidJavaObject; every other bridge method checks that field
 * and does nothing while it is null, and isSupported returns false. init, login(string), pay and
 * call post their Java call to the activity's UI thread with runOnUiThread, while login(funUrl,
 * data), release, resetPay and isSupported call Java directly on the calling thread.
 */
using UnityEngine;
using System.Collections;
using System;

namespace supersdkUnity
{
    /// <summary>
    /// Builds the single string argument that call sends to Java: zero or more parameters in the
    /// order they were added, followed by one function name.
    /// </summary>
    public class SuperSDKCallFunInfo
    {
        /// <summary>
        /// Each entry already carries its "param=" prefix; the ArrayList is untyped, so tostring's
        /// foreach casts every element back to string.
        /// </summary>
        private ArrayList data = new ArrayList();
        private string funName = string.Empty;

        public void addParam(string param)
        {
            // The value is inserted as is, with no escaping of ';' or '='.
            data.Add("param=" + param);
        }

        public void addFun(string fun)
        {
            // Overwrites any earlier name, so only the last addFun call reaches the output.
            funName = fun;
        }

        /// <summary>
        /// Joins the entries with ';' and always appends funName last. For example, addParam("a"),
        /// addParam("b"), addFun("f") gives "param=a;param=b;funName=f". With no parameters the
        /// result is just "funName=f", and without addFun it ends in "funName=".
        /// </summary>
        public string tostring()
        {
            string content = string.Empty;
            foreach (string str in data)
            {
                content += str + ";";
            }

            content += "funName=" + funName;
            return content;
        }
    }

    /// <summary>
    /// Holds the values that init passes positionally to the Java init method; every field defaults
    /// to an empty string until its setter is called.
    /// </summary>
    public class SuperSDKInitInfo
    {
        private string appid = string.Empty;
        private string appSecret = string.Empty;
        private string privateKey = string.Empty;
        private string sdkReqUrl = string.Empty;
        private string payReqUrl = string.Empty;
        private string channelId = string.Empty;
        /// <summary>
        /// Stays empty unless setIsLandScape is called, in which case it holds one of the two
        /// strings set below.
        /// </summary>
        private string isLandScape = string.Empty;
        private string gameObjectUserCallBack = string.Empty;
        private string userCallBackFun = string.Empty;
        private string gameObjectPayCallBack = string.Empty;
        private string payCallBackFun = string.Empty;

        public string getGameObjectUserCallBack()
        {
            return gameObjectUserCallBack;
        }
                                                                     
        public void setGameObjectUserCallBack(string gameObjectUserCallBack)
        {
            this.gameObjectUserCallBack = gameObjectUserCallBack;
        }
                                                                     
        public string getUserCallBackFun()
        {
            return userCallBackFun;
        }
                                                                     
        public void setUserCallBackFun(string userCallBackFun)
        {
            this.userCallBackFun = userCallBackFun;
        }
                                                                     
        public string getGameObjectPayCallBack()
        {
            return gameObjectPayCallBack;
        }
                                                                     
        public void setGameObjectPayCallBack(string gameObjectPayCallBack)
        {
            this.gameObjectPayCallBack = gameObjectPayCallBack;
        }
                                                                     
        public string getPayCallBackFun()
        {
            return payCallBackFun;
        }
                                                                     
        public void setPayCallBackFun(string payCallBackFun)
        {
            this.payCallBackFun = payCallBackFun;
        }

        public string getAppId()
        {
            return appid;
        }

        public void setAppId(string appid)
        {
            this.appid = appid;
        }

        public string getAppSecret()
        {
            return appSecret;
        }

        public void setAppSecret(string appSecret)
        {
            this.appSecret = appSecret;
        }

        public string getPrivateKey()
        {
            return privateKey;
        }

        public void setPrivateKey(string privateKey)
        {
            this.privateKey = privateKey;
        }

        public string getSdkReqUrl()
        {
            return sdkReqUrl;
        }

        public void setSdkReqUrl(string sdkReqUrl)
        {
            this.sdkReqUrl = sdkReqUrl;
        }

        public string getPayReqUrl()
        {
            return payReqUrl;
        }

        public void setPayReqUrl(string payReqUrl)
        {
            this.payReqUrl = payReqUrl;
        }

        public string getChannelId()
        {
            return channelId;
        }

        public void setChannelId(string channelId)
        {
            this.channelId = channelId;
        }

        public string getIsLandScape()
        {
            return isLandScape;
        }

        /// <summary>
        /// Turns the bool into the exact string init sends to Java: true gives "horizional" and
        /// false gives "vertical". Editing these literals changes what the Java side receives.
        /// </summary>
        public void setIsLandScape(bool isLandScape)
        {
            if (isLandScape)
            {
                this.isLandScape = "horizional";
            }
            else
            {
                this.isLandScape = "vertical";
            }
        }
    }

    /// <summary>
    /// Holds the twelve values that pay sends to Java in a fixed order. Counts and amounts are kept
    /// as strings, so they are never parsed or checked on this side.
    /// </summary>
    public class SuperSDKPayInfo
    {
        private string uid = string.Empty;
        private string productId = string.Empty;
        private string productCount = string.Empty;
        private string productName = string.Empty;
        private string gameUid = string.Empty;
        private string serverId = string.Empty;
        private string orderAmount = string.Empty;
        private string roleId = string.Empty;
        private string roleName = string.Empty;
        private string roleGrade = string.Empty;
        private string roleBalance = string.Empty;
        private string appData = string.Empty;

        public string getUid()
        {
            return uid;
        }

        public void setUid(string uid)
        {
            this.uid = uid;
        }

        public string getProductId()
        {
            return productId;
        }

        public void setProductId(string productId)
        {
            this.productId = productId;
        }

        public string getProductCount()
        {
            return productCount;
        }

        public void setProductCount(string productCount)
        {
            this.productCount = productCount;
        }

        public string getProductName()
        {
            return productName;
        }

        public void setProductName(string productName)
        {
            this.productName = productName;
        }

        public string getGameUid()
        {
            return gameUid;
        }

        public void setGameUid(string gameUid)
        {
            this.gameUid = gameUid;
        }

        public string getServerId()
        {
            return serverId;
        }

        public void setServerId(string serverId)
        {
            this.serverId = serverId;
        }

        public string getOrderAmount()
        {
            return orderAmount;
        }

        public void setOrderAmount(string orderAmount)
        {
            this.orderAmount = orderAmount;
        }

        public string getRoleId()
        {
            return roleId;
        }

        public void setRoleId(string roleId)
        {
            this.roleId = roleId;
        }

        public string getRoleName()
        {
            return roleName;
        }

        public void setRoleName(string roleName)
        {
            this.roleName = roleName;
        }

        public string getRoleGrade()
        {
            return roleGrade;
        }

        public void setRoleGrade(string roleGrade)
        {
            this.roleGrade = roleGrade;
        }

        public string getRoleBalance()
        {
            return roleBalance;
        }

        public void setRoleBalance(string roleBalance)
        {
            this.roleBalance = roleBalance;
        }

        public string getAppData()
        {
            return appData;
        }

        public void setAppData(string appData)
        {
            this.appData = appData;
        }

    }

    /// <summary>
    /// The fields of these result classes hold strings equal to their own names.
    /// </summary>
    public class SuperSDKResDataCommon
    {
        public string status = "status";
        public string sdk_id = "sdk_id";
        public string app_id = "app_id";
        public string channel_id = "channel_id";
        public string supersdk_uid = "supersdk_uid";
        public string supersdk_token = "supersdk_token";
        public string sign = "sign";
    }

    public class SuperSDKResDataError
    {
        public string error = "error";
        public string error_no = "error_no";
        public string error_msg = "error_msg";
    }

    public class SuperSDKResDataPay
    {
        public string order_id = "order_id";
        public string order_amount = "order_amount";
        public string pay_status = "pay_status";
        public string pay_time = "pay_time";
        public string pay_type = "pay_type";
        public string supersdk_uid = "supersdk_uid";
        public string game_uid = "game_uid";
        public string server_id = "server_id";
        public string product_id = "product_id";
        public string product_count = "product_count";
        public string product_name = "product_name";
        public string app_data = "app_data";
        public string role_id = "role_id";
        public string role_name = "role_name";
        public string role_grade = "role_grade";
        public string role_balance = "role_balance";
    }

    /// <summary>
    /// Adds uid to the common fields it inherits.
    /// </summary>
    public class SuperSDKResDataUser : SuperSDKResDataCommon
    {
        public string uid = "uid";
    }



    /// <summary>
    /// Static entry point to the Android activity. The Java handle lives in static fields, so every
    /// instance shares it, and getInstance only adds a single lazily created object on top of them.
    /// </summary>
    public class SuperSDKUnity3D
    {
        private static SuperSDKUnity3D instance;
        private static AndroidJavaClass androidJavaClass;
        private static AndroidJavaObject androidJavaObject;
        /// <summary>
        /// Creates the instance on the first call and returns that same object afterwards.
        /// </summary>
        public static SuperSDKUnity3D getInstance()
        {
            if (null == instance)
            {
                instance = new SuperSDKUnity3D();
            }
            return instance;
        }


        /// <summary>
        /// This is the only place androidJavaObject is assigned, and it has no null check of its
        /// own. The lambda captures data, so the getters run when the UI thread executes the
        /// runnable rather than when init is called. A change made to data before then is therefore
        /// still sent.
        /// </summary>
        public void init(SuperSDKInitInfo data)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            androidJavaObject = jc.GetStatic<AndroidJavaObject>("currentActivity");
            androidJavaObject.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                // The argument order must match the Java init signature: eleven strings, with the
                // landscape flag last.
                androidJavaObject.Call("init", data.getAppId(), data.getAppSecret(), data.getPrivateKey(), data.getSdkReqUrl(), data.getPayReqUrl(), data.getChannelId(), data.getGameObjectUserCallBack(),
                        data.getUserCallBackFun(), data.getGameObjectPayCallBack(), data.getPayCallBackFun(), data.getIsLandScape());
            }));
        }

        /// <summary>
        /// Posts the login to the UI thread. It is skipped silently if init has not run.
        /// </summary>
        public void login(string data)
        {
            if (null != androidJavaObject)
            {
                androidJavaObject.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    androidJavaObject.Call("login", data);
                }));
            }
        }

        /// <summary>
        /// Unlike login(string), this overload calls Java straight away on the calling thread
        /// instead of posting to the UI thread.
        /// </summary>
        public void login(string funUrl, string data)
        {
            if (null != androidJavaObject)
            {
                androidJavaObject.Call("login", funUrl, data);
            }
        }

        /// <summary>
        /// Calls release directly on the calling thread. It does not clear androidJavaObject, so
        /// later calls still reach the activity.
        /// </summary>
        public void release()
        {
            if (null != androidJavaObject)
            {
                androidJavaObject.Call("release");
            }
        }

        /// <summary>
        /// Like init, this reads every getter inside the runnable, so data is read when the UI
        /// thread runs the call. The twelve arguments follow the field order of SuperSDKPayInfo.
        /// </summary>
        public void pay(SuperSDKPayInfo data)
        {
            if (null != androidJavaObject)
            {
                androidJavaObject.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    androidJavaObject.Call("pay", data.getUid(), data.getProductId(), data.getProductCount(), data.getProductName(), data.getGameUid(), data.getServerId(), data.getOrderAmount(),
                            data.getRoleId(), data.getRoleName(), data.getRoleGrade(), data.getRoleBalance(), data.getAppData());
                }));
            }
        }

        /// <summary>
        /// A direct, non-posted call, like release.
        /// </summary>
        public void resetPay()
        {
            if (null != androidJavaObject)
            {
                androidJavaObject.Call("resetPay");
            }
        }

        /// <summary>
        /// Returns the Java answer synchronously. The result is true only when Java returns exactly
        /// the string "true", compared case-sensitively, so "True" or "1" gives false, and so does
        /// a missing activity.
        /// </summary>
        public bool isSupported(string funcName)
        {
            if (null != androidJavaObject)
            {
                if (androidJavaObject.Call<string>("isSupported", funcName).Equals("true"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Serializes data with tostring inside the runnable, so parameters added before the UI
        /// thread runs are included.
        /// </summary>
        public void call(SuperSDKCallFunInfo data)
        {
            if (null != androidJavaObject)
            {
                androidJavaObject.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    androidJavaObject.Call("call", data.tostring());
                }));
            }
        }
    }
}
