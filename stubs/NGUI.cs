// Stand-in for the NGUI widgets the scripts use: a panel, a label's text and a sprite's name.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
}

public class UILabel : MonoBehaviour
{
	public string text;
}

public class UISprite : MonoBehaviour
{
	public string spriteName;
}
