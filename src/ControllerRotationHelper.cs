/*
 * Follows a controller orientation read from GarteTro.Instance each frame. It rotates the
 * Orientation child, places RotationPoint 2 units along the rotated forward axis, and moves Floor
 * to y = 0 under that point. It records the point with Time.time in a 60-slot ring buffer.
 * GetCurrentPos and GetSampledDeltaPos read that buffer; Reset empties it and runs once from
 * Awake. GetAngleAroundX measures a twist angle from the same orientation.
 */
using EvbeDex;
using UnityEngine;

// This script is attached to the GameObject that the player would like to rotate
public class ControllerRotationHelper : MonoBehaviour {

	/// <summary>
	/// Ring buffer size; at 90 frames per second this holds about 0.66 s of history.
	/// </summary>
	private const int MAX_SIZE = 60;

	private Transform orientation;
	private Transform point;
	private Transform ground;

	private Matrix4x4 rotationX;
	private Matrix4x4 rotationY;

	private Vector3[] positions;
	private float[] times;
	private int index;
	private int length;

	private Vector3 forwardVec = new Vector3(0, 0, 2);

	private void Awake() {
		orientation = Find.ComponentOnChild<Transform>(this, "Orientation");
		point = Find.ComponentOnChild<Transform>(this, "RotationPoint");
		ground = Find.ComponentOnChild<Transform>(this, "Floor");

		// With cos near 0 and sin 1, both matrices map (x, y, z) to roughly (z, 0, -x), a quarter
		// turn about the vertical axis that drops y.
		float angle = Mathf.PI / 2;
		float sin = Mathf.Sin(angle);
		float cos = Mathf.Cos(angle);
		
		rotationX = new Matrix4x4();
		rotationX.SetRow(0, new Vector4(cos, 0, sin, 0));
		rotationX.SetRow(2, new Vector4(-sin, 0, cos, 0));

		rotationY = new Matrix4x4();
		rotationY.SetRow(0, new Vector4(cos, 0, sin, 0));
		rotationY.SetRow(2, new Vector4(-sin, 0, cos, 0));

		Reset();
	}

	void Update() {
		Quaternion rot = GarteTro.Instance.GetOrientation();

		orientation.rotation = rot;

		point.transform.localPosition = rot * forwardVec;

		ground.transform.localPosition = new Vector3(point.localPosition.x, 0, point.localPosition.z);

		SavePos(point.localPosition);
	}

	void SavePos(Vector3 pos) {
		positions[index] = pos;
		// The timestamp pairs with the position at the same slot and is what GetSampledDeltaPos
		// walks back through.
		times[index] = Time.time;

		// Keeps growing past MAX_SIZE; readers clamp it with Mathf.Min.
		length++;

		if(++index >= MAX_SIZE) {
			index = 0;
		}
	}

	public Vector3 GetCurrentPos() {
		// index already points past the last saved slot
		return positions[(index + MAX_SIZE - 1) % MAX_SIZE];
	}

	public void Reset() {
		positions = new Vector3[MAX_SIZE];
		times = new float[MAX_SIZE];
		index = 0;
		length = 0;
	}

	// This function only works if you have fast enough frame rate and high enough sampled time and you always sample at the same spot.
	// Returns metres per seconds
	public Vector3 GetSampledDeltaPos(float sampleTime) {
		// Walks back from the newest sample until one is at least sampleTime older, then returns
		// the position change divided by sampleTime. At 90 frames per second with sampleTime 0.1,
		// that is about 9 steps back. It returns zero when no stored sample is old enough or the
		// buffer is empty.
		int count = 0;
		int max = Mathf.Min(MAX_SIZE, length);
		float delta = 0;
		int oldPosIndex = index-1;
		if(oldPosIndex < 0) {
			oldPosIndex = MAX_SIZE - 1;
		}

		Vector3 currentPos = positions[oldPosIndex];
		float newTime = times[oldPosIndex];

		while(count++ < max) {
			if(oldPosIndex < 0) {
				oldPosIndex = MAX_SIZE - 1;
			}

			delta = newTime - times[oldPosIndex];

			if(delta >= sampleTime) {
				Vector3 pos = positions[oldPosIndex];
				Vector3 diff = currentPos - pos;

				// Divides by the requested sampleTime, not the actual gap, which can be longer by
				// up to one frame.
				diff /= sampleTime;

				return diff;
			}

			oldPosIndex--;
		}

		return Vector3.zero;
	}

	public float GetAngleAroundX() {
		Quaternion rot = GarteTro.Instance.GetOrientation();
		orientation.rotation = rot;

		// The controller's right axis after rotation is the axis the angle is measured around.
		Vector3 xAxis = orientation.transform.right;

		Vector3 yAxis;
		FindOrthoNormals(xAxis, out yAxis);

		Vector3 rotatedYAxis = rot * yAxis;
		// Removes the part of the rotated axis that lies along xAxis, leaving its projection on
		// the plane perpendicular to xAxis.
		Vector3 projectedAxis = rotatedYAxis - Vector3.Dot(rotatedYAxis, xAxis) * xAxis;

		projectedAxis.Normalize();

		// Acos gives 0 to 180 degrees, so the sign of the twist is lost.
		float angle = Mathf.Acos(Vector3.Dot(yAxis, projectedAxis)) * Mathf.Rad2Deg;

		return angle;
	}

	private void FindOrthoNormals(Vector3 normal, out Vector3 orthoNormal1) {
		// Tries the quarter-turn copy first; if it is too close to parallel (|dot| above 0.6), the
		// other matrix is used.
		Vector3 np1 = rotationX * normal;

		float dot = Vector3.Dot(normal, np1);

		if(Mathf.Abs(dot) > 0.6f) {
			np1 = rotationY * normal;
		}

		np1.Normalize();

		// The cross product is perpendicular to normal, giving the reference axis for
		// GetAngleAroundX.
		orthoNormal1 = Vector3.Cross(normal, np1);

		orthoNormal1.Normalize();
	}
}
