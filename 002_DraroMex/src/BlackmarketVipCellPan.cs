/*
 * Builds one VIP tier row for the black market VIP list. Create instantiates the cell prefab under
 * the given parent and caches its board image and two texts, and RefreshData, which needs Create
 * first, fills them for one tier.
 */
using Britero;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LitJson;
using UnityEngine.Events;

public class BlackmarketVipCellPan
{
    private Image m_imgBoard;
    private Text m_txtVipLevel;
    private Text m_txtVipInfo;

    private GameObject ObjectInstance { get; set; }

    public GameObject Create(Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Blackmarket/blackmarket_vip_cell", true);
        m_imgBoard = Scene.FindChildObject(ObjectInstance, "img_board").GetComponent<Image>();
        m_txtVipLevel = Scene.FindChildObject(ObjectInstance, "txt_vip_level").GetComponent<Text>();
        m_txtVipInfo = Scene.FindChildObject(ObjectInstance, "txt_vip_info").GetComponent<Text>();
        return ObjectInstance;
    }

    // 刷新
    public void RefreshData(int vip, int currentVip)
    {
        m_txtVipLevel.text = "VIP" + vip;
        // The board shows only on tiers the player has reached; with currentVip 3 it is shown on
        // tiers 0 to 3.
        m_imgBoard.gameObject.SetActive(currentVip >= vip);
        string vipDesc = TextData.Instance["vip" + vip + "_desc"];
        m_txtVipInfo.text = vipDesc;
        string[] vipDescArray = vipDesc.Split('\n');
        // Descriptions over four lines make the cell taller. Each extra line adds the info text's
        // own height, so a six-line description adds two text heights.
        if (vipDescArray.Length > 4)
        {
            RectTransform scenePanRect = (RectTransform)ObjectInstance.transform;
            scenePanRect.sizeDelta = new Vector2(scenePanRect.sizeDelta.x, scenePanRect.rect.height + (vipDescArray.Length - 4) * ((RectTransform)m_txtVipInfo.transform).rect.height);
        }
    }
}
