using UnityEngine;
using System.Collections.Generic;
using System;

public class SDK_Object
{
#if (UNITY_IPHONE&&!UNITY_EDITOR)
    [System.Runtime.InteropServices.DllImport ("__Internal")]
    private static extern void IosInit(string unityClassName);
	
	[System.Runtime.InteropServices.DllImport ("__Internal")]
    private static extern void IosBDAppRegister (string account);
	[System.Runtime.InteropServices.DllImport ("__Internal")]
    private static extern void IosBDAppLogin(string account);
		[System.Runtime.InteropServices.DllImport ("__Internal")]
    private static extern void IosBDAppOrderPaySucc();
		[System.Runtime.InteropServices.DllImport ("__Internal")]
    private static extern void IosBDAppCreateRole(string name);
	
	[System.Runtime.InteropServices.DllImport ("__Internal")]
    private static extern void IosLogin();
	
	[System.Runtime.InteropServices.DllImport ("__Internal")]
    private static extern void IosLogout();
	
	[System.Runtime.InteropServices.DllImport ("__Internal")]
    private static extern void pePay(
        double time,
        string serial,
        double money,
        string proID,
        string proName,
        int proNum,
        string playerId,
        string playerName,
        string serverId,
        string uid,
        string extra);

    [System.Runtime.InteropServices.DllImport ("__Internal")]
    private static extern void IosOpenLogin();
	
	[System.Runtime.InteropServices.DllImport ("__Internal")]
    private static extern void IosGoUserCenter();
	
	[System.Runtime.InteropServices.DllImport ("__Internal")]
	private static extern void IosAnotherFunc(int nIndex, string param);
	
	[System.Runtime.InteropServices.DllImport ("__Internal")]
    private static extern string IosVersion();

    [System.Runtime.InteropServices.DllImport ("__Internal")]
    private static extern string IosPlatformId();

    [System.Runtime.InteropServices.DllImport ("__Internal")]
    private static extern string IosServerHost();

    [System.Runtime.InteropServices.DllImport ("__Internal")]
    private static extern string IosServerIP();
#endif

    public static void Init(string className, string deviceName)
    {
        Debug.Log("SDK_Object Init enter");
#if (UNITY_IPHONE&&!UNITY_EDITOR)
        IosInit(className);
        #elif (UNITY_ANDROID&&!UNITY_EDITOR)
#else
#endif
        Debug.Log("SDK_Object Init leave");
    }
	
	public static void BDAppRegister (string account)
	{
		Debug.Log("SDK_Object BaiduAppStore Register enter");
		#if (UNITY_IPHONE&&!UNITY_EDITOR)
        IosBDAppRegister(account);
        #elif (UNITY_ANDROID&&!UNITY_EDITOR)
       	#else
		#endif
		Debug.Log("SDK_Object BaiduAppStore Register leave");
	}
	
	public static void BDAppLogin (string account)
	{
		Debug.Log("SDK_Object BaiduLogin Login enter");
		#if (UNITY_IPHONE&&!UNITY_EDITOR)
        IosBDAppLogin(account);
        #elif (UNITY_ANDROID&&!UNITY_EDITOR)
       	#else
		#endif
		Debug.Log("SDK_Object BaiduLogin Login leave");
	}
	
	public static void BDAppOrderPaySucc()
	{
		Debug.Log("SDK_Object BaiduOrderPaySucc Login enter");
		#if (UNITY_IPHONE&&!UNITY_EDITOR)
        IosBDAppOrderPaySucc();
        #elif (UNITY_ANDROID&&!UNITY_EDITOR)
       	#else
		#endif
		Debug.Log("SDK_Object BaiduOrderPaySucc Login leave");
	}
	
	public static void BDAppCreateRole(string name)
	{
		Debug.Log("SDK_Object BaiduAppCreateRole Login enter");
		#if (UNITY_IPHONE&&!UNITY_EDITOR)
        IosBDAppCreateRole(name);
        #elif (UNITY_ANDROID&&!UNITY_EDITOR)
       	#else
		#endif
		Debug.Log("SDK_Object BaiduAppCreateRole Login leave");
	}

    public static void Login()
    {
 Debug.Log("SDK_Object login enter");
#if (UNITY_IPHONE&&!UNITY_EDITOR)
		IosLogin();
#elif (UNITY_ANDROID&&!UNITY_EDITOR)
		
#else
#endif
 Debug.Log("SDK_Object login leave");
    }

