/*
 * Empty MonoBehaviour with no fields or methods; only imports are declared.
 */
using EvbeDex;
using UnityEngine;

public class ToggleFPSWithController : MonoBehaviour {
}
