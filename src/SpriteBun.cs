/*
 * Drives one cell of a tile-matching board as a MonoBehaviour that runs a per-frame state machine
 * keyed on Status. Taps (OnMouseDown) and dragged shop tools (OnTouchEvent) score hits through
 * BunTableController and send cells into Die. From Die, each effect takes its own path through
 * Skin, Unlock, Decrease or Dieing, and iTween callbacks move the cell on to Died, Falled, Lefed
 * or Reborned, after which the cell returns to Yes. The Status setter keeps
 * LoadingController.runingBunCount in step with how many cells are away from Yes, and the Type
 * setter mirrors every type change into the table's grid. Static flags shared by all cells gate
 * how bug cells spread after a hit.
 */
using UnityEngine;
using System;
using System.Collections;

public class SpriteBun : MonoBehaviour
{
	
	
	/// <summary>
	/// Shared by every cell: OnBunYes lets a bug spread only while this is true, and clears it once
	/// a spread or a bug death has been handled.
	/// </summary>
	public static bool isOK ;
	
	/// <summary>
	/// Shared delay counter: each OnBunYes call on an eligible bug cell adds 0.05 until the value
	/// reaches 0.2, so spreading waits a few such calls.
	/// </summary>
	public static float WaitTime = 0 ;
	
	/// <summary>
	/// Shared block on bug spreading: OnBunDie and OnBunDied set it when a bug dies, and Start
	/// clears it whenever a cell starts.
	/// </summary>
	public static bool isCanPanduan = false ;
	
	#region ---Attribute---
	

	private tk2dSprite bunSprite;
	private SpriteBun TargetBun ;					//指向该方块的友邻方块
	private tk2dSprite cornerSprite;			//眼睛鼻子
	private int counter;
	
	/// <summary>
	/// Read once, when the component is created, from LoadingController.gameSize. Index uses its
	/// column count.
	/// </summary>
	public GameSizeItem curSize = LoadingController.gameSize;
	/// <summary>
	/// Grid coordinates stay -1 until the table assigns them. The Type setter and SetBunImage pass
	/// them to the table, so assign them first.
	/// </summary>
	private int x = -1;
	private int y = -1;
	private Vector3 targetPosition = new Vector3 (0f, 0f, 0f);
	/// <summary>
	/// Captured in OnBunBorn and restored by OnBunBuged, undoing the squash applied while a bug
	/// grows.
	/// </summary>
	private Vector3 orginalSclae;
	/// <summary>
	/// Default type is a movable empty bun with Count 0. Count also carries markers: 999 and 888
	/// are turned back into Wall and Pet by OnBunDied.
	/// </summary>
	private TypeSet type = new TypeSet(BunEffect.Bun, BunType.Empty, BunAction.Move,0);
	private BunStatus	bunStatus = BunStatus.Born;
	private bool isDragMode = false;
	
	private string petImage = string.Empty;
	private int petImageNum =5;
	private int currentFrameId;
	
	//相邻帧刷新时间(s)
	private float perFrameTime = 0.25f;
	//上次刷新时间点(s)
	private float lastCheckTime;
			
	
	public int X
	{
		set { x=value; }
		get { return x; }
	}
	
	public int Y
	{
		set { y=value; }
		get { return y; }
	}
	
	public tk2dSprite BunSprite
	{
		set { bunSprite = value; }
		get { return bunSprite; }
	}
	
	public Vector3 TargetPosition
	{
		set { targetPosition = value; }
		get { return targetPosition; }
	}
	
	public TypeSet Type
	{
		get { return type; }
		// Every assignment is also written to the table's grid cell at (X, Y), so the grid and
		// this cell cannot drift apart.
		set {
			type = value;
			BunTableController.Instance.SetGridCellType( X, Y, Type);
		}
	}
	
	public BunStatus	Status
	{
		get { return bunStatus; }
		// Counts cells that are away from Yes. Leaving Yes adds one, and returning to Yes from any
		// state but Born removes one. Born never counted, so Born to Yes leaves the count alone.
		// Example: Yes→Die adds 1, Die→Dieing changes nothing, Died→Yes removes 1.
		set {
			BunStatus oldStatus = Status;
			bunStatus = value;
			BunStatus newStatus = bunStatus;
			
			if ( oldStatus==BunStatus.Yes && newStatus!=BunStatus.Yes  ) {
				LoadingController.runingBunCount++;
			}
			if ( oldStatus!=BunStatus.Yes && oldStatus!=BunStatus.Born  && newStatus==BunStatus.Yes  ) {
				LoadingController.runingBunCount--;
			}
		}
	}		
	
	public tk2dSprite CornerSprite
	{
		set { cornerSprite = value; }
		get { return cornerSprite; }
	}
	
	public int	Counter
	{
		set {
			 counter = value;
		}
		get { return counter; }
	}
	
	/// <summary>
	/// Row-major index. With 9 columns, X=2 and Y=3 give 2 + 3*9 = 29.
	/// </summary>
	public int Index
	{
		get {
			return X + Y * curSize.columns;
		}
	}
	#endregion
	
	public void Log(string Name)
	{
	}

	void Awake()
	{
	}
	
	void Start()
	{
		 // Any cell that starts clears the shared spread block for the whole board.
		 isCanPanduan = false ;
		
		// Adds a box collider only when none exists, so OnMouseDown can receive clicks. X and Y
		// extents are made equal, giving a square hit area.
		if ( null==collider ) {
			BoxCollider bc = this.gameObject.AddComponent< BoxCollider >();
			Vector3 ve = bc.extents;
			ve.x *= 160.525f;
			ve.y = ve.x;
			ve.z = 10;
			bc.extents = ve;
		}
	}
	
	/// <summary>
	/// Called every frame and runs the handler for the current state. States with no case, such as
	/// Reborning and Dieing, do nothing here and wait for an iTween completion callback to move
	/// them on.
	/// </summary>
	void Update()
	{
		switch ( Status ) {
		case BunStatus.Unlock:
			OnBunCageUnlock();
			break;
		case BunStatus.Skin:
			OnBunGuidSkin();
			break;
		case BunStatus.Decrease:
			OnBunCounterDecrease();
			break;
		case BunStatus.Bug:
			OnBunBug();
			break;
		case BunStatus.BugingVertical:
			OnBunVerticalBuging();
			break;
		
		case BunStatus.BugingHorizontal:
			OnBunHorizontalBuging();
			break;		
		case BunStatus.Buged:
			OnBunBuged();
			break;
		case BunStatus.Empty:
			OnBunEmpty();
			break;
		case BunStatus.Yes:
			OnBunYes();
			break;
		case BunStatus.Born:
			OnBunBorn();
			break;
		case BunStatus.Reborn:
			OnBunReborn();
			break;
		case BunStatus.Reborned:
			OnBunReborned();
			break;
		case BunStatus.Die:
			OnBunDie();
			break;
		case BunStatus.Died:
			OnBunDied();
			break;
		case BunStatus.Fall:
			OnBunFall();
			break;
		case BunStatus.Falling:
			OnBunFalling();
			break;
		case BunStatus.Falled:
			OnBunFalled();
			break;
		case BunStatus.Left:
			OnBunLeft();
			break;
		case BunStatus.Lefting:
			OnBunLefting();
			break;
		case BunStatus.Lefed:
			OnBunLefted();
			break;				
		}
	}
	
	public void OnTouchEnd()
	{
		isDragMode = false;
	}

