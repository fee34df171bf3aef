/*
 * Plays a recorded run on a ghost car by moving its child "Ball" between recorded frames.
 * SetReplayData must be called first; it spawns the ghost visual and places the root. Play then
 * resets the time and lets Update pose the ball, stop on the last frame and advance time scaled by
 * speedFactor.
 */
using DarkTonic.MasterAudio;
using EvbeDex;
using System;
using UnityEngine;

public class TiltCarReplayPlayback : MonoBehaviour
{
    /// <summary>
    /// Frames are indexed as evenly spaced at this rate rather than by their stored time stamps.
    /// </summary>
    const float replayFrameRate = 60;

    GameObject carBall;

    TiltCarReplay replayData;
    bool isPlaying;

    float playbackTime;
    float raceTime;
    int currentFrameIndex;

    /// <summary>
    /// Multiplies elapsed playback time, e.g. 1.5 plays the run half again as fast.
    /// </summary>
    public float speedFactor = 1f;

    void Awake()
    {
        carBall = gameObject.transform.Find("Ball").gameObject;
        isPlaying = false;
        currentFrameIndex = 0;
    }

    public void SetReplayData(TiltCarReplay newReplayData)
    {
        replayData = newReplayData;
        // Expects the car list to hold a definition for the replay's equipped item.
        PidgeyCarDefinition car = PidgeyCarList.Instance.GetCarDefinition(replayData.equippedItem);
        GameObject ghostVisual = Instantiate(car.visualGhostPrefab);
        ghostVisual.transform.parent = carBall.transform;
        ghostVisual.transform.localPosition = Vector3.zero;
        ghostVisual.transform.localRotation = Quaternion.identity;
 
        transform.localPosition = replayData.rootLocalPosition;
        transform.localRotation = replayData.rootLocalRotation;
    }

    public void ResetToBeginning()
    {
        ResetRelativeTime();
        ApplyCurrentFrame();
    }

    public void Play()
    {
        isPlaying = true;
        ResetToBeginning();
        //Start Send Out Ghost
        MasterAudio.FireCustomEvent("CarPlay", transform.position);
    }

    public void Stop()
    {
        isPlaying = false;
        MasterAudio.FadeOutAllOfSound("Rc_car_ghost_main_01", .5f);
        MasterAudio.FadeOutAllOfSound("BallrollTest02", .1f);
        MasterAudio.PlaySound3DAtTransformAndForget("Slide", null);
    }

    /// <summary>
    /// Blends the two frames around the current time, e.g. playbackTime 0.51 gives 30.6, which
    /// blends frames 30 and 31 by 0.6. Both indices are clamped to the last frame, and the method
    /// returns false once that frame is reached.
    /// </summary>
    bool ApplyCurrentFrame()
    {
        if (!replayData) return false;

        float exactKeyframe = playbackTime * replayFrameRate;
        currentFrameIndex = ((int)exactKeyframe);
        float remainder = exactKeyframe - currentFrameIndex;

        int lastIndex = replayData.frames.Length - 1;

        TiltCarReplay.Keyframe from = replayData.frames[Math.Min(currentFrameIndex, lastIndex)];
        TiltCarReplay.Keyframe to = replayData.frames[Math.Min(currentFrameIndex + 1, lastIndex)];
        carBall.transform.localPosition = Vector3.Lerp(from.ballLocalPosition, to.ballLocalPosition, remainder);
        carBall.transform.localRotation = Quaternion.Slerp(from.ballLocalRotation, to.ballLocalRotation, remainder);

        return currentFrameIndex < (lastIndex);
    }

    void Update()
    {
        if (!isPlaying) return;

        bool hasMoreFrames = ApplyCurrentFrame();
        if (!hasMoreFrames)
        {
            Stop();
        }

        // Time advances after posing, so the first pose shown after Play is frame 0.
        playbackTime += Time.deltaTime * speedFactor;
    }

    void ResetRelativeTime()
    {
        playbackTime = 0;
    }
}
