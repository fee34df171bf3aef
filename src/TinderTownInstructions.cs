/*
 * Shows and hides the instruction board through the Animator bool UIBoardShow on this object. Show
 * also sets the child tutorial bubble's TutorialID to 5 and plays a whoosh.
 */
using EvbeDex;
using UnityEngine;

public class TinderTownInstructions : SingleInstanceBehavior<TinderTownInstructions>
{
    Animator anim;
    Animator recenterTutorialAnimator;

    public override void Awake()
    {
        base.Awake();
        anim = GetComponent<Animator>();
        recenterTutorialAnimator = Find.ComponentOnChild<Animator>(this, "TutBubblePrefab");
    }

    public void Show()
    {
        anim.SetBool("UIBoardShow", true);
        recenterTutorialAnimator.SetInteger("TutorialID", 5);
        DarkTonic.MasterAudio.MasterAudio.PlaySound("AirWhoosh");
    }

    public void Hide()
    {
        anim.SetBool("UIBoardShow", false);
    }
}
