/*
 * Builds user-center requests. Each endpoint posts the common device fields plus its own
 * parameters to Host + "uc/v{version}/user/" + the endpoint name, with the version fixed per
 * endpoint, and passes the handler straight to HttpUtils.Request. Connect-login requests also
 * carry an MD5 verify field over cuid, nickName, csk, a literal 0 and a salt constant, joined with
 * "@".
 */
using LitJson;


namespace DraroMex
{
    public static class UCHttpClient
    {
        public static string Host { get; set; }

        /// <summary>
        /// With version 2, type "user" and "guest_login" it gives Host + "uc/v2/user/guest_login".
        /// </summary>
        private static string GetFullURL(string url, int version, string type)
        {
            string types = string.Format(kUrlTemplate, version, type);

            return Host + types + url;
        }

        /// <summary>
        /// Every endpoint in this class goes through here, so they all share the "user" path
        /// segment.
        /// </summary>
        private static string GetUserAPIURL(string url, int version)
        {
            return GetFullURL(url, version, "user");
        }

        #region 用户中心
        // 用户

        public static void UserRegisterGuest(HttpUtils.ResponseHandler handler)
        {
            // Sends no user-specific fields; the server reply is what identifies the new guest.
            string url = "register_guest" ;
            string requestUrl = GetUserAPIURL(url, 2);

            JsonData reqData = new JsonData();
            HttpUtils.Instance.FillCommonParameters(reqData);
            
            HttpUtils.Instance.Request(requestUrl, reqData, handler);
        }

        /// <summary>
        /// Version 2 endpoint that takes the guest uid obtained from registration.
        /// </summary>
        public static void UserGuestLogin(ulong uid, HttpUtils.ResponseHandler handler)
        {
            string url = "guest_login";
            string requestUrl = GetUserAPIURL(url, 2);

            JsonData reqData = new JsonData();
            HttpUtils.Instance.FillCommonParameters(reqData);
            // JsonData holds numbers as int, long or double, so the ulong goes in as a double.
            // Integers above 2^53 are rounded by that conversion.
            reqData["uid"] = (double)uid;

            HttpUtils.Instance.Request(requestUrl, reqData, handler);
        }

        /// <summary>
        /// Version 3 endpoint. Both password fields and the email are sent exactly as given.
        /// </summary>
        public static void UserRegister(string userName, string pwd, string pwd2, string email, HttpUtils.ResponseHandler handler)
        {
            // 昵称账号注册
            string url = "register_nomail";
            string requestUrl = GetUserAPIURL(url, 3);

            JsonData reqData = new JsonData();
            HttpUtils.Instance.FillCommonParameters(reqData);

            reqData["userName"] = userName;
            reqData["pwd"] = pwd;
            reqData["pwd2"] = pwd2;
            reqData["email"] = email;

            HttpUtils.Instance.Request(requestUrl, reqData, handler);
        }

        /// <summary>
        /// Password travels in the form body of the POST alongside the device fields.
        /// </summary>
        public static void UserLogin(string userName, string pwd, HttpUtils.ResponseHandler handler)
        {
            // 昵称账号登录
            string url = "login";
            string requestUrl = GetUserAPIURL(url, 2);

            JsonData reqData = new JsonData();
            HttpUtils.Instance.FillCommonParameters(reqData);

            reqData["userName"] = userName;
            reqData["pwd"] = pwd;

            HttpUtils.Instance.Request(requestUrl, reqData, handler);
        }

        /// <summary>
        /// Sends only the ticket beyond the common fields.
        /// </summary>
        public static void UserTicketLogin(string ticket, HttpUtils.ResponseHandler handler)
        {
            string url = "ticket_login";
            string requestUrl = GetUserAPIURL(url, 2);

            JsonData reqData = new JsonData();
            HttpUtils.Instance.FillCommonParameters(reqData);

            reqData["ticket"] = ticket;

            HttpUtils.Instance.Request(requestUrl, reqData, handler);
        }

        public static void UserModifyPassword(string userName, string oldPwd, string newPwd, string newPwd2, HttpUtils.ResponseHandler handler)
        {
            string url = "modify_password";
            // Version 1 endpoint, unlike the login calls, which use version 2.
            string requestUrl = GetUserAPIURL(url, 1);

            JsonData reqData = new JsonData();
            HttpUtils.Instance.FillCommonParameters(reqData);
            reqData["userName"] = userName;
            reqData["oldPwd"] = oldPwd;
            reqData["newPwd"] = newPwd;
            reqData["newPwd2"] = newPwd2;

            HttpUtils.Instance.Request(requestUrl, reqData, handler);
        }

        // 少量特殊参数
        // cuid 账户唯一ID
        // nickName 昵称
        // csk cuid后台生成标示字段
        public static void UserConnectLoginNew(string cuid, string nickName, string csk, HttpUtils.ResponseHandler handler)
        {
            // Version 1 endpoint. The handler receives the raw reply, and UserCenter decides
            // whether to log in.
            string url = "connect_login_new";
            string requestUrl = GetUserAPIURL(url, 1);

            // For cuid "u1", nickName "n" and csk "k" this hashes "u1@n@k@0@" followed by the
            // salt. The 0 matches the type value sent below.
            string verify = HttpUtils.Md5Sum(string.Format("{0}@{1}@{2}@{3}@{4}", cuid, nickName, csk, 0, kConnectLoginSalt));
            JsonData reqData = new JsonData();
            HttpUtils.Instance.FillCommonParameters(reqData);
          
            reqData["type"] = 0;
            reqData["cuid"] = cuid;
            reqData["csk"] = csk;
            reqData["nickName"] = nickName;
            reqData["verify"] = verify;
            reqData["subType"] = 2;

            HttpUtils.Instance.Request(requestUrl, reqData, handler);
        }

        /// <summary>
        /// Fills a caller-supplied object with the same connect-login fields, using "default" for
        /// all three ids, and sends nothing itself.
        /// </summary>
        public static void FillConnectLoginParams(JsonData reqData)
        {
            // add params for conect_login_new
            string cuid = "default";
            string nickName = "default";
            string csk = "default";
            // Same signature recipe as UserConnectLoginNew, so both produce matching fields for
            // the same inputs.
            string verify = HttpUtils.Md5Sum(string.Format("{0}@{1}@{2}@{3}@{4}", cuid, nickName, csk, 0, kConnectLoginSalt));

            HttpUtils.Instance.FillCommonParameters(reqData);

            reqData["type"] = 0;
            reqData["cuid"] = cuid;
            reqData["csk"] = csk;
            reqData["nickName"] = nickName;
            reqData["verify"] = verify;
            reqData["subType"] = 2;
        }


        // 常量及变量
        private const string kUrlTemplate = "uc/v{0}/{1}/";
        /// <summary>
        /// The last component of every verify string, so changing it changes every signature.
        /// </summary>
        private const string kConnectLoginSalt = "CONNECT_LOGIN_SALT_PLACEHOLDER";

        #endregion
    }
}
