/*
 * Tests the path from boot to the World scene and the localization helpers. BootToTitle registers
 * builders for the Intro and World scenes, loads Startup, and sends the intro's loop message until
 * World is loaded. The consent board and the title prompt are driven by setting the pointer's yaw
 * and clicking. The static fields are filled by BuildIntro and by the sceneLoaded listener and
 * read by the helpers, so BootToTitle must run first. The first-run test restarts into SecondRun,
 * which must reach World through the prompt with the board hidden.
 */
using System.Collections.Generic;
using EvbeDex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class IntroTests : GameTest
{
    /// <summary>
    /// Holds the name of the scene most recently reported by Signals.sceneLoaded.
    /// </summary>
    static string lastLoaded;
    static GameObject prompt, board, poof;


    static void Drawn<T>(GameObject go) where T : Renderer
    {
        go.AddComponent<T>().sharedMaterial = new Material(Shader.Find("Standard"));
    }

    static GameObject Label(GameObject root, string path, string stringID)
    {
        var label = Make(root, path);
        label.AddComponent<Text>();
        // stringID is the key LocalizedText looks up; the localization test shows "Intro/Prompt"
        // resolving to "Click to start".
        Set(label.AddComponent<LocalizedText>(), "stringID", stringID);
        return label;
    }

    /// <summary>A button on the UI layer, yaw degrees to the side of the pointer's rest direction.</summary>
    static void Button(GameObject board, string name, string functionality, float yaw)
    {
        var button = Make(board, name);
        // The offset (0, -0.52, 2.3) is turned by yaw about Y. At yaw 12, x gains about 2.3·sin
        // 12° ≈ 0.48, so PointAndClick(12) aims at the accept button and -12 at the checkbox.
        button.transform.position = new Vector3(0.2f, -0.5f, 0f) + Quaternion.Euler(0f, yaw, 0f) * new Vector3(0f, -0.52f, 2.3f);
        button.layer = LayerMask.NameToLayer("UI");
        button.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.1f);
        Make(button, "VisualRoot");
        button.AddComponent<UIButton>().functionality = functionality;
    }

    static void BuildIntro()
    {
        Boot.AddMainCamera();
        var intro = new GameObject("IntroScreen");
        intro.AddComponent<Animator>();
        Drawn<MeshRenderer>(Make(intro, "WorldStandIn"));
        prompt = Label(intro, "Canvas/Prompt", "Intro/Prompt");
        Label(intro, "Canvas/Loading", "Intro/Loading");
        Make(intro, "LogoDissolve").SetActive(false);
        Drawn<SkinnedMeshRenderer>(Make(intro, "PennyHiResPrefabIntro/PennyBodyGeo"));
        Make(intro, "PennyHiResPrefabIntro/Character1_Hips");
        poof = Make(intro, "PennyHiResPrefabIntro/PennyPoofDisappear");
        // Starts inactive; ClickPromptIntoWorld checks it is active right after the click.
        poof.SetActive(false);

        var window = Make(intro, "GDPRWindow");
        board = Make(window, "GDPRBoard");
        board.AddComponent<Animator>();
        Label(board, "Text", "GDPR/Text");
        Button(board, "Checkbox", "GDPRCheckmark", -12f);
        Make(board, "Checkbox/VisualRoot/ScaleRoot").AddComponent<PulsateScale>();
        Drawn<MeshRenderer>(Make(board, "Checkbox/VisualRoot/ScaleRoot/UICheckedIconGeo"));
        Button(board, "AcceptButton", "GDPRAccept", 12f);
        Make(board, "AcceptButton/VisualRoot/CollectionUIPurchaseButtonGeo");
        Make(board, "AcceptButton/VisualRoot/CollectionUIPurchaseButtonGeoDisabled");
        // GDPRWindow gets the Backdrop root, the board's UIBoard, and Disclaimer and Logo to hide
        // while it is open.
        var gdpr = window.AddComponent<GDPRWindow>();
        gdpr.windowRoot = Make(window, "Backdrop");
        gdpr.uiBoard = board.AddComponent<UIBoard>();
        gdpr.hideWhenWindowOpen = new List<GameObject> { Make(intro, "Disclaimer"), Make(intro, "Logo") };
        intro.AddComponent<IntroScreen>();
    }

    /// <summary>The player's controller pointer, which the World scene holds (hidden until needed).</summary>
    static void BuildWorld()
    {
        Boot.AddMainCamera();
        var rig = new GameObject("ControllerPointer");
        rig.AddComponent<GvrArmModel>();
        Make(rig, "Wrist");
        Make(rig, "Pointer").AddComponent<LineRenderer>();
        Drawn<MeshRenderer>(Make(rig, "Reticle/ReticleMeshUI"));
        Drawn<MeshRenderer>(Make(rig, "Reticle/ReticleMeshGround"));
        var graphics = Make(rig, "Controller").AddComponent<ControllerGraphicsHandle>();
        graphics.chassis = Make(rig, "Controller/Chassis");
        graphics.touchIndicator = Make(rig, "Controller/Touch");
        var pointer = rig.AddComponent<ControllerPointer>();
        // Hidden at start and in the World state, as the World scene holds it.
        pointer.hideOnStart = true;
        pointer.startState = ControllerPointer.ControllerState.World;
    }

    /// <summary>Boots into Intro and delivers the title animation's loop event until World is loaded.</summary>
    static void BootToTitle()
    {
        // Prepare runs before the builders and the listener are registered and before Startup
        // loads; Intro must follow within 1200 steps.
        Boot.Prepare();
        Engine.OnSceneLoad("Intro", BuildIntro);
        Engine.OnSceneLoad("World", BuildWorld);
        Signals.sceneLoaded.Dispatched += name => lastLoaded = name;
        SceneManager.LoadScene("Startup");
        Assert.True(Engine.StepUntil(() => lastLoaded == "Intro", 1200));
        var intro = GameObject.Find("IntroScreen");
        Assert.Equal("Loading...", GameObject.Find("Loading").GetComponent<Text>().text);
        // At most 5 loops of 2 s each, so World must load within about 10 s of loop events.
        for (int loop = 0; loop < 5 && !SceneManager.GetSceneByName("World").isLoaded; loop++)
        {
            intro.SendMessage("ACB_OnLoop");
            Engine.StepSeconds(2f);
        }
    }

    static void PointAndClick(float yaw)
    {
        // Pitch and roll stay 0; two frames let the pointer settle before the click.
        GvrControllerInput.SetOrientation(Quaternion.Euler(0f, yaw, 0f));
        Engine.StepFrames(2);
        Click();
    }

    static void ClickPromptIntoWorld()
    {
        // The prompt must appear within 120 steps, with the consent board hidden. The click must
        // show the poof at once, and within 300 steps World must be active with Intro unloaded.
        Assert.True(Engine.StepUntil(() => prompt.activeInHierarchy, 120));
        Engine.Step();
        Assert.False(board.GetComponent<UIBoard>().IsShowing());
        Assert.Equal("Click to start", prompt.GetComponent<Text>().text);
        Click();
        Assert.True(poof.activeSelf);
        Assert.True(Engine.StepUntil(() => lastLoaded == "World", 300));
        Assert.Equal("World", SceneManager.GetActiveScene().name);
        Assert.False(SceneManager.GetSceneByName("Intro").IsValid());
    }

    [Fact]
    public void First_run_accepts_only_once_the_box_is_ticked_then_the_title_reaches_World()
    {
        if (Isolate()) return;
        BootToTitle();
        Assert.True(Engine.StepUntil(() => board.GetComponent<UIBoard>().IsShowing(), 300));
        Assert.Equal("We use analytics data.", board.transform.Find("Text").GetComponent<Text>().text);

        // Accepting before the box is ticked leaves the board up, the prompt hidden and consent
        // not given.
        PointAndClick(12f);
        Engine.StepSeconds(1f);
        Assert.True(board.GetComponent<UIBoard>().IsShowing());
        Assert.False(prompt.activeSelf);
        Assert.False(GDPRDialogStatus.HasAccepted());

        // Tick the box at -12, then accept at 12.
        PointAndClick(-12f);
        PointAndClick(12f);
        Assert.False(board.GetComponent<UIBoard>().IsShowing());
        Assert.Equal("accepted", PlayerPrefs.GetString("GDPR_User_viewed"));
        ClickPromptIntoWorld();
        // Continues in SecondRun, which expects no consent board.
        Restart(nameof(SecondRun));
    }

    public void SecondRun()
    {
        if (Isolate()) return;
        BootToTitle();
        ClickPromptIntoWorld();
    }

    [Fact]
    public void Localized_text_shows_the_table_string_in_the_locale_font_or_else_the_key()
    {
        if (Isolate()) return;
        Font original = new Font(), localeFont = new Font();
        var label = Label(new GameObject("Root"), "Prompt", "Intro/Prompt");
        label.GetComponent<Text>().font = original;
        label.GetComponent<Text>().fontSize = 20;
        var mesh = new GameObject("Mesh");
        mesh.AddComponent<TextMesh>();
        Set(mesh.AddComponent<LocalizedText>(), "stringID", "Intro/Missing");
        // en-US maps to localeFont at 1.25 scale, so the label's size 20 becomes 25. A key missing
        // from the table shows the key itself.
        var setting = new LocaleFonts.Settings { language = "en-US", font = localeFont, scale = 1.25f };
        Set(new GameObject("LocaleFonts").AddComponent<LocaleFonts>(), "languageSettings", new[] { setting });
        Engine.Step();
        var text = label.GetComponent<Text>();
        Assert.Equal(("Click to start", localeFont, 25), (text.text, text.font, text.fontSize));
        Assert.Equal("Intro/Missing", mesh.GetComponent<TextMesh>().text);

        // With no setting for "fr", the label shows its key and goes back to its own font at size
        // 20.
        Locale.Instance.SetLanguage("fr");
        label.GetComponent<LocalizedText>().UpdateText();
        label.GetComponent<LocalizedText>().UpdateFont();
        Assert.Equal(("Intro/Prompt", original, 20), (text.text, text.font, text.fontSize));
    }

    [Fact]
    public void A_device_in_a_mapped_country_whose_alternate_is_not_listed_gets_a_listed_table()
    {
        if (Isolate()) return;
        // Under the en-AU culture the prompt still resolves, and the chosen language ends up
        // en-US.
        InCulture("en-AU", () => Assert.Equal("Click to start", Locale.Instance.GetString("Intro/Prompt")));
        Assert.Equal("en-US", Locale.Instance.GetLanguage());
    }
}
