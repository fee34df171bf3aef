/*
 * Shows a fraction of fullAngle by rotating the object and setting the material's _Progress value,
 * and can flash _Highlight.
 */
using UnityEngine;

public class RotatingTimer : MonoBehaviour {

	public Vector3 rotationAxis = Vector3.back;
	public float fullAngle = 360f;

	[Tooltip("Number of degrees for each tick, or 0 for smooth movement")]
	public float tickDegrees = 6f;

	[Tooltip("Rotation in degrees per second when time increases")]
	float increaseSpeed = 180f;

	public MeshRenderer timerPlaneRenderer;
	Quaternion startRotation;
	float currentAngle;
	Material progressionMaterial;

	void Awake () {
		startRotation = transform.rotation;
		progressionMaterial = timerPlaneRenderer.sharedMaterial;
	}

	/// <summary>
	/// Rises toward the target by at most increaseSpeed degrees per second per call, so it must be
	/// called every frame; a drop applies at once and snaps down to a whole tick. Example:
	/// fullAngle 360, tickDegrees 6, fraction 0.49 gives 176.4, shown as 174.
	/// </summary>
	public void Set (float fraction) {
		var targetAngle = fraction * fullAngle;
		float angle;
		if (targetAngle > currentAngle) {
			currentAngle = angle = Mathf.Min(currentAngle + Time.unscaledDeltaTime * increaseSpeed, targetAngle);
		} else {
			currentAngle = targetAngle;
			if (tickDegrees != 0f) {
				angle = (int)(targetAngle / tickDegrees) * tickDegrees;
			} else {
				angle = targetAngle;
			}
		}
		transform.rotation = startRotation * Quaternion.AngleAxis(angle, rotationAxis);
		progressionMaterial.SetFloat("_Progress", angle / fullAngle);
	}

	/// <summary>
	/// Flashes the timer face when bonus time is added.
	/// </summary>
	public void PlayHighlight () {
		LeanTween.value(gameObject, 1f, 0f, 0.5f).setOnUpdate((float highlight) => progressionMaterial.SetFloat("_Highlight", highlight));
	}

	void OnDestroy () {
		// The material is shared, so the value is reset for every renderer that uses it.
		progressionMaterial.SetFloat("_Progress", 0f);
	}
}
