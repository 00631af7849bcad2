// Stands in for the SuperSDK native Android side (UnityPlayer.currentActivity): init, login through its user server, submit data, float button, exit page and pay, answering by UnitySendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class SuperSDKAndroid : MonoBehaviour
{
	public static bool Paid; // pay answers unpaid unless a test's own call sets this
	public static readonly List<string> Calls = new List<string>(); // what "call" was given
	static readonly string[] s_payKeys = { "supersdk_uid", "product_id", "product_count", "product_name", "game_uid", "server_id", "order_amount", "role_id", "role_name", "role_grade", "role_balance", "app_data" };
	static string s_userUrl, s_payUrl, s_userObj, s_userFun, s_payObj, s_payFun;
	static SuperSDKAndroid s_ui;

	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Install() { AndroidJavaObject.Handler = Handle; }

	static object Handle(AndroidJavaObject o, string m, object[] a)
	{
		if (!o.className.EndsWith("currentActivity")) return null;
		switch (m)
		{
			case "init":
				(s_userUrl, s_payUrl, s_userObj, s_userFun, s_payObj, s_payFun) = ((string)a[3], (string)a[4], (string)a[6], (string)a[7], (string)a[8], (string)a[9]);
				Answer(true, null, w => "0:{}");
				break;
			case "login": // the SDK's user server connects the channel account to a UserCenter user
				Answer(true, Post(s_userUrl, JsonMapper.ToObject((string)a[0])), r => r != null && (int)r["code"] == 0
					? "2:" + JsonMapper.ToJson(new Dictionary<string, object> { ["data"] = new Dictionary<string, string> { ["uid"] = r["data"]["uid"].ToString() }, ["extra"] = new Dictionary<string, string> { ["app_data"] = r["data"].ToJson() } })
					: "3:{}");
				break;
			case "isSupported": return Array.IndexOf(new[] { "exit", "submitData", "showFloatButton" }, a[0]) >= 0 ? "true" : "false";
			case "call":
				Calls.Add((string)a[0]);
				if (((string)a[0]).EndsWith("funName=exit")) Answer(true, null, r => "7:{}");
				if (((string)a[0]).EndsWith("funName=submitData")) Answer(true, null, r => "15:{}");
				break;
			case "pay":
				var order = new JsonData();
				order["order_id"] = Guid.NewGuid().ToString("N");
				for (int i = 0; i < s_payKeys.Length; i++) order[s_payKeys[i]] = (string)a[i];
				Answer(false, Paid ? Post(s_payUrl, order) : null, r => (r != null && (int)r["code"] == 0 ? "0:" : "1:") + order.ToJson());
				break;
		}
		return null;
	}

	static WWW Post(string url, JsonData d)
	{
		var f = new WWWForm();
		foreach (string k in d.Keys) f.AddField(k, d[k].ToString());
		return new WWW(url, f);
	}

	// The answer reaches the callback object on a later frame, as UnitySendMessage does; r is the server's reply (null if none).
	static void Answer(bool user, WWW www, Func<JsonData, string> msg)
	{
		if (!s_ui) s_ui = new GameObject("SuperSDK").AddComponent<SuperSDKAndroid>();
		s_ui.StartCoroutine(Later(user ? s_userObj : s_payObj, user ? s_userFun : s_payFun, www, msg));
	}
	static IEnumerator Later(string obj, string fun, WWW www, Func<JsonData, string> msg)
	{
		yield return www;
		GameObject.Find(obj).SendMessage(fun, msg(www != null && www.error == null ? JsonMapper.ToObject(www.text) : null));
	}
}
