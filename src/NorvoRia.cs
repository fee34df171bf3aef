/*
 * Empty MonoBehaviour with no fields or methods; only imports are declared.
 */
using UnityEngine;
using EvbeDex;
using UnityEngine.Purchasing;

public class NorvoRia : MonoBehaviour
{
}
