using UnityEngine;
using EvbeDex;

public class BasketNetReset : MonoBehaviour {

	private Transform trans;
	private Vector3 startPos;
	private Rigidbody rb;
	private SpringJoint spring;
	private Vector3 anchorPos;

	private void Awake() {
		trans = transform;
		startPos = trans.localPosition;

		rb = Find.ComponentOnGameObject<Rigidbody>(this.gameObject);
		spring = Find.ComponentOnGameObject<SpringJoint>(this.gameObject);
		anchorPos = spring.connectedAnchor;
	}

	void OnEnable() {
		// This will cause the net to be dragged along with the hoop without being stretched
		rb.isKinematic = true;
		spring.connectedAnchor = anchorPos;
		trans.localPosition = startPos;
		rb.isKinematic = false;
	}
}