	/// <summary>
	/// Handles a shop tool being dragged over this cell. The hashtable carries the phase, the
	/// source layer name and the layer id. Rows above LoadingController.curRowIndex are ignored.
	/// </summary>
	public void OnTouchEvent(Hashtable ht)
	{
				
		if ( Y<LoadingController.curRowIndex ) {
			return;
		}

		string phase = (String)ht[GuiDrag.TOUCH_PHASE];
		
		string sourceName = (String)ht[GuiDrag.TOUCH_LAYER_NAME];
		
		// GetEffectByName returns Bun for any name that is not a tool, so only tool drags go on.
		if ( sourceName==null || GetEffectByName(sourceName) == BunEffect.Bun){
				return ;
			}
		
		int touchLayer = (int)ht[GuiDrag.TOUCH_LAYER_ID];
		// A layer id above 1 means a tool is over the cell. The table is told to highlight the
		// group the tool would affect, and other ids only end drag mode.
		if(touchLayer>1) {
			
			isDragMode = true ;
			BunTableController.Instance.updateEffectGroup(this,GetEffectByName(sourceName));
			// On release the tool is applied: it is consumed from the player's stock, the cell's
			// effect from before the tool is reported as a target, and the tool's effect runs.
			if( phase.Equals (GuiDrag.PHASE_END) ) {
			
				
				isDragMode = false ;
				
				setFrameImage(false);
				
				BunEffect key = GetEffectByName(sourceName) ;
				
				ConsumeToolByEffect(key);
				BunTableController.Instance.SetGameTarget(Type.Effect, BunType.Other, 1);
				
				int hitCount = 0;
	
				// Push keeps a marker in Count: 999 for a wall and 888 for a pet. PushEffectAction
				// rebuilds Type with the same Count, and OnBunDied later turns the cell back into
				// a Wall or a Pet. A push always scores 16 hits.
				if (key == BunEffect.Push)
				{
					BunTableController.Instance.PlayDiggerRolling();
					if ( Type.Effect==BunEffect.Wall ) {
						Type = new TypeSet(BunEffect.Push, BunType.Other, BunAction.Move,999);
					}
					else if ( Type.Effect==BunEffect.Pet ) {
						Type = new TypeSet(BunEffect.Push, BunType.Other, BunAction.Move,888);
					}
					else {
						Type = new TypeSet(BunEffect.Push, BunType.Other, BunAction.Move,0);
					}			
					 PushEffectAction();					
					 hitCount= 16;					
				}
				else
				{			
					// Each tool runs its grid effect at (X, Y) and then stamps its own effect on
					// the cell. Bomb, Colour, Cross and Brid keep the same wall or pet marker in
					// Count as Push.
					switch (key)
					{
					case BunEffect.Score:
						Type = new TypeSet(BunEffect.Score, BunType.Other, BunAction.Move,2);
						hitCount = BunTableController.Instance.OnBunHit(this);
						break;
					case BunEffect.Step:
						Type = new TypeSet(BunEffect.Step, BunType.Other, BunAction.Move,3);
						hitCount = BunTableController.Instance.OnBunHit(this);
						break;
					case BunEffect.Bomb:
						BunTableController.Instance.PlayBombexplosion();
						hitCount = BunTableController.Instance.SetGridCellBomb(X, Y);
						if ( Type.Effect==BunEffect.Wall ) {
							Type = new TypeSet(BunEffect.Bomb, BunType.Other, BunAction.Move,999);
						}
						else if ( Type.Effect==BunEffect.Pet ) {
							Type = new TypeSet(BunEffect.Bomb, BunType.Other, BunAction.Move,888);
						}
						else {
							Type = new TypeSet(BunEffect.Bomb, BunType.Other, BunAction.Move,0);
						}
						break;
					case BunEffect.Colour:
						BunTableController.Instance.PlayBombexplosion();
						hitCount = BunTableController.Instance.SetGridCellColour(X, Y);
						if ( Type.Effect==BunEffect.Wall ) {
							Type = new TypeSet(BunEffect.Colour, BunType.Other, BunAction.Move,999);
						}
						else if ( Type.Effect==BunEffect.Pet ) {
							Type = new TypeSet(BunEffect.Colour, BunType.Other, BunAction.Move,888);
						}
						else {
							Type = new TypeSet(BunEffect.Colour, BunType.Other, BunAction.Move,0);
						}
						break;
					case BunEffect.Cross:
						BunTableController.Instance.PlayElectricity();
						hitCount = BunTableController.Instance.SetGridCellCross(X, Y);
						if ( Type.Effect==BunEffect.Wall ) {
							Type = new TypeSet(BunEffect.Cross, BunType.Other, BunAction.Move,999);
						}
						else if ( Type.Effect==BunEffect.Pet ) {
							Type = new TypeSet(BunEffect.Cross, BunType.Other, BunAction.Move,888);
						}
						else {
							Type = new TypeSet(BunEffect.Cross, BunType.Other, BunAction.Move,0);
						}
						break;
					// Brid resets the shared brid charge and hides its ready visuals, so the
					// booster has to charge up again.
					case BunEffect.Brid:
						BunTableController.Instance.PlayBrid();
						LoadingController.bridScore = 0;
						BunTableController.Instance.BridSparks.SetActive(false);
						BunTableController.Instance.BridLightn.SetActive(false);
						
						BunTableController.Instance.Brid.spriteName = "brid_0";
						hitCount = BunTableController.Instance.SetGridCellBrid(X, Y);
						if ( Type.Effect==BunEffect.Wall ) {
							Type = new TypeSet(BunEffect.Brid, BunType.Other, BunAction.Move,999);
						}
						else if ( Type.Effect==BunEffect.Pet ) {
							Type = new TypeSet(BunEffect.Brid, BunType.Other, BunAction.Move,888);
						}
						else {
							Type = new TypeSet(BunEffect.Brid, BunType.Other, BunAction.Move,0);
						}
						break;
						
					}			
					// Every non-Push tool sends this cell to Die. Push already moved the cell to
					// Died inside PushEffectAction.
					Status = BunStatus.Die;
				}
				
				// Score is hits times the per-bun score, for example 16 push hits at 10 points add
				// 160.
				int currentScore = LoadingController.bunScore * hitCount;

				LoadingController.gameStatus.totalScore += (ulong)currentScore;
				BunTableController.Instance.SetGameTarget(BunEffect.Score, BunType.Other, currentScore);
				BunTableController.Instance.endEffectGroup();
			}
			if(phase.Equals (GuiDrag.PHASE_START)) {
				isDragMode = true ;
			}
			
			if(phase.Equals (GuiDrag.PHASE_DOWN)) {
				isDragMode = true ;
			}
		}
		else {
			isDragMode = false ;
		}
		
		
	}

