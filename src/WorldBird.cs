/*
 * A bird that sits at one of several landing points and, when a Player-tagged collider enters its
 * trigger, flies a Bezier arc to another point and lands there. Start reads the landing points
 * from the children of "LandingPositions" and then destroys that holder. The point the bird
 * occupies is kept out of the pool and returned to it only after the next point is drawn, so a
 * flight never lands where it began. inFlight blocks new triggers until the tween's completion
 * callback resets it.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using EvbeDex;
using UnityEngine;

public class WorldBird : MonoBehaviour
{
	[SerializeField]
	private float maxFlyHeight = 7f;

	[SerializeField]
	private float minFlyHeight = 4f;

	[SerializeField]
	private float flightSpeed = 2f;

	/// <summary>
	/// Holds every landing point except the one the bird is currently at.
	/// </summary>
	private List<Vector3> landingPositions;

	private Vector3 currentLandingPosition;

	private GameObject seatedBird;

	private GameObject flyingBird;

	private bool inFlight;

	private void Start()
	{
		seatedBird = Find.ChildByName(this, "SeatedBird");
		flyingBird = Find.ChildByName(this, "FlyingBird");
		flyingBird.SetActive(false);
		inFlight = false;
		landingPositions = new List<Vector3>();
		GameObject landingPositionsHolder = Find.ChildByName(this, "LandingPositions");
		Transform[] landingPositionTransforms = landingPositionsHolder.GetComponentsInChildren<Transform>();
		// The first entry is the holder's own transform, not a landing position.
		for (int i = 1; i < landingPositionTransforms.Length; i++)
		{
			landingPositions.Add(landingPositionTransforms[i].position);
		}
		// Start needs at least one landing child to pick from; the point it picks leaves the pool.
		currentLandingPosition = GetRandomPosition();
		base.transform.position = currentLandingPosition;
		Object.Destroy(landingPositionsHolder);
	}

	private void OnTriggerEnter(Collider other)
	{
		// Ignores the trigger while a flight is running, so one flight plays at a time.
		if (other.tag == "Player" && !inFlight)
		{
			inFlight = true;
			Fly();
			MasterAudio.PlaySound3DFollowTransform("BirdsFlyOff", base.transform);
		}
	}

	private void Fly()
	{
		seatedBird.SetActive(false);
		flyingBird.SetActive(true);
		float height = Random.Range(minFlyHeight, maxFlyHeight);
		Vector3 newLandingPosition = GetAndRegisterNewLandingPosition();
		// Control points sit a quarter and three quarters along the straight line, raised by 85%
		// and 75% of a random height, which skews the arc's peak toward the start.
		Vector3 firstControlPoint = Vector3.Lerp(base.transform.position, newLandingPosition, 0.25f) + height * 0.85f * Vector3.up;
		Vector3 secondControlPoint = Vector3.Lerp(base.transform.position, newLandingPosition, 0.75f) + height * 0.75f * Vector3.up;
		LTBezierPath flightPath = new LTBezierPath(new Vector3[] { base.transform.position, firstControlPoint, secondControlPoint, newLandingPosition });
		// Flight time follows path length, so the speed stays steady; a 10-unit path at speed 2
		// takes 5 seconds.
		float flightTime = flightPath.length / flightSpeed;
		Vector3 flatDirection = newLandingPosition - base.transform.position;
		// Zeroing the height turns the bird only around the vertical axis.
		flatDirection.y = 0f;
		base.transform.rotation = Quaternion.LookRotation(flatDirection);
		LeanTween.move(base.gameObject, flightPath, flightTime).setEase(LeanTweenType.easeOutSine).setOnComplete((System.Action)delegate
		{
			inFlight = false;
			flyingBird.SetActive(false);
			seatedBird.SetActive(true);
		});
	}

	private Vector3 GetAndRegisterNewLandingPosition()
	{
		// With an empty pool there is nowhere else to go, so the bird stays at its current point.
		if (landingPositions.Count <= 0)
		{
			return currentLandingPosition;
		}
		// Draws the new point before returning the current one, so the current point cannot be
		// chosen.
		Vector3 randomPosition = GetRandomPosition();
		landingPositions.Add(currentLandingPosition);
		currentLandingPosition = randomPosition;
		return randomPosition;
	}

	private Vector3 GetRandomPosition()
	{
		int index = Random.Range(0, landingPositions.Count);
		Vector3 result = landingPositions[index];
		landingPositions.RemoveAt(index);
		return result;
	}
}
