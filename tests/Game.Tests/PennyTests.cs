/*
 * Tests Penny's World behaviour. PennyPrefab and World build her prefabs and a PennyController
 * with spots, paths and a poof pool from code. Tests then call controller sequences and step
 * frames, checking where her body appears, the subtitle text, the jaw angle and where her eyes
 * point. Non-public nested types and fields are reached through reflection and Set.
 * SporadicWelcomeBack stores a last-appearance time in PlayerPrefs, and two tests restart into a
 * second method to read saved state back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BelvaNia;
using EvbeDex;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PennyTests : GameTest
{


    static GameObject Child(GameObject parent, string name, Vector3 position = default(Vector3))
    {
        var child = Boot.Child(parent, name);
        child.transform.position = position;
        return child;
    }

    static void Path(GameObject controller, string name, Vector3 from, Vector3 to)
    {
        var path = Child(controller, name).AddComponent<LeanTweenPath>();
        // Points go from, to, from, to, as children P0 to P3 at those positions.
        path.pts = new[] { from, to, from, to }.Select((p, i) => Child(path.gameObject, "P" + i, p).transform).ToArray();
    }

    /// <summary>Penny's prefab (body, head, jaw, speech, lines) with her subtitles prefab.</summary>
    internal static GameObject PennyPrefab()
    {
        var subtitles = Engine.NewPrefab("Subtitles");
        subtitles.AddComponent<Subtitles>();
        var scaler = Child(Child(subtitles, "AppearRoot"), "ScaleOnDistance");
        scaler.AddComponent<ScaleOnCameraDistance>();
        var canvas = Child(scaler, "Canvas");
        var text = Child(canvas, "Text");
        text.AddComponent<Text>();
        text.AddComponent<LocalizedText>();
        text.AddComponent<LayoutElement>();
        var bubbles = Child(canvas, "SpeechBubbles");
        bubbles.AddComponent<RectTransform>();
        Set(bubbles.AddComponent<RectTransformMirror>(), "source", text.AddComponent<RectTransform>());

        var penny = Engine.NewPrefab("Penny");
        Child(penny, "SubtitlesRoot", new Vector3(0, 2, 0));
        var body = penny.AddComponent<PlayableBodyAnimator>();
        // ClipInformation is non-public, so a one-element array of it is built by reflection and
        // holds a 2 s PennyIdle01 clip.
        var clipInfo = typeof(PlayableBodyAnimator).GetNestedType("ClipInformation", BindingFlags.NonPublic);
        var clips = Array.CreateInstance(clipInfo, 1);
        clips.SetValue(Activator.CreateInstance(clipInfo), 0);
        Set(clips.GetValue(0), "clip", new AnimationClip("PennyIdle01", 2f));
        Set(body, "allClipsInformation", clips);
        Set(body, "animator", penny.AddComponent<Animator>());
        var head = penny.AddComponent<HeadAnimator>();
        head.leftEye = Child(penny, "LeftEye", new Vector3(-0.1f, 1.5f, 0)).transform;
        head.rightEye = Child(penny, "RightEye", new Vector3(0.1f, 1.5f, 0)).transform;
        head.targets = new List<Transform>();
        var jaw = penny.AddComponent<JawAnimator>();
        Set(jaw, "jawJoint", Child(penny, "Jaw").transform);
        var speech = penny.AddComponent<SpeechPlayback>();
        Set(speech, "audioSource", penny.AddComponent<AudioSource>());
        Set(speech, "audioVisualizer", jaw);
        Set(penny.AddComponent<LinePlayback>(), "SubtitlesPrefab", subtitles.GetComponent<Subtitles>());
        return penny;
    }

    /// <summary>A World scene's Penny: controller with spots, paths and poof pool; prefabs for Penny, her trail and subtitles.</summary>
    static PennyController World()
    {
        Boot.AddMainCamera();
        var penny = PennyPrefab();

        var trail = Engine.NewPrefab("Trail");
        Child(trail, "Particles").AddComponent<ParticleSystem>();

        var controller = new GameObject("Penny");
        // Kept inactive while fields and children are set, so the components' Awake sees them once
        // SetActive(true) runs.
        controller.SetActive(false);
        var pool = controller.AddComponent<ObjectPool>();
        pool.presetObjectPrefabs = new[] { Engine.NewPrefab("PennyPoofAppear"), Engine.NewPrefab("PennyPoofDisappear") };
        pool.amountToBuffer = new int[0];
        var pennyController = controller.AddComponent<PennyController>();
        Set(pennyController, "pennyPrefab", penny);
        Set(pennyController, "trailPrefab", trail.AddComponent<PennyTrail>());
        // The spots are NearPlayerFront (0,0,3), NearAvatar (4,0,3) and one idle spot (-4,0,3);
        // the tests expect Penny at the first two.
        Child(controller, "NearPlayerFront", new Vector3(0, 0, 3));
        Child(controller, "NearAvatar", new Vector3(4, 0, 3));
        Child(Child(controller, "RandomSpotsGenericIdle"), "Spot", new Vector3(-4, 0, 3));
        Path(controller, "PathIntro", new Vector3(0, 20, 30), new Vector3(0, 1, 3));
        Path(controller, "PathPlayerToAvatar", new Vector3(0, 1, 3), new Vector3(4, 1, 3));
        controller.SetActive(true);
        Engine.Step();
        return pennyController;
    }

    static GameObject PennyShown()
    {
        var body = UnityEngine.Object.FindObjectOfType<PlayableBodyAnimator>();
        return body == null ? null : body.gameObject;
    }

    static string Subtitle()
    {
        // true includes inactive objects, so the subtitle text is read even while hidden.
        return PennyController.Instance.GetComponentInChildren<Text>(true).text;
    }

    [Fact]
    public void Park_introduction_says_its_lines_ends_and_the_next_sequence_starts()
    {
        if (Isolate()) return;
        var penny = World();
        bool done = false;
        penny.ParkIntroduction(() => done = true);
        // Queued after the park introduction: Penny first appears at NearPlayerFront, then after
        // done at NearAvatar with the avatar line.
        penny.AvatarIntroductionBegin(null);

        Assert.True(Engine.StepUntil(() => PennyShown() != null, 600));
        Assert.Equal(new Vector3(0, 0, 3), PennyShown().transform.position);
        var narrowed = penny.GetComponentInChildren<LayoutElement>(true);
        Assert.True(Engine.StepUntil(() => Subtitle() == "Welcome to this amazing park!", 600));
        // The LayoutElement is on for the welcome line and off again by "Follow me!".
        Assert.True(narrowed.enabled);
        Assert.True(Engine.StepUntil(() => Subtitle() == "Follow me!", 600));
        Assert.False(narrowed.enabled);
        Assert.True(Engine.StepUntil(() => done, 600));
        Assert.Null(PennyShown());

        Assert.True(Engine.StepUntil(() => PennyShown() != null, 120));
        Assert.Equal(new Vector3(4, 0, 3), PennyShown().transform.position);
        Assert.True(Engine.StepUntil(() => Subtitle() == "I'm Penny, your guide.", 600));
    }

    [Fact]
    public void A_hint_group_never_says_the_same_line_twice_in_a_row()
    {
        if (Isolate()) return;
        var penny = World();
        var said = new List<string>();
        // Ten hints are queued, and each callback records the subtitle shown when it ends.
        for (int i = 0; i < 10; i++) penny.RandomHint(() => said.Add(Subtitle()));

        Assert.True(Engine.StepUntil(() => said.Count == 10, 1200));
        Assert.All(said, line => Assert.Contains(line, new[] { "Tickets unlock new games.", "Try the games to win prizes." }));
        for (int i = 1; i < said.Count; i++) Assert.NotEqual(said[i - 1], said[i]);
    }

    [Fact]
    public void A_spoken_take_opens_the_jaw_by_its_loudness_and_the_next_line_waits_for_its_end()
    {
        if (Isolate()) return;
        Engine.RegisterPrefab("Dialog/Sound/im_penny_01", new AudioClip("im_penny_01", 1f));
        Engine.RegisterPrefab("Dialog/Animation/im_penny_01Animation", new TextAsset(new string('\x7f', 60)));
        World().AvatarIntroductionBegin(null);

        Assert.True(Engine.StepUntil(() => Subtitle() == "I'm Penny, your guide.", 600));
        float start = Time.time;
        var jaw = PennyShown().transform.Find("Jaw");
        // The jaw must reach 30° on X within 60 steps.
        Assert.True(Engine.StepUntil(() => Mathf.Abs(jaw.localEulerAngles.x - 30f) < 0.01f, 60));
        Assert.True(Engine.StepUntil(() => Subtitle() == "Now, this is you.", 600));
        // The next line must arrive 2.0 to 2.5 s after the first shows, with the jaw back at 0 to
        // two decimals.
        Assert.InRange(Time.time - start, 1.5f + 0.5f, 2.5f);
        Assert.Equal(0f, jaw.localEulerAngles.x, 2);
    }

    /// <summary>A World whose sporadic Penny welcomes back from startTime hours away (linearly up to an hour more); the World then loads.</summary>
    static void SporadicWelcomeBack(int startTime)
    {
        // Progression is stored as PassAndPlayAvailable before the Progression component is made.
        PlayerPrefs.SetInt("ProgressionState", (int)Progression.GameState.PassAndPlayAvailable);
        new GameObject("Progression").AddComponent<Progression>();
        World();
        var sporadic = new GameObject("SporadicPenny");
        sporadic.SetActive(false);
        var component = sporadic.AddComponent<SporadicPenny>();
        var track = Activator.CreateInstance(typeof(SporadicPenny).GetNestedType("TrackProbability", BindingFlags.NonPublic));
        // The probability rises linearly from 0 to 1 over the window [startTime, startTime + 1],
        // in the enum's value-2 unit. suppressCurve stays at 1.
        Set(track, "probability", AnimationCurve.Linear(0, 0, 1, 1));
        Set(track, "startTime", startTime);
        Set(track, "endTime", startTime + 1);
        Set(track, "timeUnit", Enum.ToObject(track.GetType().GetField("timeUnit").FieldType, 2));
        Set(component, "welcomeBack", track);
        Set(component, "suppressCurve", AnimationCurve.Linear(0, 1, 1, 1));
        sporadic.SetActive(true);
        Engine.Step();

        // Dispatching World's load and flushing the local queue is what lets SporadicPenny act.
        Signals.localQueue.listeners += SerializedEventsQueue.SendEvents;
        Signals.sceneLoaded.Dispatch("World");
        Signals.localQueue.Flush();
    }

    static bool WelcomedBack()
    {
        return Engine.StepUntil(() => Subtitle() == "Welcome back!" || Subtitle() == "Good to see you again!", 600);
    }

    [Fact]
    public void After_hours_away_a_welcome_back_is_chosen_and_its_time_saved()
    {
        if (Isolate()) return;
        const string key = "SporadicPennyLastAppearanceWelcomeBack";
        // The last appearance is 3 hours ago, written with the invariant culture. After the
        // welcome, the saved time must be within 30 s of now, with 1 s of slack the other way.
        PlayerPrefs.SetString(key, DateTime.UtcNow.AddHours(-3).ToString(CultureInfo.InvariantCulture));
        SporadicWelcomeBack(0);

        Assert.True(WelcomedBack());
        Assert.InRange(DateTime.UtcNow - DateTime.Parse(PlayerPrefs.GetString(key), CultureInfo.InvariantCulture), TimeSpan.FromSeconds(-1), TimeSpan.FromSeconds(30));
    }

    [Fact]
    public void Appearance_times_saved_under_one_locale_read_back_under_another()
    {
        if (Isolate()) return;
        // Progression and SporadicPenny start once under the th-TH culture; the restart then
        // expects a welcome back with startTime -1.
        InCulture("th-TH", () =>
        {
            new GameObject("Progression").AddComponent<Progression>();
            new GameObject("SporadicPenny").AddComponent<SporadicPenny>();
            Engine.Step();
        });
        Restart(nameof(Welcome_back_from_just_now));
    }

    public void Welcome_back_from_just_now()
    {
        if (Isolate()) return;
        SporadicWelcomeBack(-1);
        Assert.True(WelcomedBack());
    }

    [Fact]
    public void Once_the_World_has_loaded_her_eyes_look_at_the_players_eyes()
    {
        if (Isolate()) return;
        // World is loaded and CardboardSceneModifier made before Penny's controller, then the
        // World load is dispatched.
        UnityEngine.SceneManagement.SceneManager.LoadScene("World");
        Engine.Step();
        new GameObject("CardboardSceneModifier").AddComponent<CardboardSceneModifier>();
        World().WelcomeBack();
        Signals.localQueue.listeners += SerializedEventsQueue.SendEvents;
        Signals.sceneLoaded.Dispatch("World");
        Signals.localQueue.Flush();

        Assert.True(Engine.StepUntil(() => PennyShown() != null, 60));
        Engine.StepSeconds(0.5f);
        var eye = PennyShown().transform.Find("LeftEye");
        var camera = Camera.main.transform.position;
        // After 0.5 s the left eye's forward must point within 1° of the camera.
        Assert.InRange(Vector3.Angle(eye.forward, camera - eye.position), 0f, 1f);
    }

    [Fact]
    public void The_players_eyes_sit_either_side_of_a_turned_camera()
    {
        if (Isolate()) return;
        Boot.AddMainCamera();
        var camera = Camera.main.transform;
        camera.rotation = Quaternion.Euler(0, 90, 0);
        var eyes = new GameObject("CardboardSceneModifier").AddComponent<CardboardSceneModifier>();

        // Turned 90° about Y, right eye minus left eye must equal 0.063 along the camera's right,
        // within 1e-4.
        Vector3 apart = eyes.GetRightEye().position - eyes.GetLeftEye().position;
        Assert.InRange(Vector3.Distance(apart, camera.right * 0.063f), 0f, 1e-4f);
    }
}