	/// <summary>
	/// Handles a tap. It is skipped for rows above curRowIndex, while a tool drag is active, and
	/// within 0.1 s of the last accepted tap. That time is stored in LoadingController, so the
	/// debounce spans the whole board, not one cell.
	/// </summary>
	void OnMouseDown()
	{
		
		if ( Y<LoadingController.curRowIndex ) {
			return;
		}

		if ( isDragMode ) { return ; }
		
		bool hited = false;

		if ( Time.time - LoadingController.durationGameTime<0.1 ) {
			return;
		}
		LoadingController.durationGameTime = Time.time;

		
		// A tap scores only while the game is in Play, the target bar is shown and this cell is
		// idle (Yes).
		if ( LoadingController.gameStatus.playStatus==PlayStatus.Play ) {
			if ( LoadingController.isTargetBarShow ) {
				if ( Status == BunStatus.Yes ) {
					int hitCount = 0;
					// Plain and bonus buns hit through OnBunHit, while Bomb, Colour and Cross run
					// their grid effects. Brid and blocking effects score nothing when tapped, so
					// hitCount stays 0.
					switch ( Type.Effect ) {
					case BunEffect.Bun:
					case BunEffect.Second:
					case BunEffect.Score:
					case BunEffect.Step:
					case BunEffect.Counter:
						hitCount = BunTableController.Instance.OnBunHit(this);
						break;
					case BunEffect.Bomb:
						BunTableController.Instance.PlayBombexplosion();
						hitCount = BunTableController.Instance.SetGridCellBomb(X, Y);
						break;
					case BunEffect.Colour:
						BunTableController.Instance.PlayBombexplosion();
						hitCount = BunTableController.Instance.SetGridCellColour(X, Y);
						break;
					case BunEffect.Cross:
						BunTableController.Instance.PlayBombexplosion();
						BunTableController.Instance.PlayElectricity();
						hitCount = BunTableController.Instance.SetGridCellCross(X, Y);
						break;
					case BunEffect.Push:
						BunTableController.Instance.PlayDiggerRolling();
						PushEffectAction();
						hitCount = 16;
						break;
					case BunEffect.Brid:
						break;
					case BunEffect.Pet:
					case BunEffect.Cage:
					case BunEffect.Wood:
					case BunEffect.Wall:
					case BunEffect.Bug:
					case BunEffect.Grass:
					case BunEffect.Guid:
					case BunEffect.Mud:
						break;
					default :
						Log("HitOther");
						break;
					}
					
					// Fewer than 10 hits plays the match sound, and 10 or more plays the
					// block-turn sound.
					if ( hitCount<10 ) {
						BunTableController.Instance.PlayBlocksmatched();
					}
					else {
						BunTableController.Instance.PlayBlockturn();
					}
					
					// Only a tap with at least one hit, under a Move target, uses up a move, adds
					// score and charges the rocket and brid boosters.
					if ( LoadingController.gameTarget.Set==TargetSet.Move && hitCount>0 ) {
						LoadingController.gameTarget.Rest--;
						int currentScore = LoadingController.bunScore * hitCount;
						LoadingController.gameStatus.totalScore += (ulong)currentScore;
						
                        UISprite rock = GameObject.Find("rocket_progress").GetComponent<UISprite>();
					    UISprite brid = GameObject.Find("Sprit_brid").GetComponent < UISprite >();
						
						LoadingController.rocketScore += currentScore;
						LoadingController.bridScore += currentScore;
						
						
						// The progress sprite steps in fifths of Const.ROCKET_SET_SCORE. With a
						// threshold of 1000, 650 points shows rocket_60. rocketReady makes the
						// start sound play once per charge, and dropping below 20% resets it.
						if (LoadingController.rocketScore >= Const.ROCKET_SET_SCORE)
						{
							rock.spriteName = "rocket_100";
							if ( GameLevelController.Instance.rocketReady==0 ) {
								BunTableController.Instance.PlayRocketStart();
								GameLevelController.Instance.rocketReady++;
							}
							BunTableController.Instance.Sparks.SetActive(true);
							BunTableController.Instance.Rocket.SetActive(true);
						}
					
						else if (LoadingController.rocketScore >= Const.ROCKET_SET_SCORE * .8)
						{
                            rock.spriteName = "rocket_80";
						}
					
					    else if (LoadingController.rocketScore >= Const.ROCKET_SET_SCORE * .6)
					    {
                            rock.spriteName = "rocket_60";
						}
					
						else if (LoadingController.rocketScore >= Const.ROCKET_SET_SCORE * .4)
						{
                            rock.spriteName = "rocket_40";
						}
					
						else if (LoadingController.rocketScore >= Const.ROCKET_SET_SCORE * .2)
						{
                            rock.spriteName = "rocket_20";
						}
					
						else
						{	
                            rock.spriteName = "rocket_0";
							GameLevelController.Instance.rocketReady = 0;
						}
					
						//BRID  BOOSTER
						//-----------------------------------------------------------------------------------------------------//
								
						if (LoadingController.bridScore >= Const.BRID_SET_SCORE)
						{
							brid.spriteName = "brid_100";
							if ( GameLevelController.Instance.bridReady==0 ) {
								BunTableController.Instance.PlayRocketStart();
								GameLevelController.Instance.bridReady++;
							}
							BunTableController.Instance.BridSparks.SetActive(true);
							BunTableController.Instance.BridLightn.SetActive(true);
     
						}
					
						else if (LoadingController.bridScore >= Const.BRID_SET_SCORE * .8)
						{
							brid.spriteName = "brid_80";
						}
					
					else if (LoadingController.bridScore >= Const.BRID_SET_SCORE * .6)
					{
							brid.spriteName = "brid_60";
						}
					
						else if (LoadingController.bridScore >= Const.BRID_SET_SCORE * .4)
						{
							brid.spriteName = "brid_40";
						}
					
						else if (LoadingController.bridScore >= Const.BRID_SET_SCORE * .2)
						{
							brid.spriteName = "brid_20";
						}
					
						else
						{	
							brid.spriteName = "brid_0";
							GameLevelController.Instance.bridReady = 0;
						}
						
						BunTableController.Instance.SetGameTarget(BunEffect.Score, BunType.Other, LoadingController.bunScore * hitCount);
						
						hited = true;
					}
				}
			}
		}
		// hited is set only in the scoring branch above, so every other tap goes to the wrong-tap
		// hint when the table allows it.
		if ( !hited ) {
			if ( BunTableController.Instance.PlayYes ) {
				BunTableController.Instance.HitWrongTips(this);
			}
			
		}
		// Any tap that gets past the early returns resets the idle timer.
		LoadingController.lastMoveTime = 0f;
		
	}
	
