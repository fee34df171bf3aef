/*
 * Counts laps and race time for one race. After TrackSetupComplete it collects all Checkpoint
 * objects sorted by index and registers for their player-hit callbacks. StartLaplimit arms the
 * counter, Update accumulates time and broadcasts the running total, and each in-order checkpoint
 * hit advances progress. Passing the last checkpoint completes a lap: the lap callback fires, or
 * on the final lap counting stops and the race-done callback fires.
 */
using UnityEngine;
using System;


public class Laplimit : MonoBehaviour {

    [SerializeField]
    int numLaps;

    private Checkpoint[] checkpoints;
    private System.Action raceDoneCallback;
    private System.Action lapDoneCallback;
    private int nextCheckpoint;
    private int lapsRaced;
    private int lapsLeft;
    private bool running;
    private float lapTime;
    private float totalTime;

    private BelvaNia.ListenerList listenerList;

    public bool IsRunning { get { return running; } }

    private void Start ()
    {
        listenerList = new BelvaNia.ListenerList();

        running = false;
        listenerList.Add(PidgeySignals.TrackSetupComplete, OnTrackLoaded);

        PidgeySignals.raceTimeUpdated.Dispatch(0.0f);
    }

    private void OnTrackLoaded()
    {
        FindCheckpoints();
    }

    public void StartLaplimit(System.Action newRaceDoneCallback, Action newLapDoneCallback)
    {
        running = true;
        raceDoneCallback = newRaceDoneCallback;
        lapDoneCallback = newLapDoneCallback;
        // Resets all progress. OnCheckpointHit relies on the checkpoint array already found by
        // OnTrackLoaded.
        lapsRaced = 0;
        lapsLeft = numLaps;
        lapTime = 0.0f;
        totalTime = 0.0f;
        nextCheckpoint = 0;        
    }

    public void Stop()
    {
        running = false;
    }

    public void OverrideTotalNumberOfLaps(int newNumLaps)
    {
        numLaps = newNumLaps;
    }

    public float GetTotalTime()
    {
        return totalTime;
    }

    public int GetTotalNumberOfLaps()
    {
        return numLaps;
    }

    private void FindCheckpoints()
    {
        checkpoints = FindObjectsOfType<Checkpoint>();
        Array.Sort(checkpoints, delegate(Checkpoint a, Checkpoint b)
        {
            // Subtracting indices sorts ascending, so each array position matches the order the
            // player must follow.
            return a.index - b.index;
        });

        for (int i=0; i<checkpoints.Length; ++i)
        {
            Checkpoint checkpoint = checkpoints[i];
            checkpoint.SetPlayerHitCallback(OnCheckpointHit);
        }
    }
    
    void Update()
    {
        if (!running)
            return;

        lapTime += Time.deltaTime;
        totalTime += Time.deltaTime;

        PidgeySignals.raceTimeUpdated.Dispatch(totalTime);
    }

    private void OnCheckpointHit(Checkpoint hitCheckpoint)
    {
        // Hits that arrive out of order or while stopped are ignored.
        if (running && hitCheckpoint.index == nextCheckpoint)
        {
            nextCheckpoint++;

            // A lap is complete here. With numLaps 3, the third lap takes lapsLeft from 1 to 0 and
            // ends the race, while the first two reset lapTime and fire the lap callback.
            if (nextCheckpoint >= checkpoints.Length)
            {
                lapsLeft--;
                lapsRaced++;

                if (lapsLeft == 0)
                {
                    running = false;
                    if (raceDoneCallback != null)
                    {
                        raceDoneCallback();
                    }

                }
                else
                {
                    lapTime = 0.0f;

                    if (lapDoneCallback != null)
                    {
                        lapDoneCallback();
                    }
                }

                nextCheckpoint = 0;
            }
        }
    }
}
