/*
 * Sends player account, level, server, session start and end, mission results, coin rewards, item
 * purchases and tutorial steps to TalkingData Game Analytics through static wrappers around its
 * SDK. Every wrapper does nothing inside the Windows or macOS Unity editor, so only device builds
 * report data. SetLevel and SetGameServer have no effect until SetAccount has stored an account in
 * the shared static field.
 */
using DraroMex;
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class TalkingGameManager {

	private const string APP_ID = "YOUR_TALKINGDATA_APP_ID";
	
	/**设置账户
	*/
	private static TDGAAccount s_account = null;
	public static void SetAccount()
	{
		string userId = GameData.Instance.MyPlayerData.mPlayerInfo.id;
		if (userId != null && s_account == null && Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
		{
			s_account = TDGAAccount.SetAccount(userId);
		}
	}

	/// <summary>
	/// 设置等级。
	/// </summary>
	
	public static void SetLevel()
	{
		if (s_account != null && Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
		{
			s_account.SetLevel(GameData.Instance.MyPlayerData.mPlayerInfo.level);
		}
	}
	
	public static void SetGameServer() 
	{
		// The server label joins name, serverId and subServerId with underscores, e.g. name "S1",
		// serverId 3 and subServerId 2 give "S1_3_2".
		JsonData currentServer = AppCenter.Instance.CurrentServer;
		if (s_account != null && Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
		{
			s_account.SetGameServer((string)currentServer["name"] + "_" + (int)currentServer["serverId"] + "_" + (int)currentServer["subServerId"]);
		}
	}

	/**
	 * 应用运行开始
	 * 调用开始监控统计
	 * 初始化TalkingDataGameAnalytics
	 */
	public static void OnStart()
	{
		if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
		{
			TalkingDataGA.OnStart(APP_ID, AppCenter.Channel);
		}
	}

	/**
	 * 应用运行结束
	 * 调用结束监控统计
	 */
	public static void OnEnd()
	{
		if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
		{
			TalkingDataGA.OnEnd();
		}
	}

	/**
	 * 任务系统_关卡系统
	 */
	public static void OnMissileCompleted(string levelTypeKey)
	{
		if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
		{
			// Begin and completion are sent back to back, so a mission is reported only after it
			// has ended; the failure path below does the same with the fixed reason "failed".
			TDGAMission.OnBegin(levelTypeKey);
			TDGAMission.OnCompleted(levelTypeKey);
		}
	}

	public static void OnMissileFailed(string levelTypeKey)
	{
		if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
		{
			TDGAMission.OnBegin(levelTypeKey);
			TDGAMission.OnFailed(levelTypeKey, "failed");
		}
	}

	/**
	 * 币系统_币奖励
	 *
	 * reason: 币奖励的原因
	 */
	public static void OnReward(JsonData data, string reason) 
	{
		if (data.Contains("playerInfo")) 
		{
			// The reward is the coin count in data minus the player's current coins, e.g. 150 and
			// 100 report 50, while an equal or smaller value in data reports nothing.
			long oldCoins = (long)data["playerInfo"]["coins"];
			long newCoins = GameData.Instance.MyPlayerData.mPlayerInfo.coins;
			if (oldCoins > newCoins)
			{
				if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
				{
					TDGAVirtualCurrency.OnReward(oldCoins - newCoins, reason);
				}
			}
		}
	}

	/**
	 * 道具系统_道具购买
	 */
	public static void OnPurchase(string itemName, int itemCount, int price)
	{
		// Purchases with a zero or negative price are not reported.
		if (price > 0)
		{
			if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
			{
				TDGAItem.OnPurchase(itemName, itemCount, price);
			}
		}
	}
	
	/**
	 * 自定义事件统计 
	 *
	 * step: 教程节点
	 */ 
	public static void OnEventTutorial(string step)
	{
		if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
		{
			Dictionary<String, System.Object> eventTutorialDic = new Dictionary<String, System.Object>();
			eventTutorialDic.Add("step", "step");
			// Each step gets its own event name, e.g. step "3" is sent as "Tutorial_3".
			TalkingDataGA.OnEvent("Tutorial_" + step, eventTutorialDic);
		}
	}
}
