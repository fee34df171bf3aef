/*
 * Runs the wheel minigame as a state machine held in currentState. After the tutorial,
 * WheelInteraction callbacks let the player drag the wheel. On release, the average drag speed
 * decides between a coasting failed spin and a prize spin. A prize spin draws the prize, charges
 * the spin currency and plays a curve-driven slowdown of precomputed length. Each segment the
 * wheel passes redraws a slot near the bottom, and during the prize spin one slot receives the
 * drawn prize so it rests at the top. State changes run through coroutines that hold currentState
 * at Transition until they finish.
 */
using UnityEngine;
using System;
using System.Collections;
using DarkTonic.MasterAudio;

namespace Psyduck {
    public class GameState : EvbeDex.SingleInstanceBehavior<GameState> {

        /// <summary>
        /// This curve is evaluated at the fraction of spin time elapsed. One minus its value is the
        /// fraction of the planned angle covered, so the wheel reaches the planned end only if the
        /// curve reads 0 at 1.
        /// </summary>
        [SerializeField]
        private AnimationCurve slowdownVelocityCurve;

        /// <summary>
        /// A curve that takes a wheel velocity as input and returns the duration for the ending part of that wheel spin.
        /// </summary>
        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("slowdownDurationCurve")]
        private AnimationCurve spinDurationCurve;

        /// <summary>
        /// wheelFrameVelocity is in degrees per frame, so this removes that many degrees per frame
        /// of speed each second.
        /// </summary>
        [SerializeField, Tooltip("How quickly the spin speed decreases by friction after a failed spin")]
        private float failedSpinDecaySpeed = 1;

        /// <summary>
        /// Drawn on a successful release, this prize is credited to the inventory at once and
        /// planted on a slot during the spin.
        /// </summary>
        private PrizeDefinition winPrize;

        private enum State {
            Pregame,       // wait for pause menu tutorial to close
            WaitingForSpin, // wait for fortunewheel to be manually spun
            WaitingForWheel, // let the the wheel stop by itself
            ShowPrize, // let player see what she won
            ExitingToWorld, // until it's time to leave game mode
            Transition, // no state-specific things are happening
        }

        private State currentState;
        private enum SpinDirection { Clockwise, CounterClockwise }

        private SpinDirection spinDirection;

        private enum GrabState {
            NotHeld,
            HeldIdle,
            DraggingLeft,
            DraggingRight,
        }
        private GrabState grabState;

        private WheelInteraction wheelInteraction;
        private ParallaxRotator[] rotators;
        private PrizeSlot[] prizeSlots;
        private WheelLamps wheelLamps;
        private PsyduckSpotlight[] spotlights;

        private Transform handTransform;
        private Transform wheelTransform;


        /// <summary>
        /// With ten segments, the bottom is half a turn (five segments) from the top, so a prize
        /// set at the bottom with five switches left ends on top.
        /// </summary>
        private const int slotsToReachTopPositionFromBottom = 5;
        /// <summary>
        /// This is compared with the average degrees per frame over the last drag updates; at or
        /// below 2, a release is a failed spin.
        /// </summary>
        private const float minVelocityForPrize = 2;
        private const float durationPregameTransition = 0.6f;
        private const float durationGameTransition = 0.6f;
        private const float durationShowPrizeTransition = 1.2f;
        private const float durationExitToWorldTransition = 2.4f;
        private Vector3 wheelOrigo;
        private Vector3 wheelAngleVector;
        private const int frameCountAverageVelocity = 10;
        private const float wheelBoostFactor = 1f;


        private float previousAngle;
        private float totalAnglesToSpin;
        private float wheelAngleAtSpinStart;
        private float waitingForWheelCurrentTargetAngle;
        /// <summary>
        /// Signed degrees turned since the last segment boundary. Start seeds it with half a
        /// segment (18°), and RotateWheelToAngle redraws a slot each time its size reaches 36.
        /// </summary>
        private float changePrizeCounter;
        private float numberOfPrizeSwitchesOnSpin;
        private int numOfPrizesSwitched;

