/*
 * A popup that hosts a LineupFighterSwapPan inside its panel and closes itself when the confirm
 * button is pressed.
 */
using System.Collections.Generic;
using Britero;
using UnityEngine;
using UnityEngine.UI;

public class CampaignLineupChangeScene : Scene {
    private GameObject m_panChangeLineup;
    private Button m_btnConfirm;
    private LineupFighterSwapPan m_lineupFighterSwapPan;

    public CampaignLineupChangeScene() {
        CacheGroupName = "campaign";
    }

    public override GameObject Create(){
        CreateFromPrefab(Game.Instance.PopupCanvasObject,
                         "UI/Campaign/campaign_lineup_change");
        m_panChangeLineup = FindChildObject("pan_change_lineup");
        m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
        // The confirm handler is wired once in Create and only pops this popup.
        AddButtonAction(m_btnConfirm, () => {
            SceneManager.Instance.PopScene();
        });
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data) {
        base.Enter(option, data);
        // The swap panel is built lazily on the first Enter and reused afterwards, while
        // RefreshData runs on every Enter to show the current data.
        if (m_lineupFighterSwapPan == null) {
            m_lineupFighterSwapPan = new LineupFighterSwapPan();
            m_lineupFighterSwapPan.Create(this, m_panChangeLineup);
        }
        m_lineupFighterSwapPan.RefreshData();
    }

    public override void Exit(){
        m_anim.SetTrigger("out");
    }
}
