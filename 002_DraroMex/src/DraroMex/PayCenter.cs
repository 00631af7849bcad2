/*
 * Keeps the latest list of purchasable items. GetPayItemNew shows a waiting indicator, fetches
 * through PCHttpClient, hides the indicator on reply, rebuilds PayItems from the data array on
 * success, logs every item, then passes the raw reply to the caller. On failure the previous list
 * is kept and still logged.
 */
using System.Collections.Generic;
using LitJson;

namespace DraroMex
{
    public class PayCenter
    {
        // Singleton
        static PayCenter s_instance = null;
        /// <summary>
        /// The list is never null, so readers can iterate it before any fetch.
        /// </summary>
        private PayCenter()
        {
            PayItems = new List<PayItem>();
        }

        public List<PayItem> PayItems { get; private set; }

        public static PayCenter Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new PayCenter();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Must run before GetPayItemNew, since it sets the payment host.
        /// </summary>
        public void Init(string host)
        {
            PCHttpClient.Host = host;
        }

        /// <summary>
        /// Callers get no return value, and the handler is the only signal that the request
        /// finished.
        /// </summary>
        public void GetPayItemNew(HttpUtils.ResponseHandler handler)
        {            
            UIUtils.ShowWaiting();
            PCHttpClient.GetPayItemNew(delegate(int code, JsonData data, string msg) {
            
                UIUtils.HideWaiting();

                // Requires code 0 and data present; success with null data leaves the old list.
                if (code == 0 && data != null)
                {
                   // Clearing before parsing stops repeated calls from appending duplicates. A
                   // Parse exception part-way leaves only the items before it, and the handler is
                   // not called.
                   PayItems.Clear();
                   for (int i = 0, l = data.Count; i < l; ++i)
                   {
                       JsonData item_data = data[i];

                       PayItem item = new PayItem();
                       item.Parse(item_data);

                       PayItems.Add(item);
                    }       
                }
            
                // Debug
                foreach(PayItem item in this.PayItems)
                {
                    GameUtils.Log(item.ToString());
                }
            
                // Called on both success and failure with the original code, data and message.
                if (handler != null)
                {
                    handler(code, data, msg);
                }
            
            });
        }
           
    } // end of PayCenter
}