        /// <summary>
        /// Holds the last ten per-update drag deltas, which the release averages into the spin
        /// speed.
        /// </summary>
        private float[] averageVelocityRingBuffer;
        private int averageVelocityRingBufferIndex;
        private float wheelAngle;
        private float wheelFrameVelocity;

        private float spinDuration;
        private float spunTime;
        
        // Minigame Specific:
        // Segments from 0 to numSegments.
        // Degree of segment 0 is at 0 clockwise, and increments clockwise.
        // Segment of angle 0 will be the highest one
        private const float numSegments = 10f;
        private const float degPerSegment = 360f/numSegments;

        private bool isGrabbing;

        private bool audioIsPaused;

        /// <summary>
        /// These are created once in Start and reused for every wait.
        /// </summary>
        private WaitForSeconds pregameWait, waitBeforeSpin;
        private WaitForSeconds waitForSpotlight, waitShowPrize;


        void Start() {
	        PsyduckSignals.GameStart.Dispatch();
            EvbeDex.SingleInstanceBehavior<MinigameUI>.Instance.isBackButtonEnabled += IsBackButtonEnabled;
            wheelInteraction = EvbeDex.SingletonBehavior<WheelInteraction>.Instance;
            rotators = FindObjectsOfType<ParallaxRotator>();
            prizeSlots = FindObjectsOfType<PrizeSlot>();
            wheelLamps = FindObjectOfType<WheelLamps>();
            spotlights = FindObjectsOfType<PsyduckSpotlight>();

            averageVelocityRingBuffer = new float[frameCountAverageVelocity];
            wheelAngle = 0;

            changePrizeCounter = degPerSegment / 2;
            isGrabbing = false;
            audioIsPaused = false;

            pregameWait = new WaitForSeconds(durationPregameTransition);
            waitBeforeSpin = new WaitForSeconds(durationGameTransition);
            // Spreads the light stagger over about half a second in total, e.g. 0.1 s apart with
            // five spotlights.
            waitForSpotlight = new WaitForSeconds(0.5f / spotlights.Length);
            waitShowPrize = new WaitForSeconds(durationShowPrizeTransition);

            EvbeDex.SingletonBehavior<CollectionTracking>.Instance
                .StartStopwatch()
                .SendCollectionEvent("rg_wonderwheel_started");
            EnterPregame();
        }

        public override void OnDestroy() {
            var minigameUI = EvbeDex.SingleInstanceBehavior<MinigameUI>.GetInstance();

            if (minigameUI != null) {
                minigameUI.isBackButtonEnabled -= IsBackButtonEnabled;
            }

            // Cancels the delayed ExitToWorld call registered on this object, so it cannot fire
            // after destruction.
            LeanTween.cancel(gameObject);

            base.OnDestroy();
        }

        void Update() {
            PauseAudioOnPause();

            // While the UI is paused, no state advances, including a running spin.
            if (EvbeDex.SingleInstanceBehavior<MinigameUI>.Instance.GameShouldBePaused()) {
                return;
            }

            switch (currentState) {
            case State.Pregame:
                // This should be all.
                break;

            case State.WaitingForSpin:
                // After a failed release, the wheel coasts on its released speed until it falls
                // under 0.001 degrees per frame, then the speed snaps to zero.
                if (Mathf.Abs(wheelFrameVelocity) > 0.001f) {
                    DecayFailedSpinVelocity();
                } else {
                    wheelFrameVelocity = 0;
                }
                break;

            case State.WaitingForWheel:
                UpdateWaitingForWheel();
                break;

            case State.ShowPrize:
                if (EvbeDex.SingleInstanceBehavior<GarteTro>.Instance.ButtonWasPressed(GarteTro.Button.Click)) {
                    ExitShowPrize();
                }
                break;
            }
        }

        private void DecayFailedSpinVelocity() {
            // Example: released at 1.5 degrees per frame with the default decay of 1, at 60 fps
            // the speed drops by about 0.017 per frame and stops after roughly 1.5 s. Each frame
            // moves by the current speed, so the coasting distance depends on frame rate.
            wheelFrameVelocity = Mathf.MoveTowards(wheelFrameVelocity, 0, failedSpinDecaySpeed * Time.deltaTime);

            float deltaWheelAngle = wheelFrameVelocity;
            RotateWheelToAngle(wheelAngle + deltaWheelAngle, deltaWheelAngle);
        }

