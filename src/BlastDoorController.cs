/*
 * Scene-wide singleton that slides two door objects apart and back with eased tweens, playing the
 * same gate sound for both moves. Start records the closed world positions, so Open and Close
 * depend on Start having run first.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;

public class BlastDoorController : EvbeDex.SingletonBehavior<BlastDoorController>
{
    [SerializeField]
    private GameObject LeftDoor;
    [SerializeField]
    private GameObject RightDoor;

    private Vector3 leftStart;
    private Vector3 rightStart;

    // Use this for initialization
    void Start()
    {
        leftStart = LeftDoor.transform.position;
        rightStart = RightDoor.transform.position;
    }

    public void Open(Action OnOpened = null)
    {
        MasterAudio.PlaySound3DAtTransformAndForget("GateOpen", transform);
        // Each door moves 6 units along world x away from its closed spot over 3 seconds.
        LeanTween.move(LeftDoor, leftStart + new Vector3(-6f, 0f, 0f), 3.0f).setEase(LeanTweenType.easeInOutCubic);
        // Only the right door's tween carries the callback; both tweens share duration and easing,
        // so it fires when both finish.
        LeanTween.move(RightDoor, rightStart + new Vector3(6f, 0f, 0f), 3.0f).setEase(LeanTweenType.easeInOutCubic).setOnComplete(OnOpened);
    }

    public void Close(Action OnClosed = null)
    {
        MasterAudio.PlaySound3DAtTransformAndForget("GateOpen", transform);
        LeanTween.move(LeftDoor, leftStart, 3.0f).setEase(LeanTweenType.easeInOutCubic);
        LeanTween.move(RightDoor, rightStart, 3.0f).setEase(LeanTweenType.easeInOutCubic).setOnComplete(OnClosed);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
