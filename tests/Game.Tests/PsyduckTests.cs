/*
 * Plays the Psyduck prize wheel with the VR controller: the scene is built from code, the wheel is
 * grabbed and dragged, and the prizes and tickets are checked. BuildWheelScene makes the objects
 * that the wheel, tutorial, lamps and win banner look up by name. Aim turns the controller so the
 * arm-model pointer hits a world point, and Fling uses it to drag the wheel by a fixed angle per
 * frame before letting go. The test registers the scene builder, records each loaded scene name in
 * lastLoaded and waits on it, and keeps a Progression object alive across scene loads.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ItemID = InventoryCatalogue.ItemID;

public class PsyduckTests : GameTest
{
    /// <summary>
    /// Set by the sceneLoaded signal in the test and polled to tell when a scene has finished
    /// loading.
    /// </summary>
    static string lastLoaded;
    /// <summary>
    /// The wheel and its collider are centred here; Fling's grab points are offsets from it.
    /// </summary>
    static readonly Vector3 wheelCentre = new Vector3(0f, 0f, 3f);

    static T Add<T>(GameObject root, string path) where T : Component
    {
        return Make(root, path).AddComponent<T>();
    }


    static GameObject Collide(GameObject go, string layer, Vector3 position, Vector3 size)
    {
        // The layer is looked up by name, so the named layer must exist in the project settings.
        go.layer = LayerMask.NameToLayer(layer);
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    static PrizeDefinition Prize(GameObject pool, ItemID item)
    {
        // Item IDs double as object name and display name, so the win banner later shows
        // "SlowpokeStarWand".
        var prize = Add<PrizeDefinition>(pool, item.ToString());
        prize.itemID = item;
        prize.displayName = item.ToString();
        prize.visualPrefab = Engine.NewPrefab(item + "Visual");
        return prize;
    }

    /// <summary>The wheel scene: the objects the prize wheel's components look up, by the names they use.</summary>
    static void BuildWheelScene()
    {
        var root = new GameObject("Psyduck");
        Add<CollectionTracking>(root, "CollectionTracking");

        var rig = Make(root, "ControllerPointer");
        rig.AddComponent<GvrArmModel>();
        Make(rig, "Wrist");
        Add<LineRenderer>(rig, "Pointer");
        Add<MeshRenderer>(rig, "Reticle/ReticleMeshUI");
        Add<MeshRenderer>(rig, "Reticle/ReticleMeshGround");
        var graphics = Add<ControllerGraphicsHandle>(rig, "Controller");
        graphics.chassis = Make(rig, "Controller/Chassis");
        graphics.touchIndicator = Make(rig, "Controller/Touch");
        rig.AddComponent<ControllerPointer>();

        var ui = Make(root, "MinigameUI");
        foreach (var board in new[] { "ConfirmQuit", "PassAndPlayReadyOffset/PassAndPlayReady", "PassAndPlayConfirmQuit" })
        {
            Add<Animator>(ui, board).gameObject.AddComponent<UIBoard>();
        }
        Add<Text>(ui, "PassAndPlayReadyOffset/PassAndPlayReady/Canvas/ReadyPlayer").gameObject.AddComponent<EvbeDex.LocalizedText>();
        ui.AddComponent<MinigameUI>();

        var tutorial = Make(root, "PsyduckTutorial");
        tutorial.AddComponent<Animator>();
        tutorial.AddComponent<BoxCollider>();
        Add<Animator>(tutorial, "VisualRoot/TutBubblePrefab");
        Make(tutorial, "ClickToStart/VisualRoot");
        // The start button sits at (0, 1.5, 2.5) on the UI layer, the spot the test aims at before
        // clicking.
        Collide(Make(tutorial, "ClickToStart"), "UI", new Vector3(0f, 1.5f, 2.5f), new Vector3(0.5f, 0.3f, 0.1f)).AddComponent<UIButton>().functionality = "ClickToStart";
        tutorial.AddComponent<PsyduckTutorial>();
        // The tutorial is switched off only after all its parts and components exist.
        tutorial.SetActive(false);

        var hand = Make(root, "WheelInteraction");
        Make(hand, "Hand/Open");
        Make(hand, "Hand/Closed");
        hand.AddComponent<Psyduck.WheelInteraction>();

        var wheel = Make(root, "Wheel");
        wheel.transform.position = wheelCentre;
        wheel.AddComponent<ParallaxRotator>();
        // The collider is 2 by 2 across and 0.2 deep, so its front face is at z = 2.9.
        Collide(Make(wheel, "Collider"), "PlayerInteract", wheelCentre, new Vector3(2f, 2f, 0.2f));
        var pool = Make(root, "PrizePool");
        var prizes = new[] { Prize(pool, ItemID.SlowpokeStarWand), Prize(pool, ItemID.UniverseTicketFrenzy), Prize(pool, ItemID.BasketTennis) };
        Set(pool.AddComponent<PrizePool>(), "prizes", prizes);
        // Ten slots, each with its own Standard material instance.
        for (int i = 0; i < 10; i++)
        {
            var slot = Make(wheel, "Slot" + i);
            slot.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            slot.AddComponent<Psyduck.PrizeSlot>().slotIndex = i;
        }

        var lamps = Make(root, "WheelLamps");
        // Each of the five lamps gets halo, unlit and lit parts before its Lamp component is
        // added.
        foreach (var lamp in new[] { "LeftLamps/L0", "LeftLamps/L1", "RightLamps/R0", "RightLamps/R1", "MidLamp/Lamp_grp_01" })
        {
            foreach (var part in new[] { "Halo_01", "lamp_unlit", "lamp_lit" })
            {
                Make(lamps, lamp + "/" + part);
            }
            Add<Lamp>(lamps, lamp);
        }
        lamps.AddComponent<WheelLamps>();
        for (int i = 0; i < 2; i++)
        {
            Add<Animator>(root, "Spotlight" + i).gameObject.AddComponent<PsyduckSpotlight>();
        }
        var flipper = Make(root, "Flipper");
        Add<ParticleSystem>(flipper, "FlipperSparks");
        Add<BoxCollider>(flipper, "Cube");
        flipper.AddComponent<FlipperSparkEmission>();

        var win = Make(root, "PsyduckWinAnimation");
        Add<Text>(win, "BannerGroup/Banner/Canvas/Text");
        foreach (var logo in new[] { "Pidgey", "Tindertown", "Golfatchu", "Slowpoke", "Basket", "Hammer" })
        {
            Make(win, "BannerGroup/Logo/" + logo + "Logo");
        }
        var animation = win.AddComponent<PsyduckWinAnimation>();
        Set(animation, "animator", win.AddComponent<Animator>());
        Set(animation, "animatorBackPack", Add<Animator>(win, "Backpack"));
        Set(animation, "root", Make(win, "Root").transform);

        var game = Add<Psyduck.GameState>(root, "GameState");
        Set(game, "slowdownVelocityCurve", AnimationCurve.Linear(0f, 1f, 1f, 0f));
        // The spin duration stays at 2 across the whole range 0 to 100.
        Set(game, "spinDurationCurve", AnimationCurve.Linear(0f, 2f, 100f, 2f));
    }

    /// <summary>Turns the controller so that its pointer aims at a point.</summary>
    static void Aim(Vector3 point)
    {
        var q = Quaternion.identity;
        // The pointer's origin depends on the orientation being solved for, so five passes refine
        // q, each placing the origin with the previous guess.
        for (int i = 0; i < 5; i++)
        {
            // The pointer sits at the arm model's elbow plus the turned forearm and pointer offset.
            q = Quaternion.LookRotation(point - new Vector3(0.195f, -0.5f, 0.005f) - q * new Vector3(0f, -0.005f, 0.39f)) * Quaternion.Euler(-15f, 0f, 0f);
        }
        GvrControllerInput.SetOrientation(q);
        Engine.Step();
    }

    /// <summary>Grabs the wheel near its top, drags it around by degreesPerFrame and lets go.</summary>
    static void Fling(float degreesPerFrame)
    {
        // Frames -3 to -1 aim at the grab point with the button up; frames 0 to 14 hold it and
        // turn the point about the wheel's axis, so with 8 degrees per frame it ends 112 degrees
        // round, and with 1 only 14.
        for (int frame = -3; frame < 15; frame++)
        {
            GvrControllerInput.SetClickButton(frame >= 0);
            // The grab point lies 0.8 above the centre and 0.1 in front, right on the collider's
            // front face.
            Aim(wheelCentre + Quaternion.Euler(0f, 0f, -Mathf.Max(frame, 0) * degreesPerFrame) * new Vector3(0f, 0.8f, -0.1f));
        }
        GvrControllerInput.SetClickButton(false);
        Engine.Step();
    }

    [Fact]
    public void A_fast_release_grants_a_prize_and_takes_30_tickets_a_slow_one_grants_nothing()
    {
        if (Isolate()) return;
        Boot.Prepare();
        Engine.OnSceneLoad("Psyduck", () =>
        {
            Boot.AddMainCamera();
            // Before boot only a BootIntoScene object is made; the wheel scene is built on the
            // load after booting.
            if (ZangiefStartup.HasBooted()) BuildWheelScene();
            else new GameObject("BootIntoScene").AddComponent<BootIntoScene>();
        });
        Signals.sceneLoaded.Dispatched += name => lastLoaded = name;
        var progression = new GameObject("Progression").AddComponent<Progression>();
        // Progression has to outlive each scene load, so the test can check its state after the
        // win.
        Object.DontDestroyOnLoad(progression.gameObject);
        progression.currentState = Progression.GameState.PsyduckAwaitPlayerFinish;
        var inventory = Inventory.Instance;
        inventory.AddItem(ItemID.UniverseCurrencyA, 10);
        SceneManager.LoadScene("Psyduck");
        Assert.True(Engine.StepUntil(() => lastLoaded == "Psyduck", 1200));
        Engine.StepSeconds(1.5f);

        // This is the tutorial's start button position.
        Aim(new Vector3(0f, 1.5f, 2.5f));
        Engine.Step();
        Click();
        Engine.StepSeconds(1f);
        // A drag of 1 degree per frame is too slow to spin the wheel.
        Fling(1f);
        // The grab lights the first lamps; the failed-spin show lights half the side and turns them off again.
        var lit = GameObject.Find("WheelLamps").transform.Find("LeftLamps/L0/lamp_lit").gameObject;
        Engine.StepSeconds(0.5f);
        Assert.True(lit.activeSelf);
        Engine.StepSeconds(1.5f);
        Assert.False(lit.activeSelf);
        // After the slow spin the player holds 40 of this currency and no prize.
        Assert.Equal(40, inventory.GetNumItems(ItemID.UniverseCurrencyA));
        Assert.False(inventory.HasItem(ItemID.SlowpokeStarWand));

        Fling(8f);
        // The fast spin takes 30, leaving 10, grants and equips the first prize, and moves door
        // tickets to -30.
        Assert.Equal(10, inventory.GetNumItems(ItemID.UniverseCurrencyA));
        Assert.True(inventory.IsItemEquipped(ItemID.SlowpokeStarWand));
        Assert.Equal(-30, PsyduckAttraction.GetNumDoorTickets());
        var banner = GameObject.Find("Text").GetComponent<Text>();
        // The win banner may take up to 600 frames to show the prize's display name.
        Assert.True(Engine.StepUntil(() => banner.text == "SlowpokeStarWand", 600));
        Assert.Equal(Progression.GameState.BackpackExplain, progression.currentState);
        Engine.StepSeconds(1.5f);
        // After the win a click is expected to take the player back to the World scene.
        Click();
        Assert.True(Engine.StepUntil(() => lastLoaded == "World", 600));
    }
}
