/*
 * Holds channel setup and the handlers of a second native SDK path. The channel ID and game-name
 * index come from a comma-separated PlatformParm text resource, loaded on the first read of
 * Channel. The game-name text key and image path are built from that index. Login success parses
 * the user ID and token and logs into UserCenter behind a waiting indicator.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;


public class SDKTools
{
	static string s_channel;  
	/// <summary>
	/// Stays 1 until InitPlatformParams runs on the first Channel read; GetGameName called before
	/// that uses 1.
	/// </summary>
	static int s_gameNameIndex = 1;
	
	public static void InitIOS(string className,string deviceName)
	{

		GameUtils.Log("sdk call init ios");
		SDK_Object.Init(className,deviceName);

	}
	
	public static void initSuccess( string obj)
	{
		GameUtils.Log ("sdk initSuccess callback...");
		SDK_Object.Login();
	}
	
	
	public static void initFailed(string obj)
	{
		GameUtils.Log("sdk init failed:" + obj);
	}
	
	/**
	 * 登录成功回调接口
	 */
	public static void loginSuccess(string obj)
	{
		GameUtils.Log("sdk login success");
		try
		{
			JsonData jsonData = LitJson.JsonMapper.ToObject(obj);
			string username = jsonData["userId"].ToString();          
			string token = jsonData["token"].ToString();
			
			if (username == string.Empty)
			{
				username = "default";
			}

			UIUtils.ShowWaiting ();

			// Both outcomes hide the waiting indicator shown just above; only success moves to
			// StartScene.
			DraroMex.UserCenter.Instance.UserConnectLoginNew (
				username, "default", token, 
				(JsonData data) => {
						UIUtils.HideWaiting ();
						// 进入StartScene。不→户Data目
						Britero.SceneManager.Instance.ChangeToScene("StartScene", null, null);                          
				}, 
				(int code, string message) => {
						UIUtils.HideWaiting ();
				}
			);
		}
		catch(System.Exception ex)
		{
			GameUtils.LogError(ex.ToString());
		}
	}
	
	/**
	 * 登录失败回调接口
	 */
	public static void loginFialed(string obj)
	{
		GameUtils.Log("sdk login failed:" + obj);
	}
	
	public static void orderFailed(string jsonStr)
	{
		
	}
	
	public static void orderSuccess(string jsonStr)
	{
		
	}

	public static void InitPlatformParams()
	{
		TextAsset asset = Resources.Load("PlatformParm") as TextAsset;
			
		// The text is channel,index: for example X,2 sets channel X and index 2, giving text key
		// game_name_2 and image img/ui/game_name_2.
		string[] values = asset.text.Split(',');			
		s_channel = values[0];
		s_gameNameIndex = int.Parse(values[1]);

		Resources.UnloadAsset(asset);		
	}
	
	public static string Channel
	{
		get
		{
			if(s_channel!=null)return s_channel;
			InitPlatformParams();			
			return s_channel;
		}
	}

	/// <summary>
	/// The three listed channel IDs return false; any other channel returns true.
	/// </summary>
	public static bool UseChannelLogin()
	{
		if(Channel=="00000000_ADWUYOU" || Channel=="00000001_ADWUYOU1" || Channel=="20000000_IOSWUYOU")
			return false;
		return true;
	}
	
	public static string GetGameName()
	{
		return TextData.Instance["game_name_" + s_gameNameIndex];
	}
	
	public static string GetGameNameImage()
	{
		return "img/ui/game_name_" + s_gameNameIndex;
	}
	
	public static void generateOrder(Dictionary<string, string> obj)
	{
		SDK_Object.generateOrder(obj);
	}
}
