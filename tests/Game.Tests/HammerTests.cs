/*
 * Tests the Hammer minigame end to end. A scene-load callback builds the Hammer scene's objects
 * and prefabs from code, and StartAndRing loads the scene, clicks start and rings the gong. The
 * tests then move the controller by setting its orientation frame by frame and check the shown
 * stage name, the score text, the scoreboard, the inventory and the pause state. Item and Cake
 * must register their prefabs before StartAndRing loads the scene; passing their result as its
 * argument does this. BuildHammer stores the score label in the static scoreText, which tests read
 * only after StartAndRing.
 */
using BelvaNia;
using EvbeDex;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ItemID = InventoryCatalogue.ItemID;

public class HammerTests : GameTest
{
    /// <summary>
    /// Static because BuildHammer runs inside the scene-load callback, not in the test method; it
    /// holds the label BuildHammer made last.
    /// </summary>
    static Text scoreText;


    /// <summary>Adds a component with its scene data set before its Awake, as a loaded scene has it.</summary>
    static T Add<T>(GameObject go, System.Action<T> set) where T : Component
    {
        // The object ends up active on return even if it was inactive before.
        go.SetActive(false);
        var c = go.AddComponent<T>();
        set(c);
        go.SetActive(true);
        return c;
    }

    static UIBoard Board(GameObject go)
    {
        go.AddComponent<Animator>();
        return go.AddComponent<UIBoard>();
    }

    static Text Label(GameObject root, string path)
    {
        return Make(root, path).AddComponent<Text>();
    }

    static GameObject Prefab(string path)
    {
        // The prefab is named after the last path segment, for example "Hammers/HammerStandard"
        // gives "HammerStandard". With no '/', LastIndexOf returns -1 and Substring(0) keeps the
        // whole path. Either way it is registered under the full path.
        var prefab = Engine.NewPrefab(path.Substring(path.LastIndexOf('/') + 1));
        Engine.RegisterPrefab(path, prefab);
        return prefab;
    }

    /// <summary>A hit object's stages ("<type>_<item>_1..n") and its type's particles, as the engine's HammerItems assets.</summary>
    static GameObject Item(string name, int stages, System.Action<GameObject, HammerHitObject> dress = null)
    {
        // The type is the text before the first underscore: "food_cake" gives "food", so the
        // particles prefab is "HammerItems/food_particles".
        var type = name.Split('_')[0];
        Prefab("HammerItems/" + type + "_particles").AddComponent<ParticleSystem>();
        GameObject first = null;
        // For "food_cake" with 3 stages this registers food_cake_1, _2 and _3 and returns
        // food_cake_1, the stage the wave is given. With stages 0 it returns null.
        for (int stage = 1; stage <= stages; stage++)
        {
            var item = Prefab("HammerItems/" + name + "_" + stage);
            item.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
            // Without dress a stage gets no HammerHitObject, and Stage() reads that component's
            // name.
            if (dress != null) dress(item, item.AddComponent<HammerHitObject>());
            first = first ?? item;
        }
        return first;
    }

    /// <summary>Three stages; the last scores 2500 and a ticket.</summary>
    static GameObject Cake()
    {
        // The lambda sets the same score and ticket flag on each of the three stages.
        return Item("food_cake", 3, (stage, hit) =>
        {
            hit.score = 2500;
            hit.isTicket = true;
        });
    }

