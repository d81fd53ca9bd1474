using UnityEngine;

public class GameLevelController : MonoBehaviour
{
	public static GameLevelController Instance;
	
	// 关卡开始时, 每个 CreateLIZi 产生一次粒子
	public static bool isFirstStart;
	public static bool isSecondStart;
	public static bool isThriedStart;
	
	public int rocketReady;
	public int bridReady;
	public Camera GameCamera;
	// 界面上的分数
	public UILabel scoreLabel;
	
	void Awake()
	{
		Instance = this;
	}
	
	void Start()
	{
		// Arms all three spawner flags at each level start, so each CreateLIZi spawns one pair.
		isFirstStart = true;
		isSecondStart = true;
		isThriedStart = true;
	}
	
	void Update()
	{
		// The label mirrors totalScore every frame, so scoring code never writes it.
		scoreLabel.text = LoadingController.gameStatus.totalScore.ToString();
	}
}
