/*
 * Updates a label on the multi-attack button every frame. While the player's next multi-attack
 * time lies ahead, it shows the remaining time as mm:ss. Otherwise it shows the localized
 * fight_10_times text with the fight count set by init, capped at 10.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignMultiAttackUpdate : MonoBehaviour {

    Text m_strFight10Times;
    int m_fightTimes;

	void Start () {
        m_strFight10Times = base.gameObject.transform.FindChild ("str_fight_10_times").GetComponent<Text>();
	}

    public void init(int fightTimes){
        m_fightTimes = fightTimes>10 ? 10 : fightTimes;
    }

    void Update(){
        PlayerInfo info = GameData.Instance.CurrentPlayerData.mPlayerInfo;
        if (info.nextMultiAttackTime > Britero.Core.Watch.Instance.Now) {
            System.TimeSpan timeSpann = info.nextMultiAttackTime - Britero.Core.Watch.Instance.Now;
            // Only the Minutes and Seconds components of the remaining time are shown.
            string strFight10Times = string.Format ("{0:d2}:{1:d2}", timeSpann.Minutes, timeSpann.Seconds);
            m_strFight10Times.text = strFight10Times;

        } else {
            m_strFight10Times.text = string.Format (TextData.Instance["fight_10_times"], m_fightTimes);

        }
    }
}
