/*
 * Moves the object along a LeanTween spline that loops with clamp, faces along the path and starts
 * after waitTime. The duration is the point count divided by speedModifier, so 8 points at speed 2
 * take 4 s. With needsSyncControl set, each finished loop pauses the tween and sets
 * hasFinishedLoop until RestartVehicle rewinds and resumes it. StartOnPath must run first, because
 * the other methods use splineDescriptor.
 */
using UnityEngine;

public class GolfVehicle : MonoBehaviour {
	public LeanTweenPath pathToFollow;
	public float speedModifier;
	public LeanTweenType tweenType;
	public LTDescr splineDescriptor;
	public bool needsSyncControl;
	public bool hasFinishedLoop;
	public float waitTime = 3;

	public void StartOnPath()
	{
		splineDescriptor = LeanTween.moveSplineLocal( gameObject, pathToFollow.vec3, pathToFollow.vec3.Length / speedModifier );
		splineDescriptor.tweenType = tweenType;
		splineDescriptor.passed = 0;
		splineDescriptor.setLoopClamp();
		if (needsSyncControl)
		{
			splineDescriptor.setOnComplete(FinishLoop);
			splineDescriptor.setOnCompleteOnRepeat(true);
			hasFinishedLoop = false;
		}
		splineDescriptor.setOrientToPath( true );
		splineDescriptor.setDelay(waitTime);
	}

	public void FinishLoop()
	{
		splineDescriptor.pause();
		hasFinishedLoop = true;
	}
	
	public void RestartVehicle()
	{
		splineDescriptor.passed = 0;
		splineDescriptor.setDelay(waitTime);
		splineDescriptor.resume();
		hasFinishedLoop = false;
	}

}	