	#region --- 消除效果 ---
	/// <summary>
	/// Clears this cell and launches the push sweep. Play is paused (Waiting), the cell's scale is
	/// stored for OnBunDied, and the cell becomes an empty bun in Died that keeps its Count marker.
	/// On the next Update, OnBunDied runs.
	/// </summary>
	public void PushEffectAction()
	{
		LoadingController.gameStatus.playStatus = PlayStatus.Waiting;
		int	rowIndex = LoadingController.curRowIndex;
		LoadingController.bunNormalScale = transform.localScale;
		Type = new TypeSet(BunEffect.Bun, BunType.Empty, BunAction.Move,Type.Count);
		Status = BunStatus.Died;
		SetBunImage();
		
		// The sweep runs from column 0 to the board's last column.
		GridCell starCell = BunTableController.Instance.GetGridCellByXY(0,Y);
		GridCell endCell = BunTableController.Instance.GetGridCellByXY(LoadingController.gameSize.columns-1,Y);
		Vector3 startVector = starCell.Bun.transform.position;
		Vector3 endVector = endCell.Bun.transform.position;
		
		// Both sweep ends are shifted by 20 units down and to the left, and that point is where
		// the left ball starts.
		startVector = new Vector3(startVector.x-(20f),startVector.y-(20f),startVector.z);
		endVector = new Vector3(endVector.x-(20f),endVector.y-(20f),endVector.z);
		
		float firstColumnX = BunTableController.Instance.GetGridCellByXY(0, rowIndex).Bun.transform.position.x ;
		float secondColumnX = BunTableController.Instance.GetGridCellByXY(1, rowIndex).Bun.transform.position.x ;
		
		// Half the gap between the first two columns of the current row. For example, x=100 and
		// x=140 give 20. Only the right-hand ball is shifted by it.
		float halfColumnGap = Mathf.Abs((firstColumnX-secondColumnX)/2);
		
		
		Vector3 leftTopOffset = new Vector3 (-(halfColumnGap),(halfColumnGap),-5f);
		Vector3 rightTopOffset = new Vector3 (halfColumnGap,(halfColumnGap),-5f);

		
		Vector3 vector = new Vector3 (20f,20f,20f);
		
		
		GameObject effeftLeft = GameObject.Instantiate(Resources.Load( "mask ball 17")) as GameObject;
		effeftLeft.transform.position = startVector;
				
		effeftLeft.transform.localScale = vector;
		effeftLeft.SetActive(true);
		BunTableController.Instance.DoPushEffectFromLeft(effeftLeft,endVector,X,Y);
		
		// A second ball sweeps the row below, from the last column back to column 0. It is
		// launched only when the table returns a start cell for that row.
		GridCell startCellRight = BunTableController.Instance.GetGridCellByXY(LoadingController.gameSize.columns-1,Y-1);
		GridCell endCellRight = BunTableController.Instance.GetGridCellByXY(0,Y-1);
		
		if ( startCellRight!=null ) {
		Vector3 startVectorRight = startCellRight.Bun.transform.position;
		Vector3 endVectorRight = endCellRight.Bun.transform.position;
		
		startVectorRight = new Vector3(startVectorRight.x+(20f),startVectorRight.y-(20f),startVector.z);
		endVectorRight = new Vector3(endVectorRight.x+(20f),endVectorRight.y-(20f),endVector.z);
		
		GameObject effeftRight = GameObject.Instantiate(Resources.Load( "mask ball 17")) as GameObject;
			effeftRight.transform.position = startVectorRight;
			effeftRight.transform.position += rightTopOffset;
			effeftRight.transform.localScale = vector;
			effeftRight.SetActive(true);
			
			// The row passed to the right sweep is Y-1 when that is not negative, otherwise Y+1.
			int endIndexY = Y;
			if ( endIndexY-1>=0 ) { endIndexY--;}
			else
			{ endIndexY++; }
		StartCoroutine(BunTableController.Instance.DoPushEffectFromRight(effeftRight,endVectorRight,X,endIndexY));
		}
	}
	
	
	#endregion
	
    #region --- BunBorn ---
	/// <summary>
	/// Waits in Born until play starts, then draws the cell and goes idle. Born→Yes does not change
	/// the running count.
	/// </summary>
	public void OnBunBorn()
	{
		if ( LoadingController.gameStatus.playStatus == PlayStatus.Play ) {
			SetBunImage();
			Status = BunStatus.Yes;
			orginalSclae = 	gameObject.transform.localScale ;
		}
	}
	#endregion	
	#region --- BunReborn ---
	public void OnBunReborn()
	{
		transform.localScale = BunTableController.normalScaleVector3;
		
		// The int overload of Random.Range excludes its upper bound, so this yields 1 to 5, each
		// cast to a BunType.
		int randomNum = UnityEngine.Random.Range(1,6);
		if(randomNum > 5)
		{
			randomNum = 5;
		}
		Type = new TypeSet(BunEffect.Bun, (BunType)randomNum, BunAction.Move,0);
		SetBunImage();
		// Reborning has no Update case, so the cell stays still until OnRebornMoveCompleted sets
		// Reborned, which then leads to Yes.
		Status = BunStatus.Reborning;
		MoveToPosition(this, targetPosition, BunStatus.Reborn,iTween.EaseType.easeOutSine, 0.25f);
	}
	
	public void OnBunReborned()
	{
		Status = BunStatus.Yes;
	}	
	#endregion		
	#region --- Empty ---

	/// <summary>
	/// Runs every frame while the cell is Empty. During Loading it keeps the cell shrunk to almost
	/// nothing, and it redraws the sprite each time.
	/// </summary>
	public void OnBunEmpty()
	{
		if ( LoadingController.gameStatus.playStatus == PlayStatus.Loading ) {
			transform.localScale = new Vector3(0.0001f,0.0001f,0.0001f);
		}
		SetBunImage();
	}
	#endregion	
	
	#region --- OnBunBug ---
	
	/// <summary>
	/// Turns this cell into a locked bug that a neighbouring bug spread into. OnBunYes has already
	/// placed it on the parent bug and set TargetPosition to its own slot. The squash direction is
	/// horizontal when it shares the parent's row, otherwise vertical.
	/// </summary>
	public void OnBunBug() {
		Type = new TypeSet(BunEffect.Bug, BunType.Other, BunAction.Locked,0);
		SetBunImage();

		if( Y == TargetBun.Y) {
			Status = BunStatus.BugingHorizontal;
		} else {
			Status = BunStatus.BugingVertical;
		}

		// The tween is given BugingVertical in both cases, so its completion callback is
		// OnBugMoveComplete, which sets Buged.
		MoveToPosition(this, TargetPosition, BunStatus.BugingVertical, iTween.EaseType.easeOutSine, 0.35f);
	 
		// 音效
		BunTableController.Instance.PlayGrowing();
		// 产生特效
		string fileAddress = "GrowBomb";
		GameObject effeft = GameObject.Instantiate(Resources.Load( fileAddress )) as GameObject;
		effeft.transform.position = this.transform.position;
		effeft.SetActive(true);
		Destroy(effeft, Const.TimeEffectDestoryDelay);
		
	}
	
	
	/// <summary>
	/// Called each frame during the horizontal squash. It widens x and narrows y by 0.004 while y
	/// stays above 0.004. From a y of 1.0 that takes about 250 frames.
	/// </summary>
	public void OnBunHorizontalBuging() {
		if(gameObject.transform.localScale.y - 0.004f > 0) {
			gameObject.transform.localScale += new Vector3(0.004f,-0.004f,0);
		}

	}
	
	public void OnBunVerticalBuging() {
		if(this.gameObject.transform.localScale.x - 0.004f > 0) {
		  
			this.gameObject.transform.localScale += new Vector3(-0.004f,0.004f,0);
		}
	
	}
	
	/// <summary>
	/// Restores the scale captured at birth and returns the cell to idle.
	/// </summary>
	public void OnBunBuged() {
		gameObject.transform.localScale = orginalSclae;
	
		Status = BunStatus.Yes;
	}
	
	
	#endregion
	
	
	#region --- OnBunYes ---