        private void EnterPregame() {
            // The state sits in Transition for 0.6 s, then the tutorial appears and currentState
            // becomes Pregame; closing the tutorial calls EnterGame.
            TransitionToStateWithCoroutine(State.Pregame, EnterPregameCoroutine());
        }

        private IEnumerator EnterPregameCoroutine() {
            yield return pregameWait;
            EvbeDex.SingleInstanceBehavior<PsyduckTutorial>.Instance.Show(OnTutorialClickedExitPregame);
        }

        private void OnTutorialClickedExitPregame() {
            EvbeDex.SingleInstanceBehavior<PsyduckTutorial>.Instance.Hide();
            EnterGame();
        }

        private void EnterGame() {
            TransitionToStateWithCoroutine(State.WaitingForSpin, EnterWaitingForSpinCoroutine());
        }

        private IEnumerator EnterWaitingForSpinCoroutine() {
            // Input is hooked up only after this wait, so the wheel cannot be grabbed during the
            // transition.
            yield return waitBeforeSpin;

            // Now ready for player interaction:

            wheelInteraction.SetCallbacks(OnGrabWheel, OnGrabWheelUpdate, OnReleaseWheel);
            wheelInteraction.Enable();
        }

        private void ExitWaitingForSpin() {
            wheelInteraction.Disable();
            EvbeDex.SingleInstanceBehavior<ControllerPointer>.Instance.Hide();

            EnterWaitingForWheel();
        }

        /// <summary>
        /// Quitting is refused mid-drag, during the scripted spin and transitions, and whenever
        /// Progression disallows it.
        /// </summary>
        private bool IsBackButtonEnabled() {
            if (!EvbeDex.SingletonBehavior<Progression>.Instance.IsQuittingPsyduckAllowed()) {
                return false;
            }

            switch (currentState) {
                case State.Pregame:
                    return true;
                case State.WaitingForSpin:
                    return !isGrabbing;
                case State.WaitingForWheel:
                    return false;
                case State.ShowPrize:
                    return true;
                case State.Transition:
                    return false;
                case State.ExitingToWorld:
                    return false;
                default:
                    Debug.LogWarningFormat("Unhandled state {0}", currentState);
                    return false;
            }
        }

        private void PauseAudioOnPause()
        {
        }

        private void EnterWaitingForWheel() {
            currentState = State.WaitingForWheel;

            spinDuration = spinDurationCurve.Evaluate(wheelFrameVelocity);
            spunTime = 0;
            wheelAngleAtSpinStart = wheelAngle;

            // Dividing by deltaTime turns degrees per frame into degrees per second, and half of
            // speed times duration is the distance covered by a speed falling linearly to zero.
            // Example: 3 degrees per frame at 1/60 s is 180°/s; with a 12 s duration that gives
            // 1080°, three turns.
            totalAnglesToSpin = wheelFrameVelocity / Time.deltaTime * spinDuration / 2f;
            waitingForWheelCurrentTargetAngle = wheelAngle;

            // Shorter spins are stretched to two full turns in the same direction.
            if (Math.Abs(totalAnglesToSpin) < 360f * 2) {
                totalAnglesToSpin = Mathf.Sign(totalAnglesToSpin) * 360f * 2;
            }

            // Segment boundaries the prize counter will cross. Example: 1080 plus the 18 start
            // value gives 1098 / 36 = 30.5. This count decides which redraw receives winPrize.
            numberOfPrizeSwitchesOnSpin = Mathf.Abs(totalAnglesToSpin + changePrizeCounter) / degPerSegment;

            // endingAngle and its segment are used only in the log line below.
            float endingAngle = Mod((totalAnglesToSpin + wheelAngle), 360);
            int topPrizeSegment = GetTopSegmentIfWheelAtAngle(endingAngle);

            float remindersToPrizeCounter = (totalAnglesToSpin + changePrizeCounter) % degPerSegment;
            Debug.LogFormat("WHEEL START: Number of prizes to switch with counter {0}, the actuall counter {2}, reminder {1}, will end at slot {3} spin direction is {4}",
                numberOfPrizeSwitchesOnSpin, remindersToPrizeCounter, changePrizeCounter, GetSlotForSegment(topPrizeSegment).slotIndex, spinDirection);

            MasterAudio.FireCustomEvent("PlayGameMusic", transform.position);
            MasterAudio.PlaySound("TimpaniHit");
            MasterAudio.PlaySound("Cymbal");

            // Picks one of the sound variants numbered 9 to 16; e.g. a 12.4 s spin plays the
            // variants numbered 12.
            var rounded = Mathf.RoundToInt(spinDuration);
            rounded = Mathf.Clamp(rounded, 9, 16);
            string xSoundName = string.Format("WheelStop{0}", rounded);
            string xSuspensionRevName = string.Format("PsyDuckSuspension{0}", rounded);

            // wheelTransform is set in OnGrabWheel.
            MasterAudio.PlaySound3DAtTransformAndForget("WheelStop", wheelTransform, 1f, null, 0f, xSoundName);
            MasterAudio.PlaySound3DAtTransformAndForget(xSuspensionRevName, wheelTransform);

            StartCoroutine(ShowWaitSpotlights());
        }

