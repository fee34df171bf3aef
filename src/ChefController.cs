/*
 * Drives the chef's Animator through named triggers and a "whistle" bool, often choosing at random
 * among alternate clips. An empty-table signal starts a repeating "present" trigger that runs
 * until StopRingerInstruction cancels it. A coroutine fires random idle triggers at random
 * intervals while its flag stays set. The outro fires once, after a fixed delay. Other code calls
 * the public methods to react to hits, spawns and player actions.
 */
using System.Collections;
using EvbeDex;
using UnityEngine;

public class ChefController : SingletonBehavior<ChefController> {

    private Animator chefAnimator;
    public AnimationClip presentClip;
    public float timeForOutroAnimAfterGameEnds = 3.5f;

    public float minRandomAnimDelayTime = 5f;
    public float maxRandomAnimDelayTime = 10f;

    private bool isOutroPlaying;
    private bool isRandomAnimPlaying;

    /// <summary>
    /// Each member's name is the Animator trigger it sets through ToString, so renaming a member
    /// changes which parameter gets triggered. ObjectSpawnChefAnim also relies on the ordinals
    /// clap=0, clap01=1 and clap02=2.
    /// </summary>
    public enum TriggerParameters
    {
        clap,
        clap01,
        clap02,
        idle_var,
        idle01,
        idle02,
        idle03,
        picknose,
        pickear,
        hat,
        scratch,
        wipenose,
        present,
        cry,
        upset,
        angry,
        shake,
        faceplant,
        glad,
        goodjob,
        outro
    }

    public override void Awake () {
        base.Awake();
        chefAnimator = Find.ComponentOnGameObject<Animator>(this);
        // Subscribed here and removed in OnDestroy, so the handler does not outlive this object.
        HammerSignals.OnCurrentTableEmpty.Dispatched += OnCurrentTableEmpty;
    }

    private void OnCurrentTableEmpty()
    {
        StartRingerInstruction();
    }


    //clap_idle is the first animation before hitting the first table
    public void ObjectSpawnChefAnim()
    {
        // Random.Range(0, 3) yields 0, 1 or 2, which match the ordinals of the three clap members,
        // so every result reaches a case.
        int randomAnimIndex = UnityEngine.Random.Range(0, 3);
        switch (randomAnimIndex)
        {
            case (int)TriggerParameters.clap:
                chefAnimator.SetTrigger(TriggerParameters.clap.ToString());
                break;
            case (int)TriggerParameters.clap01:
                chefAnimator.SetTrigger(TriggerParameters.clap01.ToString());
                break;
            case (int)TriggerParameters.clap02:
                chefAnimator.SetTrigger(TriggerParameters.clap02.ToString());
                break;
            default:
                break;
        }
        DebugText.Print("trigger chef: "+ randomAnimIndex);
    }

    public void StartWhistleAnim()
    {
        chefAnimator.SetBool("whistle", true);
    }

    public void StopWhistleAnim()
    {
        chefAnimator.SetBool("whistle", false);
    }

    public void StartRingerInstruction()
    {
        // The first present fires after 5 seconds and then repeats every clip length plus 5
        // seconds. For example, a 2-second clip triggers at 5, 12, 19 and so on, leaving about 5
        // idle seconds after each play.
        float duration = presentClip.length + 5f;
        InvokeRepeating("PresentAnim", 5f, duration);
    }

    public void StopRingerInstruction()
    {
        // Clears any present trigger not yet consumed by the Animator, so stopping does not let
        // one more present play.
        chefAnimator.ResetTrigger(TriggerParameters.present.ToString());
        CancelInvoke("PresentAnim");
    }

    void PresentAnim()
    {
        Debug.Log("present anima");
        chefAnimator.SetTrigger(TriggerParameters.present.ToString());
    }

    // called after normal tables when hit special
    public void OnPlayerHitSpecial_positive()
    {
        // Gives 0 or 1 with equal chance, one for each case.
        int rndPositiveAnimationIndex = UnityEngine.Random.Range(0, 2);
        switch (rndPositiveAnimationIndex)
        {
            case 0:
                chefAnimator.SetTrigger(TriggerParameters.glad.ToString());
                break;
            case 1:
                chefAnimator.SetTrigger(TriggerParameters.goodjob.ToString());
                break;
            default:
                break;
        }
        Debug.Log("OnPlayerHitSpecial_positive");
    }

    // called after normal tables when do bad stuff
    public void OnPlayerHitSpecial_negative()
    {
        int rndNegativeAnimIndex = UnityEngine.Random.Range(0, 2);
        switch (rndNegativeAnimIndex)
        {
            case 0:
                chefAnimator.SetTrigger(TriggerParameters.faceplant.ToString());
                break;
            case 1:
                chefAnimator.SetTrigger(TriggerParameters.shake.ToString());
                break;
            default:
                break;
        }
        Debug.Log("OnPlayerHitSpecial_negative");
    }
    
