/*
 * Shows the campaign map as a horizontally paged scroll, one page per five chapters, and leads
 * into the ranking screen. Create caches the UI parts and wires the back and ranking buttons.
 * Enter decides whether to jump to the page of current progress and then calls FillMapList, which
 * lays out one dynamic-list cell per page, tracks the page under the view centre to set the title,
 * and sets the start position. Pages are built lazily by CreateMapCell, and DidOut releases them
 * again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;
using Britero;
using Britero.Core;

public class CampaignChooseChapterScene : Scene
{
    // ******************************
    //   章节页面，一个页面包含5个章节，所有的章节拼在一起组成关卡选择页面，右滑显示下一页，左滑显示上一页
    // ******************************

    // 标题
    private Text m_txtTitle;
    // scroll
    private PageScrollRect m_scrollRect;

    //回退按钮
    private Button m_btnBack;

    //排行榜
    private Button m_btnRanking;

    //向左向右滑动显示的控件
    private GameObject m_panDowniconLeft;
    private GameObject m_panDowniconRight;

    //滑动时候记录上一次的横向位置
    private float m_lastHorizontalNormalizedPosition;

    //根据当前透过章节id反推当前打到哪里是第几张图,重新进入界面时候调整到最后一张图片
    private bool m_isInit;
    /// <summary>
    /// Chapter count minus one recorded at the last jump; -1 until a jump first happens.
    /// </summary>
    private int m_oldChapterIndex;

    //填充可以滑动的图片
    private DynamicList m_contentList = new DynamicList();

    public CampaignChooseChapterScene()
    {
        CacheGroupName = "campaign";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Campaign/campaign_choose_chapter");

        m_txtTitle = FindChildObject("txt_title").GetComponent<Text>();
        m_scrollRect = FindChildObject("scroll_rect").GetComponent<PageScrollRect>();
        m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
        m_btnRanking = FindChildObject("btn_ranking").GetComponent<Button>();
        m_panDowniconLeft = FindChildObject("pan_downicon_left");
        m_panDowniconRight = FindChildObject("pan_downicon_right");

        //设置滚动的父对象
        m_contentList.SetScrollRect(m_scrollRect);

        //点击回退按钮退回上一个界面
        AddButtonAction(m_btnBack, () =>
        {
            SceneManager.Instance.GoBack();
        });

        //点击挑战排行榜界面
        AddButtonAction(m_btnRanking, () => {
            PlayerPveRanking ranking = GameData.Instance.CurrentPlayerData.mPlayerPveRanking;
            // Ranking data is fetched again only after its refresh time has passed, and the scene
            // then opens with "reinit" data; otherwise the cached data is used.
            if (ranking.NextRefreshTime < Watch.Instance.Now)
            {
				HttpClient.GetPveRanking (delegate(JsonData jsonData) {
					GameData.Instance.CurrentPlayerData.UpdateAll (jsonData);

					Dictionary<string, object> data = new Dictionary<string, object> ();
					data ["reinit"] = 0;
					SceneManager.Instance.ChangeToScene ("CampaignRankingScene", null, data);
				}, null);
            }
            else
            {
                SceneManager.Instance.ChangeToScene("CampaignRankingScene");
            }
        });

        m_lastHorizontalNormalizedPosition = 0;
        m_oldChapterIndex = -1;

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("TopBlackBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        //正在打到了第几个大章节
        List<ChapterData> chapterDataList = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas;
        // A jump happens when data contains "reinit" or when progress has moved past the recorded
        // chapter; the first Enter without "reinit" does not jump because the recorded value is
        // still -1.
        if ((data != null && data.ContainsKey("reinit"))
         || (m_oldChapterIndex != -1 && m_oldChapterIndex < chapterDataList.Count - 1))
        {
            m_oldChapterIndex = chapterDataList.Count - 1;
            m_isInit = true;
        }
        else
        {
            m_isInit = false;
        }

        FillMapList();
    }

    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }

    public override void DidOut()
    {
        Hide();
        // Cells are released after the exit animation, and Enter builds them again through
        // FillMapList.
        UnloadList();
    }

    private void UnloadList()
    {
        m_contentList.UnloadList();
    }

    private void FillMapList()
    {
        m_contentList.CreateCellUIFunc = this.CreateMapCell;

        //清空列表的内容
        m_contentList.ClearList();

        //从level资源而来获取背景图片的宽高
        GameObject go = PrefabManager.Instance.GetPrefab("UI/Campaign/campaign_section_bg_new1") as GameObject;
        float bgImgWidth = go.GetComponent<RectTransform>().rect.width;
        float bgImgHeight = go.GetComponent<RectTransform>().rect.height;
        float anchorX = (go.GetComponent<RectTransform>().anchorMax.x + go.GetComponent<RectTransform>().anchorMin.x)/2f;
        float anchorY = (go.GetComponent<RectTransform>().anchorMax.y + go.GetComponent<RectTransform>().anchorMin.y)/2f;

        JsonData jsonDatas = DataMgr.Instance.ChapterData;
        //章节总数
        int count = jsonDatas.Count;

        //每页包含5个章节，算出页数
        int pageCount = (int)Mathf.Ceil(count/5f);

        float scrollRectWidth = m_scrollRect.transform.GetComponent<RectTransform>().rect.width;
        //每一页的中心位置
        for (int i = 0; i < pageCount; i++)
        {
            // Each cell is centred in its own view-wide page, e.g. at w/2, 3w/2 and 5w/2 for three
            // pages.
            m_contentList.AddCell(i, (scrollRectWidth/2) + i * scrollRectWidth, 0, bgImgWidth, bgImgHeight, anchorX, anchorY);
        }

        float totalWidth = pageCount * scrollRectWidth;
        m_contentList.EndFillList(new Vector2(totalWidth, m_scrollRect.content.sizeDelta.y));//直接通过改变content的sizedelta来强制显示

        UIUtils.SetScrollRrectListener(m_scrollRect, m_panDowniconRight, m_panDowniconLeft);

        //滑动事件
        m_scrollRect.onValueChanged.AddListener((data) => {

			//当前可视区域中心的横坐标
            float x = m_scrollRect.horizontalNormalizedPosition * (totalWidth - scrollRectWidth) + (scrollRectWidth / 2f);
            int pageIndex = 0;
            for (int i = 0; i < pageCount; i++)
            {
                if (x < (i + 1) * scrollRectWidth)
                {
                    pageIndex = i;
                    break;
                }
            }

            //根据不同的分页设置不同的标题
            m_txtTitle.text = TextData.Instance["campaign_map_title_" + pageIndex];

            //重新刷新位置
            m_lastHorizontalNormalizedPosition = m_scrollRect.horizontalNormalizedPosition;
        });

        //需要重新定位时跳到当前进度所在的页，否则恢复上次的位置
        if (m_isInit)
        {
            List<ChapterData> chapterDataList = GameData.Instance.CurrentPlayerData.mPlayerChapterDatas.ChapterDatas;
            // The page of the player's last chapter, e.g. 7 chapter entries give (7 - 1) / 5 =
            // page 1, which with 3 pages is position w / 2w = 0.5.
            int index = (chapterDataList.Count - 1) / 5;
            m_scrollRect.horizontalNormalizedPosition = (index * scrollRectWidth) / (totalWidth - scrollRectWidth);
        }
        else {
            m_scrollRect.horizontalNormalizedPosition = m_lastHorizontalNormalizedPosition;
        }
    }

    //创建cell
    private GameObject CreateMapCell(GameObject parent, DynamicListCell cell)
    {
        float x = cell.x;
        float y = cell.y;
        // The cell data is the 0-based page index; the pane gets index + 1 because its prefab
        // names and chapter maths are 1-based.
        int index = (int)cell.cellData;//页的序号
        CampaignChapterCellPan campaignChapterCellPan = new CampaignChapterCellPan();
		GameObject go = campaignChapterCellPan.Create(this, parent, index + 1);
        campaignChapterCellPan.RefreshData();

        go.transform.localPosition = new Vector2(x, y);

        return go;
    }
}
