/*
 * Holds the logged-in player's JSON record from the user center. SetData replaces the whole record
 * and parses uid into UID and its decimal string. UpdateSessionKey replaces only the sk field.
 */
using LitJson;

namespace DraroMex
{
    // 通用玩家登录数据

    public class UCUser
    {
        // Properties
        public JsonData Data { get; set; }
        /// <summary>
        /// Stays 0 until SetData succeeds.
        /// </summary>
        public long UID { get; private set; }    
        public string UIDString { get; private set; }

        /// <summary>
        /// The defaults give readers of ticket and nickname an empty string before any server data
        /// arrives.
        /// </summary>
        public UCUser()
        {
            Data = new JsonData();
            Data["ticket"] = string.Empty;
            Data["nickname"] = string.Empty;
        }

        /// <summary>
        /// Data is replaced before uid is read, so a record without uid throws but leaves Data set.
        /// </summary>
        public void SetData(JsonData data)
        {
            Data = data;
            // 解析内容
            UID = (long)data["uid"];
            // Decimal text of UID, so 1234 becomes "1234".
            UIDString = string.Empty + UID;
        }

        /// <summary>
        /// Changes only sk and keeps the rest of Data, including uid.
        /// </summary>
        public void UpdateSessionKey(JsonData data)
        {
            // SessionKy会变
            Data["sk"] = data["sk"];
        }
    } // End of UCUser
}
