/*
 * Builds one row of the campaign star ranking list: rank, player name, level, star score and up to
 * three fighter icons. Create instantiates the prefab and caches its children, and RefreshData
 * fills them and binds the row's click action. SetSelected switches between a highlighted and a
 * normal colour scheme.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class CampaignRankingCellPan{
    public GameObject ObjectInstance { get; private set; }
    Button m_btnCell;
    Image m_imgBg;
    Image m_imgRanking;
    Text m_txtRanking;
    Text m_txtPlayerName;
    Text m_txtLevel;
    Text m_txtStarScore;
    GameObject m_holderRankingFighterCell;
    /// <summary>
    /// The translucent blue and green (alpha 180/255) colour the rank and star score of an
    /// unselected row. The translucent white and black are the backgrounds of selected and
    /// unselected rows.
    /// </summary>
    static readonly Color defaultBlueColor = new Color (0x4c / 255f, 0xfd / 255f, 0xf2/255f, 180f / 255f);
    static readonly Color defaultGreenColor = new Color (0xAA / 255f, 0xfa / 255f, 0xA5 / 255f, 180f / 255f);
    static readonly Color defaultBlackColor = new Color(0f,0f,0f,180f/255f);
    static readonly Color defaultWhiteColor = new Color(1f,1f,1f,180f/255f);
    Britero.Scene m_scene;

    public GameObject Create(Britero.Scene scene, GameObject parent){
        m_scene = scene;

        ObjectInstance = scene.InstantiatePrefab(
            parent,
            "UI/Campaign/campaign_star_ranking_cell",
            true);
        
        m_btnCell = ObjectInstance.GetComponent<Button>();
        m_imgBg = Britero.Scene.FindChildObject (ObjectInstance, "img_bg").GetComponent<Image>();
        m_imgRanking = Britero.Scene.FindChildObject (ObjectInstance, "img_ranking").GetComponent<Image>();
        m_txtRanking = Britero.Scene.FindChildObject (ObjectInstance, "txt_ranking").GetComponent<Text>();
        m_txtPlayerName = Britero.Scene.FindChildObject (ObjectInstance, "txt_player_name").GetComponent<Text>();
        m_txtLevel = Britero.Scene.FindChildObject (ObjectInstance, "txt_level").GetComponent<Text>();
        m_txtStarScore = Britero.Scene.FindChildObject (ObjectInstance, "txt_star_score").GetComponent<Text>();
        m_holderRankingFighterCell = Britero.Scene.FindChildObject (ObjectInstance, "holder_ranking_fighter_cell");

        return ObjectInstance;
    }

    public void RefreshData(PveRanking pveRanking, int index, UnityEngine.Events.UnityAction action){
        // index is shown exactly as given; the scene passes a 1-based rank.
        m_txtRanking.text = index.ToString();

        m_txtPlayerName.text = pveRanking.Name;

        m_txtLevel.text = pveRanking.Level.ToString();

        m_txtStarScore.text = pveRanking.Score.ToString();

        // Only the first three fighter keys get a cell. Each cell is created under the holder's
        // parent rather than under the holder itself.
        int fighterCellNumber = pveRanking.FighterKeys.Count;
        if (3 < fighterCellNumber) {
            fighterCellNumber = 3;
        }

        for (int j = 0; j < fighterCellNumber; j++) {
            ArenaRankingFighterCellPan cellPan = new ArenaRankingFighterCellPan();
            GameObject cell = cellPan.Create (m_scene, m_holderRankingFighterCell.transform.parent.gameObject);
            cellPan.RefreshData (pveRanking.FighterKeys [j]);

            float holderX = m_holderRankingFighterCell.transform.localPosition.x;
            // Cell positions follow holderX * (1 - j). With holderX 120, the cells sit at 120, 0
            // and -120, stepping away from the holder in equal gaps.
            cell.transform.localPosition = new Vector3 (holderX + j * (-1) * holderX, 0, 0);
        }
        Britero.Scene.AddButtonAction(m_btnCell, action, true);

    }

    public void SetSelected (bool isSelected)
    {
        // Selected rows get a translucent white background with black text. Unselected rows get a
        // translucent black background with a white name and level, a blue rank and a green score.
        if (isSelected) {
			m_imgBg.color = defaultWhiteColor;
			m_imgRanking.color = defaultWhiteColor;
			m_txtRanking.color = Color.black;
			m_txtPlayerName.color = Color.black;
			m_txtLevel.color = Color.black;
			m_txtStarScore.color = Color.black;
        } else {
			m_imgBg.color = defaultBlackColor;
			m_imgRanking.color = defaultBlackColor;
			m_txtRanking.color = defaultBlueColor;
			m_txtPlayerName.color = Color.white;
			m_txtLevel.color = Color.white;
			m_txtStarScore.color = defaultGreenColor;
        }
    }


}
