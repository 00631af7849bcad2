/*
 * Runs the campaign star ranking screen: it shows the player's own rank and score and a scrolling
 * list of ranked players, lets the user select one, and opens that player's lineup. Create builds
 * the UI and button handlers, and Enter fills the header and the list each time the scene is
 * shown. Exit plays the out animation, after which DidOut hides the scene and unloads the list.
 * The selection is held in three fields, the selected cell, its ranking entry and its index, with
 * index -1 meaning nothing is selected.
 */
using LitJson;
using UnityEngine;
using System.Collections.Generic;
using Britero;
using Britero.Core;
using UnityEngine.UI;
using UnityEngine.Events;



public class CampaignRankingScene : Britero.Scene {

    Text m_txtCurrentRanking;
    Text m_txtNowGetStar;
    ScrollRect m_scrollRect;
    Button m_btnBack;
    Button m_btnCheck;
    GameObject m_panDownIconTop;
    GameObject m_panDownIconDown;

	DynamicList m_contentList = new DynamicList();

    CampaignRankingCellPan m_currentCampaignRankingCellPan;
    PveRanking m_currentPveRanking;
    int m_currentIndex;


    public CampaignRankingScene():base(){
        this.CacheGroupName = "campaign";
    }

    public override  GameObject Create(){
        CreateFromPrefab (Game.Instance.CanvasObject, "UI/Campaign/campaign_star_ranking");


        m_txtCurrentRanking = FindChildObject ("txt_current_ranking").GetComponent<Text>();
        m_txtNowGetStar = FindChildObject ("txt_now_get_star").GetComponent<Text>();
        m_scrollRect = FindChildObject ("scroll_rect").GetComponent<ScrollRect>();
        m_btnBack = FindChildObject ("btn_back").GetComponent<Button>();
        m_btnCheck = FindChildObject ("btn_check").GetComponent<Button>();
        m_panDownIconTop = FindChildObject ("pan_down_icon_top");
        m_panDownIconDown = FindChildObject ("pan_down_icon_down");

        Britero.Scene.AddButtonAction(m_btnBack, ()=>{
            Britero.SceneManager.Instance.GoBack();
        }, true);

        Britero.Scene.AddButtonAction(m_btnCheck, ()=>{
            //	Fill playerdata with enemyData
            if ( m_currentIndex < 0 ){
                UIUtils.ShowPrompt(this, "warning_please_select_ranking_player");
                return;
            }

            string strPlayerID = m_currentPveRanking.PlayerId;
            HttpClient.GetPlayerByPlayerId(
                strPlayerID,
                (JsonData jsonData)=>{
                    // UseEnemyPlayerData runs before UpdateAll, so the fetched data is applied to
                    // whatever CurrentPlayerData refers to after the switch. LineupBaseScene then
                    // opens with reinit and resetUsePlayerData both set to 0.
                    GameData.Instance.UseEnemyPlayerData();
                    GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

                    Dictionary<string, object> sceneData = new Dictionary<string, object>();
                    sceneData["reinit"] = 0;
                    sceneData["resetUsePlayerData"] = 0;
                    Britero.SceneManager.Instance.ChangeToScene("LineupBaseScene", null, sceneData);
                });

            
        }, true);

        // Nothing is selected at first; the check button refuses to act while m_currentIndex is
        // -1.
        m_currentCampaignRankingCellPan = null;
        m_currentPveRanking = null;
        m_currentIndex = -1;
        m_contentList.SetScrollRect(m_scrollRect);
        return this.RootObject;
    }

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);
        Britero.SceneManager.Instance.AddSharedScene ("TopBlackBg", null, null);
        Britero.SceneManager.Instance.AddSharedScene ("LoginBg", null, null);
        Britero.SceneManager.Instance.AddSharedScene ("TopInfoBar", null, null);

        PlayerPveRanking ppr = GameData.Instance.CurrentPlayerData.mPlayerPveRanking;

        // A Ranking of -1 is shown as the localized out-of-range text instead of a number.
        if (ppr.Ranking == -1) {
            m_txtCurrentRanking.text = TextData.Instance ["ranking_out_of_range"];
        } else {
            m_txtCurrentRanking.text = ppr.Ranking.ToString ();
        }

        m_txtNowGetStar.text = ppr.Score.ToString ();

        FillRankingList ();
	}

	public override void Exit(){
        m_anim.SetTrigger ("out");
	}

	public override void DidOut()
	{
		Hide ();
		UnloadList ();
	}

	void UnloadList(){
	    m_contentList.UnloadList();
	}

    void FillRankingList(){
        // Rebuilding the list resets the selection, so the check button needs a fresh pick again.
        m_currentCampaignRankingCellPan = null;
        m_currentIndex = -1;
        m_contentList.CreateCellUIFunc = CreateRankingUICell;
        m_contentList.ClearList();


        RectTransform rect = m_scrollRect.transform as RectTransform;
        Rect Ourrect = rect.rect;
        float width = Ourrect.width;

        GameObject cellPrefab = Britero.PrefabManager.Instance.GetPrefab ("UI/Campaign/campaign_star_ranking_cell") as GameObject;
        // Cell size and anchor come from the row prefab's RectTransform; the anchor is taken as
        // the midpoint of anchorMin and anchorMax.
        RectTransform rtc = cellPrefab.GetComponent<RectTransform> ();
        float cellWidth = rtc.rect.width;
        float cellHeight = rtc.rect.height;
        float anchorX = (rtc.anchorMin.x + rtc.anchorMax.x) / 2;
        float anchorY = (rtc.anchorMin.y + rtc.anchorMax.y) / 2;
        List<PveRanking> rankingList = GameData.Instance.CurrentPlayerData.mPveRankingList.RankingList;
        int rankingNumber = rankingList.Count;

        float realX = 0;
        // Rows are stacked downward with no gaps. With cellHeight 80, row 0 sits at y 0, row 2 at
        // -160, and the content height becomes count * 80. CreateRankingUICell later reads each
        // cell's cellData as its ranking index.
        for (int i = 0; i < rankingNumber; i++) {
            m_contentList.AddCell (
                i,
                realX,
                i * (-1) * cellHeight,
                cellWidth,
                cellHeight,
                anchorX,
                anchorY
            );
        }

        m_contentList.EndFillList (
            new Vector2 (m_scrollRect.content.sizeDelta.x, rankingNumber * cellHeight),
            -1f
        );

        // Hooks the scroll rect to the top and bottom indicator objects.
        UIUtils.SetScrollRrectListener (
            m_scrollRect,
            m_panDownIconTop,
            m_panDownIconDown,
            true
        );

    }

	GameObject CreateRankingUICell(GameObject parent, DynamicListCell cell){


        float x = cell.x;
        float y = cell.y;
        GameObject obj = null;

        List<PveRanking> rankingList = GameData.Instance.CurrentPlayerData.mPveRankingList.RankingList;
        // cellData is the ranking index; the rank label shows index + 1, so the first entry reads
        // 1.
        int index = (int)cell.cellData;
        PveRanking pveRanking = rankingList[index];
        CampaignRankingCellPan campaignRankingCellPan = new CampaignRankingCellPan();

        obj = campaignRankingCellPan.Create (this, m_scrollRect.content.gameObject);


        campaignRankingCellPan.RefreshData (pveRanking , index + 1, () => {
            // Clicking the row that is already selected does nothing. Otherwise the previous row
            // is deselected, and this row's cell, ranking and index become the selection that the
            // check button uses.
            if (m_currentCampaignRankingCellPan != campaignRankingCellPan) {

                if (m_currentCampaignRankingCellPan != null) {
                    m_currentCampaignRankingCellPan.SetSelected (false);
                }

                m_currentCampaignRankingCellPan = campaignRankingCellPan;
                m_currentCampaignRankingCellPan.SetSelected (true);
                m_currentPveRanking = pveRanking;
                m_currentIndex = index;
            }
        });

        obj.transform.localPosition = new Vector2(x, y);

        return obj;
	}
}
