using System;
using UnityEngine;
using Boo.Lang.Runtime;
[Serializable]
public class DelayDestroy : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// All members are empty, so adding this component has no effect.
	/// </summary>
	public DelayDestroy()
	{
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void Main()
	{
	}

}
