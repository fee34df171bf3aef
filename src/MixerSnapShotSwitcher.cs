/*
 * On Start, switches the mixer to the assigned snapshot over 0.01 s, or logs a warning if none is
 * set.
 */
using UnityEngine.Audio;
using UnityEngine;
using DarkTonic.MasterAudio;

public class MixerSnapShotSwitcher : MonoBehaviour
{
    public AudioMixerSnapshot mixerSnapshot;

    void Start()
    {
        if (mixerSnapshot != null)
        {
            mixerSnapshot.TransitionTo(0.01f);
        }
        else
        {
            Debug.LogWarning("No mixer AudioMixerSnapshot set in scene!");
        }
    }
}