        private void UpdateWaitingForWheel() {
            float previousWaitingForWheelCurrentTargetAngle = waitingForWheelCurrentTargetAngle;

            spunTime += Time.deltaTime;
            float completedSpinRatio = spunTime / spinDuration;

            float amountToCompleteInCurve = (1 - slowdownVelocityCurve.Evaluate(completedSpinRatio));

            // Mathf.Lerp clamps its fraction to 0..1, so the target stays between the start and
            // the planned end angle.
            waitingForWheelCurrentTargetAngle = Mathf.Lerp(wheelAngleAtSpinStart, totalAnglesToSpin + wheelAngleAtSpinStart, amountToCompleteInCurve);
            
            // The delta, not the absolute target, drives the prize counter, so the scripted spin
            // redraws slots the same way a drag does.
            float deltaWheelAngle = waitingForWheelCurrentTargetAngle - previousWaitingForWheelCurrentTargetAngle;

            RotateWheelToAngle(waitingForWheelCurrentTargetAngle, deltaWheelAngle);

            // The exit runs in the same frame the ratio reaches 1, and the speed is cleared after
            // the prize state has been entered.
            if (completedSpinRatio >= 1) {
                ExitWaitingForWheel();
                wheelFrameVelocity = 0;
            }
        }

        private void ExitWaitingForWheel() {
	        // SpinEnded stops the flipper sparks reacting to hits, and TurnOff then silences and
	        // disables them.
	        PsyduckSignals.SpinEnded.Dispatch();

            wheelLamps.isGameOver = true;
            FlipperSparkEmission.Instance.TurnOff();

            
            Debug.LogFormat("WHEEL EXIT: Spin ended at angle {0}, number of prizes switched {1}, reminder prize change counter {2}, ended at segment {3}",
                wheelAngle, numOfPrizesSwitched, changePrizeCounter, GetSlotForSegment(GetTopSegment()).slotIndex);

            EnterShowPrize();
        }

        private void EnterShowPrize() {
            // Grab the prize we won based on where the wheel is pointing
            int topSegment = GetTopSegment();
            PrizeSlot topSlot = GetSlotForSegment(topSegment);
            PrizeDefinition wonPrizeDefinition = topSlot.GetPrizeDefinition();


            // The inventory already received winPrize at release. This check only reports when the
            // top slot holds a different definition, and the visuals shown follow the slot.
            if (winPrize != wonPrizeDefinition) {
                EvbeDex.SingletonBehavior<CollectionTracking>.Instance
                    .SendCollectionEvent("rg_wonderwheel_item_control_failed");
            }

            // currentState becomes ShowPrize only after the 1.2 s wait in the coroutine, so clicks
            // before then are ignored.
            TransitionToStateWithCoroutine(State.ShowPrize, EnterShowPrizeCoroutine(wonPrizeDefinition));
            PsyduckSignals.GameFinished.Dispatch();

            DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("ScoreGameMusic", transform.position);

            MasterAudio.FadeOutAllOfSound("WheelLoop", 0.5f);
            MasterAudio.PlaySound3DAtTransformAndForget("WheelStop", transform);
            MasterAudio.FadeOutAllOfSound("WheelStop", 0.2f);

            StartCoroutine(ShowWinSpotlights());

            MasterAudio.PlaySound3DAtTransformAndForget("psyducktestEndLoop", transform);
        }

