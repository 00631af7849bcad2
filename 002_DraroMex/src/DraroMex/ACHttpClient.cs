/*
 * Builds app-center request URLs as Host, then a versioned path, then the action name, and sends
 * the app_start request with the common parameters plus the local version.
 */
using LitJson;


namespace DraroMex
{
    public static class ACHttpClient
    {
        public static string Host { get; set; }

        private static string GetFullURL(string url, int version)
        {
            // With version 1 the template gives ac/v1/app/, so app_start goes to Host +
            // ac/v1/app/app_start.
            string types = string.Format(kUrlTemplate, version);

            return Host + types + url;
        }

        public static void AppStart(string localVersion, HttpUtils.ResponseHandler handler)
        {
            string url = "app_start";
            string requestUrl = GetFullURL(url, 1);

            JsonData reqData = new JsonData();
            HttpUtils.Instance.FillCommonParameters(reqData);
            reqData["version"] = localVersion;

            HttpUtils.Instance.Request(requestUrl, reqData, handler);
        }

        // constants
        private const string kUrlTemplate = "ac/v{0}/app/";
    }
}
