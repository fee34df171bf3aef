/*
 * Builds the golf attraction, a two-course set and its menu in code, plays the set with scripted
 * putter swings, and checks scores, saved records, ticket grants and set unlocking. Smaller tests
 * check the ball's speed cap and the flag area. Engine.OnSceneLoad ties each builder to a scene
 * name, so loading Golfatchu and selecting a menu button pull in the other scenes. Bodies are made
 * without gravity, and colliders come from Sphere, which also tags the object.
 */
using System.Linq;
using BelvaNia;
using EvbeDex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ItemID = InventoryCatalogue.ItemID;

public class GolfTests : GameTest
{
    static GameObject At(GameObject obj, Vector3 position)
    {
        obj.transform.position = position;
        return obj;
    }


    /// <summary>
    /// A SphereCollider gets radius as its radius. Any other type is cast to BoxCollider and
    /// becomes a cube with radius as its edge, so a box of 0.05 is 0.05 wide, not 0.1.
    /// </summary>
    static T Sphere<T>(GameObject obj, float radius, string tag) where T : Collider
    {
        obj.tag = tag;
        Collider collider = obj.AddComponent<T>();
        if (collider is SphereCollider) ((SphereCollider)collider).radius = radius;
        else ((BoxCollider)collider).size = Vector3.one * radius;
        return (T)collider;
    }

    /// <summary>The golf attraction's lasting part: loader, doors, score tracker, scoreboard and the player's putter.</summary>
    void Attraction()
    {
        // Queues are set and local events started before any other attraction object is made.
        var events = new GameObject("EventsConfiguration").AddComponent<EventsConfiguration>();
        events.SetQueues(Signals.localQueue, Signals.remoteQueue);
        events.StartLocal();
        foreach (var type in new[] { typeof(GarteTro), typeof(Progression), typeof(PassAndPlay), typeof(TweakData), typeof(GlobalFading) })
            new GameObject(type.Name, type);
        // The three boards are made before MinigameUI is added, so they are already under it when
        // it is added.
        var ui = new GameObject("MinigameUI");
        foreach (var path in new[] { "ConfirmQuit", "PassAndPlayConfirmQuit", "PassAndPlayReadyOffset/PassAndPlayReady" })
            Make(ui, path, typeof(Animator), typeof(UIBoard));
        Make(ui, "PassAndPlayReadyOffset/PassAndPlayReady/Canvas/ReadyPlayer", typeof(Text), typeof(LocalizedText));
        ui.AddComponent<MinigameUI>();
        Make(null, "Camera", typeof(Camera)).tag = "MainCamera";
        PointerRig();

        var doors = new GameObject("BlastDoors");
        // The doors object is inactive while its LeftDoor and RightDoor fields are set through
        // reflection. It is then activated, so the controller wakes with both doors set.
        doors.SetActive(false);
        Set(doors.AddComponent<BlastDoorController>(), "LeftDoor", Make(doors, "Left"));
        Set(doors.GetComponent<BlastDoorController>(), "RightDoor", Make(doors, "Right"));
        doors.SetActive(true);
        new GameObject("Loader", typeof(GolfatchuLevelLoader));
        new GameObject("ScoreTracker", typeof(GolfatchuScoreTracker));

        BuildScoreboard();

        var registry = new GameObject("Registry").AddComponent<GolfatchuEquipmentRegistry>();
        // The only club spec uses whatever club the inventory has equipped, and the registry holds
        // no balls.
        registry.clubs = new[] { new GolfatchuEquipmentRegistry.ClubSpecification { itemId = Inventory.Instance.GetEquippedItem(ItemCategory.GolfatchuClub) } };
        registry.balls = new GolfatchuEquipmentRegistry.BallSpecification[0];
        var player = new GameObject("GolfPlayer");
        Make(player, "CameraHolder/MinigameRoot");
        // The aim axis sits one unit up, and the putter under it is turned 90° about y. The
        // putter's head trigger is a 0.05 cube placed 0.15 back along the putter's local z.
        var aim = At(Make(player, "Putter/ClubAimAxis"), new Vector3(0f, 1f, 0f));
        Make(aim, "AimLineProjector", typeof(Projector)).GetComponent<Projector>().material = new Material((Shader)null);
        var putter = Make(aim, "ClubSwingAxis/GolfPutter", typeof(MeshFilter), typeof(MeshRenderer));
        putter.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
        var head = At(Make(putter, "PutterHead"), new Vector3(0f, 0f, -0.15f));
        Sphere<BoxCollider>(head, 0.05f, "Untagged").isTrigger = true;
        head.AddComponent<GolfatchuPutterHead>();
        // ClubSwinging and GolfPlayer are added only after the whole putter hierarchy exists.
        aim.AddComponent<ClubSwinging>();
        player.AddComponent<GolfPlayer>();
    }

