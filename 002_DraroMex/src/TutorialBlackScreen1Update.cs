/*
 * When the black-screen animation ends, builds both fighter groups from entries 0 and 1 of the
 * first-battle data and starts the first battle. The end callback, registered before the battle is
 * entered, goes back and switches to the second black screen with no animation. Star is set to 3
 * after EnterBattle is called.
 */
using Britero;
using UnityEngine;

public class TutorialBlackScreen1Update : MonoBehaviour
{
    void OnAnimEnd()
    {
        LitJson.JsonData battle = BattleDataMgr.Instance.FirstBattleData;

        BattleFighterGroup fighterGroup0 = new BattleFighterGroup();
        fighterGroup0.Init(0);
        fighterGroup0.SetFromFirstBattleData(battle[0]);

        BattleFighterGroup fighterGroup1 = new BattleFighterGroup();
        fighterGroup1.Init(1);
        fighterGroup1.SetFromFirstBattleData(battle[1]);

        BattleManager.Instance.SetFighterGroup(0, fighterGroup0);
        BattleManager.Instance.SetFighterGroup(1, fighterGroup1);
        BattleManager.Instance.PlayEndCallback = delegate()
        {
            SceneManager.Instance.GoBack();
            SceneManager.Instance.ChangeToScene("TutorialBlackScreen2Scene", "anim=none");
        };

        BattleManager.Instance.EnterBattle(0, BattleManager.BattleType.FirstBattle);
        BattleManager.Instance.Star = 3;
    }
}
