/*
 * This swaps the frame's tk2d sprite between an empty image and a set image and changes its tint.
 * The frame sprite is fetched lazily from this object. The child board sprite is searched for
 * every frame until it is found.
 */
using UnityEngine;

public class SpriteBunFrame : MonoBehaviour 
{
	private Color baseColorFrame;
	private Color baseColorBoard;

	private tk2dSprite myBoard;
	private tk2dSprite myFrame;

	// Use this for initialization
	void Start () 
	{
		if(null == myFrame)
		{
			myFrame = this.gameObject.GetComponent<tk2dSprite>();
		}
		// If SetBackground(false) runs before Start, it applies the default Color, which is fully
		// transparent black.
		baseColorFrame = myFrame.color;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(null == myBoard)
		{
			// Find without a slash searches only direct children.
			Transform boardTransform = this.gameObject.transform.Find("SpriteBunBoard");
			if(null != boardTransform)
			{
				myBoard = boardTransform.GetComponent<tk2dSprite>();
				baseColorBoard = myBoard.color;
			}
		}
	}

	public void SetBackground(bool isSet)
	{
		string spriteName = "bun_empty";
		if(isSet)
		{
			spriteName = "tips_bun_2";
		}
		if(null == myFrame)
		{
			myFrame = this.gameObject.GetComponent<tk2dSprite>();
		}
		myFrame.SwitchCollectionAndSprite(myFrame.collection, myFrame.GetSpriteIdByName(spriteName));
		// A set frame is forced to opaque white, so the sprite shows its own colors.
		myFrame.color = isSet ? new Color(1f, 1f, 1f, 1f) : baseColorFrame;
	}

	public void SetEmpty()
	{
		// SetBackground looks the sprite up again.
		myFrame = null;
	}
}
