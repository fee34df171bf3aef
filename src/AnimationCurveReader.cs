using UnityEngine;

/**
 * Simple class for tracking and sampling an animation curve
 */
public class AnimationCurveReader
{
	private AnimationCurve  curve;
	private float  duration;
	private float  startTime;
	private float  currentTime;
	private float  deltaTime;
	private bool  isRunning; 
	private float  defaultValue;		// the neutral value to use if out of range
	private float timeFactor = 1f;		// factor to compensate for speedup or slomo

	public AnimationCurveReader(AnimationCurve curve, float defaultValue)
	{
		this.curve = curve;
		this.defaultValue = defaultValue;
		duration = curve.keys[curve.length-1].time;
		startTime = 0f;
		isRunning = false;
	}
	
	/**
	 * Start reading
	 */
	public void Start(float startTime)
	{
		this.startTime = startTime;
		isRunning = true;
	}

	/**
	 * Sets the time factor.
	 * Will affect timing by a given factor in both directions.
	 */
	public void SetTimeFactor(float timeFactor)
	{
		this.timeFactor = timeFactor;
	}

	/**
	 * Update current time
	 */
	public bool SetCurrentTime(float time)
	{
		this.currentTime = time;
		this.deltaTime = (this.currentTime - this.startTime) * this.timeFactor;

		isRunning = GetDeltaTimeInRange(this.deltaTime);

		return isRunning;
	}


	/**
	 * Whether curve is still running
	 */
	public bool IsRunning()
	{
		return isRunning;
	}

	/**
	 * Whether the current time is in range of the duration
	 */
	public bool InRange()
	{
		return GetDeltaTimeInRange (this.deltaTime);
	}

	public bool InRange(float time)
	{
		return GetDeltaTimeInRange ((time - startTime) * this.timeFactor);
	}

	/**
	 * Return the curve value at the current point in time
	 */
	public float GetValue()
	{
		return GetValueAtDeltaTime (this.deltaTime);

	}


	/**
	 * Get the value of the curve at the current time
	 */
	public float GetValueAtTime(float time)
	{
		bool isValid = SetCurrentTime (time);
		if (isValid)
		{
			return GetValueAtDeltaTime (deltaTime);
		} else
		{
			return defaultValue;
		}

	}

	private bool GetDeltaTimeInRange(float deltaTime)
	{
		return deltaTime >= 0f && deltaTime <= this.duration;
	}

	private float GetValueAtDeltaTime(float deltaTime)
	{
		if (GetDeltaTimeInRange(deltaTime))
		{
			return curve.Evaluate (deltaTime);
		} else
		{
			return defaultValue;
		}

	}

	/**
	 * Get the current speed factor
	 */
	public float GetCurrentTimeFactor()
	{
		return this.timeFactor;
	}


}
