/*
 * Runs the Slowpoke minigame as a small state machine that moves from Setup to Instructions, then
 * to GameOn after a click, then to GameOver when the clock runs out or Q is held. The StartGame
 * coroutine drives the waves. It hands each wave's launch settings to the launchers, waits until
 * they all report finished, and moves to the next wave only when enough non-fragment items were
 * hit. Launched items, fragments and particles all come from one shared ObjectPool and go back to
 * it when hit or missed. OnWandHit and OnItemMissed are the entry points from collision scripts.
 * EndGame stops the launchers, clears the remaining items, then builds the scoreboard from the
 * collected scores and from itemsHit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvbeDex;
using UnityEngine;
using UnityEngine.UI;

public class SlowpokeGame : SingleInstanceBehavior<SlowpokeGame>
{
    /// <summary>
    /// Hits score only in GameOn, and only GameOn lets Update run the clock.
    /// </summary>
    public enum State
    {
        Setup,
        Instructions,
        GameOn,
        GameOver,
    }
    
    [SerializeField]
    private SlowpokeWandList wandDefinitions;
    [SerializeField]
    private int uniqueFragmentBuffer; //number of extra unique fragments to be able to spawn when eg using fragment explosions
    [SerializeField]
    private Sprite[] scoreboardUIIcons;

    private State currentState = State.Setup;
    /// <summary>
    /// Stays false until StartGame has waited clockFillUpDelay real seconds; until then Update
    /// shows a full timer that does not drop.
    /// </summary>
    private bool timerShouldCountdown = false;

    /// <summary>
    /// Passed to MinigameUI.SetTimeScale when play starts and replaced by 1 in EndGame; the game
    /// clock advances by Time.unscaledDeltaTime, so this scaling does not slow the countdown.
    /// </summary>
    [SerializeField]
    private float gameTimeScale = 0.4f;
    /// <summary>
    /// Length of the round in seconds; it is also the cap for AddTime bonuses and the divisor for
    /// the rotating timer fill.
    /// </summary>
    [SerializeField]
    private float gameTime = 90;
    /// <summary>
    /// The three chances are compared with Random.Range(0, 100), an integer from 0 to 99, using
    /// &gt;=, so a chance of 20 passes on 21 of the 100 values; they are tried in order ticket,
    /// time, double, each only if the earlier one failed.
    /// </summary>
    [SerializeField]
    private float ticketFragmentChance = 20;
    [SerializeField]
    private float timeFragmentChance = 30;
    [SerializeField]
    private float doubleFragmentChance = 2;
    [SerializeField]
    private float bonusTimeFromAddTimeItem = 5f;
    private Vector3 fragmentVelocityAdd = new Vector3(0.1f, 3.5f, -0.4f); //the velocity added on top of the random velocity added to fragments when they spawn
    private Vector3 fragmentSpreadAmount = new Vector3(1.2f, 1.5f, 0.6f); //the x,y,z spread fragments are spawned with, relative to position + velocity
    /// <summary>
    /// Seconds between hiding the instructions and starting StartGame.
    /// </summary>
    private const float exitTutorialDelay = 0.4f;
    /// <summary>
    /// Real-time seconds StartGame waits before the clock starts counting.
    /// </summary>
    private const float clockFillUpDelay = 2.5f;
    private const float cooldownTime = 0.2f; //seconds before new fragments can collide
    /// <summary>
    /// Pool key under which SpawnWand registers the equipped wand's unique fragment;
    /// GetImageForItem also appends the wand id to it.
    /// </summary>
    private const string uniqueFragmentName = "Fragment2";

    /// <summary>
    /// Built in Awake keyed by sprite name; two sprites with the same name would make
    /// Dictionary.Add throw.
    /// </summary>
    private Dictionary<string, Sprite> scoreboardUIIconsMap;
    private Launcher[] launchers;
    private UIBoard instructions;
    private ObjectPool objectPool;
    private Transform wandPivot;
    private SlowpokeWandGlow wandGlow;
    private CountdownTime gameTimer;
    public RotatingTimer rotatingTimer;
    /// <summary>
    /// Index into waves, not the number shown on screen, which comes from the wave's own waveNumber
    /// field.
    /// </summary>
    private int waveNumber;
    /// <summary>
    /// Counts only non-fragment hits since the current wave started; StartGame compares it with the
    /// wave's requiredHits.
    /// </summary>
    private int hitsThisWave;
    private int ticketsCollected;
    private int totalFragmentScore;
    private int totalStandardItemScore;
    private Text scoreText;
    private LocalizedText waveText;
    private SlowpokeWave[] waves;
    /// <summary>
    /// Distinct item names in first-hit order, used for the scoreboard tiles.
    /// </summary>
    private List<string> itemsHit;
    private PassAndPlay passAndPlay;

    public override void Awake()
    {
        base.Awake();

        var instructionsGO = GameObject.Find("Instructions");
        instructions = Find.ComponentOnGameObject<UIBoard>(this, instructionsGO);
        
        launchers = Find.ChildTransformByName(this, "Launchers").GetComponentsInChildren<Launcher>();
        waves = Find.ChildTransformByName(this, "Waves").GetComponentsInChildren<SlowpokeWave>();
        objectPool = Find.ComponentOnGameObject<ObjectPool>(this);
        wandPivot = Find.ComponentOnChild<Transform>(this, "WandParent/WandPivot");
        scoreText = Find.ComponentOnChild<Text>(this, "Canvas/ScoreText");
        waveText = Find.ComponentOnChild<LocalizedText>(this, "Canvas/WaveText");
        // Must stay after the scoreText and waveText lookups, since ShowScore writes to both.
        ShowScore(0, 1);

        scoreboardUIIconsMap = new Dictionary<string, Sprite>();
        for (var i = 0; i < scoreboardUIIcons.Length; i++)
        {
            var icon = scoreboardUIIcons[i];
            scoreboardUIIconsMap.Add(icon.name, icon);
        }
        itemsHit = new List<string>();
    }

    private void Start()
    {
        passAndPlay = SingletonBehavior<PassAndPlay>.Instance;
        timerShouldCountdown = false; 
        SpawnWand();
        UpdateWandHandedness();
        // Removed again in OnDestroy so a destroyed game is not called on handedness changes.
        Signals.handednessSettingsUpdated.Dispatched += UpdateWandHandedness;
        // The handler claims the click only during Instructions.
        SingleInstanceBehavior<GarteTro>.Instance.AddInputEventListener(GarteTro.Button.Click, InputPriorities.minigameInstructions, OnClickButtonPressed);
        
        // Await player ready if we're in pass-n-play mode
        if (passAndPlay.PassAndPlayModeActive)
        {
            passAndPlay.AwaitPlayerReady(EnterInstructionsState);
        }
        else
        {
            EnterInstructionsState();
        }
    }

    private void EnterInstructionsState()
    {
        // The tween is tied to this gameObject, so OnDestroy's LeanTween.cancel drops it if the
        // game is destroyed first.
        LeanTween.delayedCall(gameObject, 0.5f, () =>
        {
            currentState = State.Instructions;
            instructions.Show();
        });
    }
    
    private GarteTro.CallbackResult OnClickButtonPressed()
    {
        if (currentState == State.Instructions)
        {
            ExitInstructions();
            return GarteTro.CallbackResult.Consumed;
        }

        return GarteTro.CallbackResult.NotConsumed;
    }

    /// <summary>
    /// The state stays Instructions until StartGame runs after exitTutorialDelay; the music event
    /// fires at once.
    /// </summary>
    private void ExitInstructions()
    {
        instructions.Hide();
        LeanTween.delayedCall(gameObject, exitTutorialDelay, () =>
        {
            StartCoroutine(StartGame());
        });
        
        DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("playmusic", transform.position);
    }

    /// <summary>
    /// CreateItem maps only Standard, Currency, AddTime and Fragment1 to pool keys.
    /// </summary>
    public void LaunchItem(SlowpokeItem.Type type, Vector3 position, Vector3 velocity)
    {
        var item = CreateItem(type);
		item.transform.position = position;
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("AirtWhoosh", item.transform);
        
		var rigidbody = Find.ComponentOnGameObject<Rigidbody>(this, item);
		rigidbody.velocity = velocity;
    }

    private IEnumerator StartGame()
    {
        currentState = State.GameOn;
        
        SingleInstanceBehavior<MinigameUI>.Instance.SetTimeScale(gameTimeScale);
        gameTimer = new CountdownTime(gameTime);
        SingletonBehavior<MinigameTracking>.Instance.GameStarted(Minigame.Name.Slowpoke, 1);
        waveNumber = 0;
        
		// Real-time wait, unlike the wave delays below, which use scaled time.
		yield return new WaitForSecondsRealtime(clockFillUpDelay);
        
		timerShouldCountdown = true;
        // Loops until the state leaves GameOn; waveNumber never passes waves.Length - 1, so the
        // last wave repeats until time runs out.
        while (true)
        {
            var wave = waves[waveNumber];
            Debug.LogFormat("Waiting {0} s before starting wave {1}", wave.delay, waveNumber);
            yield return new WaitForSeconds(wave.delay);

            // The game may have ended during the delay.
            if (!IsGameOn())
            {
                yield break;
            }

            Debug.LogFormat("Starting wave {0}", waveNumber);
            hitsThisWave = 0;
            SingletonBehavior<MinigameTracking>.Instance.LevelStarted(Minigame.Name.Slowpoke, 1, waveNumber);
            // The i-th launch setting goes to the i-th launcher, so a wave needs no more settings
            // than there are launchers; launchers beyond the count are not started for this wave.
            for (var i = 0; i < wave.GetNumberOfLaunchSettings(); i++)
            {
                var launcher = launchers[i];
                launcher.StartWave(wave.GetLaunchSettings(i));
            }

            // Yields at least one frame before checking; WaveIsFinished also returns true once the
            // game has left GameOn.
            do
            {
                yield return null;
            } while (!WaveIsFinished());

            if (!IsGameOn())
            {
                yield break;
            }

            var requiredHits = waves[waveNumber].requiredHits;
            // With requiredHits 5 and 4 hits the same wave is replayed after its delay; with 5 or
            // more hits, and this not being the last wave, the next wave follows.
            if (waveNumber < waves.Length - 1 && hitsThisWave >= requiredHits)
            {
                Debug.LogFormat("Got enough hits this wave ({0} >= {1}) - advancing to next wave", hitsThisWave, requiredHits);
                SingletonBehavior<MinigameTracking>.Instance.LevelCompleted(Minigame.Name.Slowpoke, 1, waveNumber);
                waveNumber++;
            }
        }
    }

    /// <summary>
    /// Looks up the equipped wand's definition, instantiates its visual with glow and collision
    /// components, and copies the hidden placement helper's local transform. It also registers the
    /// wand's unique fragment prefab in the pool.
    /// </summary>
    private void SpawnWand()
    {
        var inventory = Inventory.Instance;
        var wandID = inventory.GetEquippedItem(ItemCategory.SlowpokeWand);
        
        var wandDefinition = wandDefinitions.GetWandDefinition(wandID);
        var wandVisual = Instantiate(wandDefinition.visualPrefab);
        wandVisual.name = "WandVisual";

        // Attach WandGlow and hit detection components
        wandGlow = Find.ComponentOrCreate<SlowpokeWandGlow>(wandVisual);
        Find.ComponentOrCreate<WandCollisions>(wandVisual);
        
        // Helper transform for positioning the wand where it was designed
        var wandPlacement = Find.ComponentOnChild<Transform>(this, "WandParent/WandPivot/WandPlacement");
        wandPlacement.gameObject.SetActive(false); // Hide the placement helper
        
        var wandVisualTransform = wandVisual.transform;
        wandVisualTransform.parent = wandPivot; // Same as wandPlacement's direct parent, so it'll give same local transform as wandPlacement
        wandVisualTransform.localScale = wandPlacement.localScale;
        wandVisualTransform.localRotation = wandPlacement.localRotation;
        wandVisualTransform.localPosition = wandPlacement.localPosition;

        var uniqueFragment = Instantiate(wandDefinition.uniqueFragmentPrefab);
        // Registered with uniqueFragmentBuffer, so fragment explosions can draw this many extra
        // unique fragments from the pool.
        objectPool.AddNewObjectToBePooled(uniqueFragment, uniqueFragmentName, uniqueFragmentBuffer);
    }

    /// <summary>
    /// Mirrors the wand pivot on X for left-handed play; any other handedness value is treated as
    /// right-handed.
    /// </summary>
    private void UpdateWandHandedness()
    {
        switch (SingleInstanceBehavior<GarteTro>.Instance.GetHandedness()) 
        {
            case GarteTro.Handedness.Right:
                wandPivot.localScale = Vector3.one;
                break;
            case GarteTro.Handedness.Left:
                wandPivot.localScale = new Vector3(-1, 1, 1);
                break;
            default:
                wandPivot.localScale = Vector3.one;
                break;
        }
    }

    private bool WaveIsFinished()
    {
        if (!IsGameOn())
        {
            return true;
        }

        for (int i = 0; i < launchers.Length; i++)
        {
            if (!launchers[i].IsFinished())
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Nothing happens outside GameOn or while Time.timeScale is 0, so a pause freezes the Q
    /// shortcut, the clock and the score display.
    /// </summary>
    private void Update()
    {
        switch (currentState)
        {
            case State.GameOn:
                if (Time.timeScale > 0)
                {
                    if (Input.GetKey(KeyCode.Q))
                    {
                        StartCoroutine(EndGame());
                        return;
                    }

                    if (timerShouldCountdown)
                    {
                        gameTimer.Countdown(Time.unscaledDeltaTime);
                    }
                    
                    // Fill fraction of the clock, for example 45 seconds left of 90 gives 0.5.
                    rotatingTimer.Set(gameTimer.TimeLeft()/gameTime);
                    if (gameTimer.HasEnded)
                    {
                        // EndGame sets GameOver before its first yield, and StartCoroutine runs it
                        // that far at once, so later frames do not start it again.
                        StartCoroutine(EndGame());
                        rotatingTimer.Set(0);
                    }

                    UpdateScoreDisplay();
                }
                break;
        }
    }

    /// <summary>
    /// Turns an item type into its pool key; Fragment2 and Fragment3 have no key here and give
    /// null.
    /// </summary>
    private GameObject CreateItem(SlowpokeItem.Type type)
    {
        string objectType;
        switch (type)
        {
            case SlowpokeItem.Type.Standard:
                objectType = "StandardItem";
                break;
            case SlowpokeItem.Type.Currency:
                objectType = "CurrencyItem";
                break;
            case SlowpokeItem.Type.AddTime:
                objectType = "AddTimeItem";
                break;
            case SlowpokeItem.Type.Fragment1:
                objectType = "Fragment1";
                break;
            default:
                return null;
        }
        
        return objectPool.GetObjectForType(objectType);
    }

    /// <summary>
    /// Keeps only the first hit of each name, so the scoreboard shows one tile per item kind.
    /// </summary>
    private void AddHitItem(string itemName)
    {
        if (!itemsHit.Contains(itemName))
        {
            itemsHit.Add(itemName);
        }
    }
    
	/// <summary>
	/// Scores, glows and records the hit only during GameOn. In any state it returns the item to
	/// the pool and plays the type's effects. Fragments add to the fragment score but do not count
	/// toward hitsThisWave.
	/// </summary>
	public void OnWandHit(SlowpokeItem item)
    {
        if (IsGameOn())
        {
            var score = SlowpokeScoring.GetScore(item.type);
            if (SlowpokeItem.IsFragment(item.type))
            {
                totalFragmentScore += score;
            }
            else
            {
                hitsThisWave++;
                totalStandardItemScore += score;
            }
            wandGlow.MakeWandGlow();
            UpdateScoreDisplay();
            // The name is later prefixed with ScoreboardUIIcon in GetImageForItem to pick the tile
            // sprite.
            AddHitItem(item.name);
        }

        RemoveItem(item);
        
        var itemTransform = item.transform;
        switch (item.type)
        {
            case SlowpokeItem.Type.Standard:
                // Random.Range with int arguments excludes the maximum, so this yields 2 here and
                // 3 for the Fragment1 case below.
                SpawnFragments(itemTransform, UnityEngine.Random.Range(2,3), "Fragment1");
                // Falls back to the small particle effect when the pool returns nothing for the
                // large one.
                if (!SpawnParticles(itemTransform, "Fragment3Particles"))
                {
                    SpawnParticles(itemTransform, "Fragment3ParticlesSmall");
                }
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("Magic", itemTransform);
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("AirtWhoosh", itemTransform);
                break;
            case SlowpokeItem.Type.Fragment1:
                SpawnFragments(itemTransform, UnityEngine.Random.Range(3,4), uniqueFragmentName);

                // Spawn one bonus fragment of a special type
                var randomVal = UnityEngine.Random.Range(0, 100); //out of 100
                // Only the ticket test uses randomVal; the time and double tests each draw a fresh
                // value. At most one bonus fragment spawns per hit.
                if (ticketFragmentChance >= randomVal)
                {
                    SpawnFragments(itemTransform, 1, "CurrencyItem");
                }
                else if (timeFragmentChance >= UnityEngine.Random.Range(0,100))
                {
                    SpawnFragments(itemTransform, 1, "AddTimeItem");
                }
                else if (doubleFragmentChance >= UnityEngine.Random.Range(0,100))
                {
                    SpawnFragments(itemTransform, 1, "Fragment1");
                }

                if (!SpawnParticles(itemTransform, "Fragment3Particles"))
                {
                    SpawnParticles(itemTransform, "Fragment3ParticlesSmall");
                }
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("MagicHitglas", itemTransform);
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("Chimes", itemTransform);
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("AirtWhoosh", itemTransform);
                break;
            case SlowpokeItem.Type.Fragment2:
                if (!SpawnParticles(itemTransform, "Fragment3Particles"))
                {
                    SpawnParticles(itemTransform, "Fragment3ParticlesSmall");
                }
                // This event is positioned at the game object, not at the item.
                DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("fragment2", transform.position, false);
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("Chimes", itemTransform);
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("AirtWhoosh", itemTransform);
                break;
            case SlowpokeItem.Type.Currency:
                // Tickets are counted in any state, unlike the score above.
                ticketsCollected++;
                if (!SpawnParticles(itemTransform, "Fragment3Particles"))
                {
                    SpawnParticles(itemTransform, "Fragment3ParticlesSmall");
                }
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("Chimes", itemTransform);
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("AirtWhoosh", itemTransform);
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("TicketsZipAway", itemTransform);
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("TicketDisappear", itemTransform);
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("Glock", itemTransform);
                break;
            case SlowpokeItem.Type.AddTime:
                // Appear an add time fragment that spawns particles and adds x time to timer.
                var timeToAdd = bonusTimeFromAddTimeItem;
                var timeleftPlusTimeToAdd = timeToAdd + gameTimer.TimeLeft();
                
                // if timeToAdd + currenttime exceeds the gametime, only grant the addtime up to the value of gametime left.
                if(timeleftPlusTimeToAdd > gameTime)
                {
                    // With gameTime 90, 87 seconds left and a 5-second bonus, the sum 92 exceeds
                    // 90, so only 3 seconds are added.
                    timeToAdd = gameTime - gameTimer.TimeLeft();
                }

                gameTimer.AddTime(timeToAdd);

                if(!SpawnParticles(itemTransform, "Fragment3Particles"))
                {
                    SpawnParticles(itemTransform, "Fragment3ParticlesSmall");
                }
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("Magic", itemTransform);
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("AirtWhoosh", itemTransform);
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("Chimes", itemTransform);
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("AddedTime", itemTransform);
                break;
        }
    }

    /// <summary>
    /// Returns false when the pool has no object of this type. Otherwise it places the effect and
    /// returns it to the pool after the Playground system's lifetime in seconds; OnDestroy cancels
    /// that tween.
    /// </summary>
    private bool SpawnParticles(Transform itemTransform, string particleType)
    {
        var particleObj = objectPool.GetObjectForType(particleType);
        if (particleObj)
        {
            particleObj.transform.position = itemTransform.position;

            // for death animation, using the length of the particles playing
            // as a cheap way to cleanup particles after they're no longer being used.
            var playgroundParticles = Find.ComponentOnGameObject<ParticlePlayground.PlaygroundParticlesC>(this, particleObj);
            var particleLength = playgroundParticles.lifetime;
            LeanTween.delayedCall(gameObject, particleLength, () =>
            {
                objectPool.PoolObject(particleObj);
            });
            
            return true;
        }

        return false;
    }

    /// <summary>
    /// Stops early when the pool runs out. Each velocity is a random point in the unit sphere
    /// scaled per axis, plus a fixed offset, with Y then reduced. For example, (0,1,0) gives
    /// (0,1.5,0) + (0.1,3.5,-0.4) = (0.1,5.0,-0.4), and Y becomes 3.6.
    /// </summary>
    private void SpawnFragments(Transform itemTransform, int fragmentCount, string objectType)
    {
        for (var i = 0; i < fragmentCount; i++)
        {
            var fragmentObj = objectPool.GetObjectForType(objectType);
            if (fragmentObj == null)
            {
                break;
            }

            fragmentObj.transform.position = itemTransform.position;
            fragmentObj.transform.rotation = UnityEngine.Random.rotation;

            // Rigidbody
            var rb = Find.ComponentOnGameObject<Rigidbody>(fragmentObj);
            rb.velocity = Vector3.Scale(UnityEngine.Random.insideUnitSphere, fragmentSpreadAmount) + fragmentVelocityAdd;
            var velTemp = rb.velocity;
            velTemp.y *= 0.72f; //just to make tickets fly slightly upwards still
            rb.velocity = velTemp;


            // SlowpokeItem
            var item = Find.ComponentOnGameObject<SlowpokeItem>(this, fragmentObj);
            item.StartCollisionCooldown(cooldownTime);
        }
    }
	
	/// <summary>
	/// Returns the item to the pool in any state without changing the score; only Standard items
	/// play the miss sound.
	/// </summary>
	public void OnItemMissed(SlowpokeItem item)
    {
        RemoveItem(item);
        if (item.type == SlowpokeItem.Type.Standard)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("SnowBallMiss", item.transform);
        }
    }

	/// <summary>
	/// Setting GameOver first stops Update's clock and lets StartGame and WaveIsFinished exit. The
	/// scoreboard and GameFinished signal come only after every remaining item has been cleared.
	/// </summary>
	private IEnumerator EndGame()
    {
        currentState = State.GameOver;
        Debug.Log("Game over");
        for (var i = 0; i < launchers.Length; i++)
        {
            var launcher = launchers[i];
            launcher.Stop();
        }

        yield return StartCoroutine(ClearActiveProjectiles());

        wandPivot.gameObject.SetActive(false);
        SingleInstanceBehavior<MinigameUI>.Instance.SetTimeScale(1);
        DisplayScoreboard();
        SlowpokeSignals.GameFinished.Dispatch();
    }

    /// <summary>
    /// Takes one snapshot of the active items, then destroys them one by one in random order, one
    /// every 0.017 to 0.033 seconds. These are destroyed rather than returned to the pool.
    /// </summary>
    private IEnumerator ClearActiveProjectiles()
    {
        var itemsInScene = FindObjectsOfType<SlowpokeItem>();
        var itemsToClear = new List<SlowpokeItem>(itemsInScene);

        while (itemsToClear.Count > 0)
        {
            Debug.Log("items in itemsToClear:" + itemsToClear.Count);
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.017f, 0.033f));
            var index = UnityEngine.Random.Range(0, itemsToClear.Count);
            var itemToDestroy = itemsToClear[index];
            itemsToClear.RemoveAt(index);
            SpawnParticles(itemToDestroy.gameObject.transform, "Fragment3Particles");
            Destroy(itemToDestroy.gameObject);
            // Destroy takes effect after the current frame, so the transform can still be read for
            // the sounds.
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("Magic", itemToDestroy.gameObject.transform);
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("AirtWhoosh", itemToDestroy.gameObject.transform);
        }
    }

    /// <summary>
    /// Fragment1 becomes ScoreboardUIIconFragment1; the unique fragment name also gets the equipped
    /// wand id appended. Returns null when no sprite has that name.
    /// </summary>
    private Sprite GetImageForItem(string itemName)
    {
        // Get wand-specific icon for unique fragments
        if (itemName == uniqueFragmentName)
        {
            itemName += Inventory.Instance.GetEquippedItem(ItemCategory.SlowpokeWand);
        }
        
        // Scoreboard icon params
        itemName = "ScoreboardUIIcon" + itemName;  // All the scoreboard icons have the prefix "ScoreboardUIIcon".
        Sprite unityUIImage = null; // The sprite to show on the scoreboard for this item.

        // Look up the sprite for this item in the scoreboard icon map
        if (scoreboardUIIconsMap.ContainsKey(itemName))
        {
            unityUIImage = scoreboardUIIconsMap[itemName];
        }

        return unityUIImage;
    }

    private void DisplayScoreboard()
    {
		var finalScore = new FinalScore();
		// The zero tier is the base; the other three thresholds and ticket bonuses come from
		// TweakData.
		finalScore.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = 0, bonusTickets = 0 });
        finalScore.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = TweakData.Instance.SlowpokeScoreboardTier1Treshold, bonusTickets = TweakData.Instance.SlowpokeScoreboardTier1TicketBonus });
        finalScore.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = TweakData.Instance.SlowpokeScoreboardTier2Treshold, bonusTickets = TweakData.Instance.SlowpokeScoreboardTier2TicketBonus });
		finalScore.BonusTiers.Add(new FinalScore.BonusTier { scoreLimit = TweakData.Instance.SlowpokeScoreboardTier3Treshold, bonusTickets = TweakData.Instance.SlowpokeScoreboardTier3TicketBonus });

		for (var i = 0; i < itemsHit.Count; i++) 
        {
            var itemName = itemsHit[i];

            if (itemName != "CurrencyItem") // We don't want to have a tile for tickets in the scoreboard
            {
                finalScore.ImageList.Add(new FinalScore.ImageListEntry {image = GetImageForItem(itemName)});
            }

            // Set inside the loop, so imageListAudio stays unset when nothing was hit.
            finalScore.imageListAudio = "metalhit";
        }
            
		finalScore.TicketsCollected = ticketsCollected;
        finalScore.TotalScore = totalFragmentScore+totalStandardItemScore;

		Scoring.CalculateAndShowFinalScore(finalScore, Minigame.Name.Slowpoke, 1);

        // Reports the wave index reached, not the wave's displayed number.
        SingletonBehavior<MinigameTracking>.Instance.GameCompleted(Minigame.Name.Slowpoke, 1, waveNumber, finalScore);
    }

    private bool IsGameOn()
    {
        return currentState == State.GameOn;
    }

    /// <summary>
    /// Runs every GameOn frame from Update and after each scoring hit; it shows the current wave's
    /// own waveNumber field.
    /// </summary>
    private void UpdateScoreDisplay()
    {
        if (IsGameOn()) // Should not update the score once the game is over
        {
            ShowScore(totalFragmentScore+totalStandardItemScore, waves[waveNumber].waveNumber);
        }
    }

    private void ShowScore(int points, int wave)
    {
        scoreText.text = points.ToString();
        waveText.SetTemplateArgument(0, wave);
    }

    /// <summary>
    /// Items go back to the pool rather than being destroyed.
    /// </summary>
    private void RemoveItem(SlowpokeItem item)
    {
        objectPool.PoolObject(item.gameObject);
    }

	/// <summary>
	/// Cancels every pending tween on this object, including delayed starts and particle returns.
	/// It also unsubscribes the handlers added in Start.
	/// </summary>
	public override void OnDestroy()
    {
        LeanTween.cancel(gameObject);
        
        Signals.handednessSettingsUpdated.Dispatched -= UpdateWandHandedness;
        GarteTro.RemoveInputEventListener(GarteTro.Button.Click, InputPriorities.minigameInstructions, OnClickButtonPressed);
        base.OnDestroy();
    }
}
