/*
 * Any collider carrying a CarBall that enters this trigger is told it fell off the track.
 */
using UnityEngine;

public class PidgeyFallTrigger : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        CarBall carBall = other.GetComponent<CarBall>();
        if (carBall != null)
        {
            carBall.FallOfTrack();
        }
    }
}
