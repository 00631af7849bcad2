/*
 * Entry points the game uses for the SDK. Login only starts SDK initialization, and the login
 * itself follows from the init callback. Pay stores a result handler before submitting the order.
 * Exit uses the SDK's own exit when supported.
 */
using UnityEngine;


/// <summary>
/// sdk话集成,支付实现实例
/// </summary>
public delegate void SDKPayHandler(supersdkUnity.SuperSDKPayAction result);

public class SDKHelper
{
    /// <summary>
    /// Only one pending pay is tracked; each Pay call replaces the handler.
    /// </summary>
    public static SDKPayHandler s_PayHandler;

    public static void Login()
    {
        SuperSDKTools.Init();
    }

    /// <summary>
    /// 支付
    /// </summary>
    /// <param name="ProductId">商品id.用户积分和SDK平台积分对应可能需要</param>
    /// <param name="goldCount">充值游戏币数量.我们游戏服的充值地址会对应salesid</param>
    /// <param name="money">充值金额</param>
    /// <param name="handler">支付结果回调</param>
    public static void Pay(string ProductId, int goldCount, float money,
                           SDKPayHandler handler)
    {
        s_PayHandler = handler;

        SuperSDKTools.Pay(ProductId, goldCount, money);
    }

    public static void ExitGame()
    {

        if (SuperSDKTools.IsSupport("exit"))
        {
            SuperSDKTools.CallFunc("exit");
        }
        else
        {
            Game.Instance.ExitGame();
        }
    }
}
