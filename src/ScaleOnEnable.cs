/*
 * On every enable, snaps the scale to zero and tweens it to scaleTo over speed seconds.
 */
using UnityEngine;

public class ScaleOnEnable : MonoBehaviour {

    public float speed;
    public Vector3 scaleTo;

    public LeanTweenType type = LeanTweenType.easeOutElastic;

    private void OnEnable()
    {
        transform.localScale = new Vector3(0,0,0);
        LeanTween.scale(gameObject, scaleTo, speed).setEase(type);
    }

}
