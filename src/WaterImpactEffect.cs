/*
 * Keeps a single splash particle system. Each water impact moves it to the impact point and sets
 * its emission rate to 200, and EmissionDecay on the same object can then lower that rate over
 * time.
 */
using EvbeDex;
using UnityEngine;

public class WaterImpactEffect : SingletonBehavior<WaterImpactEffect>
{
    GameObject waterImpact;
    Transform waterImpactTrans;
    ParticleSystem waterImpactParticles;
    ParticleSystem.EmissionModule waterImpactEmission;

    void Start()
    {
        waterImpact = gameObject;
        waterImpactTrans = waterImpact.transform;
        waterImpactParticles = Find.ComponentOnGameObject<ParticleSystem>(this, waterImpact);
        waterImpactEmission = waterImpactParticles.emission;
    }

    public void Impact(Vector3 worldPos)
    {
        waterImpactTrans.position = worldPos;
        // Each hit resets the rate to 200 rather than adding to it, so rapid hits simply move and
        // refresh a single splash.
        waterImpactEmission.rateOverTime = new ParticleSystem.MinMaxCurve(200);
    }
}
