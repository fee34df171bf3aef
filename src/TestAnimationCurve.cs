/*
 * Moves this object up and down by sampling HammerGame's bouncingObject curve in a loop, with time
 * and height scaled.
 */
using UnityEngine;

public class TestAnimationCurve : MonoBehaviour {

	private HammerGame hg;
	private float startY;
	private float curveDur;

	public float scaleTime = 1f;
	public float scaleStrenght = 1f;

	void Start () {
		this.hg = EvbeDex.SingleInstanceBehavior<HammerGame>.Instance;
		this.hg.bouncingObject.postWrapMode = WrapMode.Once;

		this.startY = this.transform.position.y;

		// The loop length is the time of the last key plus one more second. For example, a last
		// key at 2 gives a loop of 3.
		this.curveDur = this.hg.bouncingObject.keys [this.hg.bouncingObject.length-1].time + 1f;
	}

	void Update()
	{
		var timeScaled = Time.time * scaleTime;
		// With scaleTime 1 and a 3-second loop, Time.time 7.5 samples the curve at 1.5.
		timeScaled = timeScaled % curveDur;
		var value = this.hg.bouncingObject.Evaluate (timeScaled) * scaleStrenght;

		DebugText.Print (this.startY + "  " + value, "jump");
		var newY = this.startY + value;
		this.transform.position = new Vector3 (transform.position.x, newY, transform.position.z);
	}
}
