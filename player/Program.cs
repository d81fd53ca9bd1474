// The start. It does the engine's part and no more: builds the level's scene, steps its frames, hands
// the player's commands from standard input to the game as touches, and prints the board after each.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Player
{
	/// <summary>
	/// Returned for any line no command matches. That includes a tap on a hole or off the board,
	/// and a drag of an unknown tool.
	/// </summary>
	public const string Usage = "commands: tap X Y | drag bomb|thunder|balloon|bulldozer|bird X Y | wait N | record NAME | quit";
	
	// 商店道具所在的层, 大于 1 才算拖动道具
	public const int ToolLayer = 8;
	
	// 目标栏动画的长度(s)
	public static float targetBarTime = 1f;
	
	private static Animation targetBar;
	private static float targetBarEnd;
	
	public static void Main()
	{
		// The first printout comes after one settle, so the level has loaded and its tiles are at
		// rest.
		BuildScene();
		Settle();
		Console.WriteLine(Board());
		string line;
		// Reading stops at end of input, or at a line that is "quit" apart from surrounding
		// spaces.
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
			Console.WriteLine(Command(line));
		}
	}
	
	public static void BuildScene()
	{
		Engine.Clear();
		Camera camera = new GameObject("Camera").AddComponent<Camera>();
		UILabel score = Label("ScoreLabel", "0");
		GameLevelController level = new GameObject("GameLevel").AddComponent<GameLevelController>();
		level.GameCamera = camera;
		// GameLevelController.Update writes the total score into this label every frame, so it
		// must be set before the first frame.
		level.scoreLabel = score;
		
		// OnMouseDown and Board look these two sprites up by name each time, so the object names
		// must stay exactly as written.
		UISprite rocket = new GameObject("rocket_progress").AddComponent<UISprite>();
		rocket.spriteName = "rocket_0";
		UISprite brid = new GameObject("Sprit_brid").AddComponent<UISprite>();
		brid.spriteName = "brid_0";
		
		GameObject table = new GameObject("BunTable");
		// BunTableController.Start reads this AudioSource with GetComponent, so it is added before
		// the controller.
		table.AddComponent<AudioSource>();
		BunTableController board = table.AddComponent<BunTableController>();
		// 音效和火箭, 小鸟的特效
		foreach (FieldInfo field in typeof(BunTableController).GetFields()) {
			// Every public AudioClip field gets a clip named after the field, so Board can print
			// that name as the last sound. GameObject fields get an inactive object, which
			// OnMouseDown switches on when a meter fills.
			if (field.FieldType == typeof(AudioClip)) {
				field.SetValue(board, new AudioClip { name = field.Name });
			}
			else if (field.FieldType == typeof(GameObject)) {
				GameObject part = new GameObject(field.Name);
				part.SetActive(false);
				field.SetValue(board, part);
			}
		}
		board.Brid = brid;
		new GameObject("LabelBar").AddComponent<BunLabelBarController>();
		
		GameObject panel = new GameObject("TargetPanel");
		panel.AddComponent<TargetBarPositionStatus>().panelTarget = panel.AddComponent<UIPanel>();
		targetBar = panel.AddComponent<Animation>();
		targetBar.Play();
		// Frame stops the bar's animation once targetBarTime (1 s) has passed from here.
		targetBarEnd = Time.time + targetBarTime;
		
		TeachControl teach = new GameObject("TeachControl").AddComponent<TeachControl>();
		teach.current_level = Label("LevelLabel", "1");
		teach.current_score = score;
		teach.Collider_obj = new GameObject("TeachCollider");
		teach.handmove = new GameObject("TeachHand");
		teach.panelTarget = new GameObject("TeachPanel");
		new GameObject("TeachLevel").AddComponent<TeachLevel>().HandObj = teach.handmove;
		
		GameObject fps = new GameObject("FPS");
		fps.AddComponent<GUIText>();
		fps.AddComponent<ShowFPS>();
		
		Spawner("LiziLeft").isleft = true;
		Spawner("LiziCenter").isCenter = true;
		Spawner("LiziRight").isRight = true;
		
		SuccessDialogLogic dialog = new GameObject("SuccessDialog").AddComponent<SuccessDialogLogic>();
		// DeclaredOnly leaves inherited public fields alone. Every public field declared on
		// SuccessDialogLogic must accept a GameObject, or SetValue throws.
		foreach (FieldInfo field in typeof(SuccessDialogLogic).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
			field.SetValue(dialog, new GameObject(field.Name));
		}
		
		foreach (string name in new string[] { GuiDrag.SHOP_ITEM_BOMB, GuiDrag.SHOP_ITEM_CROSS, GuiDrag.SHOP_ITEM_COLOR, GuiDrag.SHOP_ITEM_PUSH, GuiDrag.SHOP_ITEM_BRID }) {
			// Each tool is named after its shop item. "drag NAME" finds it with GameObject.Find,
			// and GetEffectByName maps the same name to an effect.
			GameObject tool = new GameObject(name);
			// Layer 8 is above 1, so OnTouchEvent treats touches from these objects as tool drags.
			tool.layer = ToolLayer;
			tool.AddComponent<GuiDrag>();
		}
	}
	
	private static UILabel Label(string name, string text)
	{
		UILabel label = new GameObject(name).AddComponent<UILabel>();
		label.text = text;
		return label;
	}
	
	private static CreateLIZi Spawner(string name)
	{
		CreateLIZi spawner = new GameObject(name).AddComponent<CreateLIZi>();
		spawner.tx1 = new GameObject(name + "_tx1");
		spawner.tx2 = new GameObject(name + "_tx2");
		return spawner;
	}
	
	public static void Frame()
	{
		// A fixed step of 1/targetFrameRate. With the 60 set by ShowFPS.Awake, each frame advances
		// about 0.0167 s.
		Engine.Step(1f / Application.targetFrameRate);
		if (targetBar.isPlaying && Time.time >= targetBarEnd) {
			targetBar.Stop();
		}
	}
	
	// Frames until the board is at rest (in play, the target bar shown and no tile busy, two frames
	// running), and at least the moment a finger takes between touches.
	public static void Settle()
	{
		int quiet = 0;
		// The 3000-frame cap, 50 s at 60 fps, ends a board that never rests. At least 8 frames
		// always run, about 0.133 s at 60 fps, which is more than OnMouseDown's 0.1 s gap between
		// taps.
		for (int i = 0; i < 3000 && (quiet < 2 || i < 8); i++) {
			Frame();
			bool rest = LoadingController.gameStatus.playStatus == PlayStatus.Play && LoadingController.runingBunCount == 0 && LoadingController.isTargetBarShow;
			// A busy frame resets the run, so the rest must hold for two frames in a row.
			quiet = rest ? quiet + 1 : 0;
		}
	}
	
	public static string Command(string line)
	{
		// Runs of spaces and tabs count as one separator. An empty line gives no words and gets
		// the usage reply.
		string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		SpriteBun bun;
		int frames;
		// Only a four-word "drag" line looks the tool up. An object of that name without GuiDrag
		// also gets the usage reply.
		GameObject item = words.Length == 4 && words[0] == "drag" ? GameObject.Find(words[1]) : null;
		GuiDrag tool = item == null ? null : item.GetComponent<GuiDrag>();
		if (words.Length == 3 && words[0] == "tap" && GetBun(words[1], words[2], out bun)) {
			// Goes through the same OnMouseDown as a click, with its drag, row and timing checks.
			bun.gameObject.SendMessage("OnMouseDown");
			Settle();
		}
		else if (tool != null && GetBun(words[2], words[3], out bun)) {
			// The three phases in the order a finger sends them; only PHASE_END applies the tool.
			tool.OnTouchBun(bun.gameObject, GuiDrag.PHASE_START);
			tool.OnTouchBun(bun.gameObject, GuiDrag.PHASE_DOWN);
			tool.OnTouchBun(bun.gameObject, GuiDrag.PHASE_END);
			Settle();
		}
		else if (words.Length == 2 && words[0] == "wait" && int.TryParse(words[1], out frames)) {
			// A count of zero or below runs no frames, and wait never settles the board.
			for (int i = 0; i < frames; i++) {
				Frame();
			}
		}
		else if (words.Length == 2 && words[0] == "record") {
			SyvolinLocalLeaderboard leaderboard = new SyvolinLocalLeaderboard();
			// Adds the current total under NAME and saves, then lists every entry numbered from 1
			// before the board.
			leaderboard.AddNewRecord(LoadingController.gameStatus.totalScore, words[1]);
			leaderboard.SaveDataToFile();
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < leaderboard.MyList.Count; i++) {
				text.AppendLine((i + 1) + ". " + leaderboard.MyList[i].GetName + " " + leaderboard.MyList[i].GetScore);
			}
			return text + Board();
		}
		else {
			return Usage;
		}
		// Tap and drag reply with the board once it has settled.
		return Board();
	}
	
	// The tile under the finger; a hole shows nothing to touch.
	private static bool GetBun(string column, string row, out SpriteBun bun)
	{
		int x, y;
		GridCell cell = null;
		// A coordinate that is not a whole number leaves cell null, so the command gets the usage
		// reply.
		if (int.TryParse(column, out x) && int.TryParse(row, out y)) {
			cell = BunTableController.Instance.GetGridCellByXY(x, y);
		}
		bun = cell == null || cell.Bun.Status == BunStatus.Empty ? null : cell.Bun;
		return bun != null;
	}
	
	// The board, top row first: each tile's sprite, its corner after "/" (a mud cell's layer there),
	// "*" where the frame is lit; then the score, moves, meters, targets, last sound and FPS.
	public static string Board()
	{
		BunTableController table = BunTableController.Instance;
		StringBuilder text = new StringBuilder("  ");
		for (int x = 0; x < LoadingController.gameSize.columns; x++) {
			// Header and tiles are both padded to 21 characters so each column lines up.
			text.Append(x.ToString().PadRight(21));
		}
		text.AppendLine();
		// Row 0 is the bottom row, so counting down prints the top row first.
		for (int y = LoadingController.gameSize.rows - 1; y >= 0; y--) {
			text.Append(y + " ");
			for (int x = 0; x < LoadingController.gameSize.columns; x++) {
				GridCell cell = table.GetGridCellByXY(x, y);
				string shown = ".";
				if (cell.Bun.Status != BunStatus.Empty) {
					shown = cell.Bun.GetComponent<tk2dSprite>().CurrentSpriteName;
					string corner = cell.Bun.CornerSprite.CurrentSpriteName;
					// Mud keeps its layer on the frame's board sprite, not on the tile's corner.
					if (cell.Type.Effect == BunEffect.Mud) {
						corner = cell.Frame.transform.Find("SpriteBunBoard").GetComponent<tk2dSprite>().CurrentSpriteName;
					}
					// bun_empty is what SetBunFaceImage shows for no corner, so it is left out.
					if (corner != null && corner != "bun_empty") {
						shown += "/" + corner;
					}
				}
				if (cell.Frame.GetComponent<tk2dSprite>().CurrentSpriteName == "tips_bun_2") {
					shown = "*" + shown;
				}
				text.Append(shown.PadRight(21));
			}
			text.AppendLine();
		}
		text.AppendLine("score " + LoadingController.gameStatus.totalScore + "   moves left " + LoadingController.gameTarget.Rest
			+ "   rocket " + GameObject.Find("rocket_progress").GetComponent<UISprite>().spriteName
			+ "   brid " + GameObject.Find("Sprit_brid").GetComponent<UISprite>().spriteName);
		List<string> targets = new List<string>();
		foreach (KeyValuePair<string, int> target in table.targetProgress) {
			targets.Add(target.Key + " " + target.Value);
		}
		text.AppendLine("targets " + string.Join(", ", targets));
		AudioClip sound = table.GetComponent<AudioSource>().lastPlayed;
		text.AppendLine("sound " + (sound == null ? "none" : sound.name));
		// Shows the text ShowFPS last wrote, which only refreshes each half second.
		text.Append(GameObject.Find("FPS").guiText.text);
		return text.ToString();
	}
}
