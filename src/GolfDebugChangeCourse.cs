/*
 * Debug button whose "Holder" child grows to double size with an elastic tween while focused and
 * shrinks back when not; selecting it does nothing.
 */
using UnityEngine;

public class GolfDebugChangeCourse : DebugButton
{
    public int courseToLoad;

    private GameObject buttonGraphicsHolder;

    // Use this for initialization
    void Start()
    {
        buttonGraphicsHolder = EvbeDex.Find.ChildByName(this, "Holder");
    }

    public override void OnFocus(bool focus)
    {
        float scaleBy = focus ? 2f : 1f;
        // Cancelling first keeps an earlier scale tween from fighting the new one.
        LeanTween.cancel(buttonGraphicsHolder);
        LeanTween.scale(buttonGraphicsHolder, new Vector3(scaleBy, scaleBy, scaleBy), 0.5f).setEase(LeanTweenType.easeOutElastic);
    }

    public override void OnSelect()
    {
    }
}
