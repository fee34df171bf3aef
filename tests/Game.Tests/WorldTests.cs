/*
 * Builds the world scene in code, with named objects and serialized fields set through reflection,
 * and checks the tutorial, the tickets, the reticle and save loading on top of it. BootWorld
 * registers World as the builder for the "World" scene and steps the engine until the sceneLoaded
 * signal reports it. The tests aim the controller with PointAt and Click, then step until a
 * progression state, a loaded scene or an animator flag changes. The first test continues in
 * Progression_reads_back_at_its_checkpoint through Restart, which checks the state Progression
 * starts in.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using State = Progression.GameState;

public class WorldTests : GameTest
{
    /// <summary>
    /// Written by the sceneLoaded handler that BootWorld subscribes, and read by the tests to wait
    /// for scene changes.
    /// </summary>
    static string lastLoaded;

    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var o = new GameObject(name);
        // Parenting with worldPositionStays false, and only then setting localPosition, makes x, y
        // and z relative to the parent.
        if (parent != null) o.transform.SetParent(parent.transform, false);
        o.transform.localPosition = new Vector3(x, y, z);
        return o;
    }

    /// <summary>Sets serialized fields as the editor would; arrays left unset are empty, as in Unity.</summary>
    static T Add<T>(GameObject o, params object[] fields) where T : Component
    {
        var c = o.AddComponent<T>();
        // Walks from T up to MonoBehaviour, so T must derive from it. Null array fields become
        // empty arrays before the pairs are applied, so any array passed in is kept.
        for (var t = typeof(T); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (f.FieldType.IsArray && f.GetValue(c) == null) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
        // fields holds name/value pairs. Each name is searched from T up through its base classes,
        // public or not, and the first class that declares it receives the value; every name must
        // exist somewhere in that chain.
        for (int i = 0; i < fields.Length; i += 2)
            for (var t = typeof(T); ; t = t.BaseType)
            {
                var f = t.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null) continue;
                f.SetValue(c, fields[i + 1]);
                break;
            }
        return c;
    }

    static BoxCollider Box(GameObject o, float size, bool trigger = false, string layer = null)
    {
        var box = o.AddComponent<BoxCollider>();
        // size is the side of a cube, scaled from a unit Vector3.
        box.size = Vector3.one * size;
        box.isTrigger = trigger;
        if (layer != null) o.layer = LayerMask.NameToLayer(layer);
        return box;
    }

    /// <summary>
    /// The Penny object stays inactive while its components are added and configured, so its Awake
    /// and OnEnable run only after the fields are set. Each of the three paths gets four points at
    /// local (i, 2, 3).
    /// </summary>
    static void Penny()
    {
        var body = PennyTests.PennyPrefab();
        var trail = Engine.NewPrefab("Trail");
        Obj("Particles", trail).AddComponent<ParticleSystem>();
        var penny = Obj("Penny");
        penny.SetActive(false);
        Add<ObjectPool>(penny, "presetObjectPrefabs", new[] { Engine.NewPrefab("PennyPoofAppear"), Engine.NewPrefab("PennyPoofDisappear") });
        Add<PennyController>(penny, "pennyPrefab", body, "trailPrefab", trail.AddComponent<PennyTrail>());
        foreach (var spot in new[] { "NearPlayerFront", "NearAvatar", "NearFirstAttraction" }) Obj(spot, penny);
        foreach (var name in new[] { "PathIntro", "PathPlayerToAvatar", "PathAvatarToFirstAttraction" })
        {
            var path = Obj(name, penny);
            var pts = new Transform[4];
            for (int i = 0; i < 4; i++) pts[i] = Obj("P" + i, path, i, 2, 3).transform;
            Add<LeanTweenPath>(path, "pts", pts);
        }
        penny.SetActive(true);
    }

    static void Door(GameObject available, Attraction attraction)
    {
        // The door sits one unit above the available root, with a solid collider on the Crosshair
        // layer.
        var door = Obj("Door", available, 0, 1);
        Box(door, 2, false, "Crosshair");
        Add<ClickInteractionAttraction>(door, "tutorialID", SpeechBubble.TutorialID.ClickToEnter, "IDOnCantInteract", SpeechBubble.TutorialID.NeedMoreTickets, "attraction", attraction);
    }

    /// <summary>The Psyduck wheel: its door, progress wheel, ticket count and ticket flight.</summary>
    static GameObject Psyduck()
    {
        // Built inactive, like Penny, so PsyduckAttraction first runs with its animator, renderer,
        // text and particle mover already assigned. It stands at z 10 without an unlock button.
        var psyduck = Obj("Psyduck", null, 0, 0, 10);
        psyduck.SetActive(false);
        var available = Obj("AvailableRoot", psyduck);
        Obj("Exit", available);
        Obj("Entrance", available);
        Obj("UnavailableRoot", psyduck);
        var renderer = psyduck.AddComponent<MeshRenderer>();
        // The progress wheel material needs a shader named "Wheel".
        renderer.sharedMaterial = new Material(Shader.Find("Wheel"));
        var flight = Add<ParticleMover>(Obj("Flight", psyduck), "target", psyduck.transform, "targetParticleSystem", Obj("Tickets", psyduck).AddComponent<ParticleSystem>());
        Door(available, Add<PsyduckAttraction>(psyduck, "sceneToLoad", Minigame.Name.Psyduck, "animator", psyduck.AddComponent<Animator>(), "progressionRenderer", renderer,
            "ticketAmountText", Obj("Amount", psyduck).AddComponent<Text>(), "getSpinEffect", Obj("Spin", psyduck), "particleMover", flight));
        psyduck.SetActive(true);
        return psyduck;
    }

    /// <summary>The controller, the ground, the move marker, the avatar and its bubble, the Slowpoke and Psyduck attractions.</summary>
    static void World()
    {
        Boot.AddMainCamera();
        new GameObject("BootIntoScene").AddComponent<BootIntoScene>();
        Obj("Progression").AddComponent<Progression>();
        Obj("PassAndPlay").AddComponent<PassAndPlay>();
        Penny();
        Obj("ArmModel").AddComponent<GvrArmModel>();
        var controller = Obj("ControllerPointer", null, 0, 1.5f);
        Obj("Wrist", controller);
        Obj("Pointer", controller).AddComponent<LineRenderer>();
        Add<ControllerGraphicsHandle>(Obj("Graphics", controller), "chassis", Obj("Chassis", controller), "touchIndicator", Obj("Touch", controller));
        var reticle = Obj("Reticle", controller);
        Obj("ReticleMeshUI", reticle).AddComponent<MeshRenderer>();
        Obj("ReticleMeshGround", reticle).AddComponent<MeshRenderer>();
        Add<ControllerPointer>(controller, "startState", ControllerPointer.ControllerState.World);
        var ground = Obj("Ground", null, 0, -0.5f);
        ground.tag = "Ground";
        // A box 100 wide and 1 tall, centred at y -0.5, puts the ground's top face at y 0, where
        // the avatar walks.
        Box(ground, 1, false, "Crosshair").size = new Vector3(100, 1, 100);
        var marker = Obj("MoveMarker");
        var root = Obj("MoveRoot", marker);
        Obj("RotationOffset", root);
        Obj("BackpackGUI", root);
        marker.AddComponent<MoveMarker>();

        var avatar = Obj("PlayerAvatar", null, 0, 0, 4);
        avatar.tag = "Player";
        Obj("SpeechBubbleRoot", avatar, 0, 2);
        Box(avatar, 0.5f);
        avatar.AddComponent<Rigidbody>().isKinematic = true;
        var body = Obj("Body", avatar);
        body.AddComponent<Animator>();
        body.AddComponent<AvatarAnimationController>();
        avatar.AddComponent<PlayerAvatar>();
        var bubble = Obj("SpeechBubble");
        Obj("SwipeToMove", bubble);
        bubble.AddComponent<SpeechBubble>();

        var slowpoke = Obj("Slowpoke", null, 6, 0, 10);
        slowpoke.SetActive(false);
        var available = Obj("AvailableRoot", slowpoke);
        // The exit sits at local (-2, 0, 0) and is turned 90° about y. With Slowpoke at (6, 0,
        // 10), this is where the first test expects the avatar after returning: (4, 0, 10), facing
        // 90°.
        Obj("Exit", available, -2).transform.localRotation = Quaternion.Euler(0, 90, 0);
        Obj("Entrance", available, 0, 0, -2);
        var attraction = Add<Attraction>(slowpoke, "sceneToLoad", Minigame.Name.Slowpoke);
        Door(available, attraction);
        var locked = Obj("UnavailableRoot", slowpoke);
        // The unlock button's collider is a trigger, while the sign that starts the unlock is a
        // solid collider on the Crosshair layer.
        var button = Obj("UnlockButton", locked, 3, 0, -3);
        Box(button, 1, true);
        Add<UnlockButton>(button, "buttonTransform", Obj("Button", button).transform, "unlockEffectPrefab", Engine.NewPrefab("Smoke"), "unlockEffectRoot", Obj("Effect", button), "miniGame", Minigame.Name.Slowpoke);
        var unlock = Obj("Sign", locked, 3, 1);
        Box(unlock, 2, false, "Crosshair");
        Add<ClickInteractionUnlock>(unlock, "tutorialID", SpeechBubble.TutorialID.ClickToUnlock, "attraction", attraction, "button", button.transform);
        slowpoke.SetActive(true);
        Psyduck();
    }

    static void BootWorld()
    {
        Boot.Prepare();
        // The builder is registered before LoadScene so that it is in place for the load. Each
        // call adds another sceneLoaded handler.
        Engine.OnSceneLoad("World", World);
        Signals.sceneLoaded.Dispatched += name => lastLoaded = name;
        SceneManager.LoadScene("World");
        Assert.True(Engine.StepUntil(() => lastLoaded == "World", 1200));
    }

    static Transform Slowpoke(string path)
    {
        return GameObject.Find("Slowpoke").transform.Find(path);
    }

    static State Now { get { return Progression.Instance.currentState; } }

    /// <summary>Turns the controller so that its pointer aims at a world position.</summary>
    static void PointAt(Vector3 target)
    {
        var from = GameObject.Find("Pointer").transform.position;
        // LookRotation faces from the pointer to the target. Multiplying by the inverse 15° pitch
        // means the set orientation, composed with that 15° rotation, equals the look rotation.
        // Three frames let the pointer update before any click.
        GvrControllerInput.SetOrientation(Quaternion.LookRotation(target - from) * Quaternion.Inverse(Quaternion.Euler(15, 0, 0)));
        Engine.StepFrames(3);
    }

    [Fact]
    public void A_fresh_save_walks_through_the_avatar_tutorial_unlocks_Slowpoke_enters_it_and_comes_back_at_its_exit()
    {
        if (Isolate()) return;
        BootWorld();
        var avatar = GameObject.Find("PlayerAvatar").transform;
        // Steps up to 3000 times until the tutorial waits for input, with the swipe hint shown.
        Assert.True(Engine.StepUntil(() => Now == State.AvatarIntroductionAwaitPlayerInput, 3000));
        Assert.True(GameObject.Find("SwipeToMove").activeSelf);

        // Clicking the ground at (2, 0, 6) must start the walk at full animation speed. The
        // tutorial then advances to the Slowpoke unlock once the avatar stops within 0.5 of that
        // point.
        PointAt(new Vector3(2, 0, 6));
        Click();
        var walk = avatar.GetComponentInChildren<AvatarAnimationController>();
        Assert.Equal(1f, walk.animationSpeedPercentage);
        Assert.True(Engine.StepUntil(() => Now == State.SlowpokeUnlockAwaitPlayer, 3000));
        Assert.InRange((avatar.position - new Vector3(2, 0, 6)).magnitude, 0, 0.5f);
        Assert.Equal(0f, walk.animationSpeedPercentage);
        Assert.False(Slowpoke("AvailableRoot").gameObject.activeSelf);

        PointAt(Slowpoke("UnavailableRoot/Sign").position);
        Assert.Equal(SpeechBubble.TutorialID.ClickToUnlock, UnityEngine.Object.FindObjectOfType<SpeechBubble>().shownID);
        Click();
        Assert.True(Engine.StepUntil(() => Now == State.SlowpokeEnterAwaitPlayerFinish, 3000));
        Assert.True(Slowpoke("AvailableRoot").gameObject.activeSelf);

        // The Psyduck door is not yet affordable, so the bubble shows NeedMoreTickets. After five
        // seconds, "World" must still be the last loaded scene.
        PointAt(GameObject.Find("Psyduck").transform.Find("AvailableRoot/Door").position);
        Assert.Equal(SpeechBubble.TutorialID.NeedMoreTickets, UnityEngine.Object.FindObjectOfType<SpeechBubble>().shownID);
        Click();
        Engine.StepSeconds(5);
        Assert.Equal("World", lastLoaded);

        PointAt(Slowpoke("AvailableRoot/Door").position);
        Click();
        Assert.True(Engine.StepUntil(() => lastLoaded == "Slowpoke", 1200));
        Assert.Equal(Minigame.Name.Slowpoke, LastMiniGamePlayed.Instance.LoadedScene);
        Universe.ShowWorld();
        Assert.True(Engine.StepUntil(() => lastLoaded == "World", 1200));
        avatar = GameObject.Find("PlayerAvatar").transform;
        Assert.Equal(new Vector3(4, 0, 10), avatar.position);
        Assert.Equal(90f, avatar.eulerAngles.y, 3);
        // The test ends here, and the check of the progression state it left continues in the
        // named method.
        Restart(nameof(Progression_reads_back_at_its_checkpoint));
    }

    /// <summary>
    /// Has no Fact attribute, so it runs only when reached through Restart. It expects the state
    /// saved after entering Slowpoke.
    /// </summary>
    public void Progression_reads_back_at_its_checkpoint()
    {
        if (Isolate()) return;
        Obj("Progression").AddComponent<Progression>();
        Assert.Equal(State.SlowpokeEnterExplain, Now);
    }

    [Fact]
    public void The_world_reticle_shows_after_the_UI_pointer_hit_nothing()
    {
        if (Isolate()) return;
        Boot.AddMainCamera();
        new GameObject("GarteTro", typeof(GarteTro));
        PointerRig();
        var reticle = GameObject.Find("ControllerPointer").transform.Find("Reticle").gameObject;
        // While the pointer is in its start state, the reticle stays hidden. It must show one step
        // after the switch to the World state.
        Engine.Step();
        Assert.False(reticle.activeSelf);

        ControllerPointer.Instance.ChangeState(ControllerPointer.ControllerState.World);
        Engine.Step();
        Assert.True(reticle.activeSelf);
    }

    [Fact]
    public void A_picked_up_ticket_shows_on_the_sign_and_its_flight_opens_the_Psyduck_door()
    {
        if (Isolate()) return;
        var events = Obj("Events").AddComponent<BelvaNia.EventsConfiguration>();
        // Local event queues are started before Progression, inventory and the sign read or
        // publish events.
        events.SetQueues(Signals.localQueue, Signals.remoteQueue);
        events.StartLocal();
        PlayerPrefs.SetInt("ProgressionState", (int)State.PassAndPlayAvailable);
        Obj("Progression").AddComponent<Progression>();
        Obj("TweakData").AddComponent<TweakData>();
        Obj("PassAndPlay").AddComponent<PassAndPlay>();
        // One UniverseCurrencyA is removed, so the sign reads 29 until the pickup brings it back
        // to 30.
        Inventory.Instance.TryRemoveItem(InventoryCatalogue.ItemID.UniverseCurrencyA, 1);
        var sign = Obj("Sign");
        var count = Obj("TicketCount", Obj("Canvas", sign)).AddComponent<Text>();
        sign.AddComponent<WorldSignTickets>();

        var door = Psyduck().GetComponent<Animator>();

        var ticket = Obj("Ticket", null, 5, 0, 5);
        var visuals = ticket.AddComponent<Animator>();
        Box(ticket, 1, true);
        ticket.AddComponent<TicketPickup>();
        Obj("Spawner").AddComponent<WorldPickupSpawner>();
        // Up to 60 × 40 = 2400 steps for the spawner to make the ticket visible.
        Assert.True(Engine.StepUntil(() => visuals.GetBool("Visible"), 60 * 40));
        Assert.Equal("29", count.text);
        Assert.False(door.GetBool("Open"));

        // A kinematic player placed on the ticket at (5, 0, 5) overlaps its trigger. Within three
        // frames the ticket hides and the count returns to 30, and the ticket flight must then
        // open the Psyduck door within 600 steps.
        var player = Obj("PlayerAvatar", null, 5, 0, 5);
        player.tag = "Player";
        Box(player, 0.5f);
        player.AddComponent<Rigidbody>().isKinematic = true;
        Engine.StepFrames(3);
        Assert.False(visuals.GetBool("Visible"));
        Assert.Equal("30", count.text);
        Assert.True(Engine.StepUntil(() => door.GetBool("Open"), 600));
    }

    [Fact]
    public void A_ticket_shown_again_soon_after_it_was_hidden_stays_animated()
    {
        if (Isolate()) return;
        var ticket = Obj("Ticket");
        var visuals = ticket.AddComponent<Animator>();
        var pickup = ticket.AddComponent<TicketPickup>();
        Engine.Step();
        // Show, Hide, then Show again one second later. After another 2.5 seconds, the animator
        // must still be enabled.
        pickup.Show(null);
        pickup.Hide();
        Engine.StepSeconds(1f);
        pickup.Show(null);
        Engine.StepSeconds(2.5f);
        Assert.True(visuals.enabled);
    }

    [Fact]
    public void A_finished_V1_save_reads_back_as_the_final_state()
    {
        if (Isolate()) return;
        // The raw stored value 8020 must read back as PassAndPlayAvailable.
        PlayerPrefs.SetInt("ProgressionState", 8020);
        Obj("Progression").AddComponent<Progression>();
        Assert.Equal(State.PassAndPlayAvailable, Now);
    }
}
