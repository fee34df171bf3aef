/*
 * Plays the configured sound at this object whenever it is shown.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class PlaySoundOnShow : MonoBehaviour, IHammerHitObjectActivation {
    public string soundName;


    public void OnShow()
    {
        MasterAudio.PlaySound3DAtTransformAndForget (soundName, transform);
    }
}
