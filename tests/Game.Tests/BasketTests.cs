using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ItemID = InventoryCatalogue.ItemID;

public class BasketTests : GameTest
{
    /// <summary>
    /// Assigned inside BuildBasket, which runs from the scene-load callback, so it is valid only
    /// after Play has booted the scene; each new build replaces it.
    /// </summary>
    internal static GameObject scoreboard;

    /// <summary>What the Basket scene holds: court, one hoop in a one-at-a-time wave, throwing arc, boards and the services the game reaches.</summary>
    static BasketWaveConfig BuildBasket()
    {
        var cam = Make(null, "Main Camera", typeof(Camera));
        // Camera.main finds the camera by this tag, and the gaze test turns the camera through it.
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 1.6f, 0);
        // The eye is 1.6 high and looks straight at the hoop's position (0, 2.5, 4), set further
        // down.
        cam.transform.LookAt(new Vector3(0, 2.5f, 4));
        Make(cam, "BasketCrosshairReticle");
        Make(null, "Services", typeof(Progression), typeof(MinigameTracking), typeof(PassAndPlay), typeof(TweakData));
        var pool = Make(null, "Pool", typeof(ObjectPool)).GetComponent<ObjectPool>();
        // Both pool arrays are given empty rather than left null, so the pool starts with no
        // preset prefabs.
        pool.presetObjectPrefabs = new GameObject[0];
        pool.amountToBuffer = new int[0];

        var ui = Make(null, "MinigameUI");
        // The ready board sits under its offset object, so its path is nested; the ready-player
        // text is added below it next.
        foreach (var board in new[] { "ConfirmQuit", "PassAndPlayReadyOffset/PassAndPlayReady", "PassAndPlayConfirmQuit" })
        {
            Make(ui, board, typeof(Animator), typeof(UIBoard));
        }
        Make(ui, "PassAndPlayReadyOffset/PassAndPlayReady/Canvas/ReadyPlayer", typeof(Text), typeof(EvbeDex.LocalizedText));
        // MinigameUI is added only after its boards and the text exist under it.
        ui.AddComponent<MinigameUI>();

        PointerRig();

        var instructions = Make(null, "BasketUIBoardOffset/Instructions", typeof(Animator), typeof(UIBoard));
        // Start button, 2 by 1 and 0.1 thick, placed 1 below and 2 ahead under the instructions
        // board.
        var start = Box(instructions, "ClickToStart", new Vector3(0, -1, 2), new Vector3(2, 1, 0.1f), true, typeof(UIButton));
        start.layer = LayerMask.NameToLayer("UI");
        Make(start, "VisualRoot");
        start.GetComponent<UIButton>().functionality = "ClickToStart";

        // the throwing arc: a straight 60 degree bezier in front of and below the head
        var arc = Make(null, "ThrowingArcPivot/ThrowingArc");
        arc.transform.localPosition = new Vector3(0, -0.4f, 0.3f);
        var path = arc.AddComponent<LeanTweenPath>();
        path.pts = new Transform[4];
        // Every point lies on the unit direction (0, 0.866, 0.5), 60 degrees above forward, scaled
        // by 0.3. For example P3 sits at (0, 0.26, 0.15) from the arc's origin, so the curve stays
        // on one line.
        float[] along = { 0f, 2f / 3, 1f / 3, 1f };
        for (int i = 0; i < 4; i++)
        {
            path.pts[i] = Make(arc, "P" + i).transform;
            path.pts[i].localPosition = new Vector3(0, 0.866f, 0.5f) * (0.3f * along[i]);
        }
        RotationHelper();
        Make(null, "Hamsters");

        var hoops = Make(null, "Hoops");
        var hoop = Make(hoops, "Hoop");
        hoop.transform.position = new Vector3(0, 2.5f, 4);
        var rim = new Vector3(0.5f, 0.1f, 0.5f);
        // Two thin rim triggers, 0.15 above and 0.15 below the hoop centre.
        Box(hoop, "HoopActive/Score01", new Vector3(0, 0.15f, 0), rim, true, typeof(GenericTrigger));
        Box(hoop, "HoopActive/Score02", new Vector3(0, -0.15f, 0), rim, true, typeof(GenericTrigger));
        Make(hoop, "HoopActive/Canvas/Score", typeof(Text));
        Make(hoop, "HoopActive/Crosshair/BasketCrosshairOut");
        Make(hoop, "HoopActive/Crosshair/BasketCrosshairTimer", typeof(SpriteRenderer));
        // The aim target goes on the GazeInteraction layer, apart from the Start button's UI
        // layer.
        Box(hoop, "HoopActive/AimTarget", Vector3.zero, Vector3.one * 0.1f, true, typeof(BasketBallAimTarget)).layer = LayerMask.NameToLayer("GazeInteraction");
        Make(hoop, "BasketHoopAppear");
        Make(hoop, "TicketSpawnPosition").transform.localPosition = new Vector3(0, 0.46f, -0.55f);
        hoop.AddComponent<BasketHoop>();
        var wave = hoops.AddComponent<BasketWaveConfig>();
        wave.hoops = new[] { hoop.GetComponent<BasketHoop>() };
        // The wave holds one hoop with at most one shown at a time; the wave-hoop test raises this
        // limit to 2.
        wave.maxConcurrentHoops = 1;
        hoops.AddComponent<BasketWaveManager>();

