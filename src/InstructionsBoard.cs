/*
 * Slides the board vertically between a hidden and a shown height with LeanTween. It starts
 * hidden. Each move's duration is the full show-to-hide distance divided by that direction's
 * speed.
 */
using UnityEngine;

public class InstructionsBoard : EvbeDex.SingleInstanceBehavior<InstructionsBoard> {

	[SerializeField] private float moveInSpeed = 6.8f;		//units per seconds
	[SerializeField] private float moveOutSpeed = 6.8f;		//units per seconds
	[SerializeField] float showY;
	[SerializeField] float hideY;

	GameObject myGameObject;

	public override void Awake(){
		base.Awake();

		myGameObject = gameObject;
		Vector3 pos = transform.position;
		pos.y = hideY;
		transform.position = pos;
	}


	public void Show(){
		LeanTween.moveY(myGameObject, showY, GetMoveTime(moveInSpeed));
	}

	public void Hide(){
		LeanTween.moveY(myGameObject, hideY, GetMoveTime(moveOutSpeed));
	}

	/// <summary>
	/// Uses the full distance even if a tween is already part-way, so speed sets the duration, not
	/// the actual velocity. Example: showY 0, hideY -6.8, speed 6.8 gives 1 second.
	/// </summary>
	float GetMoveTime(float speed) {
		float dist = Mathf.Abs(showY - hideY);
		return dist / speed;
	}
}