        private IEnumerator ShowWaitSpotlights() {
            // Each light turns on one wait after the previous one.
            var wait = waitForSpotlight;
            foreach (var spotlight in spotlights) {
                spotlight.TurnOn();
                yield return wait;
            }
        }

        private IEnumerator ShowWinSpotlights() {
            var wait = waitForSpotlight;
            foreach (var spotlight in spotlights) {
                spotlight.SetWin(true);
                yield return wait;
            }
        }

        private IEnumerator EnterShowPrizeCoroutine(PrizeDefinition prizeDefinition) {
            EvbeDex.SingleInstanceBehavior<MinigameUI>.Instance.useConfirmQuit = false;
            var prizeVisuals = Instantiate(prizeDefinition.visualPrefab);
            EvbeDex.SingletonBehavior<PsyduckWinAnimation>.Instance.Show(prizeVisuals.transform, prizeDefinition.itemID, prizeDefinition.displayName);
            yield return waitShowPrize;
        }

        private void ExitShowPrize() {
            // Leaving ShowPrize at once keeps a second click from running this again.
            currentState = State.ExitingToWorld;

            EvbeDex.SingletonBehavior<PsyduckWinAnimation>.Instance.SendItemIntoBackpack();
            // The call is tied to this GameObject, so OnDestroy's LeanTween.cancel removes it.
            LeanTween.delayedCall(gameObject, durationExitToWorldTransition, ExitToWorld);
        }

        private void ExitToWorld() {
            EvbeDex.SingletonBehavior<CollectionTracking>.Instance
                .SendCollectionEvent("rg_wonderwheel_exited");
            Universe.ShowWorld();
        }

        private void TransitionToStateWithCoroutine(State newState, IEnumerator transitionCoroutine) {
            StartCoroutine(GenericTransitionCoroutine(newState, transitionCoroutine));
        }

        /// <summary>
        /// Unity runs the yielded IEnumerator as a nested coroutine and resumes here when it
        /// completes, so currentState stays Transition for the whole transition.
        /// </summary>
        private IEnumerator GenericTransitionCoroutine(State newState, IEnumerator specificTransitionCoroutine) {
            currentState = State.Transition;

            yield return specificTransitionCoroutine;

            currentState = newState;
        }

        private void OnGrabWheel(GameObject wheel, Vector3 hitPoint) {
            isGrabbing = true;

            wheelTransform = wheel.transform;

            wheelOrigo = wheelTransform.position;
            wheelAngleVector = hitPoint - wheelOrigo;

            // Seeding previousAngle here makes the first update's delta zero, so grabbing does not
            // jump the wheel.
            previousAngle = CalculateWheelAngle();

            // This records a zero delta in the velocity buffer and rotates by zero, which sets
            // spinDirection to CounterClockwise.
            OnGrabWheelUpdate(hitPoint);

            // Clears any coasting speed left over from a failed spin.
            wheelFrameVelocity = 0;
            wheelLamps.LightWheelOnGrab();
        }

        private void OnGrabWheelUpdate(Vector3 hitPoint) {
            wheelAngleVector = hitPoint - wheelOrigo;

            float currentAngle = CalculateWheelAngle();
            // DeltaAngle gives the shortest signed difference, so crossing the ±180 boundary of
            // Atan2 yields 20 (from 170 to -170) rather than -340.
            float deltaAngle = Mathf.DeltaAngle(previousAngle, currentAngle);
            previousAngle = currentAngle;

            AddFrameVelocity(deltaAngle);

            RotateWheelToAngle(wheelAngle + deltaAngle, deltaAngle);
        }