	/// <summary>
	/// Runs every frame for idle cells, but acts only for bug cells once more than one move has
	/// been used. After the shared WaitTime delay, and only while isOK is set, a bug spreads to one
	/// cell from GetBugSonCell, provided the last hit flagged a check and no bug died since.
	/// </summary>
	public void OnBunYes()
	{
		int usedMoves = LoadingController.gameTarget.Total - LoadingController.gameTarget.Rest;

				if( Type.Effect == BunEffect.Bug   && usedMoves>1) {
					
					print (isOK) ;
					
					if ( WaitTime<0.2f ) {
						WaitTime+=0.05f;
					}
					else {
						
						if ( isOK  ) {
							print ("0--555");
							if( LoadingController.checkBugAfterHit == 1 && LoadingController.hitAfterHasBugDied == false) {							
								print ("0--012");
								GridCell bugSonCell = BunTableController.Instance.GetBugSonCell(X,Y);
								if(bugSonCell != null) {
									print (bugSonCell.Type.Effect+ "7879879878");
									if(!isCanPanduan)
									{
									// The spreading bug is placed at the parent's position with
									// its real slot saved as TargetPosition. Status Bug then
									// tweens it back out from the parent.
									bugSonCell.Bun.TargetBun = this;
									bugSonCell.Bun.TargetPosition = bugSonCell.Bun.transform.position;
									bugSonCell.Bun.transform.position = gameObject.transform.position;
									bugSonCell.Bun.Status = BunStatus.Bug;
										print ("/*/*/*/*/*");
									}
									// Clearing these shared flags means the first bug to get here
									// handles the check, and other bugs wait for the next flagged
									// hit.
									LoadingController.checkBugAfterHit = 0;
									isOK = false ;
								}
							}
							
							// When a bug died after the hit, the pending check is dropped without
							// spreading.
							if(LoadingController.hitAfterHasBugDied == true && LoadingController.checkBugAfterHit == 1) {
							LoadingController.checkBugAfterHit = 0;
								isOK = false;
								Debug.Log ("333333333333");
								
								}
						}
					}
			
					
				}
	}	
	
	#endregion
	
	
	#region --- OnBunCageUnlock ---

	/// <summary>
	/// Handles a hit on Cage or Wood. The cell shows the burst effect and loses one layer. At Count
	/// 1 it reports the target and becomes a plain bun that keeps its colour set. Example: Count 2
	/// → 1 and Yes; the next hit frees it.
	/// </summary>
	public void OnBunCageUnlock()
	{
		if(Type.Effect == BunEffect.Cage || Type.Effect == BunEffect.Wood )
		{
			Vector3 effectOffset = new Vector3(0f,0f,-2f);
			Vector3 scale = transform.localScale;
			effectOffset += new Vector3(0f,0f,-5f);
			scale = new Vector3(4f,4f,4f);
			
			string fileAddress = "Explosion_Snow";
			GameObject blastDied = GameObject.Instantiate(Resources.Load( fileAddress )) as GameObject;
			blastDied.transform.position = transform.position;
			blastDied.transform.position += effectOffset;
			blastDied.transform.localScale = scale;
			blastDied.SetActive(true);
			Destroy(blastDied, Const.TimeEffectDestoryDelay);
		}
		if(Type.Effect == BunEffect.Cage || Type.Effect == BunEffect.Wood )
		{
			if(Type.Count > 1)
			{
				Type = new TypeSet(Type.Effect, Type.Set, BunAction.Move,Type.Count -1);
				Status = BunStatus.Yes;
			}
			else
			{
				if(Type.Effect == BunEffect.Cage)
					BunTableController.Instance.SetGameTarget(BunEffect.Cage, BunType.Other, 1);
				if(Type.Effect == BunEffect.Wood)
					BunTableController.Instance.SetGameTarget(BunEffect.Wood, BunType.Other, 1);
				Type = new TypeSet(BunEffect.Bun, Type.Set, BunAction.Move, 0);
			 	Status = BunStatus.Yes;
			}
			SetBunImage();
		}
	}	
	#endregion	
	#region --- OnBunCounterDecrease ---
	/// <summary>
	/// Handles a hit on a Counter. While Count is above 0 the cell is rebuilt with the same Count
	/// and goes idle. At 0 or below it is destroyed, and OnBunDied then reports the counter target.
	/// </summary>
	public void OnBunCounterDecrease()
	{
		if(Type.Effect == BunEffect.Counter)
		{

			Vector3 effectOffset = new Vector3(0f,0f,-2f);
			Vector3 scale = transform.localScale;
			effectOffset += new Vector3(0f,0f,-5f);
			scale = new Vector3(4f,4f,4f);
			
			string fileAddress = "Explosion_Snow";
			GameObject blastDied = GameObject.Instantiate(Resources.Load( fileAddress )) as GameObject;
			blastDied.transform.position = transform.position;
			blastDied.transform.position += effectOffset;
			blastDied.transform.localScale = scale;
			blastDied.SetActive(true);
			Destroy(blastDied, Const.TimeEffectDestoryDelay);
			
			if(Type.Count > 0)
			{
				Type = new TypeSet(Type.Effect, Type.Set, BunAction.Move, Type.Count);
				Status = BunStatus.Yes;
				SetBunImage();
			}
			else
			{
				Status = BunStatus.Dieing;
				AniDestroyBun(this,0.0001f, Const.TimeByRemoveBun);	
			}
		}
	}	
	#endregion	
	#region --- OnBunGuid ---

	/// <summary>
	/// Only locked Grass or Guid cells act here. Above Count 1 they lose one layer. At Count 1 they
	/// are destroyed with Count unchanged, and OnBunDied then reports them and turns them empty.
	/// </summary>
	public void OnBunGuidSkin()
	{
		if ( Type.Action == BunAction.Locked ) {

			if(Type.Effect == BunEffect.Grass || Type.Effect == BunEffect.Guid)
			{
				if(Type.Count > 1)
				{
					BunTableController.Instance.PlayUnlock();
					Type = new TypeSet(Type.Effect, Type.Set, BunAction.Locked, Type.Count - 1);
					SetBunImage();
					Status = BunStatus.Yes;
					
					string fileAddress = "Explosion_Snow";
					GameObject blastDied = GameObject.Instantiate(Resources.Load( fileAddress )) as GameObject;
					blastDied.transform.position = transform.position;
					blastDied.SetActive(true);
					Destroy(blastDied, Const.TimeEffectDestoryDelay);
				}
				else
				{
					BunTableController.Instance.PlayUnlock();
					Status = BunStatus.Dieing;
					AniDestroyBun(this, 0.0001f, Const.TimeByRemoveBun);
				}
			}
		}
	}	
	#endregion	
	
	#region --- OnBunDie ---

