/*
 * Moves a flying bird along a randomised curve to a landing point near endPositionOrigin. Awake
 * fixes the landing point, jittered up to 0.75 in x and z, and deactivates the object. Fly later
 * builds a four-point Bezier path from the current position and tweens along it with LeanTween,
 * calling the supplied callback when the tween finishes.
 */
using System;
using UnityEngine;

public class BirdMovement : MonoBehaviour {

    [SerializeField]
    private Vector3 endPositionOrigin = new Vector3(0f, 2f, 0f);
    private Vector3 endPosition;

    private float minXArc = -0.75f;
    private float maxXArc = 0.75f;

    private float minZArc = -0.75f;
    private float maxZArc = 0.75f;

    private float minSpeed = 4f;
    private float maxSpeed = 5f;

	private void Awake () {
        // Figure out where the bird will land
        endPosition = endPositionOrigin + new Vector3(UnityEngine.Random.Range(minXArc, maxXArc), 0, UnityEngine.Random.Range(minZArc, maxZArc));
        
	   
        // Parked birds need a setup pass to pick target positions before hiding themselves
        gameObject.SetActive(false);
	}

    public void Fly(Action onFlightComplete) {
        // The midpoints are taken toward endPositionOrigin, not the jittered endPosition. Example:
        // from (0,0,0) toward (0,2,0), rightMidpoint is (0,1,0), leftMidpoint (0,0.5,0) and
        // rightEndpoint (0,1.5,0); the last two become control points after up to ±0.75 of jitter
        // each.
        Vector3 rightMidpoint = Vector3.Lerp(transform.position, endPositionOrigin, 0.5f);

        Vector3 leftMidpoint = Vector3.Lerp(transform.position, rightMidpoint, 0.5f);
        Vector3 rightEndpoint = Vector3.Lerp(rightMidpoint, endPositionOrigin, 0.5f);
        float zArc = UnityEngine.Random.Range(minZArc, maxZArc);

        // This is passed to LeanTween.move as the tween time, so a flight lasts between 4 and 5
        // seconds.
        float speed = UnityEngine.Random.Range(minSpeed, maxSpeed);

        // The second control point also takes zArc on y, so it can rise or dip by up to 0.75.
        LTBezierPath path = new LTBezierPath(new Vector3[] {
            transform.position,
            new Vector3(leftMidpoint.x + UnityEngine.Random.Range(minXArc, maxXArc), leftMidpoint.y, leftMidpoint.z + UnityEngine.Random.Range(minZArc, maxZArc)),
            new Vector3(rightEndpoint.x + UnityEngine.Random.Range(minXArc, maxXArc), rightEndpoint.y + zArc, rightEndpoint.z + UnityEngine.Random.Range(minZArc, maxZArc)),
            endPosition
        });

        LeanTween.move(gameObject, path, speed).setEase(LeanTweenType.easeOutSine).setOnComplete(onFlightComplete);
    }
}
