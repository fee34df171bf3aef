/*
 * Plays a particle burst at a given point, pulls every live particle toward a target transform
 * each frame, and after a two-second delay invokes a callback once per particle. Awake hides the
 * system, caches its main module and allocates the particle buffer, so Spawn must come after
 * Awake. Spawn sets the particle cap and emission rate, then starts the GiveTickets coroutine at
 * that same rate. LateUpdate then reads, moves and writes back the particles every frame.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

public class ParticleMover : MonoBehaviour
{
    [SerializeField]
    private Transform target;

    [FormerlySerializedAs("particleSystem")]
    [SerializeField]
    private ParticleSystem targetParticleSystem;

    [SerializeField]
    private float minimalEndDistanceToGoal;

    ParticleSystem.Particle[] particles;

    ParticleSystem.MainModule targetMainModule;

    System.Action deathCallback;

    void Awake()
    {
        // GetParticles copies at most this buffer's 200 entries, so only that many particles are
        // steered per frame.
        particles = new ParticleSystem.Particle[200];

        targetParticleSystem.gameObject.SetActive(false);
        targetMainModule = targetParticleSystem.main;
        
    }

    public void Spawn(Vector3 position, int numParticles)
    {
        targetParticleSystem.transform.position = position;
        targetMainModule.maxParticles = numParticles;

        ParticleSystem.EmissionModule emission = targetParticleSystem.emission;

        float baseRate = 15;
        // Emission is spread over 95% of the duration; for example, 30 particles over 2 seconds
        // gives 30 / 1.9, about 15.8 per second, while 10 particles give 5.3, which the floor of
        // 15 then raises.
        float emissionRate = numParticles / (targetMainModule.duration * 0.95f);
        emissionRate = Mathf.Max(baseRate, emissionRate);

        emission.rateOverTime = new ParticleSystem.MinMaxCurve(emissionRate);

        targetParticleSystem.gameObject.SetActive(true);
        targetParticleSystem.Play();

        StartCoroutine(GiveTickets(numParticles, emissionRate));
    }

    public void SetDeathCallback(System.Action newDeathCallback)
    {
        this.deathCallback = newDeathCallback;
    }

    public void DecreaseMaxParticleCount(int count)
    {
        targetMainModule.maxParticles -= count;
    }

    IEnumerator GiveTickets(int amount, float emissionRate)
    {
        // Waits two seconds, then fires the callback once per particle at the emission interval;
        // about 0.063 seconds at 15.8 per second.
        yield return new WaitForSeconds(2);

        WaitForSeconds wfs = new WaitForSeconds(1 / emissionRate);

        while (amount > 0)
        {
            if (deathCallback != null)
            {
                deathCallback();
            }

            amount--;

            yield return wfs;
        }
    }

    void LateUpdate()
    {
        int amountOfParticles = targetParticleSystem.GetParticles(particles);

        Vector3 targetPosition = target.position;

        for(int i = 0; i < amountOfParticles; i++)
        {

            ParticleSystem.Particle p = particles[i];
            float incrementByLeftOver;
            if (p.remainingLifetime <= 0)
            {
                incrementByLeftOver = 1;
            }
            else
            {
                // The fraction moved is deltaTime over remaining lifetime, so the particle reaches
                // the target as its life runs out; with 0.5 seconds left and a 0.02 second frame
                // it covers 4% of the remaining distance.
                incrementByLeftOver = Mathf.Clamp01(Time.deltaTime / p.remainingLifetime);
            }

            Vector3 curPosition = p.position;
            curPosition = Vector3.Lerp(curPosition, targetPosition, incrementByLeftOver);
            particles[i].position = curPosition;



            // Comparing squared lengths avoids a square root.
            if ((targetPosition - curPosition).sqrMagnitude < minimalEndDistanceToGoal * minimalEndDistanceToGoal)
            {
                killParticle(i);
            }
            else if (particles[i].remainingLifetime < 0.1f)
            {
                killParticle(i);
            }
        }

        targetParticleSystem.SetParticles(particles, amountOfParticles);
    }

    /// <summary>
    /// A remaining lifetime of zero makes the particle system remove the particle once SetParticles
    /// writes the buffer back.
    /// </summary>
    void killParticle(int i)
    {
        particles[i].remainingLifetime = 0;
    }
}
