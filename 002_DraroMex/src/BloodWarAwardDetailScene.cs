/*
 * Pops up a list of blood war awards by reusing the black market gift info prefab and panel.
 * Create hides the buy, back and get buttons and places a BlackmarketGiftInfoPan at the holder.
 * Enter fills that panel from the awardDataList in data and binds the confirm button.
 */
using System.Collections.Generic;
using Britero;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;

public class BloodWarAwardDetailScene : Scene
{
    private BlackmarketGiftInfoPan m_blackmarketGiftInfoPan;

    public BloodWarAwardDetailScene()
    {
        CacheGroupName = "bloodwar";
    }

    // 创建
    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Blackmarket/blackmarket_gift_info");

        // 隐藏按钮
        GameObject btnBuyObject = FindChildObject("btn_buy");
        // The prefab is shared with the black market, and its purchase buttons have no role here,
        // which leaves confirm as the way out.
        btnBuyObject.SetActive(false);
        GameObject btnBackObject = FindChildObject("btn_back");
        btnBackObject.SetActive(false);
        GameObject btnGetObject = FindChildObject("btn_get");
        btnGetObject.SetActive(false);

        // 实例化面板
        GameObject holderGiftInfoPan = FindChildObject("holder_gift_info_pan");
        m_blackmarketGiftInfoPan = new BlackmarketGiftInfoPan();
        GameObject blackmarketGiftInfoPan1 = m_blackmarketGiftInfoPan.Create(this);
        // Only the holder's position is used; the panel is created separately and moved to that
        // position.
        blackmarketGiftInfoPan1.transform.localPosition = holderGiftInfoPan.transform.localPosition;

        return RootObject;
    }

    // 进入时 返回时
    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        List<AwardData> awardDataList = (List<AwardData>)data["awardDataList"];
        m_blackmarketGiftInfoPan.RefreshData(awardDataList);
        AddButtonAction("btn_confirm", () =>
        {
            // Confirm closes this popup first, then goes to the blood war scene that the current
            // player state calls for, passing that state under the key the scene reads.
            Britero.SceneManager.Instance.PopScene(false);
            PlayerBloodWarState playerBloodWarState1 = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
            string sceneName = BloodWarHelper.GetBloodWarSceneName(playerBloodWarState1);
            Dictionary<string, object> dataTmp = new Dictionary<string, object>();
            dataTmp["playerBloodWarState"] = playerBloodWarState1;
            Britero.SceneManager.Instance.GoBackAndChangeToScene(sceneName, null, dataTmp);
        }, true);
    }

    // 退出时
    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }
}
