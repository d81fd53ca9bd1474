using UnityEngine;
using System.Collections;

public enum PlayStatus
{
	Loading, Play, Waiting
}

public enum TargetSet
{
	Move, Grass
}

public class GameStatus
{
	public PlayStatus playStatus = PlayStatus.Loading;
	/// <summary>
	/// Stored as ulong, so each int score gain is cast before it is added.
	/// </summary>
	public ulong totalScore;
}

public struct Target
{
	public TargetSet Set;
	public int Total;
	public int Rest;
}

public class GameSizeItem
{
	public int columns;
	public int rows;
	
	public GameSizeItem(int columns, int rows)
	{
		this.columns = columns;
		this.rows = rows;
	}
}

/// <summary>
/// The level's settings and running state, shared by the board and its tiles.
/// </summary>
public class LoadingController
{
	/// <summary>
	/// Set by BunTableController.Start; SpriteBun.curSize captures it when a tile is created.
	/// </summary>
	public static GameSizeItem gameSize;
	public static GameStatus gameStatus = new GameStatus();
	// 步数模式: 30 步
	public static Target gameTarget = new Target { Set = TargetSet.Move, Total = 30, Rest = 30 };
	// 每个方块的分数
	public static int bunScore = 10;
	public static int rocketScore;
	public static int bridScore;
	// 正在动作的方块数 (SpriteBun.Status)
	public static int runingBunCount;
	/// <summary>
	/// Tiles with Y below this row ignore taps and drags, so 0 lets every row through.
	/// </summary>
	public static int curRowIndex;
	public static bool isTargetBarShow;
	/// <summary>
	/// Time.time of the last tap that passed the 0.1 s gap check.
	/// </summary>
	public static float durationGameTime;
	/// <summary>
	/// Reset to 0 on every accepted tap.
	/// </summary>
	public static float lastMoveTime;
	public static Vector3 bunNormalScale;
	/// <summary>
	/// Set to 1 after a matching hit, until one bug spread or a bug death uses it up.
	/// </summary>
	public static int checkBugAfterHit;
	public static bool hitAfterHasBugDied;
}
