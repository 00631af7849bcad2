/*
 * Owns the single logged-in user. Init sets the user-center host and options. Each login or
 * register wrapper sends the matching UCHttpClient request. On code 0 it replaces LoginedUser
 * through SetLogin and then calls onSuccess with the reply data; otherwise it calls onFail with
 * code and message. UserModifyPassword follows the same pattern but leaves LoginedUser unchanged.
 * PCHttpClient reads LoginedUser's sk and uid, so payment calls need a completed login.
 */
using LitJson;

namespace DraroMex
{
    public class UserCenter
    {
        // Singleton
        static UserCenter s_instance = null;
        private UserCenter() { }
        /// <summary>
        /// Created on first access and kept for the rest of the process.
        /// </summary>
        public static UserCenter Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new UserCenter();
                }
                return s_instance;
            }
        }

        public JsonData UCOptions { get; private set; }
        /// <summary>
        /// Null before the first successful login and after Logout.
        /// </summary>
        public UCUser LoginedUser { get; private set; }
        /// <summary>
        /// Must run before any request in this class, since it sets UCHttpClient's host.
        /// </summary>
        public void Init(string host, JsonData ucOptions)
        {
            UCHttpClient.Host = host;
            UCOptions = ucOptions;
        }

        /// <summary>
        /// Local only: no request is sent, and the ticket saved by AppCenter is untouched.
        /// </summary>
        public void Logout()
        {
          
            if(LoginedUser == null)
            {
                return;
            }

            LoginedUser = null;
        }

        /// <summary>
        /// A fresh UCUser is built each time, so references to the previous user elsewhere keep the
        /// old data.
        /// </summary>
        public void SetLogin(JsonData data)
        {
            // 确保自己清理了数据
            Logout();

            // 设置管理器的数据
            LoginedUser = new UCUser();
            // If data lacks uid, this throws after LoginedUser was replaced, leaving a user with
            // UID 0. onSuccess is then not called.
            LoginedUser.SetData(data);          
        }

        /// <summary>
        /// A successful guest registration also logs the guest in.
        /// </summary>
        public void UserRegisterGuest(HttpUtils.SuccessHandler onSuccess, HttpUtils.FailHandler onFail)
        {
            // 初始化游客帐号
            UCHttpClient.UserRegisterGuest(delegate(int code, JsonData data, string msg) {

                if (code == 0)
                {
                    SetLogin(data);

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
        /// A successful registration logs the new account in directly.
        /// </summary>
        public void UserRegister(string userName, string pwd, string pwd2, string email, HttpUtils.SuccessHandler onSuccess, HttpUtils.FailHandler onFail)
        {
            UCHttpClient.UserRegister(userName, pwd, pwd2, email, delegate(int code, JsonData data, string msg) {

                if (code == 0)
                {                
                    SetLogin(data);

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
        /// Name-and-password login. The reply data becomes the new LoginedUser.
        /// </summary>
        public void UserLogin(string userName, string pwd, HttpUtils.SuccessHandler onSuccess, HttpUtils.FailHandler onFail)
        {
            // 昵称登录
            UCHttpClient.UserLogin(userName, pwd, delegate(int code, JsonData data, string msg) {
            
                if (code == 0)
                {
                    SetLogin(data);
                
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
        /// Logs in with a ticket already held, such as one from AppCenter.GetSavedUserTicket.
        /// </summary>
        public void UserTicketLogin(string ticket, HttpUtils.SuccessHandler onSuccess, HttpUtils.FailHandler onFail)
        {
            // 有ticket直接使用ticket登陆，
            UCHttpClient.UserTicketLogin(ticket, delegate(int code, JsonData data, string msg) {

                if (code == 0)
                {                
                    SetLogin(data);
               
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
        /// Leaves LoginedUser unchanged on success.
        /// </summary>
        public void UserModifyPassword(string userName, string oldPwd, string newPwd, string newPwd2, HttpUtils.SuccessHandler onSuccess, HttpUtils.FailHandler onFail)
        {
            UCHttpClient.UserModifyPassword(userName, oldPwd, newPwd, newPwd2, delegate(int code, JsonData data, string msg) {
            
                // The reply data goes to onSuccess only, and the session stays as it was.
                if (code == 0)
                {
                  
                  if(onSuccess != null)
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
        /// On success the reply replaces LoginedUser, as in the other logins.
        /// </summary>
        public void UserConnectLoginNew(string cuid, string nickName, string csk, HttpUtils.SuccessHandler onSuccess, HttpUtils.FailHandler onFail)
        {
            UCHttpClient.UserConnectLoginNew(cuid, nickName, csk, delegate(int code, JsonData data, string msg) 
            {                
                if (code == 0)
                {
                    // 登录的服务器的回调，理论上只需要在这个里面保存数据
                    SetLogin(data);
                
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

    } // End of UserCenter
}
