/*
 * Computes the launch velocity that carries a projectile under 9.8 gravity from start to target at
 * a fixed angle in degrees, returning zero when no solution exists.
 */
using UnityEngine;

public class Trajectory : MonoBehaviour {

	public static Vector3 SolveForLaunchForceGivenAngle(Vector3 startPos, Vector3 targetPos, float angle) {
		Vector3 gravity = new Vector3(0, -9.8f, 0);
		Vector3 deltaFullPos = targetPos - startPos;
		Vector3 deltaPosXZ = new Vector3(deltaFullPos.x, 0, deltaFullPos.z);
		float  rangeXZ = deltaPosXZ.magnitude;
		Vector3 deltaHeight = new Vector3(0, deltaFullPos.y, 0);
		
		float rangeY = deltaHeight.y;
		float angleCos = Mathf.Cos(Mathf.Deg2Rad*angle);
		float angleSin = Mathf.Sin(Mathf.Deg2Rad*angle);
		float gravMag = Mathf.Abs(gravity.y);

		if (Mathf.Abs(angle) == 90) {
			return Vector3.zero;
		}

		// Zero when the target is above the line at the launch angle, which no speed reaches.
		if (rangeY/rangeXZ > angleSin/angleCos) {
			return Vector3.zero;
		}

		// With angle 45, 10 units horizontal and no height change: (1 / 0.7071) * sqrt(0.5 * 9.8 *
		// 100 / 10) = 1.414 * 7 ≈ 9.9.
		float velocity = 1/angleCos * Mathf.Sqrt(0.5f * gravMag * rangeXZ * rangeXZ / (rangeXZ * Mathf.Tan(Mathf.Deg2Rad * angle) - (rangeY)));
		Vector3 solutionVec = (((deltaPosXZ.normalized * angleCos) - (gravity.normalized*angleSin)) * velocity);
		
		return solutionVec;
	}
}