        private void OnReleaseWheel() {
            isGrabbing = false;
            wheelFrameVelocity = CalculateAverageFrameVelocity() * wheelBoostFactor;

            if (Mathf.Abs(wheelFrameVelocity) > minVelocityForPrize) {
                wheelLamps.LightSuccessfulSpin();

                // winPrize must be set before PlacePrizeInInventory and before the spin starts,
                // because both use it.
                winPrize = EvbeDex.SingletonBehavior<PrizePool>.Instance.DrawRandomFromAvailable();

                EvbeDex.SingletonBehavior<CollectionTracking>.Instance
                    .SendCollectionEvent("rg_wonderwheel_spin_success");

                PsyduckSignals.SpinStarted.Dispatch();

                PlacePrizeInInventory();
                ExitWaitingForSpin();
            }
            else {
                EvbeDex.SingletonBehavior<CollectionTracking>.Instance
                    .SendCollectionEvent("rg_wonderwheel_spin_failure");
                // The lamps get how close the spin came, e.g. 1.0 degrees per frame gives 0.5.
                wheelLamps.LightFailedSpin(Mathf.Clamp01(Mathf.Abs(wheelFrameVelocity)/minVelocityForPrize));
            }
        }

        private void PlacePrizeInInventory() {
            bool isDuplicate = false;

            ItemCategory itemCategory = ItemCatalogue.GetCategory(winPrize.itemID);

            if (itemCategory == ItemCategory.Consumable) {
                // Consumables: always add
                if (Inventory.Instance.GetNumItems(winPrize.itemID) > 0) {
                    isDuplicate = true;
                }
                Inventory.Instance.AddItem(winPrize.itemID);
            }
            else {
                // Headgear: can only have one of type, equip it.
                if (Inventory.Instance.HasItem(winPrize.itemID)) {
                    isDuplicate = true;
                    // No need to add, they've got it already
                }
                else {
                    Inventory.Instance.AddItem(winPrize.itemID);
                    Inventory.Instance.EquipItem(winPrize.itemID);
                }
            }

            // If the currency cannot be removed, the method returns here. The item added above
            // stays, but the door tickets, WinItem tracking and GavePrize are skipped.
            var success = Inventory.Instance.TryRemoveItem(InventoryCatalogue.ItemID.UniverseCurrencyA, PsyduckAttraction.TicketsRequiredToSpin);
            if (!success) {
                Debug.LogFormat(
                    "Warning: could not remove the needed currency for the spin, this should only happen during development!");
                return;
            }
            PsyduckAttraction.RemoveDoorTickets(PsyduckAttraction.TicketsRequiredToSpin);
            EvbeDex.SingletonBehavior<CollectionTracking>.Instance
                .WinItem(winPrize.itemID, winPrize.displayName, isDuplicate);

            PsyduckSignals.GavePrize.Dispatch();
        }

        private float CalculateWheelAngle() {
            float cosTheta = wheelAngleVector.x;
            float sinTheta = wheelAngleVector.y;

            // Atan2 with x first measures the angle from +y toward +x: (0,1) gives 0, (1,0) gives
            // 90, (0,-1) gives 180 and (-1,0) gives -90. The z component is ignored.
            float angle = Mathf.Atan2(cosTheta, sinTheta);

            angle *= Mathf.Rad2Deg;

            return angle;
        }

        private void AddFrameVelocity(float currentFrameVelocity) {
            // Just add to buffer. Increment, wrap around if needed. That's it!
            averageVelocityRingBuffer[averageVelocityRingBufferIndex] = currentFrameVelocity;
            averageVelocityRingBufferIndex++;
            if (averageVelocityRingBufferIndex >= frameCountAverageVelocity) {
                averageVelocityRingBufferIndex -= frameCountAverageVelocity;
            }
        }

        private float CalculateAverageFrameVelocity() {
            float accumulatedVelocity = 0;
            foreach (float frameVelocity in averageVelocityRingBuffer) {
                accumulatedVelocity += frameVelocity;
            }

            // The sum of the ten buffered deltas is divided by numSegments, which is 10, so ten
            // deltas of 3 average 3. Entries from an earlier drag stay until overwritten.
            accumulatedVelocity /= numSegments;
            return accumulatedVelocity;
        }


