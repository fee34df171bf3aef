/*
 * Plays the Slowpoke minigame through its boot path and checks scoring, fragment bursts, wave
 * repeats and the ticket payout. Play stores a progression state, registers BuildSlowpoke for the
 * scene, starts it and clicks once. BuildSlowpoke keeps the game object inactive while it adds the
 * pool, launcher, waves, wand and timer, then activates it. The controller's yaw decides whether
 * the wand meets the launched items. The tests read the results from the game's texts, the
 * scoreboard, the inventory and Progression.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static BasketTests;
using ItemID = InventoryCatalogue.ItemID;
using Type = SlowpokeItem.Type;

public class SlowpokeTests : GameTest
{
    /// <summary>
    /// Root of the built game, read by Wave and Shown.
    /// </summary>
    static GameObject game;

    static GameObject Item(string name, Type type)
    {
        var item = Engine.NewPrefab(name);
        item.AddComponent<Rigidbody>();
        var sphere = item.AddComponent<SphereCollider>();
        sphere.radius = 0.2f;
        sphere.isTrigger = true;
        item.AddComponent<SlowpokeItem>().type = type;
        return item;
    }

    static GameObject Box(GameObject go, Vector3 size)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = true;
        return go;
    }

    /// <summary>A wave launching these items straight up from below the wand (when the controller points ahead).</summary>
    static void Wave(int number, string items, int hits)
    {
        var wave = Make(game, "Waves/Wave" + number, typeof(SlowpokeWave)).GetComponent<SlowpokeWave>();
        // Half a second of delay, then items leave at speed 8 from (0, -3, 2): three metres below
        // and two ahead, under the wand placement, which sits 2 ahead of the parent at height 1.
        wave.delay = 0.5f;
        wave.requiredHits = hits;
        wave.waveNumber = number;
        var launch = Make(wave.gameObject, "Launch", typeof(LaunchSettings)).GetComponent<LaunchSettings>();
        launch.transform.position = new Vector3(0, -3, 2);
        Set(launch, "launchSpeed", 8f);
        Set(launch, "itemTypes", items);
        wave.launchSettings = new[] { launch };
    }

    /// <summary>The Slowpoke scene: the game with its pool, launcher, waves, wand and boards, a miss floor and the services it reaches.</summary>
    static void BuildSlowpoke()
    {
        Make(null, "Main Camera", typeof(Camera)).tag = "MainCamera";
        Make(null, "Services", typeof(Progression), typeof(MinigameTracking), typeof(PassAndPlay), typeof(TweakData));
        var pointer = Make(null, "ControllerPointer");
        foreach (var part in new[] { "Wrist", "Pointer", "Reticle/ReticleMeshUI", "Reticle/ReticleMeshGround", "Controller" }) Make(pointer, part);
        Make(pointer, "Pointer", typeof(LineRenderer));
        Make(pointer, "Reticle/ReticleMeshUI", typeof(MeshRenderer));
        Make(pointer, "Reticle/ReticleMeshGround", typeof(MeshRenderer));
        Make(pointer, "Controller", typeof(ControllerGraphicsHandle));
        pointer.AddComponent<ControllerPointer>();
        var ui = Make(null, "MinigameUI");
        foreach (var board in new[] { "ConfirmQuit", "PassAndPlayReadyOffset/PassAndPlayReady", "PassAndPlayConfirmQuit" }) Make(ui, board, typeof(Animator), typeof(UIBoard));
        Make(ui, "PassAndPlayReadyOffset/PassAndPlayReady/Canvas/ReadyPlayer", typeof(Text), typeof(EvbeDex.LocalizedText));
        ui.AddComponent<MinigameUI>();
        Make(null, "Instructions", typeof(Animator), typeof(UIBoard));
        // A 20 by 20 trigger box 5 down, below the launch point at -3.
        Box(Make(null, "MissFloor", typeof(MissCollisions)), new Vector3(20, 1, 20)).transform.position = new Vector3(0, -5, 0);

        game = Make(null, "SlowpokeGame");
        // Components added to an inactive object don't run Awake until it is activated at the end,
        // and by then every field below is set.
        game.SetActive(false);
        Make(game, "Launchers/Launcher", typeof(Launcher));
        Make(game, "WandParent", typeof(FollowControllerOrientation)).transform.position = Vector3.up;
        Make(game, "WandParent/WandPivot/WandPlacement").transform.localPosition = new Vector3(0, 0, 2);
        Make(game, "Canvas/ScoreText", typeof(Text));
        Set(Make(game, "Canvas/WaveText", typeof(Text), typeof(EvbeDex.LocalizedText)).GetComponent<EvbeDex.LocalizedText>(), "stringID", "Wave {0}");
        var clock = Make(game, "Clock").AddComponent<RotatingTimer>();
        clock.timerPlaneRenderer = clock.gameObject.AddComponent<MeshRenderer>();
        clock.timerPlaneRenderer.sharedMaterial = new Material(Shader.Find("Timer"));
        // Wave 1 needs one hit to pass; wave 2 asks for 99.
        Wave(1, "SS", 1);
        Wave(2, "C", 99);
        var sparks = Engine.NewPrefab("Fragment3Particles");
        sparks.AddComponent<ParticlePlayground.PlaygroundParticlesC>();
        game.AddComponent<ObjectPool>().presetObjectPrefabs = new[] { Item("StandardItem", Type.Standard), Item("CurrencyItem", Type.Currency), Item("AddTimeItem", Type.AddTime), Item("Fragment1", Type.Fragment1), sparks };
        var wands = game.AddComponent<SlowpokeWandList>();
        var wand = Box(Engine.NewPrefab("Wand"), new Vector3(2, 4, 1));
        // The wand visual carries a 2 × 4 × 1 trigger box; its unique fragment prefab is a
        // Fragment2 item.
        wands.wands = new[] { new SlowpokeWandList.WandDefinition { itemID = ItemID.SlowpokeStandardWand, visualPrefab = wand, uniqueFragmentPrefab = Item("Fragment2", Type.Fragment2) } };
        var slowpoke = game.AddComponent<SlowpokeGame>();
        Set(slowpoke, "wandDefinitions", wands);
        slowpoke.rotatingTimer = clock;
        scoreboard = BuildScoreboard();
        game.SetActive(true);
    }

    /// <summary>Boots into the Slowpoke scene, waiting to be finished, with the wand turned by aimYaw, and clicks the instructions away.</summary>
    static void Play(float aimYaw = 0)
    {
        PlayerPrefs.SetInt("ProgressionState", (int)Progression.GameState.SlowpokeEnterAwaitPlayerFinish);
        Boot.Prepare();
        // Yaw 0 points the controller straight ahead, toward the launches; the second test passes
        // 90 to aim away until it resets the orientation.
        GvrControllerInput.SetOrientation(Quaternion.Euler(0, aimYaw, 0));
        Engine.OnSceneLoad("Slowpoke", BuildSlowpoke);
        ZangiefStartup.StartWithScene("Slowpoke");
        // Allows 1200 for the game instance to exist, then two seconds before the click.
        Assert.True(Engine.StepUntil(() => SlowpokeGame.GetInstance() != null, 1200));
        Engine.StepSeconds(2f);
        Click();
    }

    static string Shown(string path)
    {
        return game.transform.Find("Canvas/" + path).GetComponent<Text>().text;
    }

    static int Flying(Type type)
    {
        return Object.FindObjectsOfType<SlowpokeItem>().Count(item => item.type == type);
    }

    [Fact]
    public void A_wand_hit_scores_by_type_and_a_fragment_bursts_into_smaller_ones()
    {
        if (Isolate()) return;
        Play();
        Assert.True(Engine.StepUntil(() => Shown("ScoreText") != "0", 1200));
        Assert.Equal("100", Shown("ScoreText"));
        Assert.Equal(2, Flying(Type.Fragment1));

        Assert.True(Engine.StepUntil(() => Flying(Type.Fragment2) > 1, 600)); // one: the copy SpawnWand pools from stays in the scene
        // Beyond the one extra copy, every three Fragment2 items count as one burst. With 4
        // flying, burst is 1 and the score must read 150; with 7, burst is 2 and the score 200.
        int burst = (Flying(Type.Fragment2) - 1) / 3;
        Assert.InRange(burst, 1, 2);
        Assert.Equal((100 + 50 * burst).ToString(), Shown("ScoreText"));
    }

    [Fact]
    public void A_wave_repeats_until_its_hits_are_made_and_the_end_pays_the_collected_tickets()
    {
        if (Isolate()) return;
        Play(90);
        Progression.Instance.DebugIncrementCurrentState(); // Penny's part in the world: the player is sent in to finish a game
        Assert.Equal(Progression.GameState.SlowpokeEnterAwaitPlayerFinish, Progression.Instance.currentState);
        // Aimed away for 12 seconds, the wave never gets its hit, so it still reads Wave 1 with no
        // score.
        Engine.StepSeconds(12f);
        Assert.Equal("Wave 1", Shown("WaveText"));
        Assert.Equal("0", Shown("ScoreText"));

        // Facing ahead again, the wand can make the hit; the balance is read once Wave 2 shows,
        // before the end pays out.
        GvrControllerInput.SetOrientation(Quaternion.identity);
        Assert.True(Engine.StepUntil(() => Shown("WaveText") == "Wave 2", 1200));
        int before = Inventory.Instance.GetNumItems(ItemID.UniverseCurrencyA);
        var total = scoreboard.transform.Find("Canvas/DynamicContent/TotalRow/Score").GetComponent<Text>();
        // Waits up to 7200 for the scoreboard total to be filled, then ten seconds more before
        // reading the tickets and balance.
        Assert.True(Engine.StepUntil(() => total.text != "", 7200));
        Engine.StepSeconds(10f);

        int tickets = int.Parse(scoreboard.transform.Find("Canvas/CollectedTicketCount/Text").GetComponent<Text>().text);
        Assert.True(tickets > 5, tickets.ToString());
        Assert.True(int.Parse(total.text) > 0);
        Assert.Equal(before + tickets, Inventory.Instance.GetNumItems(ItemID.UniverseCurrencyA));
        Assert.Equal(Progression.GameState.PsyduckExplain, Progression.Instance.currentState);
    }
}
