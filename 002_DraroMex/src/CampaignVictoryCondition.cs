/// <summary>
/// 战利的胜l件类型定x
/// </summary>
public enum CampaignVictoryCondition
{
    /// <summary>
    /// Numbering starts at 1, and the members map to condition ids by value.
    /// </summary>
    KillAllEnemy = 1,                   //消灭所有敌人
    KillAllEnemyWithRoundLimit = 2,     //N回合内消灭所有敌人
		killAllEnemyWithHpLimit = 3,
    MyLostFighterNumLimit = 4,          //我方损失n架以内
    KillCentainEnemy = 5,               //消灭某些n架战机
    KillCentainEnemyWithRoundLimit = 6, //N回合内消灭某些n架战机
    HoldNRound = 7,                     //坚n回合.(完成与否?)
    EnemyHpBelowLimit = 8,              //目魑C血量少于n%
    KillNEnemy = 9,                     //消灭n架战机
}
