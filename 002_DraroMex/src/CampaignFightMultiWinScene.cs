/*
 * Builds a scrollable popup that summarises several campaign fights, with one section per entry of
 * the "result" JSON array that Enter receives. Create must run first, because it caches the scroll
 * rect, the down indicator and the continue button. Enter lays rows out from the top down using a
 * running y value, totalHeight. Each Add helper places its prefab at that y and, except
 * AddFighter, returns the y just below it. The final depth becomes the content height, and the
 * continue button pops the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Britero;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class CampaignFightMultiWinScene : Scene {
    private ScrollRect m_scrollRect;
    private GameObject m_panDownIconDown;
    private Button m_btnContinue;

    public CampaignFightMultiWinScene() {
        CacheGroupName = "campaign";
    }

    public override GameObject Create(){
        CreateFromPrefab(Game.Instance.PopupCanvasObject,
                         "UI/Campaign/campaign_fight_multi_win");
        m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        m_panDownIconDown = FindChildObject("pan_down_icon_down");
        m_btnContinue = FindChildObject("btn_continue").GetComponent<Button>();
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data) {
        base.Enter(option, data);
        // Rows from an earlier Enter are removed first, so opening the popup again with new data
        // does not stack new sections on top of the old ones.
        Scene.RemoveAllChildren(m_scrollRect.content.gameObject);
        var playerLineupSlotList = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.LineupSlots;
        var resultJsonDataList = (JsonData)data["result"];
        // Layout cursor in content-local units: 0 is the top and every placed row moves it down,
        // so it stays zero or negative.
        float totalHeight = 0f;
        for(int loop = 0; loop < resultJsonDataList.Count; loop++) {
            //separate
            totalHeight = AddSeparate(totalHeight);
            //result
            var resultJsonData = resultJsonDataList[loop];
            totalHeight = AddResult(totalHeight, loop, resultJsonData);
            //fighters
            var childHeight = 0f;
            var count = 0;
            // Fighters go two per row. Only even counts (0, 2, ...) move totalHeight down, and odd
            // ones sit at totalHeight + childHeight, which is the top of the row just opened. With
            // 60-high cells starting at -100: fighter 0 goes at -100 and the cursor moves to -160;
            // fighter 1 goes at -100; fighter 2 goes at -160. Empty slots are skipped without
            // advancing count.
            for(int i = 0; i < playerLineupSlotList.Count; i++) {
                var lineupSlot = playerLineupSlotList[i];
                var lineupFighterId = lineupSlot.FighterId;
                if(lineupFighterId == null || lineupFighterId == string.Empty) continue;
                childHeight = AddFighter(totalHeight + childHeight * (count % 2), count,
                                         resultJsonData, lineupFighterId);
                if (count++ % 2 == 0) {
                    totalHeight -= childHeight;
                }
            }
            // Up to three bonus rows follow the fighters, in the fixed order level, global,
            // activity. A key missing from the entry simply leaves out that row.
            if (((IDictionary)resultJsonData).Contains("levelBonus")) {
                totalHeight = AddBouns(totalHeight, resultJsonData["levelBonus"]);
            }
            if (((IDictionary)resultJsonData).Contains("globalBonus")) {
                totalHeight = AddBouns(totalHeight, resultJsonData["globalBonus"]);
            }
            if (((IDictionary)resultJsonData).Contains("activityBonus")) {
                totalHeight = AddBouns(totalHeight, resultJsonData["activityBonus"]);
            }
        }
        // A closing separator ends the list. Negating the cursor turns the accumulated depth into
        // a positive content height.
        totalHeight = AddSeparate(totalHeight);
        m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x,
                                                     -totalHeight);
        // A value of 1 scrolls to the top, so the first section is visible.
        m_scrollRect.verticalNormalizedPosition = 1f;
        UIUtils.SetScrollRrectListener(m_scrollRect, null, m_panDownIconDown);
        AddButtonAction(m_btnContinue, () => {
            SceneManager.Instance.PopScene();
        });
    }

    public override void Exit(){
        m_anim.SetTrigger("out");
    }

    private float AddSeparate(float totalHeight) {
        var newChild = InstantiatePrefab(m_scrollRect.content.gameObject,
                                         "UI/Campaign/campaign_fight_multi_separate");
        newChild.transform.localPosition = new Vector3(
            0, totalHeight, 0);
        return totalHeight - ((RectTransform)newChild.transform).rect.height;
    }

    private float AddResult(float totalHeight, int index, JsonData resultJsonData) {
        var newChild = InstantiatePrefab(m_scrollRect.content.gameObject,
                                         "UI/Campaign/campaign_fight_multi_result");
        var strIndex = FindChildObject(newChild, "txt_index_title").GetComponent<Text>();
        var txtPlayerExp = FindChildObject(newChild, "txt_player_exp").GetComponent<Text>();
        var txtBonus = FindChildObject(newChild, "txt_bonus").GetComponent<Text>();
        // The section number shown is 1-based, so entry 0 is passed to the format string as 1.
        strIndex.text = string.Format(TextData.Instance["multi_fight_win_title"], index+1);
        txtPlayerExp.text = ((int)resultJsonData["playerExp"]).ToString();
        txtBonus.text = ((int)resultJsonData["cash"]).ToString();
        newChild.transform.localPosition = new Vector3(
            0, totalHeight, 0);
        return totalHeight - ((RectTransform)newChild.transform).rect.height;
    }

    private float AddFighter(float totalHeight, int index, JsonData resultJsonData, string fighterId) {
        var newChild = InstantiatePrefab(m_scrollRect.content.gameObject,
                                         "UI/Campaign/campaign_fight_multi_fighter");
        var txtFighterName = FindChildObject(newChild, "txt_fighter_name").GetComponent<Text>();
        var txtFighterExp = FindChildObject(newChild, "txt_fighter_exp").GetComponent<Text>();
        var fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId(fighterId);
        txtFighterName.text = fighter.GetName();
        txtFighterExp.text = "+" + ((int) resultJsonData["fighterExp"]);
        // direction is -1 for an even index and +1 for an odd one. Even fighters keep their
        // instantiated x, and odd ones mirror it across 0, so an instantiated x of -150 gives -150
        // and then 150.
        var direction = (index % 2) * 2 - 1;
        newChild.transform.localPosition = new Vector3(
            newChild.transform.localPosition.x * direction * -1f, totalHeight, 0);
        // Returns the cell height rather than a new y, because the caller decides whether the row
        // advances.
        return ((RectTransform)newChild.transform).rect.height;
    }

    private float AddBouns(float totalHeight, JsonData battleBonusJsonData) {
        var newChild = InstantiatePrefab(m_scrollRect.content.gameObject,
                                         "UI/Campaign/campaign_fight_multi_bouns");
        var strBonusName = FindChildObject(newChild, "txt_bonus_name").GetComponent<Text>();
        strBonusName.text = GameUtils.GetNameByTypeId((string)battleBonusJsonData["typeKey"]);
        newChild.transform.localPosition = new Vector3(
            newChild.transform.localPosition.x, totalHeight, 0);
        return totalHeight - ((RectTransform)newChild.transform).rect.height;
    }
}
