namespace supersdkUnity
{
    // The code at the head of a native pay callback ("code:json").
    public enum SuperSDKPayAction
    {
        PaySuccess,
        PayFail,
        PayCancel,
        PayTimeout,
        CreateOrderSuccess,
        CreateOrderFail,
        SandBoxPaySuccess,
        WxPaying,
        WxPayCheck,
    }
}
