/*
 * Gives the particle system a new random seed on every enable so reused instances don't replay
 * identically; the system is stopped first so the seed can change.
 */
using UnityEngine;

public class ParticleRandomSeed : MonoBehaviour {

    ParticleSystem particles;

    void Awake()
    {
        particles = GetComponent<ParticleSystem>();
    }

    void OnEnable()
    {
        particles.Stop();
        particles.randomSeed = (uint)Random.Range(0, 9999999);
        particles.Play();
    }
}
