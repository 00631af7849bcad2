/*
 * A ScrollRect that snaps horizontally to pages as wide as its own rect. OnBeginDrag stops
 * snapping and records the page nearest the current offset. OnEndDrag picks a target page from the
 * release velocity (next, previous or nearest) and turns snapping on. LateUpdate then moves the
 * content toward the target by up to 5000 units per second until it is within 1 unit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 翻页滚动列表
/// 注意：该组件仅适用于Content中的子项宽度一样大的情况。
/// </summary>
public class PageScrollRect : ScrollRect
{
    private bool m_isAutoSnap = false;
    private int m_currentPage = 0;
    private int m_targetPage = 0;

    protected PageScrollRect()
    {
        m_isAutoSnap = false;
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        if (!content)
            return;

        if (m_isAutoSnap)
        {
            RectTransform rect = transform as RectTransform;

            //一个子项的宽度
            float itemWidth = rect.rect.width;

            Vector2 pos = content.anchoredPosition;
            //content当前滚动的距离
            float localPosX = -pos.x;

            float targetLocalX = m_targetPage * itemWidth;

            // The content is short of the target, so it moves left by at most 5000 * dt without
            // overshooting. At 60 fps the cap is about 83, so a gap of 30 closes in one frame.
            if (localPosX - targetLocalX < -1)
            {
                float tempOffsetX = -5000f * Time.unscaledDeltaTime;
                tempOffsetX = localPosX - targetLocalX > tempOffsetX ? localPosX - targetLocalX : tempOffsetX;
                SetContentAnchoredPosition(new Vector2(pos.x + tempOffsetX, pos.y));
            }
            else if (localPosX - targetLocalX > 1)
            {
                float tempOffsetX = 5000f * Time.unscaledDeltaTime;
                tempOffsetX = localPosX - targetLocalX < tempOffsetX ? localPosX - targetLocalX : tempOffsetX;
                SetContentAnchoredPosition(new Vector2(pos.x + tempOffsetX, pos.y));
            }
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);

        // Drags with buttons other than the left one leave the page state unchanged.
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        if (!IsActive())
            return;

        m_isAutoSnap = false;

        RectTransform rect = transform as RectTransform;

        //一个子项的宽度
        float itemWidth = rect.rect.width;

        //content当前滚动的距离
        float localPosX = -content.anchoredPosition.x;
        //算出偏离的页
        int tempPage = (int)(localPosX / itemWidth);

        //以子项中间为参考点，算出当前是第几页
        float tempOffsetX = itemWidth * (tempPage + 0.5f);
        m_currentPage = tempPage + (localPosX < tempOffsetX ? 0 : 1);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        m_isAutoSnap = true;

        RectTransform rect = transform as RectTransform;
        //一个子项的宽度
        float itemWidth = rect.rect.width;

        // Negative velocity means the content is moving left, toward the next page; speeds within
        // ±10 fall back to the nearest page.
        if (velocity.x < -10)
        {
            //+1页
            m_targetPage = m_currentPage + 1;
            //如果是最后一项了则保持原页
            if (m_targetPage * itemWidth + 1 > content.rect.width)
                m_targetPage = m_currentPage;
        }
        else if (velocity.x > 10)
        {
            //-1页
            m_targetPage = m_currentPage - 1;
            //如果是第一项了则保持原页
            if (m_targetPage < 0)
                m_targetPage = 0;
        }
        else
        {
            //content当前滚动的距离
            float localPosX = -content.anchoredPosition.x;
            //算出偏离的页
            int tempPage = (int)(localPosX / itemWidth);

            //以子项中间为参考点，算出当前是第几页
            float tempOffsetX = itemWidth * (tempPage + 0.5f);
            m_targetPage = tempPage + (localPosX < tempOffsetX ? 0 : 1);
        }
    }
}