    public static void MomoAuditLogin()
    {
        Debug.Log("SDK_Object login enter");
#if (UNITY_IPHONE&&!UNITY_EDITOR)
		IosAnotherFunc(100, string.Empty);
#elif (UNITY_ANDROID&&!UNITY_EDITOR)
		
#else
#endif
        Debug.Log("SDK_Object login leave");
    }

    public static void Logout()
    {
        Debug.Log("SDK_Object logout enter");
#if (UNITY_IPHONE&&!UNITY_EDITOR)
		IosLogout();
#elif (UNITY_ANDROID&&!UNITY_EDITOR)
		
#else
#endif
        Debug.Log("SDK_Object Logout leave");
    }
	
	
	public static void generateOrder(Dictionary<string, string> obj) {
		Debug.Log("SDK_Object generateOrder enter");
		string zoneID = obj["zoneID"];
		string zoneName = obj["zoneName"];
		string platformUID = obj["platformUID"];
		string playerID = obj["playerID"];
		string playerName = obj["playerName"];
		string playerLevel = obj["playerLevel"];
		string playerVIp = obj["playerVIP"];
		string time = obj["Time"];
		string order = obj["order"];
		string productID = obj["productID"];
		string productName = obj["productName"];
		string productPrice = obj["productPrice"];
		string productCount = obj["productCount"];
		string notifyUrl = obj["notifyUrl"];
		string extra = obj["extra"];
	
#if (UNITY_IPHONE&&!UNITY_EDITOR)
        pePay(
            Double.Parse(time),
            order,
            Double.Parse(productPrice),
            productID,
            productName,
		    int.Parse(productCount),
            playerID,
            playerName,
            zoneID,
            platformUID,
            extra);
#elif (UNITY_ANDROID&&!UNITY_EDITOR)

#else
#endif
		Debug.Log("SDK_Object generateOrder leave");
    }

    public static void generateOrder()
    {
#if (UNITY_IPHONE&&!UNITY_EDITOR)
         pePay(
            0,
            string.Empty,
            0,
            string.Empty,
            string.Empty,
		    0,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty);
#elif (UNITY_ANDROID&&!UNITY_EDITOR)

#else
#endif
    }
	
	 public static void goUserCenter() {
#if (UNITY_IPHONE&&!UNITY_EDITOR)
		IosGoUserCenter();
#elif (UNITY_ANDROID&&!UNITY_EDITOR)
		
#else
#endif
	}
	
	public static void AnotherFunc(int nIndex) {
        AnotherFunc(nIndex, string.Empty);
    }
	
	public static void AnotherFunc(int nIndex,string param)
    {
#if (UNITY_IPHONE&&!UNITY_EDITOR)
		IosAnotherFunc(nIndex, param);
#elif (UNITY_ANDROID&&!UNITY_EDITOR)
		
#else
#endif
    }
	
	public static string GetIosVersion()
	{
	    string version = "1.0.0.0.0";
#if (UNITY_IPHONE&&!UNITY_EDITOR)
		version = IosVersion();
#elif (UNITY_ANDROID&&!UNITY_EDITOR)
	
#else
#endif
        if (version == null || string.IsNullOrEmpty(version))
        {
            version = "1.0.0.0.0";
        }
		return version;
	}

    public static string GetIosPlatformId()
    {
        string platformId = "0";
#if (UNITY_IPHONE&&!UNITY_EDITOR)
		platformId = IosPlatformId();
#elif (UNITY_ANDROID&&!UNITY_EDITOR)
	
#else
#endif
        return platformId;
    }

    public static string GetIosServerHost()
    {
        string serverHost = "http://192.168.3.222";
#if (UNITY_IPHONE&&!UNITY_EDITOR)
		serverHost = IosServerHost();
#elif (UNITY_ANDROID&&!UNITY_EDITOR)
	
#else
#endif
        return serverHost;
    }


    public static string GetIosServerIP()
    {
        string serverHost = "192.168.3.222";
#if (UNITY_IPHONE&&!UNITY_EDITOR)
		serverHost = IosServerIP();
#elif (UNITY_ANDROID&&!UNITY_EDITOR)
	
#else
#endif
        return serverHost;
    }
}
