/*
 * Moves the figure by walking in a straight line toward one target point each frame. Clicks,
 * attraction entry and lever paths all set that target through NavigateTo, and the coroutines wait
 * for arrival by polling until it is cleared. Two listeners share the Click button at different
 * priorities: one acts on the interaction found in the last Update, and the other walks to the
 * move marker. The movementEnabled and entering flags gate both the pointer lookup and the move
 * click. LastMiniGamePlayed carries the exit pose across scene loads.
 */
using System;
using System.Collections;
using EvbeDex;
using UnityEngine;

/// <summary>
/// The player's figure in the World. Each frame it asks the pointer for the click interaction
/// pointed at and shows that interaction's tutorial bubble; a click interacts with it. A click on
/// the ground (the move marker's spot) walks there once Progression allows moving, and each new
/// walk dispatches WorldSignals.PlayerAvatarMovement. Entering an attraction the player can enter
/// walks to its entrance, records the exit pose and loads the attraction's scene; the avatar starts
/// at a recorded exit pose.
/// </summary>
public class PlayerAvatar : MonoBehaviour
{
	public float walkSpeed = 3f;
	public float arriveDistance = 0.05f;

	SpeechBubble speechBubble;
	MoveMarker moveMarker;
	AvatarAnimationController animationController;
	Transform speechBubbleTransform;
	ClickInteraction pointedInteraction;
	/// <summary>
	/// The tutorial shown last, so the bubble is only shown or hidden when it changes.
	/// </summary>
	SpeechBubble.TutorialID shownTutorial = SpeechBubble.TutorialID.Hidden;
	bool movementEnabled = true;
	bool entering;
	/// <summary>
	/// Null while standing. It is cleared on arrival or when movement is disabled, and that is what
	/// the waiting coroutines poll for.
	/// </summary>
	Vector3? walkTarget;

	void Start()
	{
		speechBubble = FindObjectOfType<SpeechBubble>();
		moveMarker = FindObjectOfType<MoveMarker>();
		animationController = GetComponentInChildren<AvatarAnimationController>();
		speechBubbleTransform = Find.ChildTransformByName(this, "SpeechBubbleRoot");
		GarteTro.Instance.AddInputEventListener(GarteTro.Button.Click, InputPriorities.worldPlayerAvatar, OnClickInteraction);
		GarteTro.Instance.AddInputEventListener(GarteTro.Button.Click, InputPriorities.worldPlayerMover, OnClickMove);
		var last = LastMiniGamePlayed.Instance;
		// Puts the avatar at the exit pose recorded when it entered an attraction, if one was
		// recorded.
		if (last.ExitPosition.HasValue)
		{
			transform.position = last.ExitPosition.Value;
			transform.rotation = last.ExitRotation;
		}
	}

	void OnDestroy()
	{
		GarteTro.RemoveInputEventListener(GarteTro.Button.Click, InputPriorities.worldPlayerAvatar, OnClickInteraction);
		GarteTro.RemoveInputEventListener(GarteTro.Button.Click, InputPriorities.worldPlayerMover, OnClickMove);
	}

	void Update()
	{
		// While movement is off or an attraction is being entered, nothing counts as pointed at,
		// so the interaction click passes on and the bubble hides.
		pointedInteraction = movementEnabled && !entering ? ControllerPointer.Instance.UpdateAndGetClickInteraction() : null;
		var tutorial = pointedInteraction != null ? pointedInteraction.CanInteract() : SpeechBubble.TutorialID.Hidden;
		if (tutorial != shownTutorial && speechBubble != null)
		{
			if (tutorial == SpeechBubble.TutorialID.Hidden)
			{
				speechBubble.Hide();
			}
			else
			{
				speechBubble.Show(tutorial, GetSpeechBubbleTransform());
			}
		}
		shownTutorial = tutorial;
		Walk();
	}