	/// <summary>
	/// Sends a hit cell down the path for its effect. Afterwards each adjacent cell from
	/// GetNextCells is destroyed if it is a bug, or put into Skin, which OnBunGuidSkin acts on only
	/// for locked Grass or Guid cells.
	/// </summary>
	public void OnBunDie()
	{
		if ( Type.Effect==BunEffect.Grass ||  Type.Effect==BunEffect.Guid ) {
			Status = BunStatus.Skin;
		}
		if ( Type.Effect==BunEffect.Cage ||  Type.Effect==BunEffect.Wood ) {
			Status = BunStatus.Unlock;
			BunTableController.Instance.PlayUnlock();
		}
		if ( Type.Effect==BunEffect.Counter ) {
			Status = BunStatus.Decrease;
		}
		if ( Type.Effect==BunEffect.Bug ) {
			Status = BunStatus.Dieing;
			AniDestroyBun(this, 0.0001f, Const.TimeByRemoveBun);
			
			LoadingController.hitAfterHasBugDied = true;
		
		}
		ArrayList conList = BunTableController.Instance.GetNextCells(X, Y);

		print ("=011111111=");
		foreach(GridCell gameCell in conList) {
			print (gameCell.Type.Effect + "=8989852=" +BunEffect.Bug);
			if(gameCell.Type.Effect == BunEffect.Bug) {
				// A bug killed next to a hit blocks spreading and marks that a bug died since the
				// hit.
				LoadingController.hitAfterHasBugDied = true;
				isCanPanduan = true ;
				print ("=02222222=");
				gameCell.Bun.Status = BunStatus.Dieing;
				AniDestroyBun(gameCell.Bun, 0.0001f, Const.TimeByRemoveBun);
				continue;
			 	
			}
			gameCell.Bun.Status = BunStatus.Skin;
		}
		
		
		// Ordinary and bonus effects are destroyed only if still in Die. A Counter has already
		// moved to Decrease above, so it skips this.
		if(Type.Effect == BunEffect.Bun || Type.Effect == BunEffect.Bomb || Type.Effect == BunEffect.Brid
		   || Type.Effect == BunEffect.Colour|| Type.Effect == BunEffect.Cross || Type.Effect == BunEffect.Push
		   || Type.Effect == BunEffect.Second|| Type.Effect == BunEffect.Step|| Type.Effect == BunEffect.Score
		   || Type.Effect == BunEffect.Counter||Type.Effect == BunEffect.Pet)
		{
			if(Status == BunStatus.Die){
				Status = BunStatus.Dieing;
				AniDestroyBun(this, 0.0001f, Const.TimeByRemoveBun);
			}
		}
		
	}	
	#endregion	
	#region --- OnBunDied ---
	/// <summary>
	/// Runs after a destroy animation or a push. The checks run in sequence, and most turn the cell
	/// into an empty bun. That bun then also reaches the Bun block below, so one death can report
	/// both the special target and a bun target.
	/// </summary>
	public void OnBunDied()
	{	
		if( Type.Count == 1) {
			if(Type.Effect == BunEffect.Grass || Type.Effect == BunEffect.Guid)
			{

				BunTableController.Instance.SetGameTarget(Type.Effect, BunType.Other, 1);
				Type = new TypeSet(BunEffect.Bun, BunType.Empty,BunAction.Move,0);
				BunTableController.Instance.PlayUnlock();

			}
		}
		
		if(Type.Effect == BunEffect.Bug)
		{
			BunTableController.Instance.SetGameTarget(BunEffect.Bug, BunType.Other, 1);
			Type = new TypeSet(BunEffect.Bun, BunType.Empty, BunAction.Move, 0);
			BunTableController.Instance.PlayUnlock();
			LoadingController.hitAfterHasBugDied = true;
			print ("9999");
				isCanPanduan = true ;
		}
		
		
		if(Type.Effect == BunEffect.Mud)
		{
			if(Type.Count > 1)
			{
				Type = new TypeSet(Type.Effect, Type.Set, BunAction.Locked, Type.Count - 1);
			}
			else
			{
				BunTableController.Instance.SetGameTarget(BunEffect.Mud, BunType.Other, 1);
				Type = new TypeSet(BunEffect.Bun, BunType.Empty,BunAction.Move,0);
			}
		}
		
		if(Type.Effect == BunEffect.Pet)
		{
			BunTableController.Instance.SetGameTarget(BunEffect.Pet, BunType.Other, 1);
			// Count 888 keeps the cell a Pet here.
			if(Type.Count != 888)
			{
			Type = new TypeSet(BunEffect.Bun, BunType.Empty, BunAction.Move, 0);
			}
		}		

		if(Type.Effect == BunEffect.Counter)
		{
			if(Type.Count <= 0)
			{
				BunTableController.Instance.PlayBlockturn();
				BunTableController.Instance.SetGameTarget(BunEffect.Counter, BunType.Other, 1);
				Type = new TypeSet(BunEffect.Bun, BunType.Empty, BunAction.Move, 0);
			}

		}		
		
		if(Type.Effect == BunEffect.Second)
		{
			// A Second bonus adds its Count to both Total and Rest, only under a Grass target set.
			// A Step bonus does the same under a Move target, for example Rest 5 plus Count 3
			// gives 8.
			if(LoadingController.gameTarget.Set == TargetSet.Grass)
			{
				BunTableController.Instance.PlayTimeadded();
				Target nt = LoadingController.gameTarget;
				nt.Total += Type.Count;
				nt.Rest += Type.Count;
				LoadingController.gameTarget = nt;
			}
			Type = new TypeSet(BunEffect.Bun, BunType.Empty,BunAction.Move,0);
		}		
		
		if(Type.Effect == BunEffect.Step)
		{
			if(LoadingController.gameTarget.Set == TargetSet.Move)
			{
				Target nt = LoadingController.gameTarget;
				nt.Total += Type.Count;
				nt.Rest += Type.Count;
				LoadingController.gameTarget = nt;
			}
			Type = new TypeSet(BunEffect.Bun, BunType.Empty,BunAction.Move,0);
		}
		if(Type.Effect == BunEffect.Score )
		{
			BunTableController.Instance.PlayScoreadded();
			Type = new TypeSet(BunEffect.Bun, BunType.Empty,BunAction.Move,0);
		}
		
		
		if(Type.Effect == BunEffect.Bomb )
		{
			// A Count of 0 means a bomb that is going off on its own, and it triggers the grid
			// bomb, possibly in a chain. A tool-applied bomb carries 999, 888 or 0 into the Bun
			// block below. The same holds for Cross, Colour and Push.
			if(Type.Count == 0)
			{
				BunTableController.Instance.SetGridCellBomb(X, Y);
			}
			Type = new TypeSet(BunEffect.Bun, BunType.Empty,BunAction.Move,Type.Count);
		}
		if(Type.Effect == BunEffect.Brid )
		{
			Type = new TypeSet(BunEffect.Bun, BunType.Empty,BunAction.Move,Type.Count);
		}
		if(Type.Effect == BunEffect.Cross )
		{
			BunTableController.Instance.PlayElectricity();
			if(Type.Count == 0)
			{
				
				BunTableController.Instance.SetGridCellCross(X,Y);
			}
			Type = new TypeSet(BunEffect.Bun, BunType.Empty,BunAction.Move,Type.Count);
		}
		if(Type.Effect == BunEffect.Colour)
		{
			if(Type.Count == 0)
			{
				BunTableController.Instance.SetGridCellColour(X,Y);
			}
			Type = new TypeSet(BunEffect.Bun, BunType.Empty,BunAction.Move,Type.Count);
		}
		if(Type.Effect == BunEffect.Push)
		{
			if(Type.Count == 0)
			{
				BunTableController.Instance.SetGridCellPush(X,Y);
			}
			Type = new TypeSet(BunEffect.Bun, BunType.Empty,BunAction.Move,Type.Count);
		}
		
		if ( Type.Effect==BunEffect.Bun ) {
			BunTableController.Instance.SetGameTarget(BunEffect.Bun, Type.Set, 1);
			// Markers set when a tool hit a wall or pet restore that cell at the scale saved
			// before it shrank. Any other Count gives a fresh empty bun.
			if(Type.Count == 999)
			{
				Type = new TypeSet(BunEffect.Wall, BunType.Other, BunAction.Locked, 0);
				transform.localScale  = LoadingController.bunNormalScale;
			}
			else if(Type.Count == 888)
			{
				Type = new TypeSet(BunEffect.Pet, BunType.Other, BunAction.Move, 0);
				transform.localScale  = LoadingController.bunNormalScale;
			}
			else
			{
				Type = new TypeSet(BunEffect.Bun, BunType.Empty, BunAction.Move, 0);
				
			}
			
		}
		
		// Every path ends idle and redrawn, with a score label at the cell's screen position.
		Status = BunStatus.Yes;
		SetBunImage();
		BunLabelBarController.Instance.AddScoreLabel(GameLevelController.Instance.GameCamera.WorldToScreenPoint(transform.position),LoadingController.bunScore,0,false);
	}

