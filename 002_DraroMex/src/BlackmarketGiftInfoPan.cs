/*
 * Fills a scrolling list with the rewards of a gift or reward set, one BlackmarketGiftCellPan row
 * per reward, with separator prefabs between rows. Create builds the panel under the scene root,
 * records the content's starting height and shows a down indicator while the list is not scrolled
 * to the bottom. RefreshData(Item) parses an item's content string into AwardData and hands it to
 * the list overload. That overload rebuilds all rows from the top down and sizes the content to
 * fit.
 */
using Britero;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlackmarketGiftInfoPan
{
    public GameObject ObjectInstance { get; set; }

    private Text m_txtGiftInformation;
    private ScrollRect m_scrollRect;
    private GameObject m_panDownIconDown;

    private Scene m_scene;
    /// <summary>
    /// The initial content height serves as the minimum size, so short lists still fill the view.
    /// </summary>
    private float m_contentHeiht;

    public GameObject Create(Scene scene)
    {
        m_scene = scene;

        ObjectInstance = scene.InstantiatePrefab(scene.RootObject, "UI/Blackmarket/blackmarket_gift_info_pan", true);

        m_txtGiftInformation = Scene.FindChildObject(ObjectInstance, "txt_gift_information").GetComponent<Text>();
        m_scrollRect = Scene.FindChildObject(ObjectInstance, "scroll_rect").GetComponent<ScrollRect>();
        m_panDownIconDown = Scene.FindChildObject(ObjectInstance, "pan_downIcon_down");

        m_scrollRect.onValueChanged.AddListener(delegate(Vector2 data)
        {
            // A vertical normalized position of 0 is the bottom, so the indicator hides there.
            if (data.y <= 0.0f)
            {
                m_panDownIconDown.SetActive(false);
            }
            else
            {
                m_panDownIconDown.SetActive(true);
            }
        });

        m_contentHeiht= m_scrollRect.content.rect.height;

        return ObjectInstance;
    }

    public void RefreshData(Item item)
    {
        List<AwardData> awardDataList = new List<AwardData>();

        // "content" is a comma list of "type:count" pairs.
        string[] giftList = ((string)item.StaticData["content"]).Split(',');
        for (int i = 0; i < giftList.Length; ++i)
        {
            string[] typeItem = giftList[i].Split(':');
            awardDataList.Add(new AwardData(typeItem[0], int.Parse(typeItem[1])));
        }
        RefreshData(awardDataList);

        // Set after the list overload, which writes a different heading, so gift items end up with
        // this text.
        m_txtGiftInformation.text = TextData.Instance["gift_information"];
    }

    public void RefreshData(List<AwardData> awardDataList)
    {
        // Old rows are removed and the view scrolled to the top left before rebuilding.
        Scene.RemoveAllChildren(m_scrollRect.content.gameObject);
        m_scrollRect.horizontalNormalizedPosition = 0.0f;
        m_scrollRect.verticalNormalizedPosition = 1.0f;

        // Rows stack downward from y 0, each centred half its height below the running total. With
        // 10-high separators and 80-high cells, two rewards are placed at -5, -50, -95, -140 and
        // -185, ending at -190.
        float totalHeight = 0.0f;

        for (int i = 0; i < awardDataList.Count; ++i)
        {
            string typeKey = awardDataList[i].id;
            int count = awardDataList[i].count;

            //添加分隔符
            totalHeight = AddSeparate(totalHeight);

            BlackmarketGiftCellPan obj = new BlackmarketGiftCellPan();
            GameObject attrObj = obj.Create(m_scene, m_scrollRect.content.gameObject);
            obj.RefreshData(typeKey, count);
            float height = ((RectTransform)attrObj.transform).rect.height;
            attrObj.transform.localPosition = new Vector3(0.0f, totalHeight - height / 2.0f, 0.0f);
            totalHeight -= height;
        }

        //添加分隔符
        totalHeight = AddSeparate(totalHeight);

        // The content gets the stacked height or the initial height, whichever is larger: a
        // stacked 190 against an initial 300 stays 300.
        totalHeight = (-totalHeight > m_contentHeiht ? -totalHeight : m_contentHeiht);
        m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, totalHeight);

        m_txtGiftInformation.text = TextData.Instance["bloodwar_reward_information"];
    }

    /// <summary>
    /// Places one separator at the running height and returns the height just below it.
    /// </summary>
    private float AddSeparate(float totalHeight)
    {
        GameObject separatebj = m_scene.InstantiatePrefab(m_scrollRect.content.gameObject, "UI/Blackmarket/blackmarket_gift_info_separate", true);
        float height = ((RectTransform)separatebj.transform).rect.height;
        separatebj.transform.localPosition = new Vector3(0.0f, totalHeight - height / 2.0f, 0.0f);
        return totalHeight - height;
    }
}