	void Walk()
	{
		float speed = 0f;
		if (walkTarget.HasValue)
		{
			var target = walkTarget.Value;
			// The walk keeps the avatar's own height, so only the horizontal offset counts.
			target.y = transform.position.y;
			var toTarget = target - transform.position;
			if (toTarget.magnitude <= arriveDistance)
			{
				// Arrival is checked before moving, so the target is cleared one frame after the
				// last step lands within arriveDistance.
				walkTarget = null;
			}
			else
			{
				transform.rotation = Quaternion.LookRotation(toTarget);
				// Example: at walkSpeed 3 and 60 frames per second a step is 0.05. The cap at the
				// remaining distance keeps the last step from overshooting.
				float step = Mathf.Min(walkSpeed * Time.deltaTime, toTarget.magnitude);
				transform.position += toTarget.normalized * step;
				// The animation gets the full walk speed on every frame a step is taken, and zero
				// when standing.
				speed = walkSpeed;
			}
		}
		if (animationController != null)
		{
			animationController.SetVelocity(speed, walkSpeed);
		}
	}

	GarteTro.CallbackResult OnClickInteraction()
	{
		if (pointedInteraction == null)
		{
			return GarteTro.CallbackResult.NotConsumed;
		}
		pointedInteraction.Interact(this);
		return GarteTro.CallbackResult.Consumed;
	}

	GarteTro.CallbackResult OnClickMove()
	{
		if (!movementEnabled || entering || moveMarker == null || !moveMarker.HasValidPostion
			|| !SingletonBehavior<Progression>.Instance.IsAvatarMovementAllowed())
		{
			return GarteTro.CallbackResult.NotConsumed;
		}
		NavigateTo(moveMarker.GetMarkerPosition());
		return GarteTro.CallbackResult.Consumed;
	}

	public void NavigateTo(Vector3 position)
	{
		walkTarget = position;
		// Dispatched on every call, including each step of EnterAttraction and PullLever.
		WorldSignals.PlayerAvatarMovement.Dispatch();
	}

	public void MoveToWorldPos(Vector3 position)
	{
		// Teleports the avatar and drops any walk in progress.
		walkTarget = null;
		transform.position = position;
	}

	public IEnumerator EnterAttraction(Attraction attraction)
	{
		// A second call while already entering, or an attraction the player cannot enter, ends at
		// once.
		if (entering || !attraction.PlayerCanEnter())
		{
			yield break;
		}
		entering = true;
		HideSpeechBubble();
		NavigateTo(attraction.entrancePosition);
		// If movement is disabled meanwhile, the target is cleared and the scene loads without
		// reaching the entrance.
		while (walkTarget.HasValue)
		{
			yield return null;
		}
		var last = LastMiniGamePlayed.Instance;
		last.LoadedScene = attraction.sceneToLoad;
		last.ExitPosition = attraction.GetExitPosition();
		last.ExitRotation = attraction.GetExitRotation();
		Universe.LoadScene(attraction.sceneToLoad.ToString());
	}

	public IEnumerator PullLever(Transform[] path, Action onReachedLever, Action onLeverPulled)
	{
		// Walk does not check movementEnabled, so the path is still walked while the move click is
		// refused. This coroutine never enables movement again.
		DisablePlayerAvatarMovement();
		foreach (var point in path)
		{
			NavigateTo(point.position);
			while (walkTarget.HasValue)
			{
				yield return null;
			}
		}
		if (onReachedLever != null)
		{
			onReachedLever();
		}
		// onLeverPulled runs one second after the lever is reached; both callbacks may be null.
		yield return new WaitForSeconds(1f);
		if (onLeverPulled != null)
		{
			onLeverPulled();
		}
	}

	public void DisablePlayerAvatarMovement()
	{
		movementEnabled = false;
		walkTarget = null;
		if (moveMarker != null)
		{
			moveMarker.DisableMarker();
		}
	}

	public void EnablePlayerAvatarMovement()
	{
		movementEnabled = true;
		if (moveMarker != null)
		{
			moveMarker.EnableMarker();
		}
	}

	public void HideSpeechBubble()
	{
		// Resetting this lets the next Update show the bubble again if something is still pointed
		// at.
		shownTutorial = SpeechBubble.TutorialID.Hidden;
		if (speechBubble != null)
		{
			speechBubble.Hide();
		}
	}

	public Transform GetSpeechBubbleTransform()
	{
		return speechBubbleTransform;
	}
}
