/*
 * Tests drive the game through the Player harness against live static state. Each test resets
 * LoadingController's static fields, builds the scene and, unless told not to, settles it. It then
 * sends text commands or messages straight to tiles and checks scores, moves left, target counts
 * and sprite names. Helpers map coordinates onto the 8 by 6 board, spot hint-lit frames by sprite
 * name and total the tiles cleared. Tests that change the level file, PlayerPrefs or the console
 * streams put them back before the next test can run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game keeps static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the player's own scene (player/Program.cs) on the level in Resources/level.txt,
// where row 0 is the bottom row.
public class GameTests
{
	static GameTests()
	{
		// A fresh temp folder for each run means board.dat from an earlier run is never found, so
		// the leaderboard test can expect an empty board at first.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "tilegame-tests-" + Guid.NewGuid());
	}

	// The running state a level starts with, the player's scene and, unless asked not to, frames until
	// the target bar is shown and the board is at rest.
	private static void NewLevel(bool settle = true)
	{
		// Static fields survive from test to test, so every one is reset here; Rest counts the
		// moves left, and one tap is expected to take it from 30 to 29.
		LoadingController.gameStatus = new GameStatus();
		LoadingController.gameTarget = new Target { Set = TargetSet.Move, Total = 30, Rest = 30 };
		LoadingController.rocketScore = 0;
		LoadingController.bridScore = 0;
		Player.BuildScene();
		// Passing false leaves the scene in its first frames, for tests that check what happens
		// before the board is at rest.
		if (settle) {
			Player.Settle();
		}
	}

	private static GridCell Cell(int x, int y)
	{
		return BunTableController.Instance.GetGridCellByXY(x, y);
	}

	private static bool Lit(GridCell cell)
	{
		// A frame whose sprite was never switched has id -1, so its name reads back as null and it
		// does not count as lit.
		return cell.Frame.GetComponent<tk2dSprite>().CurrentSpriteName == "tips_bun_2";
	}

	private static IEnumerable<GridCell> Board()
	{
		// x is the outer loop, so cells come column by column: (6,0), (6,1), (7,0), (7,1). Tests
		// that compare ordered lists of lit cells depend on this.
		for (int x = 0; x < 8; x++) {
			for (int y = 0; y < 6; y++) {
				yield return Cell(x, y);
			}
		}
	}

	// Tiles cleared so far: every clear ends as a Bun target.
	private static int Cleared()
	{
		// Only keys starting with "Bun" are summed, so rescued pets under "Pet" are not counted as
		// cleared tiles.
		return BunTableController.Instance.targetProgress.Where(t => t.Key.StartsWith("Bun")).Sum(t => t.Value);
	}

	private static void Touch(int x, int y)
	{
		// This skips Player.Command and hits the tile directly, so a test can flip a guard flag
		// just before the touch and restore it just after.
		Cell(x, y).Bun.gameObject.SendMessage("OnMouseDown");
	}

	[Fact]
	public void ShowFps_ShowsTheMeanRateEachHalfSecond_AndCapsAt60()
	{
		// Starting from 30 shows that the 60 checked later was set by the scene.
		Application.targetFrameRate = 30;
		NewLevel(false);
		for (int i = 0; i < 24; i++) {
			// 24 steps of 0.02 s make 0.48 s, which is under half a second, so no rate has been
			// shown yet.
			Engine.Step(0.02f);
		}
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Null(GameObject.Find("FPS").guiText.text);
		Engine.Step(0.02f);
		Engine.Step(0.02f);
		// After 26 steps, 0.52 s have passed; 26 frames in 0.52 s is a mean of 50.
		Assert.Equal("FPS 50.00", GameObject.Find("FPS").guiText.text);
	}

	[Fact]
	public void CreateLizi_EachSpawnerSpawnsItsPairOncePerLevelStart()
	{
		NewLevel(false);
		Player.Frame();
		List<GameObject> spawned = new List<GameObject>();
		foreach (string name in new[] { "LiziLeft_tx1", "LiziLeft_tx2", "LiziCenter_tx1", "LiziCenter_tx2", "LiziRight_tx1", "LiziRight_tx2" }) {
			spawned.Add(GameObject.Find(name + "(Clone)"));
		}
		Assert.DoesNotContain(null, spawned);
		// spawned[4] is LiziRight_tx1.
		Assert.Equal(-0.03f, spawned[4].transform.position.z, 4);
		// With the clones destroyed, one more frame must not bring them back, because each pair
		// spawns only once per level start.
		spawned.ForEach(UnityEngine.Object.Destroy);
		Player.Frame();
		Assert.Null(GameObject.Find("LiziLeft_tx1(Clone)"));
		Assert.Null(GameObject.Find("LiziRight_tx2(Clone)"));
	}

	[Fact]
	public void Tap_ClearsTheGroup_UsesAMove_FillsTheMeters_AndRefills()
	{
		NewLevel();
		// Starting the rocket meter high lets this single tap reach the full rocket_100 sprite and
		// show the Rocket.
		LoadingController.rocketScore = 980;
		// The tiles are kept before the tap so their new cells can be checked by identity after
		// the refill.
		SpriteBun above = Cell(2, 1).Bun;
		SpriteBun right = Cell(4, 0).Bun;
		Player.Command("tap 2 0");
		Assert.Equal(29, LoadingController.gameTarget.Rest);
		Assert.Equal(20UL, LoadingController.gameStatus.totalScore);
		Assert.Equal(2, BunTableController.Instance.targetProgress["Bun_Red"]);
		Assert.Equal("rocket_100", GameObject.Find("rocket_progress").GetComponent<UISprite>().spriteName);
		Assert.True(BunTableController.Instance.Rocket.activeSelf);
		Assert.Equal("20", GameObject.Find("ScoreLabel").GetComponent<UILabel>().text);
		// (2,0) takes the tile falling from above; (3,0), under the wall, the one on its right.
		Assert.Same(above, Cell(2, 0).Bun);
		Assert.Same(right, Cell(3, 0).Bun);
		Assert.Equal(new Vector3(240f, 0f, 0f).ToString(), right.transform.position.ToString());
		// No tile that is still showing may sit on a cell whose type is empty.
		Assert.DoesNotContain(Board(), c => c.Bun.Status != BunStatus.Empty && c.Type.Set == BunType.Empty);
		// Each cell and its tile must share one Type instance, not copies.
		Assert.All(Board(), c => Assert.Same(c.Type, c.Bun.Type));
	}

	[Fact]
	public void Tap_ALoneTileHintsAGroup_AndTheGuardsIgnoreTaps()
	{
		NewLevel();
		// A tap on a lone tile spends no move and lights a nearby group as a hint.
		Player.Command("tap 6 0");
		Assert.Equal(30, LoadingController.gameTarget.Rest);
		Assert.Equal(new[] { Cell(2, 0), Cell(3, 0) }, Board().Where(Lit));

		// Each guard is set for one touch and then reset: a non-zero row index, the Waiting
		// status, and a hidden target bar. None of the three touches may use a move.
		Player.Command("wait 10");
		LoadingController.curRowIndex = 1;
		Touch(2, 0);
		LoadingController.curRowIndex = 0;
		Player.Command("wait 10");
		LoadingController.gameStatus.playStatus = PlayStatus.Waiting;
		Touch(2, 0);
		LoadingController.gameStatus.playStatus = PlayStatus.Play;
		Player.Command("wait 10");
		LoadingController.isTargetBarShow = false;
		Touch(2, 0);
		LoadingController.isTargetBarShow = true;
		Assert.Equal(30, LoadingController.gameTarget.Rest);

		Player.Command("wait 10");
		Touch(2, 0);
		Touch(5, 0);
		// The two touches together are expected to use exactly one move.
		Assert.Equal(29, LoadingController.gameTarget.Rest);
	}

	/// <summary>
	/// Arguments are the tool, the drop cell, the cells it hits, and the PlayerPrefs key of its
	/// stock. The bird has no stock to spend.
	/// </summary>
	[Theory]
	[InlineData("bomb", 1, 1, 9, CoinDbo.KEY_TOOL_BOMB)]
	[InlineData("bomb", 3, 1, 8, CoinDbo.KEY_TOOL_BOMB)]
	[InlineData("thunder", 3, 2, 11, CoinDbo.KEY_TOOL_THUNDER)]
	[InlineData("balloon", 4, 0, 9, CoinDbo.KEY_TOOL_BALLOON)]
	[InlineData("bulldozer", 4, 2, 16, CoinDbo.KEY_TOOL_BULLDOZER)]
	[InlineData("bird", 4, 1, 6, null)]
	public void ToolDrop_HitsItsRange_SpendsOneFromStock_AndScores(string tool, int x, int y, int hits, string stock)
	{
		NewLevel();
		int before = stock == null ? 0 : PlayerPrefs.GetInt(stock);
		Player.Command("drag " + tool + " " + x + " " + y);
		// Each hit is worth 10 points, so the bomb at (1,1) gives 9 × 10 = 90.
		Assert.Equal((ulong)(10 * hits), LoadingController.gameStatus.totalScore);
		if (stock != null) {
			Assert.Equal(before - 1, PlayerPrefs.GetInt(stock));
		}
		// A tool dropped on the wall blasts round it and leaves the wall standing.
		Assert.Equal(BunEffect.Wall, Cell(3, 1).Type.Effect);
		Assert.DoesNotContain(Board(), c => c.Bun.Status != BunStatus.Empty && c.Type.Set == BunType.Empty);
	}

	[Fact]
	public void ToolPreview_LightsTheToolsRange_FollowsTheFinger_AndClears()
	{
		NewLevel();
		GuiDrag bomb = GameObject.Find("bomb").GetComponent<GuiDrag>();
		// A frame set empty still lights.
		Cell(0, 0).Frame.SetEmpty();
		// A bomb over (1,1) lights its full 3 by 3 square, which includes the emptied frame at
		// (0,0).
		bomb.OnTouchBun(Cell(1, 1).Bun.gameObject, GuiDrag.PHASE_START);
		Assert.Equal(9, Board().Count(Lit));
		bomb.OnTouchBun(Cell(7, 0).Bun.gameObject, GuiDrag.PHASE_DOWN);
		// At the corner (7,0) the square is cut to the four cells on the board.
		Assert.Equal(new[] { Cell(6, 0), Cell(6, 1), Cell(7, 0), Cell(7, 1) }, Board().Where(Lit));
		bomb.OnTouchBun(Cell(7, 0).Bun.gameObject, GuiDrag.PHASE_END);
		Assert.DoesNotContain(Board(), Lit);
	}

	[Fact]
	public void LifeCycle_LayersCounterMudGrassAndStep()
	{
		NewLevel();
		SpriteBun cage = Cell(2, 3).Bun, counter = Cell(3, 3).Bun, mud = Cell(2, 4).Bun, grass = Cell(1, 3).Bun;
		Player.Command("tap 3 3");
		Assert.Equal((BunEffect.Cage, 1), (cage.Type.Effect, cage.Type.Count));
		Assert.Equal((BunEffect.Counter, 1), (counter.Type.Effect, counter.Type.Count));
		Assert.Equal("counter_red", counter.GetComponent<tk2dSprite>().CurrentSpriteName);
		Assert.Equal("1", counter.CornerSprite.CurrentSpriteName);
		Assert.Equal((BunEffect.Mud, 1), (mud.Type.Effect, mud.Type.Count));
		Assert.Equal("mud_1", Cell(2, 4).Frame.transform.Find("SpriteBunBoard").GetComponent<tk2dSprite>().CurrentSpriteName);
		Assert.Equal((BunEffect.Grass, 1), (grass.Type.Effect, grass.Type.Count));
		// The Step tile adds its 3 moves back.
		Assert.Equal(32, LoadingController.gameTarget.Rest);
		Assert.Equal(1, Cleared());
	}

	[Fact]
	public void LifeCycle_BugSpreadsOnlyAfterTheSecondMove()
	{
		NewLevel();
		Player.Command("tap 2 0");
		// After one move the bug has not yet spread.
		Assert.Single(Board(), c => c.Type.Effect == BunEffect.Bug);
		Player.Command("tap 5 0");
		Assert.Equal(2, Board().Count(c => c.Type.Effect == BunEffect.Bug));
	}

	[Fact]
	public void LifeCycle_APetReachingRow0IsRescued()
	{
		NewLevel();
		Player.Command("tap 7 0");
		Assert.Equal(1, BunTableController.Instance.targetProgress["Pet"]);
		Assert.Equal(BunEffect.Pet, Cell(0, 5).Type.Effect);
	}

	[Fact]
	public void LifeCycle_TheBombsChain_AndASecondAddsTimeInGrassMode()
	{
		NewLevel();
		LoadingController.gameTarget = new Target { Set = TargetSet.Grass, Total = 60, Rest = 60 };
		Player.Command("tap 5 0");
		// The pair, then the bomb's square round (5,1): the Second among them adds 5.
		Assert.Equal(9, Cleared());
		// 65 is the 60 plus the Second's 5, so this tap takes nothing from Rest in Grass mode.
		Assert.Equal(65, LoadingController.gameTarget.Rest);
		Assert.Equal(0UL, LoadingController.gameStatus.totalScore);
	}

	[Fact]
	public void LifeCycle_PushSweepsItsRowAndTheRowBelow()
	{
		NewLevel();
		Player.Command("tap 0 1");
		Assert.Equal(160UL, LoadingController.gameStatus.totalScore);
		// Rows 1 and 0 but the wall (14), the push tile, the bomb's three on row 2, and the pet that
		// then falls to row 0.
		Assert.Equal(19, Cleared());
		Assert.Equal(1, BunTableController.Instance.targetProgress["Pet"]);
		Assert.Equal(PlayStatus.Play, LoadingController.gameStatus.playStatus);

		// On a level six columns wide the sweep ends at column 5.
		string level = Path.Combine(AppContext.BaseDirectory, "Resources", "level.txt");
		string text = File.ReadAllText(level);
		// Each row keeps only its first six tokens, making the level six columns wide.
		File.WriteAllLines(level, text.Trim().Split('\n').Select(l => string.Join(" ", l.Split(' ', StringSplitOptions.RemoveEmptyEntries).Take(6))));
		try {
			NewLevel();
			Player.Command("tap 0 1");
			Assert.Equal(PlayStatus.Play, LoadingController.gameStatus.playStatus);
			Assert.Equal(13, Cleared());
		}
		finally {
			// The original level is put back in finally, so later tests read it even if an
			// assertion fails.
			File.WriteAllText(level, text);
		}
	}

	[Fact]
	public void SuccessDialog_ShrinksItsNinePartsOnAwake()
	{
		NewLevel(false);
		Player.Frame();
		foreach (string part in new[] { "starLabel", "starText", "coinLabel", "coinText", "firstBtn", "secondBtn", "thirdBtn", "SpriteUp", "SpriteDown" }) {
			Assert.Equal(0.0001f, GameObject.Find(part).transform.localScale.x);
		}
	}

	[Fact]
	public void Leaderboard_SortsCapsRanksDeletes_AndSavesEncrypted()
	{
		// The second argument caps the board at three records, so the 50 added last is dropped.
		SyvolinLocalLeaderboard board = new SyvolinLocalLeaderboard("board.dat", 3);
		Assert.Empty(board.MyList);
		board.AddNewRecord(100, "ann");
		board.AddNewRecord(300, "bob");
		board.AddNewRecord(200, "cy");
		board.AddNewRecord(50, "dee");
		Assert.Equal(new ulong[] { 300, 200, 100 }, board.MyList.Select(r => r.GetScore));
		// 250 would rank at index 1, after 300. 100 gets -1 because it does not beat the lowest
		// score on the full board.
		Assert.Equal(1, board.GetRankWithScore(250));
		Assert.Equal(-1, board.GetRankWithScore(100));
		Assert.Equal(200UL, board.GetScoreByIndex(1));
		// An index past the end gives 0, not an exception.
		Assert.Equal(0UL, board.GetScoreByIndex(3));
		board.DelRecordByIndex(0);
		Assert.True(board.SaveDataToFile());
		// The field name must not appear in the file as plain text.
		Assert.DoesNotContain("userName", File.ReadAllText(Path.Combine(Application.persistentDataPath, "board.dat")));

		// A new instance reads the file back, so the deletion of 300 and the order that was saved
		// both persist.
		SyvolinLocalLeaderboard again = new SyvolinLocalLeaderboard("board.dat", 3);
		Assert.Equal(new[] { "cy", "ann" }, again.MyList.Select(r => r.GetName));
		Assert.Equal(new ulong[] { 200, 100 }, again.MyList.Select(r => r.GetScore));
	}

	[Fact]
	public void Tutorial_HandShowsOnceTheTargetBarEnds_OnLevel1WithScore0Only()
	{
		NewLevel(false);
		Player.Frame();
		Transform hand = GameObject.Find("TeachHand").transform;
		// Before the target bar has run, the hand waits at x 10000, off screen.
		Assert.Equal(10000f, hand.localPosition.x);
		Player.Settle();
		Assert.Equal(new Vector3(0, 0, 272.8295f).ToString(), hand.localPosition.ToString());
		// A non-zero score sends the hand away again and hides the target panel.
		LoadingController.gameStatus.totalScore = 10;
		Player.Frame();
		Assert.Equal(10000f, hand.localPosition.x);
		Assert.False(GameObject.Find("TeachControl").GetComponent<TeachControl>().panelTarget.activeSelf);
	}

	[Fact]
	public void TeachLevel_Level0MovesTheHandOffScreen()
	{
		NewLevel(false);
		Player.Frame();
		Assert.Equal(new Vector3(10000, 10, 0).ToString(), GameObject.Find("TeachHand").transform.position.ToString());
		PlayerPrefs.SetInt("LEVEL_DEX", 1);
		NewLevel(false);
		Player.Frame();
		// LEVEL_DEX is reset before the assertion, so a failure here cannot leave later tests on
		// level 1.
		PlayerPrefs.SetInt("LEVEL_DEX", 0);
		Assert.Equal(0f, GameObject.Find("TeachHand").transform.position.x);
	}

	[Fact]
	public void Start_ReadsCommandsAndPrintsTheBoard()
	{
		StringWriter output = new StringWriter();
		// "jump" is not a command, and "tap 3 3" comes after "quit", so it must never run; the
		// check that "score 30 " never appears proves this.
		Console.SetIn(new StringReader("tap 2 0\njump\ntap 7 3\nrecord ann\nquit\ntap 3 3\n"));
		Console.SetOut(output);
		NewLevel(false);
		Player.Main();
		// A new auto-flushing writer puts output back on the real console for later tests.
		Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
		string[] lines = output.ToString().Split('\n');
		Assert.StartsWith("5 pet", lines[1]);
		Assert.Contains("5 pet", lines[12]);
		Assert.Contains("score 20   moves left 29   rocket rocket_0   brid brid_0", output.ToString());
		// The usage text is expected to be printed twice.
		Assert.Equal(2, lines.Count(l => l.StartsWith(Player.Usage)));
		Assert.Contains("1. ann 20", lines);
		Assert.DoesNotContain("score 30 ", output.ToString());
	}
}
