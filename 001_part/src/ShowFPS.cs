using System;
using UnityEngine;
using Boo.Lang.Runtime;
[Serializable]
public class ShowFPS : UnityEngine.MonoBehaviour
{
	public float updateFpsInterval;

	private float accum;

	private int frames;

	private float timeLeft;

	public ShowFPS()
	{
		updateFpsInterval = ((float)(0.5f));
	}

	public virtual void Awake()
	{
		// Caps rendering at 60 frames per second before Start runs.
		UnityEngine.Application.targetFrameRate = 60;
	}

	public virtual void Start()
	{
		timeLeft = updateFpsInterval;
	}

	public virtual void Update()
	{
		timeLeft -= UnityEngine.Time.deltaTime;
		// Each sample is timeScale divided by frame time, e.g. timeScale 1 at 0.02 s adds 50; the
		// text shows the mean. A paused frame (no frame time) gives no sample.
		if (UnityEngine.Time.deltaTime > ((float)(0f)))
		{
			accum += (UnityEngine.Time.timeScale / UnityEngine.Time.deltaTime);
			frames++;
		}
		// Refresh when the half-second window runs out.
		if (!(timeLeft > ((float)(0f))))
		{
			((Component)this).gameObject.guiText.text = RuntimeServices.op_Addition("FPS ", (accum / frames).ToString("f2"));
			timeLeft = updateFpsInterval;
			accum = ((int)(0));
			frames = ((int)(0));
		}
	}

	public virtual void Main()
	{
	}

}
