/*
 * Runs the park guide's scripted appearances: each public method queues one sequence coroutine on
 * a CoroutineQueue, so sequences play one after another, and each sequence's optional callback
 * runs when it ends. A sequence is built from a few shared steps: TrailAlongPath flies the trail
 * object along a bezier path, AppearAt shows Penny with a pooled smoke poof, SayLine and SayGroup
 * wait until LinePlayback reports the audio finished, Idle pauses, and Disappear hides her. Named
 * spots and paths are child transforms of this object, gathered into transformsLookup in Start.
 * That means Awake must create the instances before Start builds the lookup, and no entry point
 * may be called before Start has run. Several sequences leave Penny visible at a spot, and the
 * next sequence in a pair relies on her still being there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using DarkTonic.MasterAudio;

/// <summary>
/// This class handles all of Penny's behaviors.
/// Calling these gives the impression that Penny is doing things in the world.
/// For lines that are said over time, it will wait for the lines to be finished.
/// </summary>
public class PennyController : EvbeDex.SingletonBehavior<PennyController>
{
    /// <summary>
    /// Instantiated once in Awake; the same instance is then shown, moved and hidden for every
    /// appearance and never destroyed.
    /// </summary>
    [Header("Prefabs")]
    [SerializeField]
    GameObject        pennyPrefab;

    /// <summary>
    /// Instantiated once in Awake and reused by every TrailAlongPath call, which shows it only
    /// while it flies.
    /// </summary>
    [SerializeField]
    PennyTrail trailPrefab;

    // We do one level of look-up from the child transforms to the paths.
    Dictionary<string, Transform> transformsLookup;

    /// <summary>
    /// Found in Start and used only to borrow the appear and disappear poofs by type name and to
    /// return them after their wait.
    /// </summary>
    ObjectPool objectPool;
    /// <summary>
    /// Kept active only between AppearAt and Disappear, so SetActive on it is what the player sees
    /// as Penny being there or not.
    /// </summary>
    GameObject pennyInstance;
    PennyTrail trailInstance;

    /// <summary>
    /// Both are looked up on the Penny instance in Start, so they exist only after Awake has
    /// created that instance.
    /// </summary>
    PlayableBodyAnimator pennyBodyAnimator;
    LinePlayback pennyLinePlayback;

    /// <summary>
    /// Every public entry point pushes onto this queue rather than calling StartCoroutine, so a
    /// sequence begins only after the one before it ends.
    /// </summary>
    CoroutineQueue coroutineQueue;

    //------------------------------------------------------------------------
    //------------------------------------------------------------------------
    public override void Awake ()
    {
        base.Awake();

        // Starts hidden so Penny is invisible until the first AppearAt activates her.
        pennyInstance = GameObject.Instantiate(pennyPrefab);
        pennyInstance.SetActive(false);
        // Parenting makes the instance a child of this object, so Start adds it to
        // transformsLookup under its instance name along with the authored spots.
        pennyInstance.transform.parent = this.transform;

        trailInstance = GameObject.Instantiate(trailPrefab);
        trailInstance.transform.parent = this.transform;
    }

    void Start()
    {
        // Done in Start rather than Awake, and the queue and lookup are built here too, so any
        // entry point called before Start reaches a null coroutineQueue.
        objectPool = EvbeDex.Find.ComponentOnGameObject<ObjectPool>(this);

        pennyBodyAnimator  = EvbeDex.Find.ComponentOnGameObject<PlayableBodyAnimator>(this, pennyInstance);
        pennyLinePlayback = EvbeDex.Find.ComponentOnGameObject<LinePlayback>(this, pennyInstance);

        // Added at runtime on this GameObject, so its coroutines run while this GameObject is
        // active.
        coroutineQueue = this.gameObject.AddComponent<CoroutineQueue>();

        Transform parent = this.transform;

        // Only direct children are added; random-spot roots are looked up here and their own
        // children are picked from in AppearAtRandom.
        transformsLookup = new Dictionary<string, Transform>();
        for (int i = 0 ; i < parent.childCount ; ++i)
        {
            Transform transform = parent.GetChild(i);
            // Dictionary.Add throws on a repeated key, so every direct child, including the two
            // instances created in Awake, needs a unique name.
            transformsLookup.Add(transform.name, transform);
        }
    }

    //------------------------------------------------------------------------
    //------------------------------------------------------------------------
    IEnumerator TrailAlongPath(string pathID, float speedFactor = 1.0f)
    {
        // An unknown pathID throws KeyNotFoundException, ending the coroutine so the trail is
        // never shown or hidden for it.
        Transform t = transformsLookup[pathID];
        // The named child must carry a LeanTweenPath; its vec3 control points become the bezier
        // that the trail follows.
        LeanTweenPath path = t.GetComponent<LeanTweenPath>();
        LTBezierPath ltPath = new LTBezierPath(path.vec3);

        trailInstance.Show();

        bool waiting = true;
        // The duration is the path length over 12 times speedFactor, so the base speed is 12 units
        // per second. For a 24-unit path this gives 2 s at factor 1, 0.67 s at factor 3 and 4 s at
        // factor 0.5, and a factor of zero or below gives no usable duration.
        LeanTween.move(trailInstance.gameObject, ltPath, ltPath.length / (12.0f * speedFactor)).setOnComplete(() => waiting = false);
        // Polls once per frame until the tween's completion callback clears the flag, so the
        // caller's yield lasts exactly as long as the flight.
        while(waiting)
        {
            yield return null;
        }

        // The trail is hidden only after the tween completes, so a sequence that is stopped
        // partway leaves it visible.
        trailInstance.Hide();
    }

    //------------------------------------------------------------------------
    // Current appearance includes a poof
    IEnumerator AppearAt(Transform t)
    {
        GameObject appearPoof = objectPool.GetObjectForType("PennyPoofAppear", true);

        // The smoke sound is played at the controller's own transform, not at the spot where Penny
        // appears.
        MasterAudio.PlaySound3DAtTransformAndForget("PennySmoke", this.transform);

        appearPoof.transform.position = t.position;
        appearPoof.transform.rotation = t.rotation;

        // Penny is activated and placed in the same frame the poof is placed, so she shows up
        // under the smoke, not after it.
        pennyInstance.SetActive(true);
        pennyInstance.transform.position = t.position;
        pennyInstance.transform.rotation = t.rotation;

        yield return new WaitForSeconds(0.6f); // arbitrary, just what felt right with the championship animation

        // Only the poof goes back to the pool; Penny stays active and in place until Disappear.
        objectPool.PoolObject(appearPoof);
    }

    IEnumerator AppearAtRandom(string randomRoot)
    {
        Transform t = transformsLookup[randomRoot];
        // Random.Range with int bounds excludes the maximum, so for a root with 4 children the
        // index is 0 to 3. A root with no children fails at GetChild.
        Transform randomChild = t.GetChild( UnityEngine.Random.Range(0, t.childCount) );
        yield return AppearAt(randomChild);
    }

    /// <summary>
    /// String overload that resolves a direct child name through transformsLookup; an unknown ID
    /// throws KeyNotFoundException before anything is shown.
    /// </summary>
    IEnumerator AppearAt(string transformID)
    {

        Transform t = transformsLookup[transformID];

        yield return AppearAt(t);
    }

    //------------------------------------------------------------------------
    IEnumerator Idle(float duration)
    {
        // PlayLine starts the idle animation and the wait alone sets the pause length; nothing
        // here stops the animation when the wait ends.
        pennyBodyAnimator.PlayLine("PennyIdle01", 1.0f);
        yield return new WaitForSeconds(duration);
    }

    IEnumerator Disappear()
    {
        // The disappear poof comes from a different pool type than the appear poof, and it is held
        // twice as long before it goes back.
        GameObject disappearPoof = objectPool.GetObjectForType("PennyPoofDisappear", true);
        MasterAudio.PlaySound3DAtTransformAndForget("PennySmoke", this.transform);

        disappearPoof.transform.position = pennyInstance.transform.position;
        // The position comes from the Penny instance, but the rotation comes from the body
        // animator's transform.
        disappearPoof.transform.rotation = pennyBodyAnimator.transform.rotation;

        // Penny is hidden before the first yield, so even when Disappear is started with
        // StartCoroutine and not awaited, she vanishes in that frame while the poof lingers.
        pennyInstance.SetActive(false);

        yield return new WaitForSeconds(1.2f); // arbitrary, just what felt right with the championship animation

        objectPool.PoolObject(disappearPoof);
    }

    //------------------------------------------------------------------------
    IEnumerator SayLine(string lineID)
    {
        bool waiting = true;

        // The flag is cleared only by LinePlayback's completion callback, so the sequence waits as
        // long as the line takes and continues only once that callback runs.
        pennyLinePlayback.PlayLine(lineID, () => waiting = false);
        while(waiting)
        {
            yield return null;
        }
    }

    //------------------------------------------------------------------------
    IEnumerator SayGroup(string groupID)
    {
        bool waiting = true;

        // Which line in the group plays is up to LinePlayback; this only waits for its completion
        // callback.
        pennyLinePlayback.PlayGroup(groupID, () => waiting = false);
        while(waiting)
        {
            yield return null;
        }
    }

    //------------------------------------------------------------------------
    #region For Testing
    public void Test()
    {
        // Queued like the real sequences, so it waits behind whatever is already playing.
        coroutineQueue.AddCoroutine(TestRoutine());
    }
    #endregion

    /// <summary>
    /// Each entry point only enqueues; it returns at once, and doneCallback runs later at the end
    /// of the queued coroutine.
    /// </summary>
    public void ParkIntroduction( Action doneCallback)
    {
        coroutineQueue.AddCoroutine(ParkIntroductionCoroutine(doneCallback));
    }

    public void AvatarIntroductionBegin(Action doneCallback)
    {
        coroutineQueue.AddCoroutine(AvatarIntroductionBeginCoroutine(doneCallback));
    }

    public void AvatarIntroductionEnd(Action doneCallback)
    {
        coroutineQueue.AddCoroutine(AvatarIntroductionEndCoroutine(doneCallback));
    }

    public void SlowpokeUnlockStart( bool doWelcomeBack, Action doneCallback)
    {
        coroutineQueue.AddCoroutine(SlowpokeUnlockStartCoroutine(doWelcomeBack, doneCallback));
    }

    public void AttractionUnlockEnd(Action doneCallback)
    {
        // Queues the same short ending that the slowpoke unlock uses: a pause and one line, spoken
        // wherever Penny already stands.
        coroutineQueue.AddCoroutine(SlowpokeUnlockEndCoroutine(doneCallback));
    }

    public void SlowpokeEnter( bool doWelcomeBack, Action doneCallback)
    {
        coroutineQueue.AddCoroutine(SlowpokeEnterCoroutine(doWelcomeBack, doneCallback));
    }

    public void PsyduckExplain( bool doWelcomeBack, Action doneCallback)
    {
        coroutineQueue.AddCoroutine(PsyduckExplainCoroutine(doWelcomeBack, doneCallback));
    }

    public void BackpackExplain( bool doWelcomeBack, Action doneCallback)
    {
        coroutineQueue.AddCoroutine(BackpackExplainCoroutine(doWelcomeBack, doneCallback));
    }

    public void BasketUnlockStart( bool doWelcomeBack, Action doneCallback)
    {
        coroutineQueue.AddCoroutine(BasketUnlockStartCoroutine(doWelcomeBack, doneCallback));
    }

    public void BasketUnlockEnd( Action doneCallback)
    {
        coroutineQueue.AddCoroutine(BasketUnlockEndCoroutine(doneCallback));
    }

    public void BasketEnter( bool doWelcomeBack, Action doneCallback)
    {
        coroutineQueue.AddCoroutine(BasketEnterCoroutine(doWelcomeBack, doneCallback));
    }

    public void BasketEnded( Action doneCallback)
    {
        coroutineQueue.AddCoroutine(BasketEndedCoroutine(doneCallback));
    }

    /// <summary>
    /// From here on the callback is optional and each coroutine null-checks it before calling.
    /// </summary>
    public void GolfatchuUnlocked( Action doneCallback = null)
    {
        coroutineQueue.AddCoroutine(GolfatchuUnlockedCoroutine(doneCallback));
    }

    public void PidgeyLocked(Action doneCallback = null)
    {
        coroutineQueue.AddCoroutine(PidgeyLockedCoroutine(doneCallback));
    }

    public void PidgeyUnlocked(Action doneCallback = null)
    {
        coroutineQueue.AddCoroutine(PidgeyUnlockedCoroutine(doneCallback));
    }

    public void TinderTownLocked(Action doneCallback = null)
    {
        coroutineQueue.AddCoroutine(TinderTownLockedCoroutine(doneCallback));
    }

    public void TinderTownUnlocked(Action doneCallback = null)
    {
        coroutineQueue.AddCoroutine(TinderTownUnlockedCoroutine(doneCallback));
    }

    public void PassAndPlayLocked(Action doneCallback = null)
    {
        coroutineQueue.AddCoroutine(PassAndPlayLockedCoroutine(doneCallback));
    }

    public void PassAndPlayUnlocked(Action doneCallback = null)
    {
        coroutineQueue.AddCoroutine(PassAndPlayUnlockedCoroutine(doneCallback));
    }

    public void WelcomeBack( Action doneCallback = null)
    {
        coroutineQueue.AddCoroutine(WelcomeBackCoroutine(doneCallback));
    }

    public void RandomHint( Action doneCallback = null)
    {
        coroutineQueue.AddCoroutine(RandomHintCoroutine(doneCallback));
    }

    public void RandomIdle( Action doneCallback = null)
    {
        coroutineQueue.AddCoroutine(RandomIdleCoroutine(doneCallback));
    }

    public void ReturnFromMiniGame(string groupID,  Action doneCallback = null)
    {
        coroutineQueue.AddCoroutine(ReturnFromMiniGameCoroutine(groupID, doneCallback));
    }

    /// <summary>
    /// Takes no callback, so callers cannot tell when this sequence ends.
    /// </summary>
    public void HammerGameBought()
    {
        coroutineQueue.AddCoroutine(IntroduceHammerGameBought());
    }

    public void HammerGameUnlock()
    {
        coroutineQueue.AddCoroutine(IntroduceHammerGameUnlock());
    }

    #region coroutines

    IEnumerator TestRoutine()
    {
        yield return AppearAt("NearFirstAttraction");
        yield return Idle(0.2f);

        yield return SayLine("the_tickets_opened");
        yield return Idle(0.7f);
        yield return Disappear();

        yield return AppearAt("NearSecondAttraction");
        yield return Idle(0.2f);
        yield return SayLine("the_tickets_opened");
        yield return Idle(0.7f);
        yield return Disappear();

        yield return new WaitForSeconds(2.0f);

        yield return AppearAt("NearTickets");
        yield return Idle(0.3f);

        yield return SayLine("im_penny");
        yield return Idle(0.2f);
        yield return SayLine("welcome_amazing");
        yield return Idle(0.7f);

        yield return Disappear();

        yield return new WaitForSeconds(2.0f);

        yield return AppearAt("NearPlayerRight");
        yield return Idle(0.3f);

        yield return SayLine("im_penny");
        yield return Idle(0.2f);
        yield return SayLine("welcome_amazing");
        yield return Idle(0.7f);

        yield return Disappear();
    }

    IEnumerator IntroduceHammerGameBought()
    {
        yield return new WaitForSeconds(1.0f);
        // The unlock state is read after the one-second delay, not when the call is queued; if the
        // game is already unlocked by then, nothing is shown.
        if( ! Progression.Instance.IsHammerGameUnlocked() )
        {
            yield return AppearAt("NearHammer");
            yield return Idle(0.1f);

            yield return SayLine("look_new_game_unlock");
            yield return SayLine("step_on_the_button");
            yield return Disappear();
        }
    }

    IEnumerator IntroduceHammerGameUnlock()
    {
        yield return new WaitForSeconds(1.0f);
        yield return AppearAt("NearHammer");
        yield return Idle(0.2f);

        yield return SayLine("now_you_can_play_bistro_basher");
        yield return Idle(0.4f);

        // Not awaited, so the queue can start its next sequence while the disappear poof is still
        // out.
        StartCoroutine( Disappear() );
    }


    IEnumerator ParkIntroductionCoroutine(Action doneCallback)
    {
        yield return new WaitForSeconds(1.0f);
        // Factor 3 makes this intro flight three times the base speed, so a 36-unit path takes 1
        // s.
        yield return TrailAlongPath("PathIntro", 3.0f);
        yield return AppearAt("NearPlayerFront");
        yield return Idle(0.6f);

        yield return SayLine("welcome_amazing");
        yield return Idle(0.3f);

        yield return SayLine("follow_me");
        yield return Idle(0.5f);

        // The disappear poof and the following trail flight run at the same time, so the trail
        // leaves from where Penny vanished.
        StartCoroutine(Disappear());

        yield return TrailAlongPath("PathPlayerToAvatar");

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    /// <summary>
    /// Ends with Penny still visible at NearAvatar; AvatarIntroductionEnd does not appear again and
    /// relies on that.
    /// </summary>
    IEnumerator AvatarIntroductionBeginCoroutine(Action doneCallback)
    {
        yield return AppearAt("NearAvatar");
        yield return Idle(0.2f);

        yield return SayLine("im_penny");
        yield return Idle(0.5f);

        yield return SayLine("now_this_is_you");
        yield return Idle(0.6f);

        yield return SayLine("simply_point_controller");
        yield return Idle(0.2f);

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator AvatarIntroductionEndCoroutine(Action doneCallback)
    {
        // No AppearAt here: this continues from the spot where AvatarIntroductionBegin left Penny.
        yield return Idle(0.7f);

        yield return SayLine("great_work");
        yield return Idle(0.2f);

        StartCoroutine(Disappear());

        yield return TrailAlongPath("PathAvatarToFirstAttraction");

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator SlowpokeUnlockStartCoroutine(bool doWelcomeBack, Action doneCallback)
    {
        if (doWelcomeBack)
        {
            yield return AppearAt("NearPlayerFront");
            yield return SayLine("welcome_back");
            yield return Idle(0.8f);

            yield return SayLine("now_where_were_we");
            yield return Idle(0.4f);

            StartCoroutine(Disappear());

            // Factor 0.5 halves the base speed, so this flight takes twice as long as one at
            // factor 1.
            yield return TrailAlongPath("PathNearPlayerToFirstAttraction", 0.5f);
        }

        // Reached on both paths; with no welcome back this is Penny's first appearance in the
        // sequence.
        yield return AppearAt("NearFirstAttraction");

        yield return SayLine("come_here");
        yield return Idle(0.3f);

        yield return SayLine("dont_push_the_button");

        // The dispatch comes after the last spoken line of the sequence and before the final
        // pause.
        Signals.onboardingDisableObject.Dispatch(ButtonFocus.MAGIC333);

        yield return Idle(0.2f);

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    /// <summary>
    /// Speaks without appearing, so it relies on Penny still being visible from the unlock-start
    /// sequence.
    /// </summary>
    IEnumerator SlowpokeUnlockEndCoroutine(Action doneCallback)
    {
        yield return Idle(0.1f);

        yield return SayLine("whoah");
        yield return Idle(1.0f);

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator SlowpokeEnterCoroutine(bool doWelcomeBack, Action doneCallback)
    {
        // Only this branch shows Penny; without a welcome back she must already be at
        // NearFirstAttraction from an earlier sequence.
        if (doWelcomeBack)
        {
            yield return AppearAt("NearPlayerFront");
            yield return SayLine("good_to_see_you_again");
            yield return Idle(0.8f);

            yield return SayLine("now_where_were_we");
            yield return Idle(0.4f);

            StartCoroutine(Disappear());

            yield return TrailAlongPath("PathNearPlayerToFirstAttraction", 0.5f);

            yield return AppearAt("NearFirstAttraction");
        }

        yield return SayLine("now_you_can_play_magic");
        // The five-second pause sits between the two lines and is the longest in this sequence.
        yield return Idle(5.0f);

        yield return SayLine("its_simple_click_button_attractions");
        yield return Idle(0.1f);

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator PsyduckExplainCoroutine(bool doWelcomeBack, Action doneCallback)
    {
        // Penny appears in front of the player on both branches; the branch only chooses the lines
        // and the route to NearPsyduck.
        yield return AppearAt("NearPlayerFront");

        if (doWelcomeBack)
        {
            yield return SayLine("hi_there");
            yield return Idle(0.8f);

            yield return SayLine("now_where_were_we");
            yield return Idle(0.4f);

            StartCoroutine(Disappear());

            yield return TrailAlongPath("PathNearPlayerToNearPsyduck");
        }
        else
        {
            yield return SayLine("i_hope");
            yield return Idle(0.1f);
            StartCoroutine(Disappear());

            yield return TrailAlongPath("PathNearPlayerToTickets");
            yield return AppearAt("NearTickets");

            yield return Idle(0.6f);
            // Sent after Penny has reached the tickets spot and idled, and before she speaks about
            // them.
            Signals.onboardingStartTickets.Dispatch();

            yield return Idle(0.2f);
            yield return SayLine("look_at_this");

            // The three-second pause runs between the two spoken lines, giving the tickets time to
            // play out before she remarks on them.
            yield return Idle(3.0f);
            yield return SayLine("did_you_see_that");

            yield return Idle(0.3f);
            yield return SayLine("those_were_the_tickets");

            StartCoroutine(Disappear());

            yield return TrailAlongPath("PathTicketsToNearPsyduck");
        }

        // Both branches meet here, so Penny always ends this sequence visible at NearPsyduck with
        // no Disappear.
        yield return AppearAt("NearPsyduck");
        yield return Idle(0.2f);

        yield return SayLine("the_tickets_opened");
        yield return Idle(3.0f);

        yield return SayLine("you_just_need_to_click_wonderwheel");

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator BackpackExplainCoroutine(bool doWelcomeBack, Action doneCallback)
    {
        // The welcome-back path ends at NearAvatar and the other at BetweenPlayerAndPsyduck;
        // either way Penny stays visible after the callback.
        if (doWelcomeBack)
        {
            yield return AppearAt("NearPlayerFront");
            yield return SayLine("welcome_back");
            yield return Idle(0.8f);

            yield return SayLine("now_where_were_we");
            yield return Idle(0.4f);

            StartCoroutine(Disappear());

            yield return TrailAlongPath("PathPlayerToAvatar");
            yield return AppearAt("NearAvatar");
        }
        else
        {
            yield return AppearAt("BetweenPlayerAndPsyduck");
            yield return Idle(0.5f);

            yield return SayLine("awesome_Stuff");
            yield return Idle(2.0f);
        }

        yield return SayLine("so_press_the");

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator BasketUnlockStartCoroutine(bool doWelcomeBack, Action doneCallback)
    {
        // Half a second passes before Penny appears on either branch.
        yield return new WaitForSeconds(0.5f);

        yield return AppearAt("NearPlayerFront");

        if (doWelcomeBack)
        {
            yield return SayLine("hi_there");
            yield return Idle(0.4f);
        }
        else
        {
            yield return SayLine("there_you_are");
            yield return Idle(0.4f);

            yield return SayLine("whenever_you_get");
            yield return Idle(1.0f);
        }

        yield return SayLine("follow_me");

        StartCoroutine(Disappear());
        yield return TrailAlongPath("PathNearPlayerToBasket");

        // Penny is left visible here, and BasketUnlockEnd and BasketEnter both carry on from this
        // spot.
        yield return AppearAt("NearBasket");
        yield return SayLine("look_new_game_unlock");

        yield return SayLine("step_on_the_button");
        // Dispatched after the last spoken line, just before the callback runs.
        Signals.onboardingDisableObject.Dispatch(ButtonFocus.HAMSTER);

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    /// <summary>
    /// Only a pause; Penny is not moved or hidden.
    /// </summary>
    IEnumerator BasketUnlockEndCoroutine(Action doneCallback)
    {
        yield return Idle(2.0f);

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator BasketEnterCoroutine(bool doWelcomeBack, Action doneCallback)
    {
        // Without a welcome back nothing is shown first, so Penny must already be at NearBasket
        // from BasketUnlockStart.
        if (doWelcomeBack)
        {
            yield return Idle(1.0f);

            yield return AppearAt("NearPlayerFront");
            yield return SayLine("welcome_back");
            yield return Idle(0.8f);

            yield return SayLine("now_where_were_we");
            yield return Idle(0.4f);

            StartCoroutine(Disappear());

            yield return TrailAlongPath("PathNearPlayerToBasket");
            yield return AppearAt("NearBasket");
        }

        yield return SayLine("now_you_can_play_hamster_hoops");
        yield return Idle(0.1f);

        yield return SayLine("click_to_enter_the_game");

        //Disappear
        StartCoroutine(Disappear());


        // The callback runs right after the Disappear coroutine starts, so callers hear of the end
        // while the poof is still on screen.
        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator BasketEndedCoroutine(Action doneCallback)
    {
        // The one-second pause comes before Penny is shown, so it is a plain delay rather than an
        // idle she is seen doing.
        yield return Idle(1.0f);

        yield return AppearAt("NearPlayerFront");

        yield return SayLine("hi_there");
        yield return Idle(0.7f);

        StartCoroutine(Disappear());

        yield return TrailAlongPath("PathNearPlayerToGolfatchu");

        yield return AppearAt("NearGolfatchu");
        yield return SayLine("remember_button");
        yield return Idle(0.2f);

        yield return SayLine("step_on_the_button");
        yield return Idle(0.2f);

        // Penny is hidden at the end, unlike the unlock-start sequences that leave her standing at
        // the spot.
        StartCoroutine(Disappear());

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator GolfatchuUnlockedCoroutine(Action doneCallback)
    {
        // A two-second wait before Penny appears at NearGolfatchu.
        yield return new WaitForSeconds(2.0f);

        yield return AppearAt("NearGolfatchu");
        yield return Idle(0.2f);

        yield return SayLine("now_you_can_play_golf");
        yield return Idle(0.4f);

        StartCoroutine(Disappear());

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator PidgeyLockedCoroutine(Action doneCallback)
    {
        // Penny is hidden at this point, so the idle animation plays while she is not shown.
        yield return Idle(1.0f);
        yield return AppearAt("NearPlayerFront");

        yield return SayLine("hi_again");
        yield return Idle(0.4f);

        yield return SayLine("look_new_game_unlock_3");

        StartCoroutine(Disappear());
        // Starts while the disappear poof from the line above is still running.
        yield return TrailAlongPath("PathNearPlayerToPidgey");

        yield return AppearAt("NearPidgey");
        yield return SayLine("step_on_the_button");
        yield return Idle(0.2f);

        StartCoroutine(Disappear());

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator PidgeyUnlockedCoroutine(Action doneCallback)
    {
        yield return new WaitForSeconds(1.0f);
        yield return AppearAt("NearPidgey");
        yield return Idle(0.2f);

        yield return SayLine("now_you_can_play_tipandtilt");
        yield return Idle(0.4f);

        StartCoroutine(Disappear());

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator TinderTownLockedCoroutine(Action doneCallback)
    {
        yield return Idle(1.0f);
        yield return AppearAt("NearPlayerFront");

        yield return SayLine("nice_racing");
        yield return Idle(0.3f);

        // Yielding on the started coroutine makes the trail wait the full 1.2 s disappear, unlike
        // sequences that start Disappear without waiting.
        yield return base.StartCoroutine(Disappear());
        yield return TrailAlongPath("PathNearPlayerToTinderTown");
        yield return AppearAt("NearTinderTown");

        yield return SayLine("look_new_game_unlock_5");
        yield return Idle(0.4f);

        StartCoroutine(Disappear());

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator TinderTownUnlockedCoroutine(Action doneCallback)
    {
        // The shortest lead-in of the unlocked sequences before Penny appears.
        yield return new WaitForSeconds(0.2f);

        yield return AppearAt("NearTinderTown");
        yield return Idle(0.2f);

        yield return SayLine("now_you_can_play_tinder");
        yield return Idle(0.4f);

        StartCoroutine(Disappear());

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator PassAndPlayLockedCoroutine(Action doneCallback)
    {
        yield return Idle(1.0f);
        yield return AppearAt("NearPlayerFront");

        yield return SayLine("good_to_see_you_again");
        yield return Idle(0.2f);

        yield return SayLine("come_along");

        // As with TinderTownLocked, waiting on Disappear delays the trail until the poof has been
        // returned to the pool.
        yield return StartCoroutine(Disappear());
        yield return TrailAlongPath("PathNearPlayerToPassAndPlay");

        yield return AppearAt("NearPassAndPlay");

        yield return SayLine("look_new_game_unlock_4");
        yield return Idle(0.2f);

        yield return SayLine("push_the_button");
        yield return Idle(0.4f);

        StartCoroutine(Disappear());

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator PassAndPlayUnlockedCoroutine(Action doneCallback)
    {
        // No lead-in delay; Penny appears as soon as this sequence reaches the front of the queue.
        yield return AppearAt("NearPassAndPlay");
        yield return Idle(0.2f);

        yield return SayLine("now_you_can_play_pass_n_play");
        yield return Idle(0.2f);

        yield return SayLine("now_you_can_play_pass_n_play2");
        yield return Idle(0.6f);

        StartCoroutine(Disappear());

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator WelcomeBackCoroutine(Action doneCallback)
    {
        yield return AppearAt("NearPlayerFront");
        yield return Idle(0.2f);

        // The returning-player line comes from a group, so the choice of line is up to
        // LinePlayback.
        yield return SayGroup("player_return");
        yield return Idle(0.4f);

        StartCoroutine(Disappear());

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator RandomHintCoroutine(Action doneCallback)
    {
        // Appears at a random child of RandomSpotsGenericIdle, so this root needs at least one
        // child.
        yield return AppearAtRandom("RandomSpotsGenericIdle");
        yield return Idle(0.2f);

        yield return SayGroup("hint");
        yield return Idle(0.4f);

        StartCoroutine(Disappear());

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator RandomIdleCoroutine(Action doneCallback)
    {
        yield return AppearAtRandom("RandomSpotsGenericIdle");
        yield return Idle(0.2f);

        // Same shape as RandomHintCoroutine; only the group ID differs.
        yield return SayGroup("idle");
        yield return Idle(0.4f);

        StartCoroutine(Disappear());

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    IEnumerator ReturnFromMiniGameCoroutine(string groupID, Action doneCallback)
    {
        yield return AppearAtRandom("RandomSpotsGenericIdle");
        yield return Idle(0.2f);

        // The caller chooses the group; an ID that LinePlayback never completes would keep the
        // queue waiting here.
        yield return SayGroup(groupID);
        yield return Idle(0.4f);

        StartCoroutine(Disappear());

        if (doneCallback != null)
        {
            doneCallback();
        }
    }

    #endregion // coroutines


}
