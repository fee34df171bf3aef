/*
 * Whenever the object is enabled during the final wave, its particle system's bursts are replaced
 * by one burst at time 0 of between minEmissionBurst and maxEmissionBurst particles.
 */
using EvbeDex;
using UnityEngine;

public class LowerEmissionOnFinal : MonoBehaviour
{
    public short minEmissionBurst = 2;
    public short maxEmissionBurst = 3;

    private ParticleSystem.Burst[] burstOnFinal;

    private ParticleSystem particle;

    private void Awake()
    {
        particle = Find.ComponentOnGameObject<ParticleSystem>(this);
        burstOnFinal = new[] {new ParticleSystem.Burst(0f, minEmissionBurst, maxEmissionBurst)};
    }

    private void OnEnable()
    {
        if (WaveManager.Instance.IsFinalWave)
        {
            particle.emission.SetBursts(burstOnFinal);
        }
    }
}
