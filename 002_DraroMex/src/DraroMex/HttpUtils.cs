/*
 * Provides shared HTTP handling. FillCommonParameters adds device and app identity fields to a
 * request object. Request encodes that object as key=value pairs and posts it as UTF-8 bytes from
 * a coroutine on the engine object. OnResponse splits the JSON reply into code, data and message
 * for the caller's ResponseHandler. Md5Sum produces the lowercase hex digest that UCHttpClient
 * uses for its verify field.
 */
using System;
using System.Security.Cryptography;
using System.Text;

using LitJson;


namespace DraroMex
{
    public class HttpUtils
    {
        // Singleton
        static HttpUtils s_instance = null;
        private HttpUtils() { }
        public static HttpUtils Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new HttpUtils();
                }
                return s_instance;
            }
        }
        // Params
        public void FillCommonParameters(JsonData reqData)
        {
            // Overwrites any existing keys of the same names. The agent and channel come from
            // AppCenter.Init, so that must run first.
            reqData["appid"] = Config.APP_ID;
            reqData["agent"] = AppCenter.Agent;
            reqData["channel"] = AppCenter.Channel;
            reqData["mac"] = UnityEngine.SystemInfo.deviceUniqueIdentifier;
            reqData["did"] = UnityEngine.SystemInfo.deviceUniqueIdentifier;
            reqData["dtype"] = UnityEngine.SystemInfo.deviceModel;
            reqData["locale"] = "zh-hans";
            reqData["localeZone"] = "cn";
            reqData["advertisingId"] = "n/a";
            reqData["network"] = "unknown";
            // Only the iPhone player reports "ios", and every other runtime platform, the editor
            // included, reports "android".
            reqData["platform"] = UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer ? "ios" : "android";
            reqData["osType"] = reqData["platform"];
            reqData["osVersion"] = "0";
            UnityEngine.Resolution reso = UnityEngine.Screen.currentResolution;
            reqData["resolution"] = string.Format("{0}x{1}", reso.width, reso.height);
        }

        /// <summary>
        /// Builds the POST body in the order of reqData.Keys, with keys written as-is and values
        /// escaped. For {a:1, b:"x y"} it gives "a=1&amp;b=x+y", and an empty object gives an empty
        /// string.
        /// </summary>
        private string EncodeParams(JsonData reqData)
        {
            // host?a=111&b=222
            bool first = true;
            string reqParams = string.Empty;
            foreach (string key in reqData.Keys)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    reqParams += "&";
                }

                reqParams += key;
                reqParams += "=";
                // Each value's ToString text is escaped, so &, = and spaces inside a value cannot
                // break the pairing.
                reqParams += UnityEngine.WWW.EscapeURL(reqData[key].ToString());
            }

            return reqParams;
        }

        /// <summary>
        /// Reports every outcome through the one handler. Transport errors and replies without a
        /// code both arrive as code -1, so callers treat them as failure.
        /// </summary>
        private void OnResponse(UnityEngine.WWW www, ResponseHandler handler)
        {
            if (www.error != null)
            {
                // data is null here, so failure handlers must not read it.
                handler(-1, null, www.error);
                return;
            }

            JsonData packet = JsonMapper.ToObject(www.text);
            // Missing "data" leaves data null even when code is 0, and missing "message" leaves an
            // empty string.
            int code = -1;
            if (((System.Collections.IDictionary)packet).Contains("code"))
            {
                code = (int)packet["code"];
            }
            JsonData data = null;
            if (((System.Collections.IDictionary)packet).Contains("data"))
            {
                data = packet["data"];
            }
            string message = string.Empty;
            if (((System.Collections.IDictionary)packet).Contains("message"))
            {
                message = (string)packet["message"];
            }
            handler(code, data, message);
        }

        /// <summary>
        /// Must run as a coroutine, because the WWW download only completes across frames.
        /// </summary>
        private System.Collections.IEnumerator ConnectCoroutine(string url, JsonData reqData, ResponseHandler handler)
        {
            string reqParams = EncodeParams(reqData);

            byte[] postData = Encoding.UTF8.GetBytes(reqParams);
            GameUtils.Log(string.Format("Request protocol:{0}", url));

            UnityEngine.WWW www = new UnityEngine.WWW(url, postData);
            yield return www;

            OnResponse(www, handler);
        }

        public void Request(string url, JsonData reqData, ResponseHandler handler)
        {          
            // Returns at once, and the handler runs in a later frame. It needs the Britero.Engine
            // instance to exist to host the coroutine.
            Britero.Engine.Instance.StartCoroutine(ConnectCoroutine(url, reqData, handler));
        }

        /// <summary>
        /// Returns 32 lowercase hex characters, two per byte of the 16-byte digest.
        /// </summary>
        public static string Md5Sum(string input)
        {
            // Use input string to calculate MD5 hash
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            // ASCII encoding turns any non-ASCII character into '?' before hashing, so such inputs
            // hash differently from their UTF-8 form.
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // Convert the byte array to hexadecimal string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Callers in this code treat code 0 as success and any other value as failure.
        /// </summary>
        public delegate void ResponseHandler(int code, JsonData data, string message);
        public delegate void SuccessHandler(JsonData data);
        public delegate void FailHandler(int code, string message);

    } // end of HttpUtils
}
