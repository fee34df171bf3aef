/*
 * Applies a fixed local rotation and position once at Start. This happens only when the
 * inspector's platform field is DayDream, not based on the device the game is running on.
 */
using UnityEngine;

public class PerPlatformTransformTweaks : MonoBehaviour
{
	public enum Platform : byte
	{
		Oculus,
		DayDream,
		OculusGo
	}

	public Platform platform;

	public bool useRotation;

	public Vector3 rotation;

	public bool usePosition;

	public Vector3 position;

	private void Start()
	{
		RunPerPlatform();
	}

	private void RunPerPlatform()
	{
		if (platform == Platform.DayDream)
		{
			RunTweaks();
		}
	}

	private void RunTweaks()
	{
		if (useRotation)
		{
			// The rotation vector is read as Euler angles in degrees.
			base.transform.localRotation = Quaternion.Euler(rotation);
		}
		if (usePosition)
		{
			base.transform.localPosition = position;
		}
	}
}
