/*
 * Moves an object endlessly around a loop of waypoints. It tweens local position, and local
 * rotation if Rotate is set, to one point per TravelTime, and each move's completion starts the
 * next. Awake reads the waypoint transforms once and then destroys them, so only their captured
 * local values are used.
 */
using System.Collections.Generic;
using UnityEngine;
using EvbeDex;

public class PointMovement : MonoBehaviour
{
    public List<Transform> wayPoints;
    public float TravelTime;
    public LeanTweenType MovementType;
    public bool Rotate;

    private int index = 0;

    private LTDescr ltDescrMove;
    private LTDescr ltDescrRot;

    private Vector3[] wayPointsPosition;
    private Vector3[] wayPointsAngles;

	// Use this for initialization
	void Awake ()
	{
        // The captured values are applied as this object's own local position and angles.
        wayPointsPosition = new Vector3[wayPoints.Count];
	    wayPointsAngles = new Vector3[wayPoints.Count];

        for (int i = 0; i < wayPoints.Count; i++)
	    {
	        wayPointsPosition[i] = wayPoints[i].localPosition;
	        wayPointsAngles[i] = wayPoints[i].localEulerAngles;
            Destroy(wayPoints[i].gameObject);
        }
	    wayPoints.Clear();
        index = 0;
	}

    private void OnEnable()
    {
        // Heads to the current index, which is 0 on first enable; at least one waypoint is needed.
        ltDescrMove = LeanTween.moveLocal(gameObject, wayPointsPosition[index], TravelTime).setEase(MovementType).setOnComplete(MoveToNext);
        if (Rotate)
        {
            ltDescrRot = LeanTween.rotateLocal(gameObject, wayPointsAngles[index], TravelTime).setEase(MovementType);   
        }
    }

    void MoveToNext()
    {
        // Wraps around with modulo, e.g. with 3 points the order is 0, 1, 2, 0.
        index = (index + 1) % wayPointsPosition.Length;
        ltDescrMove = LeanTween.moveLocal(gameObject, wayPointsPosition[index], TravelTime).setEase(MovementType).setOnComplete(MoveToNext);
        if (Rotate)
        {
            ltDescrRot = LeanTween.rotateLocal(gameObject, wayPointsAngles[index], TravelTime).setEase(MovementType);   
        }
    }

    private void OnDisable()
    {
        // index is kept across disable, so re-enabling starts a fresh tween toward the same
        // waypoint.
        LeanTween.cancel(ltDescrMove.id);
        if (Rotate)
        {
            LeanTween.cancel(ltDescrRot.id);
        }
    }
}
