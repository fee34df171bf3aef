/*
 * A pop-up target that sits hidden below its start height and rises with a bounce when popped up.
 * Water can knock it down only while it is fully raised. A hit dispatches OnScoreUpdated with a
 * score of baseScore plus the current wave times waveMultiplier, plays sounds and shows a score
 * pop-up. Bonus targets then flip 180° before sinking, and fire targets sink and spawn pooled
 * smoke. TargetState blocks double hits and lets timed hides skip targets that are already going
 * down.
 */
using DarkTonic.MasterAudio;
using EvbeDex;
using UnityEngine;

public class WaveTarget : BaseTarget, IWaterInteractable
{
	enum TargetState
	{
		Fallen,
		GoingUp,
		Raised,
		GoingDown
	}

	public enum Type
	{
		Fire,
		Bonus
	}

	public int waveMultiplier;
	[SerializeField]
	Type type;
	[SerializeField]
	ScorePopUp scorePopUp;

	public int baseScore= 50;
	int score;

	float DipDownLength;
	float startPosY;
	float popDownPosY;

	TargetState currentState;
	Quaternion startRotation;
	Vector3 targetTweanRotation;

	bool doDispatchPopupSound = false;
	
	Transform hitDebris;
	
	GameObject FireMesh;

	/// <summary>
	/// NaN marks the cached angle as not yet computed; the first read computes and stores it, and
	/// later moves don't update it.
	/// </summary>
	float degreesFromPlayer = float.NaN;
	public float DegreesFromPlayer
	{
		get
		{
			if (float.IsNaN(degreesFromPlayer))
			{
				var  pos =  transform.position;
				// Unsigned angle in degrees, 0 to 180, between the horizontal position and world
				// +X. Mirrored positions such as (0,y,1) and (0,y,-1) both give 90.
				degreesFromPlayer = Vector3.Angle(new Vector3(pos.x, 0, pos.z), Vector3.right);
			}
			return degreesFromPlayer;
		}
	}

	void Awake()
	{
		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer mesh in meshRenderers)
		{
			// DipDownLength becomes the tallest child mesh height in world units, which is the
			// distance the target sinks to hide.
			if (mesh.bounds.size.y > DipDownLength)
				DipDownLength = mesh.bounds.size.y;
		}

		startPosY = transform.position.y;
		popDownPosY = transform.position.y - DipDownLength;

		startRotation = transform.rotation;
		targetTweanRotation = startRotation.eulerAngles;
		// Bonus targets are flipped to this rotation, 180° about Y from the start rotation, when
		// hit.
		targetTweanRotation.y += 180;

		// Targets begin hidden and Fallen until a pop-up call activates them.
		gameObject.SetActive(false);
		currentState = TargetState.Fallen;

		hitDebris = transform.Find("hitDebris");

