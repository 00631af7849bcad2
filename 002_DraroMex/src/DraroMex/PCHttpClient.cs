/*
 * Builds payment-service requests. The full URL is Host, then a versioned "payment/v{n}/pay/"
 * prefix, then the endpoint name. FillPayCommonParameters adds the logged-in user's session key
 * and uid, a store name and the current server's ids to the common device fields. It therefore
 * needs PayCenter.Init, a completed login and AppCenter.AppStart first.
 */
using System;
using LitJson;


namespace DraroMex
{
    public static class PCHttpClient
    {
        /// <summary>
        /// Computed from AppCenter.Channel on first use and then reused for the process.
        /// </summary>
        private static string s_store = null;

        public static string Host { get; set; }

        /// <summary>
        /// With version 1 and "get_pay_item_new" it gives Host + "payment/v1/pay/get_pay_item_new".
        /// </summary>
        private static string GetFullURL(string url, int version)
        {
            string types = string.Format(kUrlTemplate, version);

            // Plain concatenation, so Host must end with its own separator.
            return Host + types + url;
        }

        /// <summary>
        /// Throws if LoginedUser or CurrentServer is null.
        /// </summary>
        public static void FillPayCommonParameters(JsonData reqData)
        {
            HttpUtils.Instance.FillCommonParameters(reqData);
            reqData["sk"] = UserCenter.Instance.LoginedUser.Data["sk"];
            reqData["uid"] = UserCenter.Instance.LoginedUser.Data["uid"];       
            if (s_store == null)
            {
                if(AppCenter.Channel.IndexOf('_') >= 0)
                {
                    // Takes the text between the first and second underscore. Channel "a_b_c"
                    // gives "b", and "a_" gives an empty store.
                    s_store = AppCenter.Channel.Split('_')[1];
                }
                else
                {
                    s_store = "ADWUYOU";
                }
            }
            reqData["store"] = s_store;
            reqData["serverId"] = AppCenter.Instance.CurrentServer["serverId"];
            reqData["subServerId"] = AppCenter.Instance.CurrentServer["subServerId"];
        }

        /// <summary>
        /// The handler receives the raw reply. PayCenter.GetPayItemNew wraps this call to also fill
        /// its item list.
        /// </summary>
        public static void GetPayItemNew(HttpUtils.ResponseHandler handler)
        {
            // 得到支付列表--新
            string url = "get_pay_item_new";
            string requestUrl = GetFullURL(url, 1);

            JsonData reqData = new JsonData();
            FillPayCommonParameters(reqData);

            HttpUtils.Instance.Request(requestUrl, reqData, handler);
        }

        // constants
        private const string kUrlTemplate = "payment/v{0}/pay/";
    }
}
