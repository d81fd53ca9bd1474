public class Const
{
	public const string FILE_ENCRYPT_PASSWD = "syvolin_leaderboard";
	// 火箭和小鸟蓄满所需分数
	public const int ROCKET_SET_SCORE = 1000;
	/// <summary>
	/// The brid meter needs 1500, half again the rocket's 1000.
	/// </summary>
	public const int BRID_SET_SCORE = 1500;
	// 方块缩小消失的时间(s)
	public const float TimeByRemoveBun = 0.2f;
	// 特效存在的时间(s)
	public const float TimeEffectDestoryDelay = 1f;
}
