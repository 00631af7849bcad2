/*
 * A popup that shows what a black-market gift contains and lets the player buy it. Create hides
 * the confirm and get buttons, places a BlackmarketGiftInfoPan at its holder and makes back close
 * the popup. Enter expects the selected StoreItemBuy and a success handler in the scene data. It
 * fills the panel from a dummy item of that type and wires buy to purchase one unit.
 */
using LitJson;
using Britero;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BlackmarketGiftInfoScene : Scene
{
    private BlackmarketGiftInfoPan m_blackmarketGiftInfoPan;

    public BlackmarketGiftInfoScene()
    {
        CacheGroupName = "blackmarket";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Blackmarket/blackmarket_gift_info");

        GameObject objBut = FindChildObject("btn_confirm");
        objBut.SetActive(false);

        GameObject objButGet = FindChildObject("btn_get");
        objButGet.SetActive(false);

        GameObject holderGiftInfoPan = FindChildObject("holder_gift_info_pan");
        m_blackmarketGiftInfoPan = new BlackmarketGiftInfoPan();
        GameObject blackmarketGiftInfoPanObj = m_blackmarketGiftInfoPan.Create(this);
        blackmarketGiftInfoPanObj.transform.localPosition = holderGiftInfoPan.transform.localPosition;

        AddButtonAction("btn_back", delegate()
        {
            SceneManager.Instance.PopScene();
        }, true);

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        StoreItemBuy storeItemBuySelected = (StoreItemBuy)data["m_storeItemBuySelected"];
        HttpManager.SuccessHandler onSuccess = (HttpManager.SuccessHandler)data["onSuccess"];

        // The dummy item built from the type key supplies the static content string that the panel
        // parses.
        Item item = Item.MakeDummyItem(storeItemBuySelected.TypeKey);

        //刷新界面
        m_blackmarketGiftInfoPan.RefreshData(item);

        //购买
        AddButtonAction("btn_buy", delegate()
        {
            // Buys quantity 1; the caller's handler runs with the server reply before the popup
            // closes.
            HttpClient.BuyStoreItem(storeItemBuySelected.TypeKey, 1, delegate(JsonData jsonData)
            {
                onSuccess(jsonData);
                SceneManager.Instance.PopScene();
            }, null);
        }, true);
    }

    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }

    /// <summary>
    /// Hides only when asked to; OnBecomeTop shows it again.
    /// </summary>
    public override void OnLostTop(bool isHide)
    {
        if (isHide)
        {
            RootObject.SetActive(false);
        }
    }

    public override void OnBecomeTop(bool needRefresh)
    {
        RootObject.SetActive(true);
    }
}
