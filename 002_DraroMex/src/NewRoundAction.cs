/// <summary>
/// Shows the stored round number on the battle scene and at once ends and advances; Skip only sets
/// the number.
/// </summary>
public class NewRoundAction : BattleAction
{
    private int m_roundNumber;

    public NewRoundAction(int roundNum)
    {
        m_roundNumber = roundNum;
    }

    public override void Play()
    {
        BattleManager.Instance.mBattleScene.SetRound(m_roundNumber);
        OnEnd();
        Next();
    }

    public override void Skip()
    {
        BattleManager.Instance.mBattleScene.SetRound(m_roundNumber);
    }
}
