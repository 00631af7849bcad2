/// <summary>
/// 定x的服掌鞑e，e`代a０Xgame服掌鞑e霾幌嗤
/// </summary>
public enum HttpError
{
	/// <summary>
	/// The codes are not in numeric order, and one is in the 5000 range. Match by value, not by
	/// position.
	/// </summary>
	ErrorDuplicateNickname = 2001,//昵Q重
	ErrorInvalidNickname = 5002,//昵Q非法字符			
	ErrorNoEnoughCoins = 2006,//金X不足
	ErrorNoEnoughCash = 2010,//r石不足		
	ErrorEnhanceToMaxLevel = 2018,//]（增）到最高
	ErrorNotMeetLevelCondition = 2026,//等不足		
	ErrorNotMeetBuyCondition = 2027,//VIP等不足		
	ErrorNoEnoughPveEnergy = 2032,//PVE 能量不足		
	ErrorNoEnoughPvpEnergy = 2039,//PVP 能量不足
	ErrorNoFighters = 2042,//卧L
	ErrorDefenderLocked = 2043,//^U防守，请5分後再挑
	ErrorNoEnoughPvpScore = 2047,//PVP排名]足，不能刷新
	ErrorPvpDailyCountNotZero = 2050,//pvp重置却的
}
