/*
 * Drives the boot sequence through real scene loads and checks the warning stage, its timing, a
 * click that shortens it, release-only cleanup and a fade out that overrides a pending fade in.
 * StartBoot records each name announced by the sceneLoaded signal in the static lastLoaded, which
 * the tests poll. Each test calls Isolate first, so lastLoaded starts unset in every run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : GameTest
{
    static string lastLoaded;

    static void StartBoot()
    {
        Boot.Prepare();
        Signals.sceneLoaded.Dispatched += name => lastLoaded = name;
        SceneManager.LoadScene("Startup");
    }

    [Fact]
    public void Boot_shows_the_warning_then_loads_Intro()
    {
        if (Isolate()) return;
        StartBoot();

        Assert.True(Engine.StepUntil(() => lastLoaded == "Warning", 600));
        Assert.True(SceneManager.GetSceneByName("CardboardSetup").isLoaded);
        Assert.NotNull(Object.FindObjectOfType<Camera>().GetComponent<CameraFade>());
        float warningShown = Time.time;

        Assert.True(Engine.StepUntil(() => lastLoaded == "Intro", 1200));
        // Measured in game time from the Warning load, the warning must last between four and six
        // seconds before Intro loads.
        Assert.InRange(Time.time - warningShown, 4f, 6f);
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        Assert.False(SceneManager.GetSceneByName("Warning").IsValid());
    }

    [Fact]
    public void A_click_ends_the_warning_early()
    {
        if (Isolate()) return;
        StartBoot();
        Assert.True(Engine.StepUntil(() => lastLoaded == "Warning", 600));
        Engine.StepSeconds(1.5f);
        float clicked = Time.time;

        Click();

        Assert.True(Engine.StepUntil(() => lastLoaded == "Intro", 600));
        // The click came 1.5 seconds into the warning. Intro arriving under 1.5 seconds later
        // keeps the whole warning under three seconds, below the four-second minimum of the
        // untouched sequence.
        Assert.True(Time.time - clicked < 1.5f);
    }

    [Fact]
    public void A_test_item_stays_in_a_development_build_only()
    {
        if (Isolate()) return;
        // Made while developmentBuild still holds the value Engine.Reset left. The test expects
        // that value to mean a release build, so the next step destroys this object.
        var release = new GameObject("ReleaseItem", typeof(DestroyIfRelease));
        Engine.developmentBuild = true;
        var development = new GameObject("DevelopmentItem", typeof(DestroyIfRelease));
        Engine.Step();

        Assert.True(release == null);
        Assert.True(development != null);
    }

    [Fact]
    public void A_fade_out_called_while_a_fade_in_waits_its_frames_ends_dark_and_reports_done()
    {
        if (Isolate()) return;
        var fading = new GameObject("GlobalFading").AddComponent<GlobalFading>();
        fading.alpha = 0f;
        bool done = false;
        fading.FadeIn(null);
        Engine.Step();
        // Called one step after FadeIn, while that fade is still pending. The final alpha of 1
        // shows that the fade out wins.
        fading.FadeOut(() => done = true);
        Engine.StepSeconds(2f);

        Assert.True(done);
        Assert.Equal(1f, fading.alpha);
    }
}
