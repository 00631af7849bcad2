/// <summary>
/// Covers the screen with a black overlay, then half a second later exits the battle, destroys the
/// overlay, ends itself and advances.
/// </summary>
public class FadeBlackAction : BattleAction
{
    public FadeBlackAction()
    {
    }

	public override void Play()
	{
        BattleScene battleScene = BattleManager.Instance.mBattleScene;

        var black_screen = battleScene.InstantiatePrefab(Game.Instance.PopupCanvasObject, "UI/Tutorial/black_pramp", true);
		battleScene.DelayCallFunc(0.5f, () => {
			BattleManager.Instance.ExitBattle();
			UnityEngine.Object.Destroy(black_screen);
			OnEnd();
			Next();
		});
	}
}
