/*
 * Builds the first-recharge gift panel: Create instantiates the prefab, and RefreshData lays out
 * the gift cells and wires the claim button. Claiming asks the server for the prize, merges the
 * reply into the player data and then runs the caller's callback.
 */
using Britero;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BlackmarketFirstRechargeGiftPan {
    private GameObject ObjectInstance {get; set;}

    private GameObject m_holderItem;
    private Button m_btnGet;

    private Scene m_scene;

    public GameObject Create(Scene scene, GameObject parent)
    {
        m_scene = scene;

        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Blackmarket/blackmarket_first_recharge_gift", true);

        m_holderItem = Scene.FindChildObject(ObjectInstance, "holder_item");
        m_btnGet = Scene.FindChildObject(ObjectInstance, "btn_get").GetComponent<Button>();

        return ObjectInstance;
    }

    public void RefreshData(UnityAction callback)
    {
        // The config value is a comma list of "type:count" pairs, and each pair becomes one cell.
        string[] giftList = ((string)DataMgr.Instance.GameServerConfig["first_pay_gift"]).Split(',');

        for (int i = 0; i < giftList.Length; ++i)
        {
            string[] giftItem = giftList[i].Split(':');
            GameObject typeObj = UIUtils.CreateCellByType(m_scene, m_holderItem.transform.parent.gameObject, giftItem[0], int.Parse(giftItem[1]), true);
            // Cells go in a row starting at the holder's position, one holder width apart: with
            // width 100 and holder x -150 they land at -150, -50 and 50.
            typeObj.transform.localPosition = new Vector2(m_holderItem.transform.localPosition.x + i * ((RectTransform)m_holderItem.transform).rect.width, m_holderItem.transform.localPosition.y);
        }

        PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
        int firstPayState = (int)playerInfo.firstPayState;
        // The claim is only allowed when firstPayState is 1.
        m_btnGet.interactable = (firstPayState == 1);

        Scene.AddButtonAction(m_btnGet, delegate()
        {
            HttpClient.getFirstRechargePrize(delegate(LitJson.JsonData data)
            {
                GameData.Instance.CurrentPlayerData.UpdateAll(data);
                callback();
            });
        }, true);
    }

    public void SetActive(bool isActive)
    {
        ObjectInstance.SetActive(isActive);
    }
}
