/*
 * Animates one hinged part between a folded and an unfolded local rotation with LeanTween. Once
 * fully unfolded, the part either spins about local Z or swings sinusoidally around unfoldedAngle.
 * RootJoint fills in unfoldTime, unfoldDelay and foldDelay before calling Show and Hide, and
 * TempFoldTargetWhenHit calls ImmidiateHide.
 */
using UnityEngine;

public class Joint : MonoBehaviour
{
	public bool isWheelTarget;
	[Range(-360f, 360f)]
	public float foldedAngle;
	[Range(-360f, 360f)]
	public float unfoldedAngle;
	[Range(-360f, 360f)]
	public float minRotationOffset;
	[Range(-360f, 360f)]
	public float maxRotationOffset;
	public bool constantRotation;
	public float rotationSpeed = 0.5f;
	[Range(-360f, 360f)]
	public float unfoldTime;
	[Range(-360f, 360f)]
	public float unfoldDelay;
	[HideInInspector]
	public float foldDelay;

	public float __debugAngle;
	
	Vector3 unfoldVector;
	Vector3 foldVector;

	bool isFullyUnfolded;

	float swingAngle;

	void Awake()
	{
		Vector3 currentRotation = transform.localRotation.eulerAngles;
		__debugAngle = currentRotation.z;

		// Wheel targets keep their current X and Z and fold on Y. Other joints have their whole
		// rotation replaced by a pure Z rotation.
		unfoldVector = isWheelTarget ? new Vector3(currentRotation.x, unfoldedAngle, currentRotation.z) : new Vector3(0, 0, unfoldedAngle);
		foldVector = isWheelTarget ? new Vector3(currentRotation.x, foldedAngle, currentRotation.z) : new Vector3(0, 0, foldedAngle);
		transform.localEulerAngles = foldVector;
	}

	public void Show()
	{
		// Resetting the phase makes the swing begin exactly at unfoldedAngle, because sin 0 = 0,
		// which is where the unfold tween ends.
		swingAngle = 0;

		LeanTween.rotateLocal(gameObject, unfoldVector, unfoldTime)
			.setDelay(unfoldDelay)
			.setEase(LeanTweenType.easeInOutCirc)
			.setOnComplete(() =>
			{
				isFullyUnfolded = true;
			});
	}

	public void Hide()
	{
		isFullyUnfolded = false;
		// Cancelling stops a running unfold tween; its completion callback would otherwise set
		// isFullyUnfolded back to true after folding had begun.
		LeanTween.cancel(gameObject);

		LeanTween.rotateLocal(gameObject, foldVector, unfoldTime)
			.setDelay(foldDelay)
			.setEase(LeanTweenType.easeInOutCirc);
	}

	public void ImmidiateHide()
	{
		isFullyUnfolded = false;
		
		LeanTween.cancel(gameObject);

		// Folds in half of unfoldTime with no delay, independent of the chain's foldDelay.
		LeanTween.rotateLocal(gameObject, foldVector, unfoldTime / 2)
			.setEase(LeanTweenType.easeOutCirc);
	}

	void Update()
	{
		if (!isFullyUnfolded)
			return;

		if (constantRotation)
		{
			// rotationSpeed is applied as degrees per frame here, not scaled by deltaTime.
			transform.Rotate(new Vector3(0, 0, 1), rotationSpeed, Space.Self);
			return;
		}
		
		if (maxRotationOffset == 0)
			return;

		Vector3 setAngle = transform.localEulerAngles;
		// swingAngle grows by rotationSpeed radians per frame. Example: with maxRotationOffset 10
		// and unfoldedAngle 30, Z oscillates between 20 and 40.
		setAngle.z = Mathf.Sin(swingAngle) * maxRotationOffset + unfoldedAngle;

		transform.localEulerAngles = setAngle;

		swingAngle += rotationSpeed;
	}
}