	#endregion	
	#region --- OnBunFall ---
	public void OnBunFall()
	{
		Status = BunStatus.Falling;
		MoveToPosition(this, TargetPosition, BunStatus.Fall, iTween.EaseType.easeOutSine,0.3f);
	}

	public void OnBunFalling()
	{
	}

	/// <summary>
	/// A pet that lands on the bottom row is sent to Die instead of going idle.
	/// </summary>
	public void OnBunFalled()
	{
		if ( Y==0 ) {
			if ( Type.Effect==BunEffect.Pet ) {
				Status = BunStatus.Die;
				return;
			}
		}
		Status = BunStatus.Yes;
	}
	#endregion	
	#region --- OnBunLeft ---

	/// <summary>
	/// Same pattern as falling: Lefting waits for the tween, OnLeftMoveCompleted sets Lefed, and
	/// the next Update returns the cell to Yes.
	/// </summary>
	public void OnBunLeft()
	{
		Status = BunStatus.Lefting;
		MoveToPosition(this, TargetPosition, BunStatus.Left, iTween.EaseType.easeOutSine,0.12f);
	}

	public void OnBunLefting()
	{
	}
	
	public void OnBunLefted()
	{
		Status = BunStatus.Yes;
	}
	#endregion
	
	#region --- MoveToPosition ---
	
	/// <summary>
	/// Tweens a cell along a three-point path whose middle point is the midpoint, so the motion is
	/// a straight line. The status argument only selects which completion method iTween calls on
	/// this object.
	/// </summary>
	private void MoveToPosition(SpriteBun me, Vector3 target, BunStatus status, iTween.EaseType iType, float moveTime)
	{
		
		Vector3 from = me.transform.position;
		Vector3 to = target;
		
		Vector3[] path = {from, (from + to)/2, to};
		Hashtable ht = new Hashtable();
		ht.Add("Time", moveTime);
		ht.Add("LoopType", iTween.LoopType.none);
		ht.Add("EaseType", iType);
		
		if(status == BunStatus.Fall)
		{
			ht.Add("OnComplete", "OnFallMoveCompleted");
		}
		else if(status == BunStatus.Left)
		{
			ht.Add("OnComplete", "OnLeftMoveCompleted");
		}
		else if(status == BunStatus.Reborn)
		{
			ht.Add("OnComplete", "OnRebornMoveCompleted");
		}
		else if(status == BunStatus.BugingVertical)
		{
			ht.Add("OnComplete", "OnBugMoveComplete");
		}
		else
		{
			ht.Add("OnComplete", "MoveOnCompleted");
		}
		// The callbacks with a parameter receive the moved object and set Status on its own
		// SpriteBun. OnBugMoveComplete takes none and sets this cell's Status.
		ht.Add("OnCompleteTarget", gameObject);	
		ht.Add("OnCompleteParams", me.transform.gameObject);
		ht.Add("path", path);
		iTween.MoveTo(me.transform.gameObject, ht);
	}
	
	public void OnBugMoveComplete() {
		Status = BunStatus.Buged;
	}
	
	private void OnRebornMoveCompleted(GameObject go)
	{
		SpriteBun bun = go.GetComponent<SpriteBun>();
		bun.Status = BunStatus.Reborned;
	}

	
	// 掉落完成,改变状态
	private void OnFallMoveCompleted(GameObject go)
	{
		SpriteBun bun = go.GetComponent<SpriteBun>();
		bun.Status = BunStatus.Falled;
	}
	
	private void OnLeftMoveCompleted(GameObject go)
	{
		SpriteBun bun = go.GetComponent<SpriteBun>();
		bun.Status = BunStatus.Lefed;
	}
	
	// 移动结束
	private void MoveOnCompleted(GameObject go)
	{
		Status = BunStatus.Yes;
	}
	
	#endregion		
	
	#region --- AniDestroyBun ---
	
	/// <summary>
	/// Plays a burst effect for the cell being destroyed and shrinks it to the given scale. On
	/// completion the cell goes to Died, which runs OnBunDied. The scale before shrinking is stored
	/// in bunNormalScale so OnBunDied can restore walls and pets.
	/// </summary>
	private void AniDestroyBun(SpriteBun bun, float scale, float time)
	{
		LoadingController.bunNormalScale = bun.transform.localScale;
		if(null == bun)
		{return;}
		
		string fileAddress = string.Empty;
		Vector3 effectOffset = new Vector3(0f,0f,-2f);
		// The default effect scale is this component's scale. Later checks override earlier ones,
		// so with several matches the last effect check wins.
		Vector3 effectScale = transform.localScale;
		
		fileAddress = "Explosion_Snow";
		
		if(bun.Type.Effect == BunEffect.Bomb)
		{
			fileAddress = "Bomb 1";
			effectOffset += new Vector3(0f,0f,-25f);
			effectScale = new Vector3(80f,80f,80f);
		}
		if(bun.Type.Effect == BunEffect.Cross)
		{
			fileAddress = "BigCrossThunder";
			effectOffset += new Vector3(0f,0f,-25f);
			effectScale = new Vector3(3f,3f,3f);
		}
		if(bun.Type.Effect == BunEffect.Brid)
		{
			fileAddress = "BigVertical";
			effectOffset += new Vector3(0f,0f,0f);
			effectScale = new Vector3(3f,3f,3f);
		}
		if(bun.Type.Effect == BunEffect.Counter || bun.Type.Effect == BunEffect.Wood || bun.Type.Effect == BunEffect.Cage)
		{
			
			fileAddress = "Explosion_Snow";
			effectOffset += new Vector3(0f,0f,-10f);
			effectScale = new Vector3(1f,1f,1f);
		}
		if ( bun.Type.Effect==BunEffect.Colour ){
			
			effectOffset += new Vector3(0f,0f,-5f);
			effectScale = new Vector3(4f,4f,4f);
		// All five colour sets use the same prefab, and other sets keep the prefab chosen earlier.
		switch (bun.Type.Set){
				case BunType.Blue:
				fileAddress = "Ballon";
				break;
				case BunType.Green:
				fileAddress = "Ballon";
				break;
				case BunType.Orange:
				fileAddress = "Ballon";
				break;
				case BunType.Purple:
				fileAddress = "Ballon";
				break;
				case BunType.Red:
				fileAddress = "Ballon";
				break;
			}
		}
		
		if ( bun.Type.Effect==BunEffect.Pet ) {
			effectOffset += new Vector3(0f,0f,-10);
			fileAddress = "ring_red";
		}
		if ( bun.Type.Effect==BunEffect.Guid || bun.Type.Effect==BunEffect.Grass || bun.Type.Effect==BunEffect.Bug ) {
			effectOffset += new Vector3(0f,0f,-10);
			fileAddress = "ring_ice";
		}
		
		if(bun.type.Effect==BunEffect.Bun)
		{
			switch(bun.Type.Set)
			{
			case (BunType.Blue):
				fileAddress = "NumberFlare";
				break;
				case (BunType.Green):
				fileAddress = "NumberFlare";
				break;
				case (BunType.Purple):
				fileAddress = "NumberFlare";
				break;
				case (BunType.Red):
				fileAddress = "NumberFlare";
				break;
			case (BunType.Orange):
				fileAddress = "NumberFlare";
				break;
			}
			
		}
		GameObject blastDied = GameObject.Instantiate(Resources.Load( fileAddress )) as GameObject;
		blastDied.transform.position = bun.transform.position;
		blastDied.transform.position += effectOffset;
		blastDied.transform.localScale = effectScale;
		blastDied.SetActive(true);
		Destroy(blastDied, Const.TimeEffectDestoryDelay);
		
		Hashtable ht = new Hashtable();
		ht.Add("Time", time);
		ht.Add("LoopType", iTween.LoopType.none);
		ht.Add("EaseType", iTween.EaseType.easeInCubic);
		ht.Add("OnComplete", "AniDestroyBunCompleted");
		ht.Add("OnCompleteTarget", gameObject);
		ht.Add("OnCompleteParams", bun.gameObject);
		ht.Add("Scale", new Vector3(scale, scale, scale));
		
		iTween.ScaleTo(bun.gameObject, ht);
	}
	