        private void RotateWheelToAngle(float targetAngle, float DeltaAngle) {
            UpdateSpinDirection(DeltaAngle);

            changePrizeCounter += DeltaAngle;

            int currHandledSlot = 0;
            // Each pass takes one segment off the counter's size, keeps its sign and redraws the
            // next slot along. Example: a counter of 30 plus a delta of 50 is 80, then 44 (slot
            // 0), then 8 (slot 1). A reversing delta first shrinks the counter, so rocking within
            // a segment redraws nothing.
            while (Mathf.Abs(changePrizeCounter) >= degPerSegment) {
                changePrizeCounter = (Mathf.Sign(changePrizeCounter) * (Mathf.Abs(changePrizeCounter) - degPerSegment));
                updatePrizeOnBottomSegment(currHandledSlot);
                currHandledSlot += 1;
            }
            // wheelAngle changes only after the loop, so the redraws above use the previous angle.
            // Unwrapped targets are folded into [0, 360) here.
            wheelAngle = Mod(targetAngle, 360);
            foreach (ParallaxRotator rotator in rotators) {
                rotator.RotateToAngle(wheelAngle);
            }
        }

        private void UpdateSpinDirection(float deltaAngle) {
            // A zero delta counts as counter-clockwise.
            if (deltaAngle > 0) {
                spinDirection = SpinDirection.Clockwise;
            }
            else {
                spinDirection = SpinDirection.CounterClockwise;
            }
        }

        private void updatePrizeOnBottomSegment(int segmentIndexFromBottom) {
            // 180° from the top is the bottom segment. Extra slots redrawn in the same call are
            // offset by one segment each.
            float segmentAngleOffset = 180;
            if (spinDirection == SpinDirection.Clockwise) {
                segmentAngleOffset -= segmentIndexFromBottom * degPerSegment;
            }
            else {
                segmentAngleOffset += segmentIndexFromBottom * degPerSegment;
            }

            int segment = GetTopSegmentIfWheelAtAngle(Mod(wheelAngle + segmentAngleOffset, 360));
            PrizeSlot slot = GetSlotForSegment(segment);

            if (currentState == State.WaitingForWheel) {

                // Example: with 30.5 switches planned, the floor is 30, so the 26th redraw
                // (numOfPrizesSwitched 25) receives winPrize and then passes five more boundaries
                // to reach the top.
                bool isWinPrize = Mathf.Floor(numberOfPrizeSwitchesOnSpin) - numOfPrizesSwitched == slotsToReachTopPositionFromBottom;
                if (isWinPrize) {
                    Debug.LogFormat("WHEEL: Win slot should be {0}, setting new win prize to {1}.", slot.slotIndex, winPrize.name);
                    slot.SetPrize(winPrize);
                }
                else {
                    slot.DrawNewPrizeFromPool();
                }
                numOfPrizesSwitched++;
            }
            else {
                slot.DrawNewPrizeFromPool();
            }
        }

        private int GetTopSegment() {
            return GetTopSegmentIfWheelAtAngle(wheelAngle);
        }

        private int GetTopSegmentIfWheelAtAngle(float angle) {
            // Reverses the direction and shifts by half a segment so each segment is centred on
            // its angle, then divides by 36. Example: 0 gives 18, then 0.5, so segment 0; 40 gives
            // 338, then 9.39, so segment 9. Callers pass Mod results because only one 360 is
            // subtracted.
            float correctedAngle = 360f - angle;
            correctedAngle += (degPerSegment / 2f);

            if (correctedAngle >= 360f) {
                correctedAngle -= 360f;
            }

            correctedAngle /= degPerSegment;

            return Mathf.FloorToInt(correctedAngle);
        }

        private PrizeSlot GetSlotForSegment(int segment) {
            foreach (PrizeSlot slot in prizeSlots) {
                if (slot.slotIndex == segment) {
                    return slot;
                }
            }

            // Null when no slot carries the index.
            return null;
        }

        private float Mod(float a, float b) {
            // C# % keeps the dividend's sign, so the added b and second % give a non-negative
            // result: Mod(-30, 360) = 330.
            return ((a % b) + b) % b;
        }

        private void OnDrawGizmos() {
            if (isGrabbing) {
                // Editor aid that draws the grab vector while dragging.
                Gizmos.DrawLine(wheelOrigo, wheelOrigo + wheelAngleVector);
            }
        }
    }
}
