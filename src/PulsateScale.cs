/*
 * Each frame, grows and shrinks the object uniformly around its Awake-time scale by a sine of game
 * time, restoring that scale when disabled.
 */
using UnityEngine;

public class PulsateScale : MonoBehaviour
{
    private Vector3 startScale;
    public float pulseSpeed = 1.0f;
    public float pulseAmplitude = 0.3f;

    void Awake() {
        startScale = transform.localScale;
    }

    void OnDisable() {
        transform.localScale = startScale;
    }

    void Update()
    {
        float offset = pulseAmplitude * Mathf.Sin(Time.time * pulseSpeed);

        transform.localScale = startScale + new Vector3(offset, offset, offset);
    }
}
