/// <summary>
/// Holds static, writable settings for the app version and id, the app-center base URL, and
/// switches for the tutorial and logging.
/// </summary>
public class Config
{
    // 游戏版本和ID
    public static string APP_VERSION = "1.1";

    public static string APP_ID = "YOUR_APP_ID";

    public static string APPCENTER_URL = "http://203.0.113.27/app/";

    // tutorial
    public static bool ENABLE_TUTORIAL = true;

    // logger
    public static bool ENABLE_LOG = false;
    public static bool ENABLE_LOG_ERROR = false;
}
