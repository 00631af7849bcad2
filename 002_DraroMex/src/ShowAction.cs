/// <summary>
/// Brings both sides' fighters in by playing each one's engine and smoke effect and its "enter"
/// animation. Starts are staggered 0.1 seconds per position, with an extra 0.1 seconds above
/// position 3, so position 4 starts at 0.5 seconds. For level type 2 it forces time scale to 1 for
/// the boss warning. The warning's callback restores the previous scale before ending and
/// advancing. Otherwise the action ends and advances after 1.5 seconds. Skip plays the enter
/// animations at once only if Play never started, so the fighters still end up shown.
/// </summary>
public class ShowAction : BattleAction
{
    public ShowAction()
    {
    }

    public override void Play()
    {
        m_isPlaying = true;
        BattleScene battleScene = BattleManager.Instance.mBattleScene;
        // show fighters
        for (int side = 0; side < 2; side++)
        {
            BattleFighterGroup teamGroup = BattleManager.Instance.BattleFighterGroups[side];
            int teamCount = teamGroup.GetFighterCount();
            for (int i = 0; i < teamCount; i++)
            {
                float delayTime = 0.1f;
                delayTime = i * 0.1f;
                if (i > 3) {
                    delayTime += 0.1f;
                }
                BattleFighter fighter = teamGroup.GetBattleFighter(i);
                if (fighter != null) {
                    battleScene.DelayCallFunc(delayTime, () => {
                        fighter.FighterPlayer.PlayEngineAndSmokeEffect();
                        fighter.FighterPlayer.PlayAnimation("enter");
                    });
                }
            }
        }

        if (BattleManager.Instance.CurrentLevelType == 2)
        {
            float oldSpeed = UnityEngine.Time.timeScale;
            UnityEngine.Time.timeScale = 1;
            BattleManager.Instance.mBattleScene.ShowBossWarning(() => {
                UnityEngine.Time.timeScale = oldSpeed;
                OnEnd();
                Next();
            });
        }
        else {
            battleScene.DelayCallFunc(1.5f, () => {
                OnEnd();
                Next();
            });
        }
    }

    public override void Skip()
    {
        for (int side = 0; side < 2; side++) {
            BattleFighterGroup teamGroup = BattleManager.Instance.BattleFighterGroups[side];
            int teamCount = teamGroup.GetFighterCount();
            for (int i = 0; i < teamCount; i++) {
                BattleFighter fighter = teamGroup.GetBattleFighter(i);
                if (fighter != null && !m_isPlaying) {
                    fighter.FighterPlayer.PlayEngineAndSmokeEffect();
                    fighter.FighterPlayer.PlayAnimation("enter");
                }
            }
        }
    }
}
