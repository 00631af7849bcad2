/*
 * Builds the scrolling list of VIP tiers. Create instantiates the panel on the scene root and
 * caches its parts. RefreshData then rebuilds every row from the VIP table, shows how much gold is
 * still needed for the next tier, and scrolls so the player's own tier is in view. Rows and
 * separators are stacked downward from y = 0 using a running offset that only decreases.
 * AddSeparate places one separator at that offset and returns the offset lowered by the
 * separator's height.
 */
using Britero;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LitJson;
using UnityEngine.Events;

public class BlackmarketVipListPan
{
    private GameObject m_panDownIconTop;
    private Text m_txtMyVip;
    private ScrollRect m_scrollRect;
    private GameObject m_panDownIconDown;
    private Scene m_scene;

    private GameObject ObjectInstance { get; set; }

    // 创建
    public void Create(Scene scene)
    {
        m_scene = scene;
        ObjectInstance = scene.InstantiatePrefab(scene.RootObject, "UI/Blackmarket/blackmarket_vip_list", true);
        m_panDownIconTop = Scene.FindChildObject(ObjectInstance, "pan_down_icon_top");
        m_txtMyVip = Scene.FindChildObject(ObjectInstance, "txt_my_vip").GetComponent<Text>();
        m_scrollRect = Scene.FindChildObject(ObjectInstance, "scroll_rect").GetComponent<ScrollRect>();
        m_panDownIconDown = Scene.FindChildObject(ObjectInstance, "pan_down_icon_down");
    }

    // 刷新
    public void RefreshData()
    {
        PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
        int currentVip = playerInfo.vip;
        JsonData vipData = DataMgr.Instance.VipData;

        // The top tier has no next tier, so the progress line is hidden there; with 5 tiers it
        // shows only for vip 0 to 3.
        if (currentVip < vipData.Count - 1)
        {
            JsonData currentVipData = vipData[currentVip];
            JsonData nextVipData = vipData[currentVip + 1];
            // The gold still needed is the gap in recharge_gold between the next tier and the
            // current one, e.g. 500 - 200 = 300.
            m_txtMyVip.text = string.Format(TextData.Instance["my_vip"], currentVip, (int)nextVipData["recharge_gold"] - (int)currentVipData["recharge_gold"], currentVip + 1);
            m_txtMyVip.gameObject.SetActive(true);
        }
        else
        {
            m_txtMyVip.gameObject.SetActive(false);
        }

        // Rows are instantiated anew on every refresh, so the old rows and separators are cleared
        // first.
        Scene.RemoveAllChildren(m_scrollRect.content.gameObject);
        float totalHeight = 0;
        float targetHeight = 0;
        for (int i = 0; i < vipData.Count; i++)
        {
            totalHeight = AddSeparate(totalHeight);    // 分隔实例
            if (i == currentVip)
            {
                // The target is the offset just below the separator above the player's row.
                targetHeight = totalHeight;    // 滚动到的目标高度
            }
            BlackmarketVipCellPan blackmarketVipCellPan = new BlackmarketVipCellPan();
            GameObject blackmarketVipCell1 = blackmarketVipCellPan.Create(m_scene, m_scrollRect.content.gameObject);
            blackmarketVipCellPan.RefreshData(i, currentVip);
            blackmarketVipCell1.transform.localPosition = new Vector3(0, totalHeight, 0);
            // Each row is placed at the current offset and then pushes the offset down by its own
            // height, including any growth from its RefreshData.
            totalHeight -= ((RectTransform)blackmarketVipCell1.transform).rect.height;
        }
        totalHeight = AddSeparate(totalHeight);    // 分隔实例
        // After the closing separator, -totalHeight is the full stacked height, which becomes the
        // content height.
        m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, -totalHeight);

        // This gives where the target row sits within the scrollable range, which is content
        // height minus viewport height. For example, a target of -300 with 1200 content and a 600
        // viewport gives 300 / 600 = 0.5.
        float normalizedHeight = -targetHeight / (-totalHeight - ((RectTransform)m_scrollRect.transform).rect.height);
        // Clamped to 0..1 so rows near the end, or content shorter than the viewport, don't push
        // past the scroll limits.
        normalizedHeight = (normalizedHeight < 0) ? 0 : ((normalizedHeight > 1) ? 1 : normalizedHeight);
        // ScrollRect's vertical position is 1 at the top, so the fraction is inverted.
        m_scrollRect.verticalNormalizedPosition = 1 - normalizedHeight;

        UIUtils.SetScrollRrectListener(m_scrollRect, m_panDownIconTop, m_panDownIconDown, true);   // 设置滚动监听器
    }

    // 设置显示或隐藏
    public void SetActive(bool isActive)
    {
        ObjectInstance.SetActive(isActive);
    }

    // 添加分隔
    private float AddSeparate(float totalHeight)
    {
        // Separators are parented to the scroll content, so the clearing in RefreshData removes
        // them along with the rows.
        GameObject separateInstance = m_scene.InstantiatePrefab(m_scrollRect.content.gameObject, "UI/Blackmarket/blackmarket_vip_separate", true);
        float separateHeight = ((RectTransform)separateInstance.transform).rect.height;
        separateInstance.transform.localPosition = new Vector3(0, totalHeight, 0);
        return totalHeight - separateHeight;
    }
}
