/*
 * Draws one chapter button on the chapter map and keeps its look in step with the player's
 * progress. Create instantiates the prefab and caches its parts, and RefreshData may then run many
 * times for the same chapter index. Each run sets the fighter icon from the chapter's last level,
 * picks the Normal, Highlighted or Disabled state by comparing the index with the player's chapter
 * count, and rewires the press and release animations. The click action is replaced only when one
 * is given.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;
using Britero;
using Britero.Core;
using UnityEngine.EventSystems;

public class CampaignChapterButtonPan {

    private Animator m_animatorCell;

    private CanvasGroup m_canvasGroup;

    //选手头像
    private Image m_imgFighter;

    //选手阴影
    private Image m_imgFighterShadow;

    //开始按钮
    private Button m_btnChapter;

    //章节名称
    private Text m_txtChapterName;

    public GameObject ObjectInstance { 
        get; 
        private set; 
    }

    public GameObject Create(Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Campaign/campaign_chapter_button");

        m_animatorCell = ObjectInstance.GetComponent<Animator>();

        m_canvasGroup = ObjectInstance.GetComponent<CanvasGroup>();

        m_imgFighter = Scene.FindChildObject(ObjectInstance, "img_fighter").GetComponent<Image>();

        m_imgFighterShadow = Scene.FindChildObject(ObjectInstance, "img_fighter_shadow").GetComponent<Image>();

        m_btnChapter = Scene.FindChildObject(ObjectInstance, "btn_chapter").GetComponent<Button>();

        m_txtChapterName = Scene.FindChildObject(ObjectInstance, "txt_chapter_name").GetComponent<Text>();

        return ObjectInstance;
    }

    public void RefreshData(int index, UnityAction action = null)
    {
        JsonData chapterData = DataMgr.Instance.ChapterData[index];

        JsonData levelDatas = DataMgr.Instance.LevelData[(string)chapterData["id"]];
        // The icon and its shadow both use the fighter of the chapter's last level.
        JsonData levelData = levelDatas[levelDatas.Count - 1];

        Fighter fighter = Fighter.MakeDummyFighter((string)levelData["id_fighter"]);

        m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);

        m_imgFighterShadow.sprite = UIUtils.GetFighterIconSprite(fighter);

        //查看章节的数据刷新批量章节的数据
        List<ChapterData> chapterDataList = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas;
        // Chapters below the player's last chapter entry are finished, the last one is in progress
        // and any later one is locked, e.g. with 3 entries index 0 and 1 are Normal, 2 is
        // Highlighted and 3 or more are Disabled.
        if (index < chapterDataList.Count - 1)
        {
            //这个章节挑战结束重新更新刷新界面可以点击
            m_animatorCell.SetTrigger("Normal");
            m_canvasGroup.blocksRaycasts = true;
            m_btnChapter.enabled = true;
        }
        else if (index == chapterDataList.Count - 1)
        {
            //这个章节正在挑战
            m_animatorCell.SetTrigger("Highlighted");
            m_canvasGroup.blocksRaycasts = true;
            m_btnChapter.enabled = true;
        }
        else
        {
            //这个章节无法点击开始挑战
            m_animatorCell.SetTrigger("Disabled");
            // Turning off raycasts as well as the button keeps pointer events away from a locked
            // chapter.
            m_canvasGroup.blocksRaycasts = false;
            m_btnChapter.enabled = false;
        }

        //按下和抬起时通过EventTrigger手动触发动画控制器的状态
        EventTrigger eventTrigger = m_btnChapter.gameObject.GetComponent<EventTrigger>();
        for (int i = 0; i < eventTrigger.delegates.Count; i++)
        {
            EventTrigger.Entry entry = eventTrigger.delegates[i];
            switch (entry.eventID)
            {
                case EventTriggerType.PointerDown:
                    if (index <= chapterDataList.Count - 1)
                    {
                        // Listeners are cleared before adding so that repeated refreshes of an
                        // unlocked chapter leave one listener per entry.
                        entry.callback.RemoveAllListeners();
                        entry.callback.AddListener((data) =>
                        {
                            m_animatorCell.SetTrigger("Pressed");
                        });
                    }
                    break;
                case EventTriggerType.PointerUp:
                    if (index <= chapterDataList.Count - 1)
                    {
                        entry.callback.RemoveAllListeners();
                        entry.callback.AddListener((data) =>
                        {
                            // The count is read when the pointer is released, so the state
                            // returned to follows the progress at that moment.
                            if(index < chapterDataList.Count - 1)
                            {
                                m_animatorCell.SetTrigger("Normal");
                            }
                            else
                            {
                                m_animatorCell.SetTrigger("Highlighted");
                            }
                        });
                    }
                    break;
            }
        }

        m_txtChapterName.text = TextData.Instance["name_" + (string)DataMgr.Instance.ChapterData[index]["id"]];

        // A null action keeps whatever click action the button already has, which lets a refresh
        // change only the state.
        if (action != null)
        {
            Scene.AddButtonAction(m_btnChapter, action);
        }
        
    }
}