		if (type == Type.Fire)
			FireMesh = Find.ChildByName(this, "FireMesh2");
	}

	public override void PopUpTargetWithDelay(float delayTime)
	{
		currentState = TargetState.GoingUp;
		// The flag makes only delayed pop-ups play the pop-up sound; PopUpTarget clears it once it
		// has been used.
		doDispatchPopupSound = true;
		LeanTween.delayedCall(gameObject, delayTime, PopUpTarget);
	}

	public override void PopUpTarget()
	{
		currentState = TargetState.GoingUp;

		gameObject.SetActive(true);

		transform.localRotation = startRotation;
		// Drops the target by its dip length times its local Y scale, so every rise starts from
		// below and bounces back up to startPosY.
		transform.Translate(Vector3.down * DipDownLength * transform.localScale.y);
		LeanTween.moveLocalY(gameObject, startPosY, 1).setEase(LeanTweenType.easeOutBounce).setOnComplete(() =>
		{
			currentState = TargetState.Raised;
		});

		// Example: baseScore 50 and waveMultiplier 10 on wave 3 give 80. The score is fixed when
		// the target pops up, not when it is hit.
		score = baseScore + SingleInstanceBehavior<WaveManager>.Instance.CurrentWave * waveMultiplier;
		
		if (doDispatchPopupSound)
		{
			DispatchSoundEvent("targetPopUp");
			doDispatchPopupSound = false;
		}
	}

	public override void PopDownTarget()
	{
		currentState = TargetState.GoingDown;
		LeanTween.moveLocalY(gameObject, popDownPosY, 0.5f).setEase(LeanTweenType.easeOutBounce).setOnComplete(() =>
		{
			currentState = TargetState.Fallen;
			gameObject.SetActive(false);
		});
	}

	void DoMoveDown()
	{
		LeanTween.moveLocalY(gameObject, popDownPosY, 0.5f).setEase(LeanTweenType.easeOutBounce).setDelay(1).setOnComplete(() =>
		{
			currentState = TargetState.Fallen;
			gameObject.SetActive(false);
		});

		
		if (hitDebris != null)
		{
			LeanTween.delayedCall(gameObject, 1f, () => hitDebris.gameObject.SetActive(false));
		}
	}

	public void OnWaterCollision(Collision col, GameObject waterProjectile)
	{
		// Only a fully raised target scores. Setting GoingDown right away makes further hits
		// during the knock-down return here.
		if (currentState != TargetState.Raised)
			return;

		currentState = TargetState.GoingDown;

		// Cancelling stops pending pop-up, rise or timed-hide calls on this target so they can't
		// interfere with the knock-down.
		LeanTween.cancel(gameObject);
		if (type == Type.Bonus)
		{
			// The flip takes 0.4 s, after which DoMoveDown sinks the target following a further 1
			// s delay.
			LeanTween.rotateLocal(gameObject, targetTweanRotation, .4f).setEase(LeanTweenType.easeOutBounce).setOnComplete(DoMoveDown);
			
			if(hitDebris != null)
			{
				hitDebris.gameObject.SetActive(true);
			}
		}
		else
		{
			LeanTween.moveLocalY(gameObject, popDownPosY, 0.4f).setEase(LeanTweenType.easeOutBounce).setOnComplete(() =>
			{
				currentState = TargetState.Fallen;
				LeanTween.delayedCall(gameObject, 1f, () =>
				{
					if (hitDebris != null)
					{
						hitDebris.gameObject.SetActive(false);
					}
					gameObject.SetActive(false);
				});
			});
			
			if (hitDebris != null)
			{
				// Fire targets spawn pooled smoke at the hitDebris position instead of showing the
				// debris object.
				if (type == Type.Fire)
				{
					SpawnParticle("ParticleSmoke");
				}
				else
				{
					hitDebris.gameObject.SetActive(true);
				}
			}
		}

		// Example: an object named "FireTarget (3)" is reported as "FireTarget".
		string[] stringName = name.Split(' ');
		string objectName = stringName[0];

		TinderTownSignals.OnScoreUpdated.DispatchImmediately(new TinderTownSignals.ScoreUpdatedParams(type, score, objectName));
		DispatchSoundEvent("targetPopDown");
		DispatchOnTargetHitEvent();
		
		SoundManager.Instance.ScoreSound(transform, type);

		scorePopUp.PopUp(score);
	}

	public void ShowAndHideTargetWithDelay(float showDelay, float hideDelay)
	{
		// FireMesh2 is looked up only for fire targets, so this check is false for bonus targets.
		if (FireMesh)
		{
			FireMesh.SetActive(false);
		}
		
		LeanTween.delayedCall(gameObject, showDelay, () =>
		{
			// Clears tweens from an earlier cycle so their callbacks don't fight the new pop-up.
			LeanTween.cancel(gameObject);
			PopUpTarget();

			// hideDelay counts from the same start as showDelay. Example: a show delay of 2 and a
			// hide delay of 6 leave the target up for about 4 s after it pops up.
			LeanTween.delayedCall(gameObject, hideDelay-showDelay, () =>
			{
				// Targets that have been knocked down or are already sinking are skipped so they
				// aren't tweened down twice.
				if (currentState == TargetState.Fallen || currentState == TargetState.GoingDown)
					return;
				
				PopDownTarget();
			});
		});
	}

	void SpawnParticle(string objectName)
	{
		GameObject particleObj = ObjectPool.instance.GetObjectForType(objectName, true);
		if (particleObj)
		{
			particleObj.transform.position = hitDebris.transform.position;
			ParticleSystem particleSys = Find.ComponentOnGameObject<ParticleSystem>(this, particleObj);
			float lengthSec = particleSys.main.duration;
			// The particle object goes back to the pool once its main duration has elapsed.
			LeanTween.delayedCall(particleObj, lengthSec, () => { ObjectPool.instance.PoolObject(particleObj); });
		}
	}

	void DispatchSoundEvent(string eventName)
	{
		// Sounds are optional; a target without an EventSounds component plays nothing.
		EventSounds eventSounds = GetComponent<EventSounds>();
		if (eventSounds != null)
		{
			eventSounds.ReceiveEvent(eventName, transform.position);
		}
	}

	public Type GetTargetType()
	{
		return type;
	}

	/// <summary>
	/// True only after the rise tween has finished and before a hit or a hide starts.
	/// </summary>
	public override bool TargetIsRaised
	{
		get { return currentState == TargetState.Raised; }
	}

	protected void OnDestroy()
	{
		LeanTween.cancel(gameObject);
	}
}
