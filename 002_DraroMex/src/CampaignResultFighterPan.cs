/*
 * Shows one fighter on the campaign result screen with the experience it just gained. Create
 * instantiates the prefab and caches its labels and fighter holder. RefreshData places a fighter
 * button in the holder and shows either a level-up sign with the new level or the gained
 * experience.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class CampaignResultFighterPan{
    public GameObject ObjectInstance { get; private set; }
    Text m_txtExp;
    GameObject m_strLevelSign;
    Text m_txtLevel;
    GameObject m_holderFighter;
    Britero.Scene m_scene;

    public GameObject Create(Britero.Scene scene, GameObject parent){
        m_scene = scene;

        ObjectInstance = scene.InstantiatePrefab(
            parent,
            "UI/Campaign/campaign_result_fighter",
            true);
        
        m_txtExp = Britero.Scene.FindChildObject(ObjectInstance, "txt_exp").GetComponent<Text>();
        m_strLevelSign = Britero.Scene.FindChildObject(ObjectInstance, "str_level_sign");
        m_txtLevel = Britero.Scene.FindChildObject(ObjectInstance, "txt_level").GetComponent<Text>();
        m_holderFighter = Britero.Scene.FindChildObject(ObjectInstance, "holder_fighter");
        return ObjectInstance;
    }


    public void RefreshData(LineupSlot lineupSlot, int expAdded){
        string strFighterId = lineupSlot.FighterId;
        Fighter fighter = GameData.Instance.CurrentPlayerData.mPlayerFighters.GetFighterByObjId (strFighterId);

        // A level-up is inferred when the gain exceeds the experience held in the current level.
        // ExpInCurrentLevel 30 with expAdded 50 gives -20, so the new level is shown; with
        // expAdded 20 it gives 10, so "+20" is shown.
        bool isUpgraded = fighter.ExpInCurrentLevel - expAdded < 0;
        LineupInformationFighterButtonPan lineupInformationFighterButtonPan = new LineupInformationFighterButtonPan ();
        GameObject objLineupInformationFighterButtonPan = lineupInformationFighterButtonPan.Create (m_scene, m_holderFighter);

        lineupInformationFighterButtonPan.RefreshData (lineupSlot, isUpgraded, null);

        objLineupInformationFighterButtonPan.transform.localPosition = m_holderFighter.transform.localPosition;

        if (isUpgraded) {
            m_strLevelSign.SetActive (true);
            m_txtExp.gameObject.SetActive (false);
            m_txtLevel.text = fighter.Level.ToString ();
        } else {
            m_strLevelSign.SetActive (false);
            m_txtExp.gameObject.SetActive (true);
            m_txtExp.text = "+" + expAdded;
        }
    }
}
