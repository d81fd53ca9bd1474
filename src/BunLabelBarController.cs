using UnityEngine;

public class BunLabelBarController : MonoBehaviour
{
	public static BunLabelBarController Instance;
	
	// 分数标签存在的时间(s)
	private float labelTime = 0.5f;
	
	void Awake()
	{
		Instance = this;
	}
	
	public void AddScoreLabel(Vector3 position, int score, int labelType, bool isBonus)
	{
		GameObject label = new GameObject("ScoreLabel");
		label.transform.parent = transform;
		label.transform.position = position;
		label.AddComponent<UILabel>().text = "+" + score;
		// Each label lives for labelTime, 0.5 s, so labels never pile up on the bar.
		Destroy(label, labelTime);
	}
}