    /// <summary>The Hammer scene with the objects the boot scene would hold; the event relay is made last, so only its update order runs it first.</summary>
    static void BuildHammer(GameObject items, int slots)
    {
        // items is the first-stage prefab that becomes the wave's only allowed item. slots sets
        // both minSlots and maxSlots, so a table holds exactly that many items.
        Boot.AddMainCamera();
        Make(null, "Env (1)/Clock/HammerTimeKnobGeo");
        Prefab("Hammers/HammerStandard");
        Prefab("Hammers/HammerStandardParticles").AddComponent<ParticleSystem>();
        new GameObject("GarteTro").AddComponent<GarteTro>();
        // Each type gets its own GameObject, named after the type and holding only that component.
        foreach (var type in new[] { typeof(PassAndPlay), typeof(MinigameTracking), typeof(TweakData), typeof(Progression), typeof(HammerScoreSpawner) })
        {
            new GameObject(type.Name).AddComponent(type);
        }

        var rig = new GameObject("ControllerPointer");
        rig.AddComponent<GvrArmModel>();
        Make(rig, "Wrist");
        Make(rig, "Pointer").AddComponent<LineRenderer>();
        Make(rig, "Reticle/ReticleMeshUI").AddComponent<MeshRenderer>();
        Make(rig, "Reticle/ReticleMeshGround").AddComponent<MeshRenderer>();
        var graphics = Make(rig, "Controller").AddComponent<ControllerGraphicsHandle>();
        graphics.chassis = Make(rig, "Controller/Chassis");
        graphics.touchIndicator = Make(rig, "Controller/Touch");
        // Starting in the UI state lets the pointer aim at the StartButton that StartAndRing
        // clicks.
        rig.AddComponent<ControllerPointer>().startState = ControllerPointer.ControllerState.UI;

        var ui = new GameObject("MinigameUI");
        Board(Make(ui, "ConfirmQuit"));
        Board(Make(ui, "PassAndPlayConfirmQuit"));
        Board(Make(ui, "PassAndPlayReadyOffset/PassAndPlayReady"));
        Label(ui, "PassAndPlayReadyOffset/PassAndPlayReady/Canvas/ReadyPlayer").gameObject.AddComponent<LocalizedText>();
        ui.AddComponent<MinigameUI>().useConfirmQuit = true;
        BuildScoreboard();

        var texts = new[] { Engine.NewPrefab("ScoreText"), Engine.NewPrefab("TimeBonusText") };
        foreach (var text in texts)
        {
            text.AddComponent<Text>();
            text.AddComponent<HammerScore>();
        }
        // Add sets presetObjectPrefabs before the pool's Awake: the shadow prefab and both text
        // prefabs, with an empty amountToBuffer.
        Add<ObjectPool>(new GameObject("Pool"), pool =>
        {
            pool.presetObjectPrefabs = new[] { Engine.NewPrefab("Shadow"), texts[0], texts[1] };
            pool.amountToBuffer = new int[0];
        });

        var chef = new GameObject("Chef");
        chef.AddComponent<Animator>();
        chef.AddComponent<ChefController>().presentClip = new AnimationClip("present", 2f);

        var container = new GameObject("GameContainer");
        Make(container, "GameHammerShadow").AddComponent<MeshRenderer>();
        Make(container, "FoodRemovePoof").AddComponent<ParticleSystem>();
        var holder = Make(container, "HammerHolder");
        holder.transform.position = new Vector3(0f, 0.75f, 0f);
        Make(holder, "Visual");
        Make(holder, "CrushPointLeft").transform.localPosition = new Vector3(-0.02f, 0f, 0.63f);
        Make(holder, "CrushPointRight").transform.localPosition = new Vector3(0.02f, 0f, 0.63f);
        var crusher = Make(holder, "CrushPointMid");
        crusher.transform.localPosition = new Vector3(0f, 0f, 0.63f);
        // hammerRaycastMask below covers only the Default layer, so the crush trigger on Ignore
        // Raycast is never hit by the hammer's raycast. The gong is placed on the same layer for
        // the same reason.
        crusher.layer = LayerMask.NameToLayer("Ignore Raycast");
        crusher.AddComponent<SphereCollider>().radius = 0.05f;
        crusher.GetComponent<SphereCollider>().isTrigger = true;
        // Unity sends trigger events only when one side has a Rigidbody; a kinematic one is not
        // moved by physics.
        crusher.AddComponent<Rigidbody>().isKinematic = true;
        crusher.AddComponent<Crusher>();
        var controller = holder.AddComponent<HammerController>();
        controller.raycastMarker = Make(container, "RaycastMarker").transform;
        controller.hammerRaycastMask = 1 << LayerMask.NameToLayer("Default");

        var instructions = Make(new GameObject("HammerInstructionBoardOffset"), "Instructions");
        Board(instructions);
        var button = Make(instructions, "StartButton");
        // This sums to (0.2, -1.02, 2.3), the same spot IntroTests' Button gives at yaw 0, which
        // is where the pointer rests before any Aim.
        button.transform.position = new Vector3(0.2f, -0.5f, 0f) + new Vector3(0f, -0.52f, 2.3f);
        button.layer = LayerMask.NameToLayer("UI");
        button.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.1f);
        Make(button, "VisualRoot");
        button.AddComponent<UIButton>().functionality = "ClickToStart";
        scoreText = Label(new GameObject("UICanvas"), "ScoreText");
        // Six zeros is the no-score text; the tests compare against it and against "002500".
        scoreText.text = "000000";

