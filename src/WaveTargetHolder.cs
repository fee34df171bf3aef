/*
 * Shows the wave-completed sign. It activates the sign, opens its board animation, resets the
 * hinged part to its start pose with physics on so it swings, and spawns the bonus time token
 * below the sign. After lifeTime seconds the board closes, and 2 s later the hinge body is made
 * kinematic again. Run ShowWaveCompleted as a coroutine.
 */
using System.Collections;
using UnityEngine;

public class WaveTargetHolder : MonoBehaviour
{
	public GameObject WaveCompletedSign;
	
	HingeJoint hinge;
	GameObject hingeObject;
	Transform hingeTrans;
	Vector3 hingeStartPos;
	Rigidbody hingeRigidbody;

	Vector3 bonusTokenDisplacement = new Vector3(0, -1.8f, 0);
	
	void Awake()
	{
		hinge = WaveCompletedSign.GetComponentInChildren<HingeJoint>();
		hingeObject = hinge.gameObject;
		hingeTrans = hingeObject.transform;
		// The hinged part's start position is captured before the sign is hidden, so each showing
		// can reset it to the same place.
		hingeStartPos = hingeTrans.position;
		hingeRigidbody = hingeObject.GetComponent<Rigidbody>();
		
		WaveCompletedSign.SetActive(false);
	}
	
	public IEnumerator ShowWaveCompleted(float lifeTime)
	{
		WaveCompletedSign.SetActive(true);
		Animator anim = WaveCompletedSign.GetComponentInChildren<Animator>();
		anim.SetBool("UIBoardShow", true);
		
		hingeTrans.eulerAngles = new Vector3(0, 0, 0);
		hingeTrans.position = hingeStartPos;
		// Turning off kinematic lets the hinge swing under physics; it is frozen again 2 s after
		// the board closes.
		hingeRigidbody.isKinematic = false;

		// The token appears 1.8 units below the sign and takes the sign's rotation.
		EvbeDex.SingletonBehavior<BonusTimeToken>.Instance.SpawnAt(WaveCompletedSign.transform.position + bonusTokenDisplacement, WaveCompletedSign.transform.rotation);

		yield return new WaitForSeconds(lifeTime);
		anim.SetBool("UIBoardShow", false);

		LeanTween.delayedCall(gameObject, 2f,
			() => { hingeRigidbody.isKinematic = true; });

	}
	
	void OnDestroy()
	{
		LeanTween.cancel(gameObject);
	}
}
