// Stand-in for the Unity engine (UnityEngine.ParticleSystem): held values only, nothing is drawn or
// simulated. Emit holds particles until their lifetime runs out; a system that does not loop stops
// after its duration.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1,
    }

    public sealed class ParticleSystem : Component
    {
        /// <summary>Unity's default start lifetime: emitted particles live this many seconds.</summary>
        const float startLifetime = 5f;

        [SerializeField] float duration = 5f;
        [SerializeField] bool looping = true;
        [SerializeField] int maxParticles = 1000;
        [SerializeField] ParticleSystemSimulationSpace simulationSpace;
        /// <summary>
        /// Rate and bursts are only held for the emission module. A playing system here emits
        /// nothing by them, only through Emit, while Unity emits by them on each frame it plays.
        /// </summary>
        [SerializeField] MinMaxCurve rateOverTime = new MinMaxCurve(10f);
        [SerializeField] Burst[] bursts = new Burst[0];
        [SerializeField] uint seed;
        bool playing;
        float playStart;
        readonly List<Held> held = new List<Held>();

        struct Held
        {
            public Vector3 position;
            public float deathTime;
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public uint randomSeed
        {
            get { return seed; }
            set { seed = value; }
        }

        public bool isPlaying
        {
            get
            {
                // A system that does not loop reports stopped here as soon as its duration ends,
                // while Unity keeps isPlaying true until its last particle has died.
                if (playing && !looping && Time.time >= playStart + duration) playing = false;
                return playing;
            }
        }

        public bool isStopped
        {
            get { return !isPlaying; }
        }

        /// <summary>Nothing here pauses a system (the game never calls Pause).</summary>
        public bool isPaused
        {
            get { return false; }
        }

        public void Play()
        {
            if (isPlaying) return;
            playing = true;
            playStart = Time.time;
        }

        /// <summary>Stops emitting; particles already emitted live on (Unity's default StopEmitting).</summary>
        public void Stop()
        {
            playing = false;
        }

        public void Emit(int count)
        {
            DropDead();
            for (int i = 0; i < count && held.Count < maxParticles; i++)
            {
                // Every particle here starts at one point, with no shape spread, speed or later
                // movement, unlike Unity, whose default cone shape and start speed spread the
                // particles out and move them.
                held.Add(new Held { position = simulationSpace == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero, deathTime = Time.time + startLifetime });
            }
        }

        public int GetParticles(Particle[] particles)
        {
            DropDead();
            var n = Math.Min(particles.Length, held.Count);
            for (int i = 0; i < n; i++)
            {
                particles[i] = new Particle { position = held[i].position, remainingLifetime = held[i].deathTime - Time.time };
            }
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            held.Clear();
            for (int i = 0; i < size && i < particles.Length && held.Count < maxParticles; i++)
            {
                if (particles[i].remainingLifetime <= 0f) continue;
                held.Add(new Held { position = particles[i].position, deathTime = Time.time + particles[i].remainingLifetime });
            }
        }

        void DropDead()
        {
            held.RemoveAll(p => p.deathTime <= Time.time);
        }

        internal override void Activated()
        {
            // Unity's default playOnAwake: the system starts when its object becomes active.
            Play();
        }

        internal override void Deactivated()
        {
            playing = false;
            held.Clear();
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.duration; }
            }

            public int maxParticles
            {
                get { return system.maxParticles; }
                set { system.maxParticles = Math.Max(0, value); }
            }

            public ParticleSystemSimulationSpace simulationSpace
            {
                get { return system.simulationSpace; }
                set { system.simulationSpace = value; }
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve rateOverTime
            {
                get { return system.rateOverTime; }
                set { system.rateOverTime = value; }
            }

            public void SetBursts(Burst[] bursts)
            {
                system.bursts = (Burst[])bursts.Clone();
            }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] float constantValue;

            public MinMaxCurve(float constant)
            {
                constantValue = constant;
            }

            public float constant
            {
                get { return constantValue; }
                set { constantValue = value; }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        [Serializable]
        public struct Burst
        {
            [SerializeField] float burstTime;
            [SerializeField] short min, max;

            public Burst(float time, short minCount, short maxCount)
            {
                burstTime = time;
                min = minCount;
                max = maxCount;
            }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public float remainingLifetime { get; set; }
        }
    }
}
