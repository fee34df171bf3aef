// Stand-in for the Particle Playground asset's particle system component: held values only, no
// particles are simulated.
using UnityEngine;

namespace ParticlePlayground
{
    public class PlaygroundParticlesC : MonoBehaviour
    {
        /// <summary>Seconds each particle lives.</summary>
        public float lifetime;
    }
}