    /// <summary>A course set of two one-par-two holes, each half a metre ahead of its tee, with the ball and the hole's score screen.</summary>
    static void TwoCourseSet()
    {
        var set = new GameObject("CourseSet");
        set.SetActive(false);
        var courses = new Course[2];
        for (int i = 0; i < 2; i++)
        {
            var course = Make(set, "Course" + i);
            // Course i has its tee at x = 5i and its hole at (5i, 0, 0.5). That gives tees at x =
            // 0 and 5, each with a 0.1-radius trigger tagged Hole half a unit ahead along z.
            At(Make(course, "Tee"), new Vector3(5f * i, 0f, 0f));
            Sphere<SphereCollider>(At(Make(course, "Hole"), new Vector3(5f * i, 0f, 0.5f)), 0.1f, "Hole").isTrigger = true;
            courses[i] = course.AddComponent<Course>();
            courses[i].par = 2;
            courses[i].currentZones = new System.Collections.Generic.List<LookZone>();
        }
        var courseSet = set.AddComponent<CourseSet>();
        // Id 1 matches the requiredScoreSetId given to both menu buttons.
        courseSet.id = 1;
        courseSet.courses = courses;
        set.SetActive(true);

        var ball = new GameObject("Ball");
        Sphere<SphereCollider>(ball, 0.05f, "Ball");
        ball.AddComponent<Rigidbody>().useGravity = false;
        ball.AddComponent<BallMovement>();

        var screen = new GameObject("ScoreScreen");
        foreach (var path in new[] { "StrokesContainer/StrokesCount", "ParScoreContainer/ParScore", "TicketsContainer/TicketsImage/TicketsCount", "SmallPickupsContainer/SmallPickupsScore", "SmallPickupsContainer/SmallPickupsImage/SmallPickupsCount", "TotalContainer/TotalScore", "RecordContainer/RecordScore" })
            Make(screen, "BoardAnim/" + path, typeof(Text));
        Make(screen, "BoardAnim/HeaderText", typeof(Text), typeof(LocalizedText));
        Make(screen, "BoardAnim/ParScoreContainer/ParText", typeof(Text), typeof(LocalizedText));
        Make(screen, "BoardAnim/ClickToContinueText");
        screen.AddComponent<GolfCourseScoreScreen>().boardAnim = Make(screen, "BoardAnim", typeof(Animator)).GetComponent<Animator>();
    }

    /// <summary>The menu: a button for the set and one that needs a score of 18000 in it.</summary>
    static void Menu()
    {
        var menu = new GameObject("Menu");
        menu.SetActive(false);
        Make(menu, "HierarchicalMenu", typeof(HierarchicalMenu));
        Make(menu, "HierarchicalMenu/Sets", typeof(MenuLevel));
        var golfMenu = menu.AddComponent<GolfatchuMenu>();
        golfMenu.groundParent = Make(menu, "Ground");
        // The single Animator on Ground is shared by all three set animations.
        golfMenu.set1Anim = golfMenu.set2Anim = golfMenu.set3Anim = golfMenu.groundParent.AddComponent<Animator>();
        golfMenu.FirstPageScrollArrow = Make(menu, "Arrow");
        golfMenu.recenterTutorial = Make(menu, "Recenter", typeof(Animator)).GetComponent<Animator>();
        // Makes two buttons named Set0 and Set18000, both tied to set 1 and both loading
        // GolfatchuSet1. The second one needs a score of 18000 in that set.
        foreach (var required in new[] { 0, 18000 })
        {
            var button = Make(menu, "HierarchicalMenu/Sets/Set" + required);
            foreach (var sign in new[] { "LockSignBig", "LockSignSmall", "LockText" })
                Make(button, "SelectionFeedback/AnimatedItem/Canvas/" + sign);
            var item = button.AddComponent<GolfatchuMenuButton>();
            item.requiredScoreSetId = 1;
            item.requiredScore = required;
            item.sceneToLoad = "GolfatchuSet1";
        }
        menu.SetActive(true);
    }

    static bool Locked(int required)
    {
        return GameObject.Find("Set" + required).transform.Find("SelectionFeedback/AnimatedItem/Canvas/LockSignBig").gameObject.activeSelf;
    }

    /// <summary>Swings the putter: click at rest, then turn the controller so the head sweeps through the ball.</summary>
    static void Putt()
    {
        GvrControllerInput.SetOrientation(Quaternion.identity);
        GvrControllerInput.SetClickButton(true);
        // The click is held from an identity orientation, and each of the 30 steps then turns the
        // controller a further 0.5° about y, ending 15° round. The click is released without
        // another step.
        for (int i = 1; i <= 30; i++)
        {
            Engine.Step();
            GvrControllerInput.SetOrientation(Quaternion.Euler(0f, 0.5f * i, 0f));
        }
        GvrControllerInput.SetClickButton(false);
    }

    /// <summary>Waits for the hole's score screen, checks its total, and clicks it away.</summary>
    static void ScoreScreen(string total)
    {
        // Six seconds are allowed for the hole's score screen to show its totals.
        Engine.StepSeconds(6f);
        Assert.Equal(total, GameObject.Find("TotalScore").GetComponent<Text>().text);
        Click();
    }

