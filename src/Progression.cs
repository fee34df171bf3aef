/*
 * Drives the tutorial and unlock flow as a linear state machine over GameState, saved in
 * PlayerPrefs. Game signals and attraction unlock presses move the state forward, mostly through
 * IncrementFrom, which advances only when the current state is the expected one, and
 * IncrementCurrentState, which steps to the next enum value. PennyEvaluate runs when the World
 * scene loads and after many transitions, plays the Penny dialogue for the current state and often
 * advances the state around it. Saves replace mid-sequence states with a checkpoint, so a restart
 * replays that sequence, and the public queries gate features by comparing the numeric state with
 * thresholds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using EvbeDex;
using BelvaNia;

public class Progression : SingletonBehavior<Progression>
{
	/// <summary>
	/// Stepping follows ascending numeric value (Enum.GetValues sorts by value), and the gating
	/// queries compare raw numbers, so a new state's value decides both where it falls in the
	/// sequence and which features it enables.
	/// </summary>
	public enum GameState {
		ParkIntroduction = 10500,

		AvatarIntroductionExplain = 10600,
		AvatarIntroductionAwaitPlayerInput = 10610,
		AvatarIntroductionGoodJob = 10620,

		SlowpokeUnlockExplain = 11000,
		SlowpokeUnlockAwaitPlayer = 11010,
		SlowpokeUnlockGoodJob = 11020,

		SlowpokeEnterExplain = 11500,
		SlowpokeEnterAwaitPlayerFinish = 11510,
		PsyduckExplain = 12000,

		PsyduckWaitForTickets = 12010,
		PsyduckAwaitPlayerFinish = 12020,

		BackpackExplain = 12500,
		BackpackAwaitPlayer = 12510,

		BasketUnlockExplain = 13000,
		BasketUnlockAwaitPlayerInput = 13010,
		BasketUnlockGoodJob = 13020,

		BasketEnterExplain = 13030,
		BasketEnterAwaitPlayerFinish = 13040,
		BasketWaitForCompleted = 13050,

		GolfatchuLockedExplain = 14000,
		GolfatchuLocked = 14010,
		GolfatchuAvailable = 14020,

		PidgeyLockedExplain = 15000,
		PidgeyLocked = 15010,
		PidgeyAvailable = 15020,

		TinderTownLockedExplain = 16000,
		TinderTownLocked = 16010,
		TinderTownAvailable = 16020,

		PassAndPlayLockedExplain = 17000,
		PassAndPlayLocked = 17010,
		PassAndPlayAvailable = 17020,
	}

	#region V2: migration constants
	/// <summary>
	/// Saved values above 0 and below V2 are old-format states; V1_FINAL maps to V2_FINAL, which is
	/// the value of PassAndPlayAvailable.
	/// </summary>
	const int V2 = 10000;

	const int V1_FINAL = 8020;
	const int V2_FINAL = 17020;

	#endregion V2

	// IncrementCurrentState() uses whatever current state is defined first in the enum be default, so we'd like to avoid ordering mistakes there, that's why there is this explicit list
	int[] AllowedStatesForPennyToRemindHammerGameUnlock = {
		(int)GameState.BasketWaitForCompleted,
		(int)GameState.GolfatchuLocked,
		(int)GameState.GolfatchuAvailable,
		(int)GameState.PidgeyLocked,
		(int)GameState.PidgeyAvailable,
		(int)GameState.TinderTownLocked,
		(int)GameState.TinderTownAvailable,
		(int)GameState.PassAndPlayLocked,
		(int)GameState.PassAndPlayAvailable,
	};

	/// <summary>
	/// Maps a mid-sequence state to the state its sequence restarts from, applied on every save and
	/// on load. For example, a player at GolfatchuAvailable is saved as GolfatchuLockedExplain, so
	/// the next World load advances to GolfatchuLocked again and replays that message. States
	/// without an entry, such as PassAndPlayAvailable, are saved as themselves.
	/// </summary>
	Dictionary<GameState, GameState> checkPoints = new Dictionary<GameState, GameState>() {
				{GameState.AvatarIntroductionExplain, GameState.ParkIntroduction},
				{GameState.AvatarIntroductionAwaitPlayerInput, GameState.ParkIntroduction},
				{GameState.AvatarIntroductionGoodJob, GameState.ParkIntroduction},

				{GameState.SlowpokeUnlockAwaitPlayer, GameState.SlowpokeUnlockExplain},
				{GameState.SlowpokeUnlockGoodJob, GameState.SlowpokeUnlockExplain},
				{GameState.SlowpokeEnterAwaitPlayerFinish, GameState.SlowpokeEnterExplain},

				{GameState.PsyduckWaitForTickets, GameState.PsyduckExplain},
				{GameState.PsyduckAwaitPlayerFinish, GameState.PsyduckExplain},

				{GameState.BackpackAwaitPlayer, GameState.BackpackExplain},

				{GameState.BasketUnlockAwaitPlayerInput, GameState.BasketUnlockExplain},
				{GameState.BasketUnlockGoodJob, GameState.BasketUnlockExplain},

				{GameState.BasketEnterAwaitPlayerFinish, GameState.BasketEnterExplain},
				{GameState.BasketWaitForCompleted, GameState.BasketEnterExplain},

				{GameState.GolfatchuLocked, GameState.GolfatchuLockedExplain},
				{GameState.GolfatchuAvailable, GameState.GolfatchuLockedExplain},

				{GameState.PidgeyLocked, GameState.PidgeyLockedExplain},
				{GameState.PidgeyAvailable, GameState.PidgeyLockedExplain},

				{GameState.TinderTownLocked, GameState.TinderTownLockedExplain},
				{GameState.TinderTownAvailable, GameState.TinderTownLockedExplain},

				{GameState.PassAndPlayLocked, GameState.PassAndPlayLockedExplain},
			};

	int numberOfGameStates;
	/// <summary>
	/// Used when there is no save, when the saved value is not a GameState value, and by
	/// DebugLockAll.
	/// </summary>
	GameState defaultState = GameState.ParkIntroduction;
	public GameState currentState;
	/// <summary>
	/// The state right after loading; the Penny calls receive whether the current state equals it,
	/// that is, whether the player started this session in that state.
	/// </summary>
	public GameState loadedState;

	bool hammerIntroduction = false;
	/// <summary>
	/// Threshold from which the hammer attraction can be bought and its unlock button shown.
	/// </summary>
	static readonly GameState HammerAttractionVisibleState = GameState.GolfatchuLockedExplain;

	ListenerList listenerList;
	const string progressionPrefKey = "ProgressionState";
	/// <summary>
	/// Holds the hammer unlock flag as 1 or 0, separate from the progression state.
	/// </summary>
	const string eventPerfKey = "ProgressionEvents";

	/// <summary>
	/// Enum values in ascending order, cached in Awake; used to validate loaded states and to find
	/// the next state.
	/// </summary>
	System.Array gameStateValues;

	// true - hammer attraction is Unlocked in game, false otherwise
	bool hammerGameUnlocked;


	/// <summary>
	/// gameStateValues must be filled before ReadPersistentState, which validates the loaded state
	/// against it, and the handlers below are registered only after the saved state is in place.
	/// </summary>
	public override void Awake() {
		base.Awake();
		lastProgressionTimeStamp = Time.realtimeSinceStartup;
		gameStateValues = System.Enum.GetValues(typeof(GameState));
		numberOfGameStates = gameStateValues.Length;


		hammerGameUnlocked = ReadPersistantHammerGameUnlockStatus();

		ReadPersistentState();


		listenerList = new ListenerList();
		listenerList.Add(PidgeySignals.GameFinished, OnPidgeyFinished);
		listenerList.Add<FinalScore>(TinderTownSignals.GameFinished, OnTinderTownFinished);
		listenerList.Add<FinalScore>(CourseSet.FinishedCourseSetSignal, OnGolfatchuFinishedCourseSet);

		listenerList.Add(PsyduckSignals.GavePrize, OnPsyduckGavePrize);
		listenerList.Add(Signals.onboardingStartTickets, OnOnboardingStartTickets);

		listenerList.Add(CollectionSignals.CollectionOpened, OnCollectionOpened);


		listenerList.Add(SlowpokeSignals.GameFinished, OnSlowpokeFinished);

		// BasketSignals.GameFinished reaches both OnBasketStarted and OnBasketFinished; each
		// advances only from its own states, so if they run in registration order a finish from
		// BasketEnterAwaitPlayerFinish moves through BasketWaitForCompleted to
		// GolfatchuLockedExplain.
		listenerList.Add(BasketSignals.GameFinished, OnBasketStarted);
		listenerList.Add(BasketSignals.GameFinished, OnBasketFinished);

		listenerList.Add<string>(Signals.sceneLoaded, OnSceneLoaded);

		// Subscribed directly rather than through listenerList, so OnDestroy removes it
		// separately.
		WorldSignals.AttractionUnlockButtonPressed.Dispatched += OnWorldAttractionUnlockButtonPressed;
	}

	void OnSceneLoaded(string sceneName) {
		// Loading World plays the Penny dialogue for the current state; loading Basket advances
		// out of the basket enter states.
		if (sceneName == "World") {
			PennyEvaluate();
		} else if (sceneName == "Basket") {
			OnBasketStarted();
		}
	}




#region penny evaluation
	/// <summary>
	/// Await states have no branch here and wait for a signal or button press. Branches either
	/// advance in the dialogue callback and re-evaluate, chaining dialogues, or advance before
	/// showing a dialogue whose end needs no follow-up. For example, from ParkIntroduction the
	/// callback moves to AvatarIntroductionExplain and re-evaluates, which plays the avatar
	/// introduction.
	/// </summary>
	void PennyEvaluate() {
		if (currentState == GameState.ParkIntroduction) {
			PennyController.Instance.ParkIntroduction(() => {
				IncrementCurrentState();
				PennyEvaluate();
			});
		} else if (currentState == GameState.AvatarIntroductionExplain) {
			PennyController.Instance.AvatarIntroductionBegin(() => {
				IncrementCurrentState();
				GetCurrentSpeechBubble().Show(SpeechBubble.TutorialID.SwipeToMove, GetCurrentPlayerAvatar().GetSpeechBubbleTransform());
				// Removed again in OnPlayerAvatarMoved, so only the first movement advances to
				// AvatarIntroductionGoodJob.
				WorldSignals.PlayerAvatarMovement.Dispatched += OnPlayerAvatarMoved;
			});
		} else if (currentState == GameState.AvatarIntroductionGoodJob) {
			PennyController.Instance.AvatarIntroductionEnd(() => {
				GetCurrentSpeechBubble().Hide();
				IncrementCurrentState();
				PennyEvaluate();
			});


		} else if (currentState == GameState.SlowpokeUnlockExplain) {
			PennyController.Instance.SlowpokeUnlockStart(loadedState == GameState.SlowpokeUnlockExplain, () => {
				// Advances to SlowpokeUnlockAwaitPlayer only if the state is still
				// SlowpokeUnlockExplain; a button press during the dialogue has already jumped to
				// SlowpokeUnlockGoodJob and evaluated, so nothing runs twice.
				if (IncrementFrom(GameState.SlowpokeUnlockExplain)) {
					PennyEvaluate();
				}
			});

		} else if (currentState == GameState.SlowpokeUnlockGoodJob) {
			PennyController.Instance.AttractionUnlockEnd(() => {
				IncrementCurrentState();
				PennyEvaluate();
			});

		} else if (currentState == GameState.SlowpokeEnterExplain) {
			// Advanced before the dialogue; SlowpokeEnterAwaitPlayerFinish is left through
			// OnSlowpokeFinished.
			IncrementCurrentState();
			PennyController.Instance.SlowpokeEnter(loadedState == GameState.SlowpokeEnterExplain, () => {
			});

		} else if (currentState == GameState.PsyduckExplain) {
			IncrementCurrentState();
			PennyController.Instance.PsyduckExplain(loadedState == GameState.PsyduckExplain, () => {
			});

		} else if (currentState == GameState.BackpackExplain) {
			PennyController.Instance.BackpackExplain(loadedState == GameState.BackpackExplain, () => {
				IncrementCurrentState();
			});

		} else if (currentState == GameState.BasketUnlockExplain) {
			PennyController.Instance.BasketUnlockStart(loadedState == GameState.BasketUnlockExplain, () => {
				if (IncrementFrom(GameState.BasketUnlockExplain)) {
					PennyEvaluate();
				}
			});

		} else if (currentState == GameState.BasketUnlockGoodJob) {
			// Advanced first, to BasketEnterExplain, so the re-evaluation in the callback plays
			// the basket enter dialogue.
			IncrementCurrentState();
			PennyController.Instance.BasketUnlockEnd(() => {
				PennyEvaluate();
			});

		} else if (currentState == GameState.BasketEnterExplain) {
			IncrementCurrentState();
			PennyController.Instance.BasketEnter(loadedState == GameState.BasketEnterExplain, () => {
			});

		// chain reaction on basket ended
		} else if (currentState == GameState.GolfatchuLockedExplain) {
			// Reached after OnBasketFinished; each LockedExplain branch moves to its Locked state,
			// which then waits for the unlock button, and shows its message.
			IncrementCurrentState();
			PennyController.Instance.BasketEnded(null);

		} else if (currentState == GameState.PidgeyLockedExplain) {
			IncrementCurrentState();
			PennyController.Instance.PidgeyLocked(null);

		} else if (currentState == GameState.TinderTownLockedExplain) {
			IncrementCurrentState();
			PennyController.Instance.TinderTownLocked(null);

		} else if (currentState == GameState.PassAndPlayLockedExplain) {
			IncrementCurrentState();
			PennyController.Instance.PassAndPlayLocked(null);
		}
	}

#endregion penny evaluation



#region event handling
	void OnPlayerAvatarMoved() {
		WorldSignals.PlayerAvatarMovement.Dispatched -= OnPlayerAvatarMoved;
		IncrementCurrentState();
		PennyEvaluate();
	}

	void OnPidgeyFinished() {
		IncrementFrom(GameState.PidgeyAvailable);
	}

	/// <summary>
	/// From BasketEnterExplain both calls apply and the state reaches BasketWaitForCompleted; from
	/// BasketEnterAwaitPlayerFinish only the second applies.
	/// </summary>
	void OnBasketStarted() {
		IncrementFrom(GameState.BasketEnterExplain);
		IncrementFrom(GameState.BasketEnterAwaitPlayerFinish);
	}

	void OnTinderTownFinished(FinalScore finalScore) {
		IncrementFrom(GameState.TinderTownAvailable);
	}

	void OnGolfatchuFinishedCourseSet(FinalScore score) {
		IncrementFrom(GameState.GolfatchuAvailable);
	}

	void OnSlowpokeFinished() {
		IncrementFrom(GameState.SlowpokeEnterAwaitPlayerFinish);
	}

	void OnBasketFinished() {
		IncrementFrom(GameState.BasketWaitForCompleted);
	}

	void OnPsyduckGavePrize() {
		// Either Psyduck state ends at BackpackExplain: from PsyduckWaitForTickets both calls
		// apply, from PsyduckAwaitPlayerFinish only the second.
		IncrementFrom(GameState.PsyduckWaitForTickets);
		IncrementFrom(GameState.PsyduckAwaitPlayerFinish);
	}

	void OnOnboardingStartTickets() {
		// Starting tickets move PsyduckWaitForTickets on to PsyduckAwaitPlayerFinish and do
		// nothing in other states.
		IncrementFrom(GameState.PsyduckWaitForTickets);
	}

	void OnCollectionOpened() {
		// From BackpackExplain both calls apply and the state reaches BasketUnlockExplain.
		IncrementFrom(GameState.BackpackExplain);
		IncrementFrom(GameState.BackpackAwaitPlayer);
	}

	/// <summary>
	/// Hammer presses only touch the separate hammer flag, never the state. Any other press is read
	/// by the current state, not by which attraction sent it: a press during an unlock explanation
	/// jumps straight to its GoodJob state, skipping the await state, and a Locked state advances
	/// to its Available state.
	/// </summary>
	void OnWorldAttractionUnlockButtonPressed(int miniGameId) {
		Minigame.Name minigameId = (Minigame.Name)miniGameId;
		if (minigameId == Minigame.Name.Hammer) {
			hammerGameUnlocked = true;
			WritePersistantHammerGameUnlockStatus(true);
			Signals.hammerGameStatusUpdated.Dispatch();
			PennyController.Instance.HammerGameUnlock();
		} else if(currentState == GameState.SlowpokeUnlockExplain) {
			GoToState(GameState.SlowpokeUnlockGoodJob);
			PennyEvaluate();
		} else if (currentState == GameState.SlowpokeUnlockAwaitPlayer) {
			IncrementCurrentState();
			PennyEvaluate();

		} else if (currentState == GameState.BasketUnlockExplain) {
			GoToState(GameState.BasketUnlockGoodJob);
			PennyEvaluate();
		} else if (currentState == GameState.BasketUnlockAwaitPlayerInput) {
			IncrementCurrentState();
			PennyEvaluate();

		} else if (currentState == GameState.GolfatchuLocked) {
			IncrementCurrentState();
			PennyController.Instance.GolfatchuUnlocked(null);

		} else if (currentState == GameState.PidgeyLocked) {
			IncrementCurrentState();
			PennyController.Instance.PidgeyUnlocked(null);

		} else if (currentState == GameState.TinderTownLocked) {
			IncrementCurrentState();
			PennyController.Instance.TinderTownUnlocked(null);

		} else if (currentState == GameState.PassAndPlayLocked) {
			IncrementCurrentState();
			PennyController.Instance.PassAndPlayUnlocked(null);

		}
	}
#endregion event handling




	/// <summary>
	/// Returns whether it advanced, letting callers ignore signals that arrive in any other state.
	/// </summary>
	bool IncrementFrom(GameState state) {
		if (currentState == state) {
			IncrementCurrentState();
			return true;
		}

		return false;
	}

	/// <summary>
	/// The tracking call measures time since the previous transition before the timestamp is reset;
	/// listeners are told the new state before it is saved. If the hammer is bought but not
	/// unlocked, a reminder is scheduled 0.1 s later and checks the state current at that time.
	/// </summary>
	void GoToState(GameState specifiedState) {
		currentState = specifiedState;

#pragma warning disable 0618
		ZangiefTracking.SendProgressionUpdate(specifiedState, Time.realtimeSinceStartup - lastProgressionTimeStamp);
#pragma warning restore 0618

		lastProgressionTimeStamp = Time.realtimeSinceStartup;

		Signals.PlayerProgressStateUpdated.Dispatch((int)currentState);

		WritePersistentState();

		if (IsHammerGameBought() && !IsHammerGameUnlocked()) {
			// Tied to this gameObject so LeanTween.cancel in OnDestroy drops a pending reminder.
			LeanTween.delayedCall(this.gameObject, 0.1f, TryPennyExplainHammerUnlock);
		}
	}

	void TryPennyExplainHammerUnlock() {
		int currentStateInt = (int)currentState;
		for(int i = 0; i < AllowedStatesForPennyToRemindHammerGameUnlock.Length; i++) {
			if (AllowedStatesForPennyToRemindHammerGameUnlock[i] == currentStateInt) {
				PennyController.Instance.HammerGameBought();
				return;
			}
		}
	}

	/// <summary>
	/// Finds the current value's index by linear search, then goes to the next one. The last value,
	/// or a current state not in the enum, leaves the state unchanged. For example,
	/// SlowpokeEnterAwaitPlayerFinish (11510) steps to PsyduckExplain (12000).
	/// </summary>
	void IncrementCurrentState() {
		int index = 0;
		for(;index < gameStateValues.Length; index++) {
			if (currentState == (GameState)gameStateValues.GetValue(index)) {
				break;
			}
		}

		if (index < gameStateValues.Length - 1) {
			GoToState((GameState)gameStateValues.GetValue(index + 1));
		}
	}




	public void DebugUnlockAll() {
		// Sets the last enum value directly instead of through GoToState, so no tracking call or
		// hammer reminder happens.
		currentState = (GameState)gameStateValues.GetValue(numberOfGameStates - 1);
		Signals.PlayerProgressStateUpdated.Dispatch((int)currentState);


		WritePersistentState();
	}

	public void DebugLockAll() {
		currentState = defaultState;
		Signals.PlayerProgressStateUpdated.Dispatch((int)currentState);

		WritePersistentState();
	}

	public void DebugIncrementCurrentState() {
		IncrementCurrentState();
	}

#region state -> logic rules
	// Logic
	public bool IsAttractionLocked(Minigame.Name name) {
		// Each attraction unlocks once the numeric state reaches its threshold; Hammer follows its
		// separate flag, and attractions not listed are never locked.
		if (name == Minigame.Name.Slowpoke)
			return (int)currentState < (int)GameState.SlowpokeUnlockGoodJob;
		else if(name == Minigame.Name.Basket)
			return (int)currentState < (int)GameState.BasketUnlockGoodJob;
		else if (name == Minigame.Name.Golfatchu)
			return (int)currentState < (int)GameState.GolfatchuAvailable;
		else if (name == Minigame.Name.Pidgey)
			return (int)currentState < (int)GameState.PidgeyAvailable;
		else if (name == Minigame.Name.TinderTown)
			return (int)currentState < (int)GameState.TinderTownAvailable;
		else if (name == Minigame.Name.Hammer)
			return !IsHammerGameUnlocked();
		else // already have any other attraction
			return false;
	}

	public bool IsPassAndPlayUnlockButtonAvailable() {
		// True only in PassAndPlayLockedExplain and PassAndPlayLocked.
		return (int)currentState >= (int)GameState.PassAndPlayLockedExplain && (int)currentState <= (int)GameState.PassAndPlayLocked;
	}

	public bool IsAttractionUnlockButtonAvailable(Minigame.Name name) {
		if (name == Minigame.Name.Slowpoke)
			return (int)currentState < (int)GameState.SlowpokeUnlockGoodJob;
		else if(name == Minigame.Name.Basket) {
			if (currentState == GameState.BasketUnlockExplain) {
				return true;
			} else if (currentState == GameState.BasketUnlockAwaitPlayerInput) {
				return true;
			} else {
				return false;
			}
		} else if (name == Minigame.Name.Golfatchu)
			return (int)currentState >= (int)GameState.GolfatchuLockedExplain
				&& (int)currentState <= (int)GameState.GolfatchuLocked;
		else if (name == Minigame.Name.Pidgey)
			return (int)currentState >= (int)GameState.PidgeyLockedExplain
				&& (int)currentState <= (int)GameState.PidgeyLocked;
		else if (name == Minigame.Name.TinderTown)
			return (int)currentState >= (int)GameState.TinderTownLockedExplain
				&& (int)currentState <= (int)GameState.TinderTownLocked;
		else if (name == Minigame.Name.Hammer) {
			bool isBought = IsHammerGameBought();
			// isUnlocked is true while the hammer is not yet unlocked.
			bool isUnlocked = !IsHammerGameUnlocked();
			bool StateAllowed = (int)currentState >= (int)HammerAttractionVisibleState;
			return isBought && isUnlocked && StateAllowed;
		}

		return false;
	}

	public bool ForceShowBackpackTutorial() {
		return currentState == GameState.BackpackAwaitPlayer;
	}

	public bool IsAvatarTutorialAllowed() {
		return (int)currentState > (int)GameState.AvatarIntroductionGoodJob;
	}

	public bool IsAvatarMovementAllowed() {
		return (int)currentState >= (int)GameState.AvatarIntroductionAwaitPlayerInput;
	}

	public bool IsTicketsInWorldAllowed() {
		return (int)currentState >= (int)GameState.GolfatchuLocked;
	}

	public bool IsFlyingTicketsAllowed() {
		if ((int)currentState >= (int)GameState.PsyduckAwaitPlayerFinish) {
			return true;
		} else {
			// We are in "PsyduckExplain" state and Psyduck spin attraction was loaded, meaning that we are in the middle of the explanation
			if (loadedState == GameState.PsyduckExplain) {
				return true;
			} else {
				return false;
			}
		}
	}

	public bool IsBackpackAllowed() {
		return (int)currentState >= (int)GameState.BackpackExplain;
	}

	public bool ShouldForcePsyduckSpinAvailable() {
		return currentState == GameState.SlowpokeEnterAwaitPlayerFinish;
	}

	public bool IsClickInteractionAllowed(ClickInteraction interaction) {
		// Buying the hammer is gated by IsBuyHammerGameAllowed; the Slowpoke attraction can be
		// clicked during SlowpokeEnterAwaitPlayerFinish and again from GolfatchuLockedExplain on,
		// and any other interaction is allowed.
		if (interaction.tutorialID == SpeechBubble.TutorialID.ClickToBuy) {
			return IsBuyHammerGameAllowed();
		} else if (interaction as ClickInteractionAttraction && (interaction as ClickInteractionAttraction).attraction.sceneToLoad == Minigame.Name.Slowpoke) {
			if (currentState == GameState.SlowpokeEnterAwaitPlayerFinish) {
				return true;
			} else {
				return (int)currentState >= (int)GameState.GolfatchuLockedExplain;
			}
		}

		return true;
	}

	public bool IsQuittingPsyduckAllowed() {
		return (int)currentState > (int)GameState.PsyduckAwaitPlayerFinish;
	}

	// Prizes, vanity items and ticket
	public bool IsConsumablesAllowed() {
		return (int)currentState > (int)GameState.GolfatchuLockedExplain;
	}

	public bool IsVanityItemsAllowed() {
		return (int)currentState > (int)GameState.GolfatchuLockedExplain;
	}

	public bool IsSporadicPennyAllowed() {
		// V2_FINAL equals PassAndPlayAvailable, the highest enum value, so this holds only in the
		// final state.
		return (int)currentState >= V2_FINAL;
	}

	public bool IsIAPAllowed() {
		return (int)currentState >= (int)GameState.BasketWaitForCompleted;
	}

	public bool IsPassAndPlayAllowed() {
		return (int)currentState >= V2_FINAL;
	}

	bool IsHammerGameBought() {
		return Inventory.Instance.HasBoughtHammerGame();
	}

	public bool IsHammerGameUnlocked() {
		return hammerGameUnlocked;
	}

	public bool IsBuyHammerGameAllowed() {
		if (IsHammerGameBought()) return false;
		return (int)currentState >= (int)HammerAttractionVisibleState;
	}
#endregion


#region handle IAP restore
	public void UpdateIAPRelatedProgression() {
		// A restore without the hammer purchase clears the unlock flag; a restore with it leaves
		// the flag unchanged.
		if (!IsHammerGameBought()) {
			hammerGameUnlocked = false;
			WritePersistantHammerGameUnlockStatus(false);
		}
	}
#endregion

#region persistant hammer game unlock status register
	void WritePersistantHammerGameUnlockStatus(bool status) {
		int intStatus = status ? 1 : 0;
		PlayerPrefs.SetInt(eventPerfKey, intStatus);
	}

	bool ReadPersistantHammerGameUnlockStatus() {
		// GetInt returns 0 for a missing key, so a fresh install reads as not unlocked.
		int intStatus = PlayerPrefs.GetInt(eventPerfKey);
		return intStatus == 1;
	}
#endregion




#region db read and write
	/// <summary>
	/// Migrates old-format values, maps a mid-sequence state back to its checkpoint, then rejects
	/// anything that is not a GameState value. Example: an old save of 5000 migrates to 0, which is
	/// not in the enum, so the player starts at ParkIntroduction.
	/// </summary>
	void ReadPersistentState() {
		if (PlayerPrefs.HasKey(progressionPrefKey)) {
			int readState = PlayerPrefs.GetInt(progressionPrefKey);
			if (NeedsMigrating(readState)) {
				readState = Migrate(readState);
			}
			currentState = (GameState)readState;

			// Using checkpoints
			if (checkPoints.ContainsKey(currentState)) {
				currentState = checkPoints[currentState];
			}

			// Be sure that the states are correct
			bool correctState = false;
			for(int i = 0; i < gameStateValues.Length; i++) {
				if (currentState == (GameState)gameStateValues.GetValue(i)) {
					correctState = true;
					break;
				}
			}

			if (!correctState) {
				currentState = defaultState;
			}
		} else {
			currentState = defaultState;
		}

		loadedState = currentState;

		// Resuming at PsyduckExplain with too few tickets for a spin grants TicketsRequiredToSpin
		// more, so the explained spin can be made.
		if (loadedState == GameState.PsyduckExplain && Inventory.Instance.GetNumItems(InventoryCatalogue.ItemID.UniverseCurrencyA) < PsyduckAttraction.TicketsRequiredToSpin) {
			Inventory.Instance.AddItem(InventoryCatalogue.ItemID.UniverseCurrencyA, PsyduckAttraction.TicketsRequiredToSpin);
		}
	}

	void WritePersistentState() {
		// Stores the underlying integer, replaced by the checkpoint's value for mid-sequence
		// states; Save flushes PlayerPrefs to disk.
		int writeState = Convert.ToInt32(currentState);

		if (checkPoints.ContainsKey(currentState)) {
			writeState = Convert.ToInt32(checkPoints[currentState]);
		}

		PlayerPrefs.SetInt(progressionPrefKey, writeState);
		PlayerPrefs.Save();
	}

	bool NeedsMigrating(int state) {
		// Zero, negative values and values from V2 up are left as they are.
		return state > 0 && state < V2;
	}

	int Migrate(int oldState) {
		// Only V1_FINAL has a mapping; any other old value becomes 0, which ReadPersistentState
		// then replaces with defaultState.
		if (oldState == V1_FINAL) {
			return V2_FINAL;
		}
		return 0;
	}
#endregion db read and write

	public override void OnDestroy () {
		// Saves one last time, then removes both kinds of subscription and any pending LeanTween
		// calls before base.OnDestroy.
		WritePersistentState();
		listenerList.Clear();
		WorldSignals.AttractionUnlockButtonPressed.Dispatched -= OnWorldAttractionUnlockButtonPressed;
		LeanTween.cancel(this.gameObject);
		base.OnDestroy();
	}

#region penny helpers
	/// <summary>
	/// Returns the cached instance of T while it is alive; a cached object Unity has destroyed, for
	/// example by a scene change, compares equal to null and is searched for again. Throws when the
	/// scene has no such component, which the speech bubble steps in PennyEvaluate need.
	/// </summary>
	T GetCachedComponentInScene<T>() where T : UnityEngine.Object {
		T returnObject = null;
		if (cachedComponents.ContainsKey(typeof(T))) {
			returnObject = cachedComponents[typeof(T)] as T;
			if (returnObject != null) {
				return returnObject;
			}
		}
		returnObject = GameObject.FindObjectOfType(typeof(T)) as T;
		if (returnObject == null) {
			throw new System.Exception("There is no component of type " + typeof(T).Name + " in this scene but there is tutorial that tries to use it");
		}
		cachedComponents[typeof(T)] = returnObject;
		return returnObject;
	}

	SpeechBubble GetCurrentSpeechBubble () {
		return GetCachedComponentInScene<SpeechBubble>();
	}

	PlayerAvatar GetCurrentPlayerAvatar () {
		return GetCachedComponentInScene<PlayerAvatar>();
	}
#endregion

	Dictionary<Type, UnityEngine.Object> cachedComponents = new Dictionary<Type, UnityEngine.Object>();
	/// <summary>
	/// Realtime of the last transition, set in Awake; GoToState reports the time elapsed since it.
	/// </summary>
	float lastProgressionTimeStamp;
}
