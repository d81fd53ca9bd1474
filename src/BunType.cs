using UnityEngine;
using System.Collections;

// 方块效果: Mud 之后的效果画成彩色方块加角标 (SetBunImage)
public enum BunEffect
{
	/// <summary>
	/// Order matters. SetBunImage tests Effect &gt; Mud, so every value after Mud draws as a
	/// coloured tile with a corner, and inserting a value moves that line.
	/// </summary>
	Bun, Pet, Cage, Wood, Wall, Bug, Grass, Guid, Mud, Counter,
	Second, Step, Score, Bomb, Colour, Cross, Push, Brid
}

// 方块颜色: 1..5 为五种颜色 (OnBunReborn)
public enum BunType
{
	/// <summary>
	/// OnBunReborn casts 1..5 to a colour, so the five colours must stay between Empty and Other.
	/// </summary>
	Empty, Blue, Green, Orange, Purple, Red, Other
}

public enum BunAction
{
	Move, Locked
}

public enum BunStatus
{
	/// <summary>
	/// Each action has a start, an -ing and an -ed state, stepped by SpriteBun.Update.
	/// </summary>
	Born, Yes, Empty,
	Unlock, Skin, Decrease,
	Bug, BugingVertical, BugingHorizontal, Buged,
	Reborn, Reborning, Reborned,
	Die, Dieing, Died,
	Fall, Falling, Falled,
	Left, Lefting, Lefed
}

/// <summary>
/// Read-only after construction; changing a tile means assigning a new TypeSet.
/// </summary>
public class TypeSet
{
	private BunEffect effect;
	private BunType set;
	private BunAction action;
	private int count;
	
	public TypeSet(BunEffect effect, BunType set, BunAction action, int count)
	{
		this.effect = effect;
		this.set = set;
		this.action = action;
		this.count = count;
	}
	
	public BunEffect Effect
	{
		get { return effect; }
	}
	
	public BunType Set
	{
		get { return set; }
	}
	
	public BunAction Action
	{
		get { return action; }
	}
	
	public int Count
	{
		get { return count; }
	}
}
