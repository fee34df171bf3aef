/*
 * Each activation deactivates the object again after one scaled second.
 */
using UnityEngine;

public class DisableAfterEnableTime : MonoBehaviour
{
    void OnEnable()
    {
        // The string must match TurnOff exactly.
        Invoke("TurnOff", 1f);
    }

    void TurnOff()
    {
        gameObject.SetActive(false);
    }
}
