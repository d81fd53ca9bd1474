using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The board: builds the grid from the level file, finds the tiles a tap or a tool hits, refills the
/// cleared cells and plays the board's sounds. Row 0 is the bottom row; tiles fall towards it.
/// </summary>
public class BunTableController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. SpriteBun's Type setter calls through it, so the board must wake before any
	/// tile's Type is assigned.
	/// </summary>
	public static BunTableController Instance;
	
	public static Vector3 normalScaleVector3 = new Vector3(1f, 1f, 1f);
	
	#region ---Attribute---
	
	// 方块间距
	public float cellSize = 80f;
	// 推土机扫过一行的时间(s)
	public float pushTime = 0.5f;
	
	public GameObject Rocket;
	public GameObject Sparks;
	public GameObject BridSparks;
	public GameObject BridLightn;
	public UISprite Brid;
	// 点错时提示可消除的方块
	public bool PlayYes = true;
	
	public AudioClip blocksmatched;
	public AudioClip blockturn;
	public AudioClip bombexplosion;
	public AudioClip electricity;
	public AudioClip diggerRolling;
	public AudioClip brid;
	public AudioClip rocketStart;
	public AudioClip growing;
	public AudioClip unlock;
	public AudioClip timeadded;
	public AudioClip scoreadded;
	
	// 关卡目标的进度
	public Dictionary<string, int> targetProgress = new Dictionary<string, int>();
	
	private AudioSource audioSource;
	/// <summary>
	/// Indexed grid[x, y], with x the column and y the row counted from the bottom; GetLength(0) is
	/// the column count.
	/// </summary>
	private GridCell[,] grid;
	/// <summary>
	/// Cells whose frame is lit, so endEffectGroup turns off exactly those and no others.
	/// </summary>
	private ArrayList litCells = new ArrayList();
	
	#endregion
	
	void Awake()
	{
		Instance = this;
	}
	
	void Start()
	{
		// Loading while the grid is built holds every new tile in Born. The busy count is reset
		// for the new board.
		LoadingController.gameStatus.playStatus = PlayStatus.Loading;
		LoadingController.runingBunCount = 0;
		audioSource = GetComponent<AudioSource>();
		
		// 关卡文件: 一行一排, 顶排在前; 每格 Effect[.Set[.Count]], "." 为空
		TextAsset level = Resources.Load("level") as TextAsset;
		// Trim drops trailing blank lines, so no empty top row is read. The first line sets the
		// column count, and every later line needs at least that many cells or cells[x] is out of
		// range.
		string[] lines = level.text.Trim().Split('\n');
		int rows = lines.Length;
		int columns = lines[0].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length;
		LoadingController.gameSize = new GameSizeItem(columns, rows);
		grid = new GridCell[columns, rows];
		
		for (int y = 0; y < rows; y++) {
			// The file lists the top row first, so with 9 rows the first line fills y = 8. '\r' is
			// a separator, so files with CRLF line ends parse too.
			string[] cells = lines[rows - 1 - y].Split(new char[] { ' ', '\r' }, StringSplitOptions.RemoveEmptyEntries);
			for (int x = 0; x < columns; x++) {
				GridCell cell = new GridCell();
				grid[x, y] = cell;
				
				GameObject frame = new GameObject("SpriteBunFrame");
				frame.transform.parent = transform;
				// The frame sits 1 further along z than its tile, behind it.
				frame.transform.position = GetCellPosition(x, y) + new Vector3(0f, 0f, 1f);
				frame.AddComponent<tk2dSprite>();
				cell.Frame = frame.AddComponent<SpriteBunFrame>();
				GameObject board = new GameObject("SpriteBunBoard");
				board.AddComponent<tk2dSprite>();
				board.transform.parent = frame.transform;
				board.transform.localPosition = new Vector3(0f, 0f, 0f);
				
				GameObject tile = new GameObject("SpriteBun");
				tile.transform.parent = transform;
				tile.transform.position = GetCellPosition(x, y);
				tile.transform.localScale = normalScaleVector3;
				tile.AddComponent<tk2dSprite>();
				GameObject corner = new GameObject("Corner");
				corner.transform.parent = tile.transform;
				SpriteBun bun = tile.AddComponent<SpriteBun>();
				bun.CornerSprite = corner.AddComponent<tk2dSprite>();
				// X and Y are set before Type because the Type setter writes into grid[X, Y].
				// cell.Bun is in place first for the same reason.
				bun.X = x;
				bun.Y = y;
				cell.Bun = bun;
				bun.Type = GetTypeByName(cells[x]);
				// A hole goes from Born to Empty, which leaves the busy count untouched.
				if (cells[x] == ".") {
					bun.Status = BunStatus.Empty;
				}
			}
		}
		// Play is set only after every tile exists, so each tile's OnBunBorn then turns it Yes.
		LoadingController.gameStatus.playStatus = PlayStatus.Play;
	}
	
	void Update()
	{
		// Nothing updates or refills while Loading or Waiting, and Waiting covers a bulldozer
		// sweep.
		if (LoadingController.gameStatus.playStatus != PlayStatus.Play) {
			return;
		}
		foreach (GridCell cell in grid) {
			if (cell.Type.Effect == BunEffect.Pet && cell.Bun.Status == BunStatus.Yes) {
				cell.Bun.updatePetFace();
			}
		}
		// 棋盘静止时补充被消除的格子
		if (LoadingController.runingBunCount == 0) {
			// Filling waits until no tile is busy, so no tile moves into a cell that is still
			// being cleared.
			FillBoard();
		}
	}
	
	#region --- Grid ---
	
	/// <summary>
	/// Parses one cell word. "Cage.Red.2" gives effect Cage, colour Red, count 2. Missing parts
	/// give Other and 0, and a name not in the enums makes Enum.Parse throw.
	/// </summary>
	private TypeSet GetTypeByName(string name)
	{
		if (name == ".") {
			// A hole has the same type as a cleared cell but stays in Empty status, so IsCleared
			// skips it.
			return new TypeSet(BunEffect.Bun, BunType.Empty, BunAction.Move, 0);
		}
		string[] parts = name.Split('.');
		BunEffect effect = (BunEffect)Enum.Parse(typeof(BunEffect), parts[0]);
		BunType set = parts.Length > 1 ? (BunType)Enum.Parse(typeof(BunType), parts[1]) : BunType.Other;
		int count = parts.Length > 2 ? int.Parse(parts[2]) : 0;
		BunAction action = BunAction.Move;
		// These five effects are locked: FillBoard never drops them, and a column's fall stops
		// under them.
		if (effect == BunEffect.Wall || effect == BunEffect.Bug || effect == BunEffect.Grass || effect == BunEffect.Guid || effect == BunEffect.Mud) {
			action = BunAction.Locked;
		}
		return new TypeSet(effect, set, action, count);
	}
	
	private Vector3 GetCellPosition(int x, int y)
	{
		// With cellSize 80, cell (2, 3) sits 160 right of and 240 above the board's origin.
		return transform.position + new Vector3(x * cellSize, y * cellSize, 0f);
	}
	
	public GridCell GetGridCellByXY(int x, int y)
	{
		// Out of range gives null, never an exception. The neighbour and sweep code relies on that
		// at the edges.
		if (x < 0 || y < 0 || x >= grid.GetLength(0) || y >= grid.GetLength(1)) {
			return null;
		}
		return grid[x, y];
	}
	
	public void SetGridCellType(int x, int y, TypeSet type)
	{
		GridCell cell = GetGridCellByXY(x, y);
		if (cell != null) {
			cell.Type = type;
		}
	}
	
	private ArrayList GetNeighbourCells(int x, int y)
	{
		ArrayList list = new ArrayList();
		// Left, right, below and above. Cells on an edge get three and corner cells two.
		foreach (GridCell cell in new GridCell[] { GetGridCellByXY(x - 1, y), GetGridCellByXY(x + 1, y), GetGridCellByXY(x, y - 1), GetGridCellByXY(x, y + 1) }) {
			if (cell != null) {
				list.Add(cell);
			}
		}
		return list;
	}
	
	// 旁边有方块消除时会受影响的格子: 虫子, 锁住的草和导向
	public ArrayList GetNextCells(int x, int y)
	{
		ArrayList list = new ArrayList();
		foreach (GridCell cell in GetNeighbourCells(x, y)) {
			if (cell.Bun.Status != BunStatus.Yes) {
				continue;
			}
			if (cell.Type.Effect == BunEffect.Bug
			    || (cell.Type.Action == BunAction.Locked && (cell.Type.Effect == BunEffect.Grass || cell.Type.Effect == BunEffect.Guid))) {
				list.Add(cell);
			}
		}
		return list;
	}
	
	// 虫子蔓延的目标: 随机一个旁边静止的普通彩色方块
	public GridCell GetBugSonCell(int x, int y)
	{
		ArrayList list = new ArrayList();
		foreach (GridCell cell in GetNeighbourCells(x, y)) {
			if (cell.Bun.Status == BunStatus.Yes && cell.Type.Effect == BunEffect.Bun && IsColour(cell.Type.Set)) {
				list.Add(cell);
			}
		}
		if (list.Count == 0) {
			return null;
		}
		// The integer Random.Range excludes its upper bound, so every neighbour found can be
		// picked.
		return (GridCell)list[UnityEngine.Random.Range(0, list.Count)];
	}
	
	private bool IsColour(BunType set)
	{
		return set != BunType.Empty && set != BunType.Other;
	}
	
	private bool IsCleared(GridCell cell)
	{
		// A cleared cell is a colourless plain tile at rest, and FillBoard refills only these.
		return cell.Bun.Status == BunStatus.Yes && cell.Type.Effect == BunEffect.Bun && cell.Type.Set == BunType.Empty;
	}
	
	#endregion
	
	#region --- Hit ---
	
	// 带颜色, 可以被点击消除的方块
	private bool IsHitable(GridCell cell)
	{
		BunEffect effect = cell.Type.Effect;
		// Coloured cages, wood, counters and mud join groups. Only pets, walls, bugs, grass and
		// guid never do.
		return cell.Bun.Status == BunStatus.Yes && IsColour(cell.Type.Set)
			&& effect != BunEffect.Pet && effect != BunEffect.Wall && effect != BunEffect.Bug
			&& effect != BunEffect.Grass && effect != BunEffect.Guid;
	}
	
	// 与该方块相连的同色方块
	private ArrayList GetHitGroup(SpriteBun bun)
	{
		ArrayList group = new ArrayList();
		GridCell first = grid[bun.X, bun.Y];
		if (!IsHitable(first)) {
			return group;
		}
		group.Add(first);
		// group is also the queue. The loop picks up cells added during it, and Contains keeps
		// each cell in once.
		for (int i = 0; i < group.Count; i++) {
			GridCell cell = (GridCell)group[i];
			foreach (GridCell next in GetNeighbourCells(cell.Bun.X, cell.Bun.Y)) {
				// Matched against the first cell's colour, so a group is always one colour.
				if (!group.Contains(next) && IsHitable(next) && next.Type.Set == first.Type.Set) {
					group.Add(next);
				}
			}
		}
		return group;
	}
	
	private void KillBun(SpriteBun bun)
	{
		// 泥直接进入 Died, 由 OnBunDied 减少层数
		if (bun.Type.Effect == BunEffect.Mud) {
			bun.Status = BunStatus.Died;
			return;
		}
		if (bun.Type.Effect == BunEffect.Counter) {
			// Each hit takes one off a counter's count here; OnBunCounterDecrease only redraws it.
			bun.Type = new TypeSet(bun.Type.Effect, bun.Type.Set, bun.Type.Action, bun.Type.Count - 1);
		}
		bun.Status = BunStatus.Die;
	}
	
	private int KillCells(ArrayList cells)
	{
		foreach (GridCell cell in cells) {
			KillBun(cell.Bun);
		}
		// Returns the number of cells sent to Die (or Died for mud), whatever they do next.
		return cells.Count;
	}
	
	public int OnBunHit(SpriteBun bun)
	{
		ArrayList group = GetHitGroup(bun);
		// A lone tile is no match: nothing is killed and 0 is returned.
		if (group.Count < 2) {
			return 0;
		}
		KillCells(group);
		// 这一步之后虫子可以蔓延一次
		LoadingController.checkBugAfterHit = 1;
		LoadingController.hitAfterHasBugDied = false;
		// Also lets OnBunYes try a spread; clearing it ends that chance.
		SpriteBun.isOK = true;
		return group.Count;
	}
	
	// 道具或特效在 (x, y) 会消除的格子
	private ArrayList GetEffectCells(BunEffect effect, int x, int y)
	{
		ArrayList list = new ArrayList();
		// Colour uses the colour of the tile at (x, y). An uncoloured tile there hits nothing.
		BunType colour = grid[x, y].Type.Set;
		foreach (GridCell cell in grid) {
			int cx = cell.Bun.X;
			int cy = cell.Bun.Y;
			bool inRange = false;
			switch (effect) {
			case BunEffect.Bomb:
				// A 3 by 3 square. At (4, 4) it reaches columns 3..5 and rows 3..5, up to 9 cells.
				inRange = Mathf.Abs(cx - x) <= 1 && Mathf.Abs(cy - y) <= 1;
				break;
			case BunEffect.Cross:
				inRange = cx == x || cy == y;
				break;
			case BunEffect.Colour:
				inRange = IsColour(colour) && cell.Type.Set == colour;
				break;
			case BunEffect.Brid:
				// The whole column x.
				inRange = cx == x;
				break;
			case BunEffect.Push:
				// Row y and the row below it; on row 0, the row above instead.
				inRange = cy == y || cy == (y > 0 ? y - 1 : y + 1);
				break;
			}
			// Walls, pets, holes, cleared cells and tiles already busy are never included.
			if (inRange && cell.Bun.Status == BunStatus.Yes && !IsCleared(cell)
			    && cell.Type.Effect != BunEffect.Wall && cell.Type.Effect != BunEffect.Pet) {
				list.Add(cell);
			}
		}
		return list;
	}
	
	public int SetGridCellBomb(int x, int y)
	{
		return KillCells(GetEffectCells(BunEffect.Bomb, x, y));
	}
	
	public int SetGridCellCross(int x, int y)
	{
		return KillCells(GetEffectCells(BunEffect.Cross, x, y));
	}
	
	public int SetGridCellColour(int x, int y)
	{
		return KillCells(GetEffectCells(BunEffect.Colour, x, y));
	}
	
	public int SetGridCellBrid(int x, int y)
	{
		return KillCells(GetEffectCells(BunEffect.Brid, x, y));
	}
	
	public int SetGridCellPush(int x, int y)
	{
		return KillCells(GetEffectCells(BunEffect.Push, x, y));
	}
	
	public void DoPushEffectFromLeft(GameObject effect, Vector3 end, int x, int y)
	{
		// Both sweeps run the same coroutine; its name does not choose the direction.
		StartCoroutine(DoPushEffectFromRight(effect, end, x, y));
	}
	
	// 球滚到行尾, 消除这一行
	public IEnumerator DoPushEffectFromRight(GameObject effect, Vector3 end, int x, int y)
	{
		Hashtable ht = new Hashtable();
		ht.Add("Time", pushTime);
		ht.Add("EaseType", iTween.EaseType.easeInCubic);
		ht.Add("path", new Vector3[] { effect.transform.position, end });
		iTween.MoveTo(effect, ht);
		// Cells are killed only after the ball arrives, pushTime (0.5 s) after the start.
		yield return new WaitForSeconds(pushTime);
		
		foreach (GridCell cell in GetEffectCells(BunEffect.Push, x, y)) {
			// Of the two rows GetEffectCells returns, only row y is killed, so each sweep clears
			// its own row.
			if (cell.Bun.Y == y) {
				KillBun(cell.Bun);
			}
		}
		Destroy(effect);
		// Each sweep ends by reopening Play. With two sweeps of the same length, the first to
		// finish does it.
		LoadingController.gameStatus.playStatus = PlayStatus.Play;
	}
	
	#endregion
	
	#region --- Fill ---
	
	// 逐列从底排往上: 上方最近的可移动方块掉下来 (越过已消除的格子和空格, 遇到锁住的方块停止);
	// 锁住的方块下面的格子从右边取方块; 上方什么都没有的格子重生.
	private void FillBoard()
	{
		int columns = grid.GetLength(0);
		int rows = grid.GetLength(1);
		for (int x = 0; x < columns; x++) {
			for (int y = 0; y < rows; y++) {
				if (!IsCleared(grid[x, y])) {
					continue;
				}
				int up = y + 1;
				// Cleared cells and holes above are passed over while looking for a tile.
				while (up < rows && (IsCleared(grid[x, up]) || grid[x, up].Bun.Status == BunStatus.Empty)) {
					up++;
				}
				// With nothing above, the cleared tile itself is put one row above the top and
				// reborn, falling into place.
				if (up == rows) {
					SpriteBun bun = grid[x, y].Bun;
					bun.TargetPosition = GetCellPosition(x, y);
					bun.transform.position = GetCellPosition(x, rows);
					bun.Status = BunStatus.Reborn;
				}
				else if (grid[x, up].Type.Action == BunAction.Move) {
					// Only a movable tile at rest falls.
					if (grid[x, up].Bun.Status == BunStatus.Yes) {
						SwapBun(x, up, x, y, BunStatus.Fall);
					}
				}
				else if (x + 1 < columns && grid[x + 1, y].Bun.Status == BunStatus.Yes
				         && grid[x + 1, y].Type.Action == BunAction.Move && !IsCleared(grid[x + 1, y])) {
					// Under a lock, the tile comes in from the right. The last column has no right
					// neighbour, so the cell stays cleared.
					SwapBun(x + 1, y, x, y, BunStatus.Left);
				}
			}
		}
	}
	
	// 方块从 from 移到已消除的 to, 已消除的方块换到 from
	private void SwapBun(int fromX, int fromY, int toX, int toY, BunStatus status)
	{
		// The two tiles trade cells, and each cell's Type is copied from its new tile so the grid
		// matches. The cleared tile jumps to from at once and can be filled in the same pass.
		SpriteBun mover = grid[fromX, fromY].Bun;
		SpriteBun cleared = grid[toX, toY].Bun;
		
		cleared.transform.position = GetCellPosition(fromX, fromY);
		cleared.X = fromX;
		cleared.Y = fromY;
		grid[fromX, fromY].Bun = cleared;
		grid[fromX, fromY].Type = cleared.Type;
		
		mover.X = toX;
		mover.Y = toY;
		grid[toX, toY].Bun = mover;
		grid[toX, toY].Type = mover.Type;
		mover.TargetPosition = GetCellPosition(toX, toY);
		mover.Status = status;
	}
	
	#endregion
	
	#region --- Frame ---
	
	private void LightCells(ArrayList cells)
	{
		foreach (GridCell cell in cells) {
			setFrameBackground(cell.Bun.X, cell.Bun.Y, true);
			litCells.Add(cell);
		}
	}
	
	// 拖动道具时, 提示道具会消除的格子
	public void updateEffectGroup(SpriteBun bun, BunEffect effect)
	{
		endEffectGroup();
		LightCells(GetEffectCells(effect, bun.X, bun.Y));
	}
	
	public void endEffectGroup()
	{
		foreach (GridCell cell in litCells) {
			cell.Frame.SetBackground(false);
		}
		litCells.Clear();
	}
	
	// 点错时, 提示一组可以消除的方块
	public void HitWrongTips(SpriteBun bun)
	{
		endEffectGroup();
		// Lights the first group of two or more in grid order, column 0 from the bottom up first.
		// A board with no match lights nothing.
		foreach (GridCell cell in grid) {
			ArrayList group = GetHitGroup(cell.Bun);
			if (group.Count > 1) {
				LightCells(group);
				return;
			}
		}
	}
	
	public void setFrameBackground(int x, int y, bool isSet)
	{
		grid[x, y].Frame.SetBackground(isSet);
	}
	
	// 格子底板显示这一层, 如 "mud_2"
	public void SetFrameType(int x, int y, TypeSet type)
	{
		tk2dSprite board = grid[x, y].Frame.transform.Find("SpriteBunBoard").GetComponent<tk2dSprite>();
		// The sprite name is the effect and count, lower-cased: Mud with count 2 gives "mud_2".
		board.SwitchCollectionAndSprite(board.collection, board.GetSpriteIdByName((type.Effect + "_" + type.Count).ToLower()));
	}
	
	#endregion
	
	// 关卡目标: 按效果 (和颜色) 累计
	public void SetGameTarget(BunEffect effect, BunType set, int count)
	{
		// Keys look like "Bun_Red" for a colour and "Cage" for Other or Empty. TryGetValue leaves
		// total at 0 for a new key, so counts start from zero.
		string key = IsColour(set) ? effect + "_" + set : effect.ToString();
		int total;
		targetProgress.TryGetValue(key, out total);
		targetProgress[key] = total + count;
	}
	
	#region --- Sound ---
	
	public void PlayBlocksmatched()
	{
		// PlayOneShot layers each sound over any still playing.
		audioSource.PlayOneShot(blocksmatched);
	}
	
	public void PlayBlockturn()
	{
		audioSource.PlayOneShot(blockturn);
	}
	
	public void PlayBombexplosion()
	{
		audioSource.PlayOneShot(bombexplosion);
	}
	
	public void PlayElectricity()
	{
		audioSource.PlayOneShot(electricity);
	}
	
	public void PlayDiggerRolling()
	{
		audioSource.PlayOneShot(diggerRolling);
	}
	
	public void PlayBrid()
	{
		audioSource.PlayOneShot(brid);
	}
	
	public void PlayRocketStart()
	{
		audioSource.PlayOneShot(rocketStart);
	}
	
	public void PlayGrowing()
	{
		audioSource.PlayOneShot(growing);
	}
	
	public void PlayUnlock()
	{
		audioSource.PlayOneShot(unlock);
	}
	
	public void PlayTimeadded()
	{
		audioSource.PlayOneShot(timeadded);
	}
	
	public void PlayScoreadded()
	{
		audioSource.PlayOneShot(scoreadded);
	}
	
	#endregion
}
