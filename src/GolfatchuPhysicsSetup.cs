/*
 * Overrides Unity's global default contact offset and solver iteration count while this object
 * exists, saving the previous values in Awake and restoring them in OnDestroy.
 */
using UnityEngine;

public class GolfatchuPhysicsSetup : MonoBehaviour {
    public float customContactOffset = 1e-26f;
    public int customSolverIterationCount = 7;

    private float defaultContactOffset;
    private int defaultSolverIterationCount;

    void Awake() {
        defaultContactOffset = Physics.defaultContactOffset;
        defaultSolverIterationCount = Physics.defaultSolverIterations;

        Physics.defaultContactOffset = customContactOffset;
        Physics.defaultSolverIterations = customSolverIterationCount;
    }

    void OnDestroy() {
        Physics.defaultContactOffset = defaultContactOffset;
        Physics.defaultSolverIterations = defaultSolverIterationCount;
    }
}
