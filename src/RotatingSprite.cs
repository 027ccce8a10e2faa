/*
 * Spins a GameMenu's RectTransform around Z at rotSpeed degrees per second on unscaled time.
 * ToDestroy arms a timer with target 3, and once Count() reports it done, Update calls
 * DestroySafe, which clears the flags, stops the timer and destroys the object.
 */
using System;
using UnityEngine;

public class RotatingSprite : GameMenu
{
	public float rotSpeed = 50f;

	private RectTransform imageRT;

	private GARRINOTimer destroyTimer;

	private bool isDone;

	private void Update()
	{
		if (!this.imageRT)
		{
			this.imageRT = base.GetComponent<RectTransform>();
		}
		this.imageRT.Rotate(0f, 0f, 1f * Time.unscaledDeltaTime * this.rotSpeed);
		if (this.isDone && this.destroyTimer.Count())
		{
			this.DestroySafe();
		}
	}

	public void ToDestroy()
	{
		if (this.destroyTimer == null)
		{
			this.destroyTimer = new GARRINOTimer(true);
		}
		this.destroyTimer.SetTarget(3f);
		this.isDone = true;
	}

	public void DestroySafe()
	{
		this.isActive = false;
		this.isDone = false;
		this.destroyTimer.Stop(false);
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
