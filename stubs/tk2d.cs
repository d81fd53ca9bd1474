// Stand-in for 2D Toolkit's sprites. The sprite art is missing: tk2dSpriteCollectionData is its blank
// placeholder, giving each sprite name it is asked for an id and keeping the name, so the name a sprite
// shows can be read back (CurrentSpriteName, this stand-in's own).
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData
{
	public static readonly tk2dSpriteCollectionData placeholder = new tk2dSpriteCollectionData();

	private List<string> names = new List<string>();

	public int GetSpriteIdByName(string name)
	{
		if (!names.Contains(name)) {
			names.Add(name);
		}
		return names.IndexOf(name);
	}

	public string GetSpriteName(int id)
	{
		return id < 0 ? null : names[id];
	}
}

public class tk2dSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData collection = tk2dSpriteCollectionData.placeholder;
	public Color color = new Color(1f, 1f, 1f, 1f);
	private int spriteId = -1;

	public string CurrentSpriteName
	{
		get { return collection.GetSpriteName(spriteId); }
	}

	public int GetSpriteIdByName(string name)
	{
		return collection.GetSpriteIdByName(name);
	}

	public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		spriteId = newSpriteId;
	}
}
