/*
 * One row of the arena ranking list, filled either for an opponent by RefreshData or for the
 * player by RefreshSelfData. Create looks up all child widgets once. Both refresh methods fill the
 * shared rank, name, level and score fields, then switch between the opponent panel, which shows
 * fighter icons, and the self panel, which shows the current score and a refresh button. The score
 * column shows the point award for that rank from BattleDataMgr, and SetSelected swaps the row
 * between highlighted and normal colours.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;

public class ArenaRankingCellPan
{
    private Image m_imgBg;
    private Button m_btnCell;
    private Image m_imgRanking;
    private Text m_txtRanking;
    private Text m_txtPlayerName;
    private Text m_txtLevel;
    private Text m_txtScore;
    private GameObject m_panEnemy;
    private GameObject m_holderRankingFighterCell;
    private GameObject m_panSelf;
    private Text m_txtCurrentPvpScore;
    private Text m_txtPvpInformation;
    private Button m_btnRefreshRanking;

    private Scene m_scene;
    public GameObject ObjectInstance;

    /// <summary>
    /// Colours for rows and backgrounds; all four share the same partial alpha, so the row stays
    /// translucent in both states.
    /// </summary>
    private static readonly Color defaultBlueColor = new Color(0.29803921568627450f, 0.9921568627450980f, 0.9490196078431372f, 0.7058823529411765f);
    private static readonly Color defaultGreenColor = new Color(0.666666666666667f, 0.98039215686274511f, 0.64705882352941169f, 0.7058823529411765f);
    private static readonly Color defaultBlackColor = new Color(0.0f, 0.0f, 0.0f, 0.7058823529411765f);
    private static readonly Color defaultWhiteColor = new Color(1.0f, 1.0f, 1.0f, 0.7058823529411765f);

    public GameObject Create(Scene scene, GameObject parent)
    {
        m_scene = scene;
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Arena/arena_ranking_cell");
        m_imgBg = Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
        // The whole row is the click target, taken from the root object rather than a child.
        m_btnCell = ObjectInstance.GetComponent<Button>();
        m_imgRanking = Scene.FindChildObject(ObjectInstance, "img_ranking").GetComponent<Image>();
        m_txtRanking = Scene.FindChildObject(ObjectInstance, "txt_ranking").GetComponent<Text>();
        m_txtPlayerName = Scene.FindChildObject(ObjectInstance, "txt_player_name").GetComponent<Text>();
        m_txtLevel = Scene.FindChildObject(ObjectInstance, "txt_level").GetComponent<Text>();
        m_txtScore = Scene.FindChildObject(ObjectInstance, "txt_score").GetComponent<Text>();
        m_panEnemy = Scene.FindChildObject(ObjectInstance, "pan_enemy");
        m_holderRankingFighterCell = Scene.FindChildObject(ObjectInstance, "holder_ranking_fighter_cell");
        m_panSelf = Scene.FindChildObject(ObjectInstance, "pan_self");
        m_txtCurrentPvpScore = Scene.FindChildObject(ObjectInstance, "txt_current_score").GetComponent<Text>();
        m_txtPvpInformation = Scene.FindChildObject(ObjectInstance, "txt_pvp_information").GetComponent<Text>();
        m_btnRefreshRanking = Scene.FindChildObject(ObjectInstance, "btn_refresh_ranking").GetComponent<Button>();

        return ObjectInstance;
    }

    public void RefreshData(PvpRanking pvpRanking, UnityEngine.Events.UnityAction action)
    {
        // The entry's Id is shown as the rank number and is also used to look up the point award.
        m_txtRanking.text = pvpRanking.Id.ToString();
        m_txtPlayerName.text = pvpRanking.PlayerData.Name;
        m_txtLevel.text = pvpRanking.PlayerData.Level.ToString();
        m_txtScore.text = BattleDataMgr.Instance.GetPvpPointAward(pvpRanking.Id).ToString();

        m_panSelf.SetActive(false);
        m_panEnemy.SetActive(true);
        // At most three fighters are shown; fewer keys show fewer icons.
        int num = pvpRanking.PlayerData.FighterKeys.Count > 3 ? 3 : pvpRanking.PlayerData.FighterKeys.Count;
        for (int i = 0; i < num; i++)
        {
            ArenaRankingFighterCellPan arenaRankingFighterCellPan = new ArenaRankingFighterCellPan();
            GameObject arenaRankingFighterCell = arenaRankingFighterCellPan.Create(m_scene, m_panEnemy);
            arenaRankingFighterCellPan.RefreshData(pvpRanking.PlayerData.FighterKeys[i]);
            float initPostion = m_holderRankingFighterCell.transform.localPosition.x;
            // Icons step by the holder's distance from x zero: with the holder at x -80 they land
            // at -80, 0 and 80, centred on the panel.
            arenaRankingFighterCell.transform.localPosition = new Vector3(initPostion + i * (-initPostion), 0, 0);
        }
        // Clicking the row runs the action passed in by the caller.
        Scene.AddButtonAction(m_btnCell, action);
    }

    /// <summary>
    /// 刷新玩家自己的数据.
    /// </summary>
    /// <param name="playerPvpState">玩家竞技场数据.</param>
    /// <param name="action">玩家点击刷新事件.</param>
    public void RefreshSelfData(PlayerPvpState playerPvpState, UnityEngine.Events.UnityAction action)
    {
        PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
        // The player's award is looked up from the current rank, then shown both in the score
        // column and inside the pvp_score_information text.
        int selfPvpScore = BattleDataMgr.Instance.GetPvpPointAward(playerPvpState.CurrentRank);
        m_txtRanking.text = playerPvpState.CurrentRank.ToString();
        m_txtPlayerName.text = playerInfo.nickName;
        m_txtLevel.text = playerInfo.level.ToString();
        m_txtScore.text = selfPvpScore.ToString();
        
        m_panSelf.SetActive(true);
        m_panEnemy.SetActive(false);
        
        // This is the player's accumulated pvp score, which differs from the per-rank award shown
        // above.
        m_txtCurrentPvpScore.text = playerInfo.pvpScore.ToString();
        m_txtPvpInformation.text = string.Format(TextData.Instance["pvp_score_information"], selfPvpScore);
        Scene.AddButtonAction(m_btnRefreshRanking, action);
    }

    /// <summary>
    /// 设置当前cell是否被选中.
    /// </summary>
    /// <param name="isSelected">是否被选中.</param>
    public void SetSelected(bool isSelected)
    {
        // Selected rows use a translucent white background with black text; unselected rows use a
        // translucent black background with coloured rank and score text.
        if(isSelected)
        {
            m_imgBg.color = defaultWhiteColor;
            m_imgRanking.color = defaultWhiteColor;
            m_txtRanking.color = Color.black;
            m_txtPlayerName.color = Color.black;
            m_txtLevel.color = Color.black;
            m_txtScore.color = Color.black;
        }
        else
        {
            m_imgBg.color = defaultBlackColor;
            m_imgRanking.color = defaultBlackColor;
            m_txtRanking.color = defaultBlueColor;
            m_txtPlayerName.color = Color.white;
            m_txtLevel.color = Color.white;
            m_txtScore.color = defaultGreenColor;
        }
    }
}
