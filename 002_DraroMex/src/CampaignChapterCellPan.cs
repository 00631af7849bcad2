/*
 * Fills one map page of up to five chapter buttons. Create loads the page prefab chosen by the
 * 1-based page number and finds its five holders. RefreshData builds or reuses a button for each
 * chapter on the page, gives each a click that opens CampaignBaseScene with its chapter index, and
 * subscribes to the "DynamicScrollCellActive" event so the button state is refreshed when this
 * page's object becomes active again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;
using Britero;
using Britero.Core;

public class CampaignChapterCellPan {

    private List<GameObject> m_holderList;

    private Scene m_scene;

    //第几个大章节
    private int m_index;

    private List<CampaignChapterButtonPan> m_campaignChapterButtonPanList;

    public GameObject ObjectInstance { 
        get; 
        private set; 
    }

    public GameObject Create(Scene scene, GameObject parent, int index)
    {
        m_scene = scene;
        m_index = index;
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Campaign/campaign_section_bg_new" + index);

        m_holderList = new List<GameObject>();
        for (int i = 0; i < 5; ++i)
        {
            m_holderList.Add(Scene.FindChildObject(ObjectInstance, "holder_section_" + (i + 1)));
        }

        m_campaignChapterButtonPanList = new List<CampaignChapterButtonPan>();

        return ObjectInstance;
    }

    public void RefreshData()
    {
        //最多5个按钮，最后一页只建到最后一个章节
        for(int i = 0; i < 5 && (m_index - 1) * 5 + i < DataMgr.Instance.ChapterData.Count; ++i)
        {
            CampaignChapterButtonPan campaignChapterButtonPan = null;
            if(i < m_campaignChapterButtonPanList.Count)
            {
                campaignChapterButtonPan = m_campaignChapterButtonPanList[i];
            }
            else
            {
                campaignChapterButtonPan = new CampaignChapterButtonPan();
               campaignChapterButtonPan.Create(m_scene, m_holderList[i]);
            }

            //章节id索引
            int chapterIndex = (m_index - 1) * 5 + i;

            //刷新按钮的数据
            campaignChapterButtonPan.RefreshData(chapterIndex, delegate {
                Dictionary<string, object> data = new Dictionary<string, object> ();
                data["chapterIndex"] = chapterIndex;
                SceneManager.Instance.ChangeToScene("CampaignBaseScene", null, data);
            });

            //cell重新激活的时候刷新按钮状态
            EventSystem.Instance.AddEventListener("DynamicScrollCellActive", (param) => {

                //检查激活的是不是当前cell
                GameObject hodler = param as GameObject;

                // The event is raised for every scroll cell, so only this page's own object
                // triggers a refresh.
                if (hodler == ObjectInstance)
                {
                    //按钮保留方便点击重入，刷新开放可以挑战的章节
                    campaignChapterButtonPan.RefreshData(chapterIndex);
                }
            });
        }
    }
}
