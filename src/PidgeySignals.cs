using UnityEngine;

public class PidgeySignals
{
    // lobby to race
    public static readonly BelvaNia.Signal GameStart = new BelvaNia.Signal(2010, queue: Signals.localQueue);

    // game ended, eitherway
    public static readonly BelvaNia.Signal GameFinished = new BelvaNia.Signal(2011, queue: Signals.localQueue);

    // new track placed
    public static readonly BelvaNia.Signal TrackSetupComplete = new BelvaNia.Signal(2012, queue: Signals.localQueue);

    // track finished - raceTimeTaken : challenge won
    public static readonly BelvaNia.Signal RaceTrackFinished = new BelvaNia.Signal(2021, queue: Signals.localQueue);

    // update race time - raceTimeToDate : nothing
    public static readonly BelvaNia.Signal<float> raceTimeUpdated = new BelvaNia.Signal<float>(2022, queue: Signals.localQueue);

}
