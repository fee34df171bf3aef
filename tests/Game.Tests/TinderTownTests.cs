/*
 * Plays the TinderTown hose minigame. Play stores a progression state, registers BuildTinderTown
 * as the scene's handler (plus an optional change), boots into the scene and keeps the scoreboard.
 * The scene has a start target, two fire holders used as three waves in the order 0, 1, 0, and a
 * ticket. Each of these is a box the water acts on, 3 ahead of the player. Spray and Hose aim the
 * controller from the player's position at a target and hold the click. The tests step through the
 * game by hosing targets in turn and reading the score text, the wave manager and the scoreboard.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ScoringTests;
using ItemID = InventoryCatalogue.ItemID;

public class TinderTownTests : GameTest
{
    static GameObject board, start, ticket;
    static GameObject[] fires = new GameObject[2];
    static Text score;

    /// <summary>A 1 m box the water acts on, at x across, 3 m ahead at eye height.</summary>
    static T Wet<T>(GameObject root, string path, float x) where T : Component
    {
        var target = Obj(root, path);
        // Fires sit at x −1.5 and 1.5 (3i − 1.5 for i 0 and 1); the start target and the ticket
        // sit at 0.
        target.transform.position = new Vector3(x, 1f, 3f);
        target.tag = "WaterInteractable";
        target.AddComponent<BoxCollider>();
        return target.AddComponent<T>();
    }

    static T Prefab<T>(string name) where T : Component
    {
        return Engine.NewPrefab(name).AddComponent<T>();
    }

    /// <summary>The TinderTown scene: services, the hose, the start target, two fire holders (three waves), a ticket and the final wave.</summary>
    static void BuildTinderTown()
    {
        Boot.AddMainCamera();
        var services = new GameObject("Services");
        services.AddComponent<Progression>();
        services.AddComponent<MinigameTracking>();
        services.AddComponent<PassAndPlay>();
        services.AddComponent<TweakData>();
        services.AddComponent<SoundManager>();
        services.AddComponent<SoundCollisionManager>();
        services.AddComponent<ObjectPool>().presetObjectPrefabs = new[] { Prefab<ParticleSystem>("ParticleSmoke").gameObject };
        // The returned scoreboard isn't kept here; Play takes it from Scoreboard.Instance.
        BuildMinigame();
        var instructions = new GameObject("Instructions");
        Add<Animator>(instructions, "TutBubblePrefab");
        instructions.AddComponent<Animator>();
        instructions.AddComponent<TinderTownInstructions>();

        var hose = Prefab<HoseInformation>("StandardHose");
        hose.itemID = ItemID.TinderTownStandardHose;
        hose.upForce = 0f;
        // The drops ignore gravity and upForce is 0, so no lift or fall is added to the water's
        // path.
        hose.fireRate = 0.05f;
        hose.hose = Obj(hose.gameObject, "Hose");
        // The nozzle is both where projectiles leave and the aim transform.
        hose.projectilePosition = hose.aimTransform = Obj(hose.hose, "Nozzle").transform;
        hose.particleSpray = Add<ParticleSystem>(hose.hose, "Spray");
        hose.particleStream = Add<ParticleSystem>(hose.hose, "Stream");
        Add<MeshRenderer>(hose.hose, "HoseGeo").sharedMaterials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
        Obj(hose.hose, "HoseGeo/NeedlePivot/HoseNeedleGeo");
        hose.hose.AddComponent<WaterHoseController>();
        hose.waterImpactEffectPrefab = Prefab<WaterImpactEffect>("WaterImpact");
        hose.waterImpactEffectPrefab.gameObject.AddComponent<ParticleSystem>();
        var drop = Prefab<Rigidbody>("Water");
        drop.useGravity = false;
        drop.gameObject.AddComponent<SphereCollider>().radius = 0.1f;
        drop.gameObject.AddComponent<WaterCollision>();
        hose.waterObject = drop.gameObject;
        var player = new GameObject("Player");
        // The player stands at (0, 1, 0), the point Spray aims from, so the hose holder under it
        // faces along the aimed direction.
        player.transform.position = new Vector3(0f, 1f, 0f);
        Add<MeshRenderer>(player, "Crosshair");
        Add<Crosshair>(player, "Crosshair");
        var shoot = player.AddComponent<PlayerShoot>();
        Set(shoot, "hosePrefabs", new[] { hose });
        Set(shoot, "hoseHolder", Obj(player, "HoseHolder").transform);
        shoot.WaterParent = Obj(player, "Water");

        start = Wet<StartGame>(new GameObject("StartTarget"), "Target", 0f).gameObject;
        var waves = new GameObject("Waves");
        var manager = waves.AddComponent<WaveManager>();
        var holders = new WaveManager.Wave[2];
        for (int i = 0; i < 2; i++)
        {
            var holder = Obj(waves, "Fires" + i);
            Add<Animator>(holder, "Sign/Board");
            Add<Rigidbody>(holder, "Sign/Hinge");
            Add<HingeJoint>(holder, "Sign/Hinge");
            holder.AddComponent<WaveTargetHolder>().WaveCompletedSign = Obj(holder, "Sign");
            var fire = Wet<WaveTarget>(holder, "Fire", 3f * i - 1.5f);
            // With multiplier 25, a hosed fire adds 50 in wave 1, 75 in wave 2 and 100 in wave 3,
            // which the tests see as totals of 50, 125 and 225.
            fire.waveMultiplier = 25;
            Set(fire, "scorePopUp", Add<ScorePopUp>(fire.gameObject, "PopUp"));
            Add<Text>(fire.gameObject, "PopUp/Canvas/ScoreText");
            Obj(fire.gameObject, "hitDebris");
            Obj(fire.gameObject, "FireMesh2");
            fires[i] = fire.gameObject;
            holders[i] = new WaveManager.Wave { fireHolder = holder, numberOfFires = 1 };
        }
        // Holder 0 is reused as the third wave; each holder is a wave of one fire.
        manager.waves = new[] { holders[0], holders[1], holders[0] };
        // A game time of 6, with start delay, pause and per-wave bonus of 1 each.
        manager.gameTime = 6f;
        manager.initialWaveDelay = 1f;
        manager.pauseTimeBetweenWaves = 1f;
        manager.bonusTimeForCompletedWave = 1f;
        manager.bonusObjectsHolder = Obj(waves, "Bonus");
        manager.rotatingTimer = Add<RotatingTimer>(waves, "Timer");
        manager.rotatingTimer.timerPlaneRenderer = Add<MeshRenderer>(waves, "Timer");
        manager.rotatingTimer.timerPlaneRenderer.sharedMaterial = new Material(Shader.Find("Standard"));
        Add<HingeJoint>(waves, "WaveSign");
        Add<Rigidbody>(waves, "WaveSign");
        manager.waveTextBoard = Obj(waves, "WaveSign/Board");
        Add<Animator>(waves, "WaveSign/Board");
        Add<Text>(waves, "WaveSign/Board/Text");
        Set(Add<EvbeDex.LocalizedText>(waves, "WaveSign/Board/Text"), "stringID", "Wave {0}");
        manager.ticketObjectHolder = Obj(waves, "Tickets").transform;
        Add<ParticleSystem>(waves, "Tickets/TicketParticles");
        Obj(waves, "Tickets/TicketCollectedFX");
        ticket = Wet<TicketTarget>(waves, "Tickets/Ticket", 0f).gameObject;
        Obj(new GameObject("BonusTime"), "Token").AddComponent<BonusTimeToken>();

        var final = new GameObject("FinalWave").AddComponent<FinalWave>();
        final.allFireHolders = new[] { holders[0].fireHolder, holders[1].fireHolder };
        final.particlesLeft = Obj(final.gameObject, "Left");
        final.particlesRight = Obj(final.gameObject, "Right");
        var counter = new GameObject("ScoreCounter");
        score = Add<Text>(counter, "Score");
        Add<TextMesh>(counter, "DebugText");
        counter.AddComponent<ScoreCounter>().ScoreText = score;
    }

    /// <summary>Aims the controller at the target and holds the click.</summary>
    static void Spray(GameObject target)
    {
        // Direction from the player's (0, 1, 0) to the target; for the fire at (−1.5, 1, 3) this
        // is (−1.5, 0, 3), level and to the left.
        GvrControllerInput.SetOrientation(Quaternion.LookRotation(target.transform.position - new Vector3(0f, 1f, 0f)));
        GvrControllerInput.SetClickButton(true);
    }

    /// <summary>Aims the controller at the target and holds the click until the condition holds.</summary>
    static void Hose(GameObject target, System.Func<bool> until)
    {
        Spray(target);
        Assert.True(Engine.StepUntil(until, 900));
        // Releases the click and steps once, so the release is seen before the next aim.
        GvrControllerInput.SetClickButton(false);
        Engine.Step();
    }

    /// <summary>Boots into TinderTown, built and then changed by adjust, and waits at the start target.</summary>
    static void Play(System.Action adjust = null)
    {
        PlayerPrefs.SetInt("ProgressionState", (int)Progression.GameState.TinderTownAvailable);
        Boot.Prepare();
        Engine.OnSceneLoad("TinderTown", () =>
        {
            BuildTinderTown();
            // adjust runs right after the build, inside the same scene-load handler.
            if (adjust != null) adjust();
        });
        ZangiefStartup.StartWithScene("TinderTown");
        // Waits up to 1200 for the score counter to exist, takes the scoreboard, then waits two
        // seconds before any hosing.
        Assert.True(Engine.StepUntil(() => ScoreCounter.GetInstance() != null, 1200));
        board = Scoreboard.Instance.gameObject;
        Engine.StepSeconds(2f);
    }

    [Fact]
    public void Hosing_the_start_target_fires_and_a_ticket_ends_on_the_scoreboard_with_the_tickets_granted_once()
    {
        if (Isolate()) return;
        Play();
        int tickets = Inventory.Instance.GetNumItems(ItemID.UniverseCurrencyA);

        // Hosing the start target goes on until its collider turns off; the object then has to go
        // inactive.
        Hose(start, () => !start.GetComponent<Collider>().enabled);
        Assert.True(Engine.StepUntil(() => !start.activeInHierarchy, 300));
        // wave 1 scores the base, wave 2 adds its multiplier
        Hose(fires[0], () => score.text == "50");
        Hose(fires[1], () => score.text == "125");
        // After two cleared waves CurrentWave reads 2, and the ticket has to appear within 900.
        Assert.True(Engine.StepUntil(() => WaveManager.Instance.CurrentWave == 2, 300));
        Assert.True(Engine.StepUntil(() => ticket.activeSelf, 900));
        Hose(ticket, () => !ticket.activeSelf);

        Assert.True(Engine.StepUntil(() => WaveManager.Instance.IsFinalWave, 1200));
        var total = board.transform.Find("Canvas/DynamicContent/TotalRow/Score").GetComponent<Text>();
        Assert.True(Engine.StepUntil(() => board.transform.Find("Canvas/ContinuePrompt").gameObject.activeSelf, 2400));
        Engine.StepSeconds(3f);
        // The third wave is never hosed in this test, so 125 is the final total, and the single
        // ticket adds exactly one to the balance.
        Assert.Equal("125", total.text);
        Assert.Equal("1", Text(board, "Canvas/CollectedTicketCount/Text"));
        Assert.Equal(tickets + 1, Inventory.Instance.GetNumItems(ItemID.UniverseCurrencyA));
        Assert.NotEqual(Progression.GameState.TinderTownAvailable, Progression.Instance.currentState);
    }

    [Fact]
    public void Clearing_the_last_wave_before_the_time_is_up_starts_the_final_wave()
    {
        if (Isolate()) return;
        Play();
        // 60 instead of 6, so that the third wave can still be cleared before time runs out.
        WaveManager.Instance.gameTime = 60f;
        Hose(start, () => !start.GetComponent<Collider>().enabled);
        Hose(fires[0], () => score.text == "50");
        Hose(fires[1], () => score.text == "125");
        // Holder 0 again, as the third wave: 100 more, 225 in all.
        Hose(fires[0], () => score.text == "225");
        Assert.True(Engine.StepUntil(() => WaveManager.Instance.IsFinalWave, 300));
    }

    [Fact]
    public void A_hosed_fire_without_hit_debris_goes_down()
    {
        if (Isolate()) return;
        // The adjust removes fire 0's hitDebris after the build; the fire still has to go inactive
        // once it is hosed.
        Play(() => Object.DestroyImmediate(fires[0].transform.Find("hitDebris").gameObject));
        Hose(start, () => !start.GetComponent<Collider>().enabled);
        Hose(fires[0], () => score.text == "50");
        Assert.True(Engine.StepUntil(() => !fires[0].activeSelf, 300));
    }

    [Fact]
    public void After_game_over_the_hose_fires_no_water()
    {
        if (Isolate()) return;
        Play();
        Object.FindObjectOfType<PlayerShoot>().SetGameOver();
        Spray(start);
        // StepUntil has to time out: with water off after game over, the start target's collider
        // stays on for all 120.
        Assert.False(Engine.StepUntil(() => !start.GetComponent<Collider>().enabled, 120));
    }
}
