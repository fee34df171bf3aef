/*
 * Drives the Pidgey tilt race end to end by building its scenes from code. Load registers Race,
 * Track and an empty-world builder against scene names, then loads the race scene. Race builds the
 * track board, car list, car prefab and a two-lap GameState, and Track builds a straight course
 * with three checkpoints and a one-frame ghost replay. Roll tilts the controller and steps frames
 * until the ball's z passes a threshold. Wins are saved to PlayerPrefs, which is why
 * Board_after_a_win reads the board in a fresh run after the first test restarts into it.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PidgeyTests : GameTest
{
    /// <summary>The track board: three tracks with lock signs and challenge lights.</summary>
    static void Board()
    {
        // The board stays inactive until every track and the tracker exist, so their components
        // first wake with the whole hierarchy already built.
        var board = new GameObject("TrackBoard");
        board.SetActive(false);
        for (int i = 0; i < 3; i++)
        {
            var track = Make(board, "Track" + i);
            // Each track gets the seven SelectionFeedback children that Locked and
            // Board_after_a_win look up by path.
            foreach (var path in new[] { "Canvas/TrackText", "Canvas/LockedTrackText", "Canvas/LockSignBig", "Canvas/LockedByTrack", "ChallengeIndicator/Challenge0", "ChallengeIndicator/Challenge1", "ChallengeIndicator/Challenge2" })
                Make(track, "SelectionFeedback/" + path);
            track.AddComponent<PidgeySelectTrackItem>().trackIndex = i;
        }
        board.AddComponent<PidgeyChallengeTracker>();
        board.SetActive(true);
    }

    static bool Locked(int track)
    {
        // A track counts as locked exactly when its big lock sign object is active.
        return GameObject.Find("Track" + track).transform.Find("SelectionFeedback/Canvas/LockSignBig").gameObject.activeSelf;
    }

    /// <summary>A straight track: a floor, three checkpoints ahead of the spawn point, the countdown and a ghost that never leaves the start.</summary>
    static void Track()
    {
        var root = new GameObject("Tiltroot");
        root.AddComponent<TiltWorld>();
        var info = root.AddComponent<RaceTrackInfo>();
        Box(root, "Floor", new Vector3(0f, -0.05f, 0f), new Vector3(4f, 0.1f, 4f), false);
        Make(root, "PlayerSpawnPoint").transform.localPosition = new Vector3(0f, 0.03f, -1f);
        // Checkpoint i sits at z = -0.6 + 0.5 * i, so checkpoints 0, 1 and 2 lie at -0.6, -0.1 and
        // 0.4, all ahead of the spawn point at z = -1.
        for (int i = 0; i < 3; i++)
            Box(root, "Checkpoint (" + i + ")", new Vector3(0f, 0.1f, -0.6f + 0.5f * i), new Vector3(4f, 0.3f, 0.05f), true).AddComponent<Checkpoint>();
        Make(root, "StartPen", typeof(Animator));
        info.countdownTrackStarter = Make(root, "Countdown", typeof(CountdownTrackStarter)).GetComponent<CountdownTrackStarter>();
        info.lapIndicator = new[] { Make(root, "Lap0"), Make(root, "Lap1"), Make(root, "Lap2") };
        var replay = ScriptableObject.CreateInstance<TiltCarReplay>();
        replay.equippedItem = Inventory.Instance.GetEquippedItem(ItemCategory.PidgeyCar);
        // With a single keyframe the ghost holds one pose for the whole race.
        replay.frames = new[] { new TiltCarReplay.Keyframe { ballLocalPosition = new Vector3(5f, 0f, -1f), ballLocalRotation = Quaternion.identity } };
        info.trackChallenges = root.AddComponent<TrackChallenges>();
        info.trackChallenges.challengeReplays = new[] { replay };
        info.trackChallenges.challengeSettings = new[] { ScriptableObject.CreateInstance<PidgeyChallengeSettings>() };
        var ghost = Engine.NewPrefab("Ghost");
        Make(ghost, "Ball", typeof(SphereCollider), typeof(CheckpointTraveller));
        ghost.AddComponent<TiltCarReplayPlayback>();
        var ghosts = Make(root, "Ghosts");
        // The controller is added inactive so that its private prefab and speed fields are set
        // before it wakes.
        ghosts.SetActive(false);
        info.replayController = ghosts.AddComponent<TiltCarReplayPlaybackController>();
        Set(info.replayController, "playbackCarPrefab", ghost.GetComponent<TiltCarReplayPlayback>());
        // A curve that stays at 1 keeps the ghost's playback speed unchanged.
        Set(info.replayController, "replayPlaybackSpeedCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 1f), new Keyframe(1f, 1f)));
        Set(info.replayController, "replayPlaybackSpeedHalfRange", 3);
        ghosts.SetActive(true);
    }

    /// <summary>The race attraction: minigame UI, scoreboard, the car list, instructions (if wanted) and the game state with two laps.</summary>
    static void Race(bool instructions)
    {
        var events = new GameObject("EventsConfiguration").AddComponent<BelvaNia.EventsConfiguration>();
        events.SetQueues(Signals.localQueue, Signals.remoteQueue);
        events.StartLocal();
        // Each of these components gets its own object named after its type.
        foreach (var type in new[] { typeof(GarteTro), typeof(Progression), typeof(PassAndPlay), typeof(TweakData), typeof(GlobalFading), typeof(MinigameTracking), typeof(TCInput) })
            new GameObject(type.Name, type);
        ScoringTests.BuildMinigame();
        // Without this object the race goes straight from track selection to the countdown, which
        // the second test checks.
        if (instructions) Make(null, "Instructions", typeof(Animator), typeof(UIBoard));
        Board();

        var pool = Engine.NewPrefab("Particles");
        // The pool holds one child per particle type, each tagged with its type.
        foreach (var type in new[] { RacingParticleDefinition.Type.Dirt, RacingParticleDefinition.Type.Grass, RacingParticleDefinition.Type.BoostTrail, RacingParticleDefinition.Type.BoostStart })
            Make(pool, type.ToString(), typeof(ParticleSystem), typeof(RacingParticleDefinition)).GetComponent<RacingParticleDefinition>().type = type;
        pool.AddComponent<ParticlePool>();
        var car = Make(null, "Cars").AddComponent<PidgeyCarDefinition>();
        car.itemID = Inventory.Instance.GetEquippedItem(ItemCategory.PidgeyCar);
        car.visualPrefab = Engine.NewPrefab("Animal");
        Make(car.visualPrefab, "Skin", typeof(MeshRenderer));
        car.visualGhostPrefab = Engine.NewPrefab("GhostAnimal");
        car.racingParticlePool = pool;
        Set(car.gameObject.AddComponent<PidgeyCarList>(), "carDefinitions", new[] { car });

        var carPrefab = Engine.NewPrefab("Car");
        var ball = Make(carPrefab, "Ball", typeof(Rigidbody), typeof(CheckpointTraveller), typeof(CarBall));
        // The ball is tagged Player.
        ball.tag = "Player";
        ball.AddComponent<SphereCollider>().radius = 0.025f;
        Set(ball.GetComponent<CarBall>(), "boost", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f)));
        var shadow = Engine.NewPrefab("Shadow");
        shadow.AddComponent<MeshRenderer>();
        shadow.AddComponent<CarBallShadow>();

        var game = new GameObject("PidgeyGame");
        // GameState, Laplimit and the other race components stay inactive until their private
        // fields are set; numLaps is 2, so two full passes end the race.
        game.SetActive(false);
        Make(game, "Menu").SetActive(false);
        Make(game, "EdgeBetweenTracks", typeof(TiltEdgeBetweenTracks));
        Set(Make(game, "Laps", typeof(Laplimit)).GetComponent<Laplimit>(), "numLaps", 2);
        game.AddComponent<PickupSpawner>();
        var state = game.AddComponent<GameState>();
        Set(state, "carPrefab", carPrefab.AddComponent<TiltCarAssembler>());
        Set(state, "carShadowPrefab", shadow);
        Set(state, "scoreboardBannerWin", new Sprite());
        game.SetActive(true);
    }

    /// <summary>Tilts the controller (pitch in degrees) until the car has crossed the given checkpoints' line.</summary>
    static void Roll(float pitch, System.Func<float, bool> reached)
    {
        // Only pitch is set; a positive pitch rolls the ball towards larger z and a negative one
        // back.
        GvrControllerInput.SetOrientation(Quaternion.Euler(pitch, 0f, 0f));
        var ball = Object.FindObjectOfType<CarBall>().transform;
        // Fails if the ball has not met the condition within 1200 frames.
        Assert.True(Engine.StepUntil(() => reached(ball.position.z), 1200));
    }

    /// <summary>Opens the race attraction made by race, with track 0 made by track, and waits a second.</summary>
    static void Load(System.Action race, System.Action track)
    {
        // Each builder runs when its scene is loaded; track 0 uses the given builder and the empty
        // scene only gets a tilt world.
        Engine.OnSceneLoad("PidgeyEmpty", () => new GameObject("Tiltroot").AddComponent<TiltWorld>());
        Engine.OnSceneLoad("PidgeyRaceTrack00", track);
        Engine.OnSceneLoad("Pidgey", race);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Pidgey");
        Engine.StepSeconds(1f);
    }

    /// <summary>Picks track 0 on the board and waits until it has spun up.</summary>
    static void SelectTrack0()
    {
        GameObject.Find("Track0").GetComponent<PidgeySelectTrackItem>().Select();
        Engine.StepSeconds(3f);
    }

    [Fact]
    public void Checkpoints_in_order_make_laps_and_a_win_over_the_ghost_saves_the_challenge_and_unlocks_the_next_track()
    {
        // Isolate returning true ends this call at once.
        if (Isolate()) return;
        Load(() => Race(true), Track);
        Assert.False(Locked(0));
        Assert.True(Locked(1));

        SelectTrack0();
        Assert.True(GameObject.Find("Instructions").GetComponent<UIBoard>().IsShowing());
        Click();
        Engine.StepSeconds(1f);
        var laps = Object.FindObjectOfType<Laplimit>();
        Assert.True(laps.IsRunning);

        // Rolling past z 0.45 crosses all three checkpoints, the last at 0.4; rolling back below
        // -0.65 leaves checkpoint 0 at -0.6 behind so the next forward roll crosses them again,
        // and after that second pass the two-lap limit stops the race.
        Roll(30f, z => z > 0.45f);
        Roll(-30f, z => z < -0.65f);
        Assert.True(laps.IsRunning);
        Roll(30f, z => z > 0.45f);
        Assert.False(laps.IsRunning);

        Engine.StepSeconds(8f);
        Assert.Equal(1, PlayerPrefs.GetInt("PidgeyTrack0CurrentChallenge"));
        Assert.Equal(0, PlayerPrefs.GetInt("PidgeyTrack1CurrentChallenge"));
        var total = GameObject.Find("Scoreboard").transform.Find("Canvas/DynamicContent/TotalRow/Score").GetComponent<Text>().text;
        // The pattern accepts only a total under ten seconds, such as 00:04.27.
        Assert.Matches(@"^00:0\d\.\d\d$", total);
        Assert.Equal("You beat the ghost!", GameObject.Find("BannerText").GetComponent<Text>().text);
        // Board_after_a_win has no Fact attribute, so xUnit never runs it on its own; it only
        // reads the saved challenge progress through this restart.
        Restart(nameof(Board_after_a_win));
    }

    [Fact]
    public void A_race_without_an_instructions_board_goes_straight_on_to_the_race()
    {
        if (Isolate()) return;
        Load(() => Race(false), Track);
        SelectTrack0();
        Engine.StepSeconds(1f);
        Assert.True(Object.FindObjectOfType<Laplimit>().IsRunning);
    }

    [Fact]
    public void A_track_with_fewer_tickets_than_a_race_spawns_keeps_showing_them_again()
    {
        if (Isolate()) return;
        Load(() => Race(true), () =>
        {
            Track();
            Make(null, "Ticket", typeof(Animator), typeof(TicketPickup)).transform.position = new Vector3(3f, 0f, 3f);
        });
        SelectTrack0();
        Click();
        var ticket = Object.FindObjectOfType<TicketPickup>();
        // The ticket is expected to show again every 8.5 seconds even after being picked up.
        for (int i = 0; i < 2; i++)
        {
            Engine.StepSeconds(8.5f);
            Assert.True(ticket.GetComponent<Animator>().GetBool("Visible"));
            ticket.OnPickup(true);
        }
    }

    public void Board_after_a_win()
    {
        if (Isolate()) return;
        // Only a named object is made here, with no component on it.
        new GameObject("EventsConfiguration");
        Board();
        // One step lets the board read the saved progress from the first test: track 1 is now
        // open, track 2 still locked, and track 0's first challenge light is on.
        Engine.Step();
        Assert.False(Locked(1));
        Assert.True(Locked(2));
        Assert.True(GameObject.Find("Track0").transform.Find("SelectionFeedback/ChallengeIndicator/Challenge0").gameObject.activeSelf);
    }
}