    [Fact]
    public void Two_course_set_played_with_putts_saves_records_grants_tickets_once_and_unlocks_the_next_set()
    {
        if (Isolate()) return;
        Engine.OnSceneLoad("GolfatchuMenu", Menu);
        Engine.OnSceneLoad("GolfatchuSet1", TwoCourseSet);
        Engine.OnSceneLoad("Golfatchu", Attraction);
        SceneManager.LoadScene("Golfatchu");
        // Eight seconds are allowed for the attraction and menu to load; by then only the 0-point
        // button should be unlocked.
        Engine.StepSeconds(8f);
        Assert.False(Locked(0));
        Assert.True(Locked(18000));
        // The ticket count before play is kept so the grant can be measured as a difference.
        int tickets = Inventory.Instance.GetNumItems(ItemID.UniverseCurrencyA);

        GameObject.Find("Set0").GetComponent<GolfatchuMenuButton>().Select();
        Engine.StepSeconds(5f);
        Assert.False(SceneManager.GetSceneByName("GolfatchuMenu").isLoaded);
        Assert.NotNull(CourseSet.Instance);

        Putt();
        // Each course scores 9000, so the two make 18000, exactly the second button's requirement.
        ScoreScreen("9000");
        Engine.StepSeconds(2f);
        Putt();
        ScoreScreen("9000");

        // Four tickets in total are granted for the two courses.
        Assert.Equal(tickets + 4, Inventory.Instance.GetNumItems(ItemID.UniverseCurrencyA));
        var record = JsonUtility.FromJson<CourseSetRecord>(PlayerPrefs.GetString("GolfatchuCourseSet1Record"));
        Assert.Equal(new[] { 9000, 9000 }, record.courseRecords);
        Assert.Equal(18000, record.courseSetRecord);
        Assert.True(Scoreboard.Instance.gameObject.activeSelf);

        // Once the set scene has unloaded, the 18000 record must have unlocked the second button.
        // The unchanged ticket total shows the grant happened only once.
        Engine.StepSeconds(8f);
        Assert.False(SceneManager.GetSceneByName("GolfatchuSet1").isLoaded);
        Assert.False(Locked(18000));
        Assert.Equal(tickets + 4, Inventory.Instance.GetNumItems(ItemID.UniverseCurrencyA));
    }

    /// <summary>A body with a small sphere collider, tagged, at a position; kinematic ones are moved by hand.</summary>
    static Rigidbody Body(string name, string tag, Vector3 position, bool kinematic)
    {
        var obj = At(new GameObject(name), position);
        Sphere<SphereCollider>(obj, 0.05f, tag);
        var body = obj.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.isKinematic = kinematic;
        return body;
    }

    [Fact]
    public void A_ball_moving_fast_along_a_negative_axis_is_held_to_the_maximum_speed()
    {
        if (Isolate()) return;
        var body = Body("Ball", "Ball", Vector3.zero, false);
        var ball = body.gameObject.AddComponent<BallMovement>();
        Engine.Step();
        // Cleared again after BallMovement's first step, right before the velocity is set.
        body.isKinematic = false;
        body.velocity = new Vector3(-30f, 0f, 0f);
        Engine.Step();
        // A velocity of -30 along x must come out as minus maxVelocity, keeping its sign, within
        // three decimals.
        Assert.Equal(-ball.maxVelocity, body.velocity.x, 3);
    }

    /// <summary>An active two-metre flag area whose flag starts at height 0.</summary>
    static Transform FlagArea()
    {
        // A trigger box 2 wide, 1 high and 2 deep at the origin, so it spans -1 to 1 in x and z.
        // Its Flag child starts at height 0.
        var area = Box(null, "FlagArea", Vector3.zero, new Vector3(2f, 1f, 2f), true);
        var flagArea = area.AddComponent<GolfFlagArea>();
        flagArea.flagObject = Make(area, "Flag").transform;
        flagArea.active = true;
        return flagArea.flagObject;
    }

    [Fact]
    public void A_ball_far_from_the_centre_of_the_flag_area_leaves_the_flag_at_or_above_rest()
    {
        if (Isolate()) return;
        var flag = FlagArea();
        // At (0.9, 0, 0.9) the ball is inside the area near a corner, far from the centre, and the
        // flag must stay at 0.
        Body("Ball", "Ball", new Vector3(0.9f, 0f, 0.9f), true);
        Engine.StepFrames(3);
        Assert.Equal(0f, flag.position.y, 3);
    }

    [Fact]
    public void A_club_entering_beside_the_raising_ball_leaves_the_flag_at_rest_once_both_leave()
    {
        if (Isolate()) return;
        var flag = FlagArea();
        var ball = Body("Ball", "Ball", Vector3.zero, true).transform;
        Engine.StepFrames(3);
        // A ball at the centre raises the flag to 0.5.
        Assert.Equal(0.5f, flag.position.y, 3);
        var club = Body("Club", "Untagged", Vector3.zero, true).transform;
        Engine.StepFrames(3);
        // Moving both bodies to x = 5 takes them outside the -1 to 1 area. The flag must return to
        // 0 even though the untagged club entered while the ball was raising it.
        club.position = ball.position = new Vector3(5f, 0f, 0f);
        Engine.StepFrames(3);
        Assert.Equal(0f, flag.position.y, 3);
    }
}