        var ticket = Engine.NewPrefab("Ticket");
        ticket.AddComponent<Animator>();
        ticket.AddComponent<TicketPickup>();
        // The ticket is picked up through a trigger sphere.
        ticket.AddComponent<SphereCollider>().isTrigger = true;
        Make(null, "TicketSpawner", typeof(BasketTicketSpawner)).GetComponent<BasketTicketSpawner>().ticketPrefab = ticket;
        var jumbotron = Make(null, "Jumbotron");
        Make(jumbotron, "BasketScoreJumbotronGeo/Canvas/ScoreText", typeof(Text));
        Make(jumbotron, "BasketScoreJumbotronGeo/Canvas/TimeText", typeof(Text));
        jumbotron.AddComponent<BasketScoreDisplay>();
        Make(null, "HamsterAnnouncer", typeof(Animator), typeof(HamsterAnnouncer));
        Make(null, "BasketGame", typeof(BasketGame), typeof(ThrowBallController));
        scoreboard = BuildScoreboard();
        return wave;
    }

    static ControllerRotationHelper RotationHelper()
    {
        var helper = Make(null, "ControllerHelper");
        foreach (var part in new[] { "Orientation", "RotationPoint", "Floor" }) Make(helper, part);
        return helper.AddComponent<ControllerRotationHelper>();
    }

    /// <summary>Holding the touchpad, the player flicks the controller up (about 200 degrees a second) and lets go.</summary>
    static void Throw()
    {
        for (int i = 1; i <= 6; i++)
        {
            // The pitch goes from -3.3 to -19.8 degrees over six steps, tilting upward. At 60
            // steps a second that is 198 degrees a second.
            GvrControllerInput.SetOrientation(Quaternion.Euler(-3.3f * i, 0, 0));
            Engine.Step();
        }
        // Lifting the touch is the release; the touch is held again and the orientation levelled,
        // so the next throw starts as Play left things.
        GvrControllerInput.SetTouch(false, Vector2.zero);
        Engine.Step();
        GvrControllerInput.SetTouch(true, Vector2.zero);
        GvrControllerInput.SetOrientation(Quaternion.identity);
        Engine.Step();
    }

    /// <summary>Boots into the Basket scene made by build, holds the touchpad and clicks Start; the game starts a second later.</summary>
    static void Play(System.Action build)
    {
        // Stored before Boot.Prepare so the progression starts in BasketEnterExplain.
        PlayerPrefs.SetInt("ProgressionState", (int)Progression.GameState.BasketEnterExplain);
        Boot.Prepare();
        var ball = Engine.NewPrefab("Ball");
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<SphereCollider>().radius = 0.12f;
        ball.AddComponent<BasketBall>();
        Engine.RegisterPrefab("BasketBalls/BasketStandard", ball);
        // The build runs while the Basket scene is being activated, so everything it creates lands
        // in that scene.
        Engine.OnSceneLoad("Basket", build);
        ZangiefStartup.StartWithScene("Basket");
        // Fails if no BasketGame instance exists within 1200 steps.
        Assert.True(Engine.StepUntil(() => BasketGame.GetInstance() != null, 1200));
        Engine.StepSeconds(2f);

        GvrControllerInput.SetTouch(true, Vector2.zero);
        Click();
    }

    [Fact]
    public void Two_scored_throws_and_a_caught_ticket_end_on_the_scoreboard_with_tickets_and_progression()
    {
        if (Isolate()) return;
        Play(() => BuildBasket());
        Engine.StepSeconds(1.5f);
        Throw();
        Engine.StepSeconds(6f);
        Throw();

        var total = scoreboard.transform.Find("Canvas/DynamicContent/TotalRow/Score").GetComponent<Text>();
        // The text is passed as the failure message, so a mismatch reports the score that was
        // reached.
        Assert.True(Engine.StepUntil(() => total.text == "600", 1200), total.text);
        Assert.Equal("1", scoreboard.transform.Find("Canvas/CollectedTicketCount/Text").GetComponent<Text>().text);
        Assert.Equal(31, Inventory.Instance.GetNumItems(ItemID.UniverseCurrencyA));
        Assert.Equal(Progression.GameState.GolfatchuLockedExplain, Progression.Instance.currentState);
    }

    [Fact]
    public void The_rotation_helper_current_position_is_the_last_one_saved()
    {
        if (Isolate()) return;
        new GameObject("GarteTro", typeof(GarteTro));
        var helper = RotationHelper();
        GvrControllerInput.SetOrientation(Quaternion.Euler(-30, 0, 0));
        Engine.Step();
        // After one step with the controller pitched to -30 degrees, GetCurrentPos must equal
        // RotationPoint's local position.
        Assert.Equal(helper.transform.Find("RotationPoint").localPosition, helper.GetCurrentPos());
    }

    [Fact]
    public void A_wave_allowing_more_hoops_than_it_has_shows_its_hoop_again_after_it_expires()
    {
        if (Isolate()) return;
        Play(() =>
        {
            var wave = BuildBasket();
            // The wave allows two hoops but holds one, and that hoop lives only 2 seconds.
            wave.maxConcurrentHoops = 2;
            wave.hoops[0].overrideTimeToLive = 2f;
        });
        var hoop = GameObject.Find("Hoop").GetComponent<BasketHoop>();
        // Play's summary puts the game start about a second after the click. The hoop should be
        // shown at 2.5 s, gone at 3.5 s and back at 5 s, with the wave number still 0.
        Engine.StepSeconds(2.5f);
        Assert.True(hoop.IsActiveInGame());
        Engine.StepSeconds(1f);
        Assert.False(hoop.IsActiveInGame());
        Engine.StepSeconds(1.5f);
        Assert.True(hoop.IsActiveInGame());
        Assert.Equal(0, BasketWaveManager.Instance.GetWaveNumber());
    }

    [Fact]
    public void A_throw_with_the_gaze_off_the_hoops_flies_to_the_point_ahead_of_the_camera()
    {
        if (Isolate()) return;
        Play(() => BuildBasket());
        var controller = Object.FindObjectOfType<ThrowBallController>();
        controller.userForceMixedIn = 0f;
        var cam = Camera.main.transform;
        // The camera turns to eye height along +x, a right angle away from the hoop at +z.
        cam.LookAt(new Vector3(4f, 1.6f, 0f));
        Engine.StepSeconds(1.5f);
        Throw();
        var ball = controller.GetComponentInChildren<BasketBall>().transform;
        // Within 300 steps the ball must pass x = 4.5, beyond the gazed point at x = 4, at a
        // height between 1.2 and 2.
        Assert.True(Engine.StepUntil(() => ball.position.x >= 4.5f, 300));
        Assert.InRange(ball.position.y, 1.2f, 2f);
    }

    [Fact]
    public void Throwing_disabled_and_enabled_again_while_holding_a_ball_hands_over_a_new_ball()
    {
        if (Isolate()) return;
        Play(() => BuildBasket());
        Engine.StepSeconds(1.5f);
        var controller = Object.FindObjectOfType<ThrowBallController>();
        var arc = GameObject.Find("ThrowingArc");
        Assert.NotNull(arc.GetComponentInChildren<BasketBall>());
        controller.DisableThrowing();
        // The ball is checked again 0.5 s after throwing is disabled and re-enabled.
        controller.EnableThrowing();
        Engine.StepSeconds(0.5f);
        Assert.NotNull(arc.GetComponentInChildren<BasketBall>());
    }

    [Fact]
    public void The_launch_solved_toward_a_lower_target_comes_down_on_it()
    {
        if (Isolate()) return;
        var start = new Vector3(0f, 2f, 0f);
        var target = new Vector3(0f, 0.5f, 3f);
        var launch = Trajectory.SolveForLaunchForceGivenAngle(start, target, 45f);
        float time = (target.z - start.z) / launch.z;
        // Treats launch as a velocity under g = 9.8 (4.9 is g/2). At 45 degrees vy equals vz = v,
        // and t = 3/v. Solving 2 + 3 − 44.1/v² = 0.5 gives v² = 9.8, v ≈ 3.13 and t ≈ 0.96 s.
        Assert.InRange(start.y + launch.y * time - 4.9f * time * time, 0.49f, 0.51f);
    }
}
