/*
 * Runs an animated piston that begins cycling startDelay seconds after the course set starts and
 * holds still while a ball is inside its trigger volume. Update counts cycleTiming down, and
 * whenever the Animation is not playing it disables the solid colliders while a ball is near. It
 * replays the clip once the ball has left and the timer has expired.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using EvbeDex;
using EvbeDex.Utility;
using UnityEngine;

public class GolfPiston : MonoBehaviour
{
	public float startDelay;

	public List<Collider> pistonColliders;
	public Collider triggerVolume;

	/// <summary>
	/// Seconds left in the current cycle; set to the clip length on each play.
	/// </summary>
	private float cycleTiming;

	private Animation animComponent;

	private bool ballInVicinity;
	private bool startAnimation;

	private void Awake()
	{
		VerifyComponents();
		CourseSet.StartCourseSetSignal.Dispatched += OnStartCourseSet;
		// Sampling at time 0 puts the piston in its start pose before the course set starts.
		animComponent.clip.SampleAnimation(gameObject, 0);
	}

	private void Reset()
	{
		VerifyComponents();
	}

	private void OnStartCourseSet()
	{
		Reset();
		animComponent.clip.wrapMode = WrapMode.Once;
		StartCoroutine(StartAnimation());
	}

	public IEnumerator StartAnimation()
	{
		yield return new WaitForSeconds(startDelay);
		MasterAudio.PlaySound3DAtTransform("GolfPiston", transform);
		startAnimation = true;
	}
	
	private void Update ()
	{
		if (startAnimation)
		{
			cycleTiming -= Time.deltaTime;

			//Move back to start position if going back around and blocked by collider
			if (cycleTiming <= 0 && ballInVicinity)
			{
				// While a ball stays near, the timer refills whenever it runs out. With a 2 s
				// clip, a ball leaving just after a refill delays the next play by about 2 s.
				cycleTiming = animComponent.clip.length;
			}
		}

		if (startAnimation && !animComponent.isPlaying)
		{
			SetPistonStatuses();
			if (!ballInVicinity && cycleTiming <= 0)
			{
				animComponent.Play();
				cycleTiming = animComponent.clip.length;
			}
		}
	}

	void SetPistonStatuses()
	{
		for (int i = 0; i < pistonColliders.Count; i++)
		{
			// Solid colliders are off exactly while a ball is in the trigger volume.
			pistonColliders[i].enabled = !ballInVicinity;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.CompareTag("Ball"))
		{
			ballInVicinity = true;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.CompareTag("Ball"))
		{
			ballInVicinity = false;
		}
	}

	private void VerifyComponents()
	{
		animComponent = GetComponent<Animation>();

		// If pistoneColliders or trigger volume aren't set in the editor, attempt to assign automatically.  We check count in
		// case someone explicitly sets the list to empty.
		if (pistonColliders == null || triggerVolume == null || pistonColliders.Count == 0)
		{
			pistonColliders = new List<Collider>();
			List<Collider> allColliders = new List<Collider>();
			allColliders.AddRange(GetComponentsInChildren<Collider>(true));
			for (int i = 0; i < allColliders.Count; i++)
			{
				if (allColliders[i].isTrigger)
				{
					triggerVolume = allColliders[i];
				}
				else if (!pistonColliders.Contains(allColliders[i]))
				{
					pistonColliders.Add(allColliders[i]);
				}
			}
		}
	}

	private void OnDestroy()
	{
		CourseSet.StartCourseSetSignal.Dispatched -= OnStartCourseSet;
	}}
