/*
 * Waits delay seconds after each enable, then tweens the scale to scaleTo over speed seconds from
 * whatever scale the object currently has.
 */
using UnityEngine;

public class ScaleOnEnableDelay : MonoBehaviour {

    public float speed;
    public Vector3 scaleTo;

    public float delay;
    
    public LeanTweenType type = LeanTweenType.easeOutBounce;

    private void OnEnable()
    {
        Invoke("Scale", delay);
    }

    void Scale()
    {
        LeanTween.scale(gameObject, scaleTo, speed).setEase(type);

    }


}
