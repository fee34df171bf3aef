using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class WaypointMovement : MonoBehaviour
{
    // speed of movement between points.  Larger values mean faster movement
    public float AnimationSpeed = 1f;

    public GameObject[] Waypoints;      // array of waypoints for this object to visit
    private Transform departingWP;      // the waypoint this object is leaving
    private Transform arrivingWP;       // the waypoint this object is convering to

    private int waypointIndex;          // index of our waypoints
    private Transform ourTransform;     // quick reference for efficiency

    public bool shouldRandomizeStart;   // if true, the object will be at a random point between the first two waypoints when the level starts
    private float currentAnimationProgress; // progress along the animation, from 0.0 to 1.0
    private float animationDuration;    // duration in seconds

    void Start()
    {
        if (shouldRandomizeStart)
        {
            currentAnimationProgress = Random.Range(0f, 1f);
        }
        ourTransform = transform;
        SetWaypoint(0);
    }

    void Update()
    {
        currentAnimationProgress += Time.deltaTime / animationDuration;

        // skip any waypoints that have been completed in the last frame advance.
        while (currentAnimationProgress >= 1f)
        {
            SetWaypoint((waypointIndex + 1) % Waypoints.Length);
            currentAnimationProgress--;
        }

        ourTransform.position = Vector3.Lerp(departingWP.position, arrivingWP.position, currentAnimationProgress);
    }

    private void SetWaypoint(int index)
    {
        waypointIndex = index;
        departingWP = Waypoints[index].transform;
        arrivingWP = Waypoints[(index + 1) % Waypoints.Length].transform;
        animationDuration = Math.Max(.01f, Vector3.Distance(departingWP.position, arrivingWP.position) / AnimationSpeed);
    }

}