	private void AniDestroyBunCompleted(GameObject go)
	{
		SpriteBun bun = go.GetComponent<SpriteBun>();
		
		bun.Status = BunStatus.Died;
	}
	
	#endregion		
	
	#region --- SetBunImage ---
	/// <summary>
	/// Builds a lowercase sprite name from Type. Mud uses bun_&lt;set&gt;. Counter uses
	/// counter_&lt;set&gt; with its count as the face. Effects ordered after Mud in the enum use
	/// the set's bun with an &lt;effect&gt;_&lt;count&gt; face. Everything else uses
	/// &lt;effect&gt;_&lt;action or set&gt;_&lt;count&gt;. Example: Grass, Other, Locked, Count 2
	/// gives grass_locked_2.
	/// </summary>
	public void SetBunImage()
	{
		string imageName = string.Empty;
		string cornerImage = string.Empty;

		BunTableController.Instance.setFrameBackground(X, Y, false);
		
		if(Type.Effect == BunEffect.Mud)
		{
			BunTableController.Instance.SetFrameType(X, Y, Type);			 
			imageName = "Bun_" + Type.Set.ToString();
		}
		else if(Type.Effect == BunEffect.Counter)
		{
			imageName = "Counter_" + Type.Set.ToString();
			cornerImage = string.Empty;
			if(Type.Count >0)
				cornerImage = Type.Count.ToString();
		}
		else if(Type.Effect > BunEffect.Mud)
		{
			 
			imageName = "Bun_" + Type.Set.ToString();
			
			cornerImage = Type.Effect.ToString();
			if(Type.Count >0)
				cornerImage += "_"+Type.Count;
		}
		else
		{
			imageName = Type.Effect.ToString();
			if ( Type.Effect==BunEffect.Pet ) {
				
				// This local hides the field of the same name. The chosen name is stored in
				// petImage, which updatePetFace uses for its frames.
				int petImageNum = UnityEngine.Random.Range( 0 , 3 );
				switch ( petImageNum ) {
				case 0:
					imageName = "pet_move";
					break;
				case 2:
					imageName = "pet2_move";
					break;
				case 1:
					imageName = "pet3_move";
					break;
				}
				
				petImage = imageName;
			}
			else if(Type.Set == BunType.Other)
			{
				imageName = imageName + "_"+ Type.Action.ToString();
			}
			else
			{	
				imageName = imageName + "_"+ Type.Set.ToString();
			}
			
			if(Type.Count >0)
			{
				imageName+="_"+Type.Count;
			}		
		}
			 
		imageName = imageName.ToLower ();
		cornerImage = cornerImage.ToLower();
		if (null == BunSprite) {
			BunSprite = this.gameObject.GetComponent < tk2dSprite > ();
		}
		
		if (null != BunSprite) {
			BunSprite.SwitchCollectionAndSprite (BunSprite.collection, BunSprite.GetSpriteIdByName (imageName));
		}
		
		BunSprite.color = new Color(255,255,255,254);
		
		SetBunFaceImage(cornerImage);
	}
	
	public void setFrameImage(bool isSet) {
		BunTableController.Instance.setFrameBackground(X, Y, isSet);
	}
	
	/// <summary>
	/// An empty name falls back to bun_empty. If CornerSprite was never assigned, it takes this
	/// object's tk2dSprite, the same component BunSprite uses.
	/// </summary>
	public void SetBunFaceImage(string imageName)
	{
		if(null == CornerSprite)
		{
			CornerSprite = this.gameObject.GetComponent<tk2dSprite>();
		}
		
		if(null != CornerSprite)
		{
			if(imageName.Equals(string.Empty))
			{
				imageName = "bun_empty";
			}
			
			if(imageName == null)
			{
				CornerSprite.color = new Color(255,255,255,0);
			}
			else
			{

				Vector3 moveOffsetVec = CornerSprite.gameObject.transform.position;
				CornerSprite.gameObject.transform.position = new Vector3(moveOffsetVec.x, moveOffsetVec.y ,moveOffsetVec.z);

				CornerSprite.SwitchCollectionAndSprite(CornerSprite.collection, CornerSprite.GetSpriteIdByName(imageName));
				CornerSprite.color = new Color(255,255,255,254);
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Only Bomb, Cross, Colour and Push consume one of the player's tools. Any other effect
	/// consumes nothing.
	/// </summary>
	public void ConsumeToolByEffect(BunEffect effect){
		CoinDbo coin = new CoinDbo ();
		
		switch(effect){
		case BunEffect.Bomb:coin.ConsumeTool(CoinDbo.KEY_TOOL_BOMB,1);break;
		case BunEffect.Cross:coin.ConsumeTool(CoinDbo.KEY_TOOL_THUNDER,1);break;
		case BunEffect.Colour:coin.ConsumeTool(CoinDbo.KEY_TOOL_BALLOON,1);break;
		case BunEffect.Push:coin.ConsumeTool(CoinDbo.KEY_TOOL_BULLDOZER,1);break;
		}
		
	}
	
	/// <summary>
	/// Maps a dragged shop item name to its effect. Unknown names return Bun, which callers read as
	/// "not a tool".
	/// </summary>
	public BunEffect GetEffectByName(string name){
		if ( name.Equals(GuiDrag.SHOP_ITEM_BOMB) ) {
			return BunEffect.Bomb;
		}
		if ( name.Equals(GuiDrag.SHOP_ITEM_CROSS) ) {
			return BunEffect.Cross;
		}
		if ( name.Equals(GuiDrag.SHOP_ITEM_COLOR) ) {
			return BunEffect.Colour;
		}
		if ( name.Equals(GuiDrag.SHOP_ITEM_PUSH) ) {
			return BunEffect.Push;
		}
		
	if ( name.Equals(GuiDrag.SHOP_ITEM_BRID) ) {
			return BunEffect.Brid;
		}
		return BunEffect.Bun;
	}
	
	public void updatePetFace () {
		//刷新率 0.25 s
		if ( Time.time - lastCheckTime>perFrameTime ) {
			currentFrameId=(++currentFrameId)%4;
			if (null == BunSprite) {
				BunSprite = this.gameObject.GetComponent < tk2dSprite > ();
			}
			
			if (null != BunSprite) {
				BunSprite.SwitchCollectionAndSprite (BunSprite.collection, BunSprite.GetSpriteIdByName ( petImage+"_"+ currentFrameId ));
			}
			
			BunSprite.color = new Color(255,255,255,254);
			lastCheckTime = Time.time;
		}
	}
}
