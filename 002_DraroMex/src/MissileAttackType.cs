/// <summary>
/// Missile table "type" values past the ten attack modes of BattleComputer (0-9).
/// </summary>
public static class MissileAttackType
{
	public const int ThreeFriends = 10;
	public const int ThreeFriendsAll = 11;
}
