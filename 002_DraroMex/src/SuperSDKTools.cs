/*
 * Wraps SuperSDK calls. Init registers app settings, the channel, server URLs and the callback
 * object and method names that SDKCallback implements. Login sends connect-login parameters and
 * leaves a waiting indicator up. Pay assembles order and player details. SubmitData and
 * ShowFloatButton return early when the SDK reports the function unsupported. UID stays null until
 * SDKCallback sets it on login success, and Pay sends it.
 */
using UnityEngine;
using supersdkUnity;
using LitJson;

public class SuperSDKTools
{
	public static string UID { get; set; }

	public static void Init ()
	{
		SuperSDKInitInfo initInfo = new SuperSDKInitInfo();// 初始化信息实例
		initInfo.setAppId("YOUR_APP_ID");// 初始化应用ID
		initInfo.setAppSecret("YOUR_APP_SECRET");// 初始化应用密钥
		initInfo.setChannelId(SDKTools.Channel);// 初始化渠道ID
		initInfo.setIsLandScape(true);// true.横屏 false.竖屏
		initInfo.setPayReqUrl(DraroMex.AppCenter.Instance.SuperSdkPayUrl);// 初始化支付地址url
		initInfo.setPrivateKey("YOUR_PRIVATE_KEY");// 初始化应用私钥 (请再与SuperSDK官网获取)
		initInfo.setSdkReqUrl(DraroMex.AppCenter.Instance.SuperSdkUserUrl);// 初始化用户action
																	  // 数据统计url
		initInfo.setGameObjectUserCallBack("UI Root");// 设置回调用户Action的GameObject容器
		initInfo.setGameObjectPayCallBack("UI Root");// 设置回调支付Action的GameObject容器
		initInfo.setUserCallBackFun("SuperSDKUserCallback");// 设置回调用户ActionFunction
		initInfo.setPayCallBackFun("SuperSDKPayCallback");// 设置回调支付ActionFunction

		SuperSDKUnity3D.getInstance().init(initInfo);
	}

	public static void Login()
	{
		JsonData j = new JsonData ();
		// UCHttpClient fills the connect-login parameters, which are serialized to JSON and handed
		// to the SDK login.
		DraroMex.UCHttpClient.FillConnectLoginParams (j);

		string login_params = j.ToJson();
		GameUtils.Log (login_params);

		UIUtils.ShowWaiting ();
		SuperSDKUnity3D.getInstance().login(login_params);
	}

	public static void Pay(string ProductId, int goldCount, float money)
	{
		GameUtils.Log ("Pay pid=" + ProductId + " goldCount=" + goldCount + " money=" + money);

		GameUtils.Log("supersdk UID=" + UID);

		JsonData j = new JsonData ();
		DraroMex.PCHttpClient.FillPayCommonParameters (j);
		// The common pay parameters, serialized as JSON, travel with the order as its app data.
		string appData = j.ToJson ();

		GameUtils.Log(appData);

		SuperSDKPayInfo payinfo = new SuperSDKPayInfo(); // 支付信息实例
		payinfo.setAppData(appData); // 设置支付的自定义数据，限制250个字符
		payinfo.setUid(UID);// 设置用户渠道ID
		// Numbers are turned into strings for the SDK: a goldCount of 60 becomes "60", and the
		// server ID is read as an int from the current server entry.
		payinfo.setServerId(""+(int)DraroMex.AppCenter.Instance.CurrentServer["subServerId"]); // 设置服务器ID
		
		PlayerInfo player = GameData.Instance.MyPlayerData.mPlayerInfo;
		payinfo.setRoleName(player.nickName); // 设置角色昵称
		payinfo.setRoleId(player.id); // 设置角色ID
		payinfo.setRoleGrade( string.Empty + player.level ); // 设置角色等级
		payinfo.setRoleBalance( string.Empty + player.coins ); // 设置当前虚拟币余额
		payinfo.setProductName(TextData.Instance["gold"]); // 设置充值的商品名称(不超过15个汉字，30个字符)
		payinfo.setProductId(ProductId);// 设置充值的商品ID
		payinfo.setProductCount("" + goldCount); // 设置充值比例(注:选用1：1方式充值时提供的是游戏币的数量)
		payinfo.setOrderAmount("" + money); // 设置充值的金额(不超过12位数字)
		// The game account UID comes from UserCenter, while setUid above sends the SDK uid stored
		// at login.
		payinfo.setGameUid("" + DraroMex.UserCenter.Instance.LoginedUser.UID);// 设置play玩家账号UID，为整数(不超过19位数字)
		
		SuperSDKUnity3D.getInstance().pay(payinfo);
	}

