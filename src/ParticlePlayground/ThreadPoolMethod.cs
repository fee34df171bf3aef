using UnityEngine;

namespace ParticlePlayground {
    /// <summary>
    /// The mode that the worker or manager will be running
    /// </summary>
    public enum ThreadPoolMethod {
        ThreadPool,
        PlaygroundPool
    }
    public enum ThreadMethodLocal {
        Inherit,
        NoThreads,
        OnePerSystem,
        OneForAll
    }

    public enum ThreadMethodComponent {
        InsideParticleCalculation,
        OnePerSystem,
        OneForAll
    }

    public enum VALUEMETHOD {
        Constant,
        RandomBetweenTwoValues
    }
}
