/*
 * Turns bursts of water and ground hits into start and stop sound calls. Each hit re-arms a 0.2
 * second timer, and only the first hit of a burst plays the start sound. Update plays the stop
 * sound once a timer runs out with no new hit. Water and ground bursts are tracked separately with
 * the same logic.
 */
using EvbeDex;
using UnityEngine;

public class SoundCollisionManager : SingletonBehavior<SoundCollisionManager>
{
    private bool hasWaterHitStarted = false;
    private bool hasWaterHitSoundBeenTriggered = false;
    private Transform waterHitTransform;
    private bool hasGroundHitStarted = false;
    private bool hasGroundHitSoundBeenTriggered = false;
    private Transform groundHitTransform;
    /// <summary>
    /// Each hit resets these to 0.2, and Update counts down only after a hit, so the 0.1 initial
    /// values are not reached by that countdown.
    /// </summary>
    private float waterHitStopTime = 0.1f;
    private float groundHitStopTime = 0.1f;

    private SoundManager soundManager;

    // Use this for initialization
    void Start()
    {
        soundManager = SoundManager.Instance;
    }

    void Update()
    {
        if (hasWaterHitStarted)
        {
            waterHitStopTime -= Time.deltaTime;
            if (waterHitStopTime <= 0f)
            {
                // The stop uses the transform stored by the burst's first hit, e.g. with hits
                // every 0.1 s the burst stays alive, and the stop plays 0.2 s after the last hit.
                WaterHitStopped(waterHitTransform);
            }
        }
        if (hasGroundHitStarted)
        {
            groundHitStopTime -= Time.deltaTime;
            if (groundHitStopTime <= 0f)
            {
                GroundHitStopped(groundHitTransform);
            }
        }
    }

    public void WaterHitStarted(Transform transform)
    {
        hasWaterHitStarted = true;
        waterHitStopTime = 0.2f;
        if (!hasWaterHitSoundBeenTriggered)
        {
            soundManager.GeneralWaterHitStartedSound(transform);
            waterHitTransform = transform;
            hasWaterHitSoundBeenTriggered = true;
        }
    }

    public void WaterHitStopped(Transform transform)
    {
        hasWaterHitStarted = false;
        soundManager.GeneralWaterHitStoppedSound(transform);
        hasWaterHitSoundBeenTriggered = false;
    }

    public void GroundHitStarted(Transform transform)
    {
        hasGroundHitStarted = true;
        groundHitStopTime = 0.2f;
        if (!hasGroundHitSoundBeenTriggered)
        {
            soundManager.GroundHitStarted(transform);
            groundHitTransform = transform;
            hasGroundHitSoundBeenTriggered = true;
        }
    }

    public void GroundHitStopped(Transform transform)
    {
        hasGroundHitStarted = false;
        soundManager.GroundHitStopped(transform);
        hasGroundHitSoundBeenTriggered = false;
    }
}
