/*
 * A component whose constructor and Start, Update and Main methods all do nothing.
 */
using System;
using UnityEngine;
[Serializable]
public class DelayDestroy : MonoBehaviour
{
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
