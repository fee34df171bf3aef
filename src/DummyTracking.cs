/*
 * Registers itself with Tracking on Awake and answers every Track call with a new DummyEvent.
 */
using EvbeDex;
using static EvbeDex.Tracking;
using UnityEngine;

// This class exists mostly to make starting quick tests in Unity easier, without having to setup the Firebase tracking
public class DummyTracking : MonoBehaviour, Tracker
{
    public void Awake()
    {
        Tracking.RegisterTracker(this);
    }

    public TrackingEvent Track(string eventName)
    {
        return new DummyEvent();
    }
}
