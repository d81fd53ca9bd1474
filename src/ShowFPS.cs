using System;
using UnityEngine;
[Serializable]
public class ShowFPS : MonoBehaviour
{
	public float updateFpsInterval;

	private float accum;

	private int frames;

	private float timeLeft;

	public ShowFPS()
	{
		updateFpsInterval = 0.5f;
	}

	public virtual void Awake()
	{
		// Caps rendering at 60 frames per second before Start runs.
		Application.targetFrameRate = 60;
	}

	public virtual void Start()
	{
		timeLeft = updateFpsInterval;
	}

	public virtual void Update()
	{
		timeLeft -= Time.deltaTime;
		// Each sample is timeScale divided by frame time, e.g. timeScale 1 at 0.02 s adds 50; the
		// text shows the mean. A paused frame (no frame time) gives no sample.
		if (Time.deltaTime > 0f)
		{
			accum += (Time.timeScale / Time.deltaTime);
			frames++;
		}
		// Refresh when the half-second window runs out.
		if (!(timeLeft > 0f))
		{
			gameObject.guiText.text = "FPS " + (accum / frames).ToString("f2");
			timeLeft = updateFpsInterval;
			accum = 0;
			frames = 0;
		}
	}

	public virtual void Main()
	{
	}

}