    /// <summary>
    /// The flag is checked once per loop. After StopPlayRandomAnim clears it, the coroutine ends
    /// when its current wait finishes and fires no further trigger.
    /// </summary>
    IEnumerator PlayRandomAnim()
    {
        while (isRandomAnimPlaying){
            // Gives 0 to 7, one value for each of the eight idle-style triggers.
            int anim = UnityEngine.Random.Range(0, 8);
            switch (anim)
		    {
		    	case 0:
                    chefAnimator.SetTrigger(TriggerParameters.idle_var.ToString());
		    		break;
		    	case 1:
                    chefAnimator.SetTrigger(TriggerParameters.idle01.ToString());
		    		break;
		    	case 2:
                    chefAnimator.SetTrigger(TriggerParameters.idle02.ToString());
		    		break;
		    	case 3:
                    chefAnimator.SetTrigger(TriggerParameters.idle03.ToString());
		    		break;
		    	case 4:
                    chefAnimator.SetTrigger(TriggerParameters.hat.ToString());
		    		break;
		    	case 5:
                    chefAnimator.SetTrigger(TriggerParameters.pickear.ToString());
		    		break;
		    	case 6:
                    chefAnimator.SetTrigger(TriggerParameters.scratch.ToString());
		    		break;
		    	case 7:
                    chefAnimator.SetTrigger(TriggerParameters.wipenose.ToString());
		    		break;
		    	default:
		    		break;
		    }
		    // The float overload is inclusive at both ends, so with the defaults each wait lasts
		    // between 5 and 10 seconds.
		    float waitTime = GetRandomDelayTime();
		    yield return new WaitForSeconds(waitTime);
        }
    }

    public void StartPlayRandomAnim()
    {
        // Stopping the coroutine by name before starting it again keeps two loops from running at
        // once. This works only because it is also started by its string name.
        StopCoroutine("PlayRandomAnim");
        isRandomAnimPlaying = true;
        StartCoroutine("PlayRandomAnim");
    }

    public void StopPlayRandomAnim()
    {
        isRandomAnimPlaying = false;
    }

    //seems that the animation is only for player's assigned score only
    public void GetTrappedAnim()
    {
        int rndNegativeAnimIndex = UnityEngine.Random.Range(0, 2);
        switch (rndNegativeAnimIndex)
        {
            case 0:
                chefAnimator.SetTrigger(TriggerParameters.faceplant.ToString());
                break;
            case 1:
                chefAnimator.SetTrigger(TriggerParameters.shake.ToString());
                break;
            default:
                break;
        }
        Debug.Log("getTrappedAnim");
    }

    public void PlayOutroAnim()
    {
        // isOutroPlaying is never cleared, so the outro is scheduled at most once for this
        // instance.
        if (!isOutroPlaying)
        {
            isOutroPlaying = true;
            StartCoroutine("OutroAnim");
        }
    }

    IEnumerator OutroAnim()
    {
        yield return new WaitForSeconds(timeForOutroAnimAfterGameEnds);
        string anim = TriggerParameters.outro.ToString();
        chefAnimator.SetTrigger(anim);
        Debug.Log("PlayOutroAnim");
    }

    float GetRandomDelayTime()
    {
        return UnityEngine.Random.Range(minRandomAnimDelayTime, maxRandomAnimDelayTime);
    }

    /// <summary>
    /// "goodjob" and "glad" are expanded to a random numbered variant from 01 to 03. Any other name
    /// is passed to SetTrigger unchanged, so it must match an Animator parameter.
    /// </summary>
    public void OnHitObjectPlayChefAnim(string onHitAnimName)
    {
        string anim = null;
        if (onHitAnimName == TriggerParameters.goodjob.ToString())
        {
            int rndIndex = UnityEngine.Random.Range(0, 3);
            switch (rndIndex)
            {
                case 0:
                    anim = "goodjob01";
                    break;
                case 1:
                    anim = "goodjob02";
                    break;
                case 2:
                    anim = "goodjob03";
                    break;
                default:
                    break;
            }
        }else if (onHitAnimName == TriggerParameters.glad.ToString())
        {
            int rndIndex = UnityEngine.Random.Range(0, 3);
            switch (rndIndex)
            {
                case 0:
                    anim = "glad01";
                    break;
                case 1:
                    anim = "glad02";
                    break;
                case 2:
                    anim = "glad03";
                    break;
                default:
                    break;
            }
        }else{
            anim = onHitAnimName;
        }
        chefAnimator.SetTrigger(anim.ToString());
        Debug.Log("TriggerChefAnim: "+anim);
    }

    public void ItemSpawnedAt(string itemName, int pointAnimIndex)
    {
        // The trigger name is built from the index, so index 2 sets "pointAt2".
        chefAnimator.SetTrigger("pointAt" + pointAnimIndex);
    }

    public override void OnDestroy () {
        base.OnDestroy();
        HammerSignals.OnCurrentTableEmpty.Dispatched -= OnCurrentTableEmpty;
    }
}