        var gong = Make(new GameObject("GongHolder"), "Gong");
        // The gong is (0, 0.55, 0.59) turned -72° about Y, which is why StartAndRing swings at yaw
        // -72.
        gong.transform.position = Quaternion.Euler(0f, -72f, 0f) * new Vector3(0f, 0.55f, 0.59f);
        gong.layer = LayerMask.NameToLayer("Ignore Raycast");
        gong.AddComponent<SphereCollider>().radius = 0.05f;
        gong.GetComponent<SphereCollider>().isTrigger = true;
        Make(gong, "ShockWave").AddComponent<ParticleSystem>();
        gong.AddComponent<HammerGong>();

        var hammer = new GameObject("HammerGame");
        var wave = Make(hammer, "Wave0").AddComponent<HammerWaveConfig>();
        wave.allowedItems = new[] { items };
        wave.rewardItems = new GameObject[0];
        wave.minSlots = wave.maxSlots = slots;
        wave.numTables = 9;
        hammer.AddComponent<HammerWaveManager>();
        var plane = Make(hammer, "Timer").AddComponent<MeshRenderer>();
        plane.sharedMaterial = new Material(Shader.Find("Standard"));
        // Add sets timerPlaneRenderer before RotatingTimer's Awake; the same timer is then handed
        // to HammerGame.
        var timer = Add<RotatingTimer>(plane.gameObject, t => t.timerPlaneRenderer = plane);
        var game = hammer.AddComponent<HammerGame>();
        game.rotatingTimer = timer;
        // Both fields share one flat curve that is 0 over 0.3 s. slowdownCurve rises from 0.3 to 1
        // over the same 0.3 s.
        game.bouncingObject = game.hammerFreezeOnHit = AnimationCurve.Linear(0f, 0f, 0.3f, 0f);
        game.slowdownCurve = AnimationCurve.Linear(0f, 0.3f, 0.3f, 1f);

