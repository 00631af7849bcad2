/// <summary>
/// Holds one store purchase record: its type key, current and original coin price, daily and total
/// buy counts, and sort position. The constructor zeroes every field, and Parse overwrites each of
/// them from the matching camelCase JSON field. TypeKey is the value PlayerStoreItemBuys and
/// PlayerStoreGiftPackageBuys use as their lookup key.
/// </summary>
public class StoreItemBuy
{
    public string TypeKey {
        get;
        set;
    }

    public int Coins {
        get;
        set;
    }

    public int OriginalCoins {
        get;
        set;
    }

    public int DailyBuy {
        get;
        set;
    }

    public int TotalBuy {
        get;
        set;
    }

    public int SortIndex {
        get;
        set;
    }

    public StoreItemBuy ()
    {
        TypeKey = string.Empty;
        Coins = 0;
        OriginalCoins = 0;
        DailyBuy = 0;
        TotalBuy = 0;
        SortIndex = 0;
    }

    public void Parse (LitJson.JsonData data)
    {
        TypeKey = (string)data ["typeKey"];
        Coins = (int)data ["coins"];
        OriginalCoins = (int)data ["originalCoins"];
        DailyBuy = (int)data ["dailyBuy"];
        TotalBuy = (int)data ["totalBuy"];
        SortIndex = (int)data ["sortIndex"];
    }
}
