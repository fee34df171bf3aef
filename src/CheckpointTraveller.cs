/*
 * Tracks the order in which the object carrying it passes through checkpoint triggers, and hands
 * each checkpoint hit in sequence to a registered callback. On TrackSetupComplete it resets the
 * expected index and counts the scene's Checkpoint objects. Each correct hit advances the expected
 * index, which wraps to zero after the last checkpoint.
 */
using UnityEngine;
using System;

public class CheckpointTraveller : MonoBehaviour
{
    private int expectedCheckpoint;
    private int numCheckpoints;
    private BelvaNia.ListenerList listenerList;

    Action<Checkpoint> onNextCheckpoint;

    public void SetOnNextCheckpoint(Action<Checkpoint> newOnNextCheckpoint)
    {
        onNextCheckpoint = newOnNextCheckpoint;
    }

    private void Start()
    {
        listenerList = new BelvaNia.ListenerList();

        listenerList.Add(PidgeySignals.TrackSetupComplete, OnTrackLoaded);
    }

    private void OnDestroy()
    {
        listenerList.Clear();
    }

    private void OnTrackLoaded()
    {
        expectedCheckpoint = 0;
        Checkpoint[] checkPoints = FindObjectsOfType<Checkpoint>();
        numCheckpoints = checkPoints.Length;
    }

    private void OnTriggerEnter(Collider other)
    {
        Checkpoint cp = other.GetComponent<Checkpoint>();
        if(cp == null)
        {
            return;
        }

        // Out-of-order checkpoints are ignored. With three checkpoints the expected index goes 0,
        // 1, 2 and then wraps back to 0.
        if(cp.index == expectedCheckpoint)
        {
            if(onNextCheckpoint != null)
            {
                onNextCheckpoint(cp);
            }

            expectedCheckpoint++;
            if(expectedCheckpoint == numCheckpoints)
            {
                expectedCheckpoint = 0;
            }
        }
    }
}
