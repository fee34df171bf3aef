/*
 * Lowers the emission rate of this object's particle system by decaySpeed per second, every frame.
 * A burst set elsewhere fades out linearly; for example, a rate of 200 with decaySpeed 100 reaches
 * 0 after 2 s.
 */
using UnityEngine;
using EvbeDex;

public class EmissionDecay : MonoBehaviour
{
    ParticleSystem waterParticleSystem;
    ParticleSystem.EmissionModule emission;

    [SerializeField]
    float decaySpeed = 1;

    void Start()
    {
        waterParticleSystem = Find.ComponentOnGameObject<ParticleSystem>(this);
        // EmissionModule is a handle to the live module, so writing rateOverTime through this
        // cached copy changes the particle system.
        emission = waterParticleSystem.emission;
    }

    void Update()
    {
        float currentEmission = emission.rateOverTime.constant;
        emission.rateOverTime = new ParticleSystem.MinMaxCurve(currentEmission - decaySpeed * Time.deltaTime);
    }
}