	public static bool IsSupport(string func)
	{
		return SuperSDKUnity3D.getInstance().isSupported(func);
	}

	/// <summary>
	/// Calls an SDK extension function by name, with no parameters and no support check;
	/// SDKHelper.ExitGame checks IsSupport first.
	/// </summary>
	public static void CallFunc(string funcName)
	{
		SuperSDKCallFunInfo callinfo = new SuperSDKCallFunInfo (); // 初始化扩展接口功能实例
		callinfo.addFun(funcName); // 添加扩展接口功能
		SuperSDKUnity3D.getInstance().call(callinfo); // 执行接口功功能
	}

	public static void SubmitData(bool isCreate)
	{
		if( !IsSupport("submitData") )
			return;

		SuperSDKCallFunInfo callinfo = new SuperSDKCallFunInfo (); // 初始化扩展接口功能实例
		callinfo.addFun("submitData"); // 添加扩展接口功能:提交游戏角色数据
		PlayerInfo player = GameData.Instance.MyPlayerData.mPlayerInfo;
		callinfo.addParam(player.id); // 添加参数:[required]role_id 角色ID
		callinfo.addParam(player.nickName); // 添加参数:[required]role_name 角色名称
		callinfo.addParam( string.Empty + player.level ); // 添加参数:[required]role_level 角色等级
		callinfo.addParam( ""+(int)DraroMex.AppCenter.Instance.CurrentServer["subServerId"] ); // 添加参数:[required:] zone_id 游戏区服 ID	
		callinfo.addParam((string)DraroMex.AppCenter.Instance.CurrentServer["name"]); // 添加参数:[required:] zone_name 游戏区服名称

		// The addParam order is positional; isCreate true sends 2 and false sends 1.
		callinfo.addParam(isCreate?"2":"1"); // 添加参数:[required:] //推送类型 1 角色升级 2 角色创建
		callinfo.addParam(string.Empty); // 添加参数:[option:] 角色性别
		SuperSDKUnity3D.getInstance().call(callinfo); // 执行接口功功能
	}

	public static void ShowFloatButton()
	{
		if( !IsSupport("showFloatButton") )
			return;

		SuperSDKCallFunInfo callinfo = new SuperSDKCallFunInfo (); // 初始化扩展接口功能实例
		callinfo.addFun("showFloatButton"); // 添加扩展接口功能
		callinfo.addParam("0"); // 添加参数 tag
		callinfo.addParam("0");// 添加参数 是否关闭悬浮窗
		SuperSDKUnity3D.getInstance().call(callinfo); // 执行接口功功能
	}

	public static void OnPaying()
	{
		// The two-button box's callback pops the current scene and resets the SDK pay state.
		UIUtils.ShowMessageBoxTwoButton( TextData.Instance["supersdk_paying"],
			delegate { 
				Britero.SceneManager.Instance.PopScene(false);
				SuperSDKUnity3D.getInstance().resetPay();
			},
			true
		);
	}

	public static void OnPayWaitCheck()
	{
		UIUtils.ShowMessageBox( TextData.Instance["supersdk_pay_wait_check"],
			"OK",
			null
		);
	}
}