        var events = new GameObject("EventsConfiguration").AddComponent<EventsConfiguration>();
        // The queues are set before StartLocal starts it.
        events.SetQueues(Signals.localQueue, Signals.remoteQueue);
        events.StartLocal();
    }

    /// <summary>Aims the controller (pitch down is positive) and steps a few frames.</summary>
    static void Aim(float pitch, float yaw, int frames = 10)
    {
        // Pitch and yaw are Euler degrees about X and Y, with no roll.
        GvrControllerInput.SetOrientation(Quaternion.Euler(pitch, yaw, 0f));
        Engine.StepFrames(frames);
    }

    /// <summary>Raises the hammer, then swings it down in one frame (hard) or over many (soft).</summary>
    static void Swing(float yaw, int frames)
    {
        // The hammer first settles raised at -30 for 10 frames, then step i aims at -30 +
        // 70·i/frames and ends at 40. With frames 1 it jumps from -30 to 40 in one frame; with 6,
        // each frame adds about 11.67°. The float literal keeps the division from truncating.
        Aim(-30f, yaw);
        for (int i = 1; i <= frames; i++)
        {
            Aim(-30f + 70f * i / frames, yaw, 1);
        }
        Engine.StepFrames(10);
    }

    /// <summary>Clicks "ClickToStart", rings the gong and waits for the table's items.</summary>
    static HammerHitObjectController StartAndRing(GameObject items, int slots = 1)
    {
        // The callback builds the scene when "Hammer" loads; 5 frames let its components start.
        Engine.OnSceneLoad("Hammer", () => BuildHammer(items, slots));
        UnityEngine.SceneManagement.SceneManager.LoadScene("Hammer");
        Engine.StepFrames(5);
        // Clicks the StartButton under the resting pointer. After 1.5 s a hard swing at the gong's
        // yaw rings for the table.
        Click();
        Engine.StepSeconds(1.5f);
        Swing(-72f, 1);
        HammerHitObjectController item = null;
        // The predicate assigns item as it polls, so the found controller is kept. The test fails
        // if none appears within 200 engine steps.
        Assert.True(Engine.StepUntil(() => (item = Object.FindObjectOfType<HammerHitObjectController>()) != null, 200));
        Engine.StepSeconds(1f);
        return item;
    }

    static float YawOf(Component item)
    {
        var p = item.transform.position;
        // Yaw about Y measured from +Z, in degrees: x = z gives 45, and the gong's position gives
        // -72.
        return Mathf.Atan2(p.x, p.z) * Mathf.Rad2Deg;
    }

    static string Stage(HammerHitObjectController item)
    {
        // Without includeInactive, GetComponentInChildren skips inactive children, so this is the
        // name of the first active stage.
        return item.GetComponentInChildren<HammerHitObject>().name;
    }

    [Fact]
    public void Hard_hits_break_an_item_through_its_stages_and_time_out_shows_the_score_and_adds_the_tickets()
    {
        // When Isolate() returns true the test body does nothing.
        if (Isolate()) return;
        var item = StartAndRing(Cake());
        Assert.Equal("food_cake_1", Stage(item));
        Swing(YawOf(item), 1);
        Assert.Equal("food_cake_2", Stage(item));
        // The first hard hit shows stage 2 but scores nothing; the second reaches stage 3 and the
        // label shows 2500 padded to six digits.
        Assert.Equal("000000", scoreText.text);
        Swing(YawOf(item), 1);
        Assert.Equal("food_cake_3", Stage(item));
        Assert.Equal("002500", scoreText.text);

        var board = Scoreboard.Instance.gameObject;
        Assert.False(board.activeSelf);
        // 12 seconds let the game time run out, after which the scoreboard appears. 32 is the 30
        // currency InventoryTests finds on a first run plus the 2 tickets shown.
        Engine.StepSeconds(12f);
        Assert.True(board.activeSelf);
        Assert.Equal("2500", board.transform.Find("Canvas/DynamicContent/TotalRow/Score").GetComponent<Text>().text);
        Assert.Equal("2", board.transform.Find("Canvas/TotalTicketCount/Text").GetComponent<Text>().text);
        Assert.Equal(32, Inventory.Instance.GetNumItems(ItemID.UniverseCurrencyA));
    }

    [Fact]
    public void A_soft_hit_only_wobbles_the_item_at_a_lower_frame_rate_too()
    {
        if (Isolate()) return;
        var item = StartAndRing(Cake());
        // Set after the start, so only the swing runs at 1/30 s frames: 6 frames spread it over
        // 0.2 s.
        Engine.frameTime = 1f / 30f;
        Swing(YawOf(item), 6);
        Assert.Equal("food_cake_1", Stage(item));
        Assert.Equal("000000", scoreText.text);
    }

    [Fact]
    public void A_table_of_more_items_than_the_pool_holds_is_built_whole()
    {
        if (Isolate()) return;
        StartAndRing(Cake(), 8);
        var items = Object.FindObjectsOfType<HammerHitObjectController>();
        Assert.Equal(8, items.Length);
        // true counts inactive stages too, so each of the 8 items holds all 3 of its stages.
        Assert.All(items, item => Assert.Equal(3, item.GetComponentsInChildren<HammerHitObject>(true).Length));
    }

    [Fact]
    public void Losing_focus_mid_game_shows_the_confirm_quit_board_and_pauses()
    {
        if (Isolate()) return;
        StartAndRing(Cake());
        Engine.ApplicationFocus(false);
        // One step after focus is lost must show the board and set timeScale to 0.
        Engine.Step();
        Assert.True(GameObject.Find("ConfirmQuit").GetComponent<UIBoard>().IsShowing());
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void A_soft_hit_only_wobbles_the_item()
    {
        if (Isolate()) return;
        var item = StartAndRing(Cake());
        Swing(YawOf(item), 12);
        Assert.Equal("food_cake_1", Stage(item));
        // The wobble is a LeanTween tween on the current stage's object.
        Assert.True(LeanTween.isTweening(item.GetComponentInChildren<HammerHitObject>().gameObject));
        Assert.Equal("000000", scoreText.text);
    }

    [Fact]
    public void A_trap_holds_the_hammer_until_shaken_off_and_the_emptied_table_rings_for_the_next()
    {
        if (Isolate()) return;
        var item = StartAndRing(Item("trap_toaster", 2, (stage, hit) =>
        {
            // Only stage 2 becomes the trap: Rigidbody, Ignore Raycast layer, a "progressbar"
            // child and a HammerTrapObject with its material.
            if (stage.name.EndsWith("2"))
            {
                stage.AddComponent<Rigidbody>();
                stage.layer = LayerMask.NameToLayer("Ignore Raycast");
                Make(stage, "progressbar");
                stage.AddComponent<HammerTrapObject>().trapProgressMaterial = new Material(Shader.Find("Standard"));
            }
        }));
        var yaw = YawOf(item);
        Swing(yaw, 1);
        Assert.Equal("trap_toaster_2", Stage(item));
        Assert.True(HammerGame.Instance.IsTrapped());
        // Shakes between pitch -30 and 40, one frame each, at most 60 times, stopping as soon as
        // the trap lets go.
        for (int shake = 0; shake < 60 && HammerGame.Instance.IsTrapped(); shake++)
        {
            Aim(-30f, yaw, 1);
            Aim(40f, yaw, 1);
        }
        Assert.False(HammerGame.Instance.IsTrapped());
        // After a second, ringing the gong again must bring a controller other than the trapped
        // one.
        Engine.StepSeconds(1f);
        Swing(-72f, 1);
        HammerHitObjectController next = null;
        Assert.True(Engine.StepUntil(() => (next = Object.FindObjectOfType<HammerHitObjectController>()) != null && next != item, 200));
    }

    [Fact]
    public void A_clock_adds_time_before_the_game_ends()
    {
        if (Isolate()) return;
        var item = StartAndRing(Item("time_clock", 2, (stage, hit) =>
        {
            // Both stages are time bonuses scoring 5. Stage 2 also flies to the timer in 0.3 s and
            // plays "Time" when shown.
            hit.isTimeBonus = true;
            hit.score = 5;
            if (stage.name.EndsWith("2"))
            {
                stage.AddComponent<FlyingToTimer>().duration = 0.3f;
                stage.AddComponent<PlaySoundOnShow>().soundName = "Time";
            }
        }));
        Swing(YawOf(item), 1);
        Assert.Equal("time_clock_2", Stage(item));
        // At 9 s the board is still hidden and by 14 s it shows, so the game ends in that window.
        Engine.StepSeconds(9f);
        Assert.False(Scoreboard.Instance.gameObject.activeSelf);
        Engine.StepSeconds(5f);
        Assert.True(Scoreboard.Instance.gameObject.activeSelf);
    }
}
