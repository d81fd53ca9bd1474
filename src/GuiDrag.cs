using UnityEngine;
using System.Collections;

/// <summary>
/// A shop tool the player drags onto the board; it hands each touch phase to the tile under the finger.
/// </summary>
public class GuiDrag : MonoBehaviour
{
	public const string TOUCH_PHASE = "phase";
	public const string TOUCH_LAYER_NAME = "name";
	public const string TOUCH_LAYER_ID = "layer";
	
	public const string PHASE_START = "start";
	public const string PHASE_DOWN = "down";
	public const string PHASE_END = "end";
	
	// 商店道具的名字
	public const string SHOP_ITEM_BOMB = "bomb";
	public const string SHOP_ITEM_CROSS = "thunder";
	public const string SHOP_ITEM_COLOR = "balloon";
	public const string SHOP_ITEM_PUSH = "bulldozer";
	public const string SHOP_ITEM_BRID = "bird";
	
	public void OnTouchBun(GameObject bun, string phase)
	{
		Hashtable ht = new Hashtable();
		ht.Add(TOUCH_PHASE, phase);
		ht.Add(TOUCH_LAYER_NAME, gameObject.name);
		ht.Add(TOUCH_LAYER_ID, gameObject.layer);
		bun.SendMessage("OnTouchEvent", ht);
	}
}
