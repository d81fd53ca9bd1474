/*
 * After Start clears LoadingController.isTargetBarShow, this polls the panel's animation each
 * frame. While it plays, TeachControl.isShow stays false. Once it stops, both flags are set and
 * polling ends.
 */
using UnityEngine;

public class TargetBarPositionStatus : MonoBehaviour 
{
	public UIPanel panelTarget;
	// Use this for initialization
	void Start () 
	{
		LoadingController.isTargetBarShow = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(LoadingController.isTargetBarShow)
		{
			return;
		}

		Animation barAnimation = panelTarget.GetComponent<Animation>();
		if(!barAnimation.isPlaying)
		{
			LoadingController.isTargetBarShow = true;
			print ("0101");
			TeachControl.isShow = true;
		}
		else
		{
			TeachControl.isShow = false;

			print ("898989898");
		}
	}
}
