/*
 * Controls a particle trail on a child named Particles, playing it with a custom audio event and
 * stopping it with a one-second sound fade; it starts hidden once Start finds it.
 */
using UnityEngine;
using EvbeDex;

public class PennyTrail : MonoBehaviour {

    private ParticleSystem myParticleSystem;

    // Use this for initialization
    void Start ()
    {
        myParticleSystem = Find.ComponentOnChild<ParticleSystem>(this, "Particles");
        Hide();
    }

    public void Show()
    {
        myParticleSystem.Play();
        DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("pennytrail", transform.position, true);
    }

    public void Hide()
    {
        myParticleSystem.Stop();
        DarkTonic.MasterAudio.MasterAudio.FadeOutAllOfSound("PennyTrail", 1f);
    }
}
