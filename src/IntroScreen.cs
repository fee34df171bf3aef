using DarkTonic.MasterAudio;
using EvbeDex;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Manages the title sequence for the game, including all the very start-of-game actions like
/// loading World etc.
/// </summary>
public class IntroScreen : MonoBehaviour
{
    /// <summary>
    /// Description of the game panel
    /// </summary>
    GameObject disclaimer;

    /// <summary>
    /// Call to action panel
    /// </summary>
    GameObject prompt;

    /// <summary>
    /// Loading label - hides during the fade to black and back
    /// </summary>
    GameObject loadingLabel;

    Renderer backgroundRenderer;

    /// <summary>
    /// Material shared by both the dissolve and the background
    /// </summary>
    Material backgroundMaterial;

    /// <summary>
    /// Game title - hides when the game dissolves in
    /// </summary>
    GameObject logo;

    /// <summary>
    /// Game title for dissolve sequence
    /// </summary>
    GameObject logoDissolve;

    /// <summary>
    /// Penny character
    /// </summary>
    GameObject penny;

    SkinnedMeshRenderer pennyRenderer;

    /// <summary>
    /// Penny eyes - T1000 eyes, show afterwards
    /// </summary>
    GameObject pennyEyes;

    /// <summary>
    /// Penny's poof animation
    /// </summary>
    GameObject pennyPoof;

    const int backgroundRenderQueue = 6000;
    const int foregroundRenderQueue = 6010;

    enum State { Nothing, LoadingScene, FadingInBlur, ActivatingWorld, WaitingForGDPR, WaitingForClick, RevealingScene };
    State state;

    AsyncOperation loadSceneOperation;

    string nextScene = "World";

    GDPRWindow gdprWindow;

    int propertyIDAlpha;
    int propertyIDColorMultiplier;

    Animator myAnimator;
    bool fadeComplete;

    void Awake()
    {
        propertyIDAlpha = Shader.PropertyToID("alpha");
        propertyIDColorMultiplier = Shader.PropertyToID("colorMultiply");

        GameObject standIn = Find.ChildByName(this, "WorldStandIn");
        backgroundRenderer = Find.ComponentOnGameObject<Renderer>(this, standIn);
        backgroundMaterial = backgroundRenderer.material;

        gdprWindow = Find.ComponentOnChild<GDPRWindow>(this, "GDPRWindow");

        myAnimator = GetComponent<Animator>();

        SetRenderQueues();

        // Set up the prompt and get rid of it
        prompt = Find.ChildByName(this, "Canvas/Prompt");
        prompt.SetActive(false);

        // Get a reference to the loading label because that might change too.
        loadingLabel = Find.ChildByName(this, "Canvas/Loading");

        // Prepare disclaimer
        disclaimer = Find.ChildByName(this, "Disclaimer");

        // Set up the logo
        logo = Find.ChildByName(this, "Logo");
        logoDissolve = Find.ChildByName(this, "LogoDissolve");

        // Set up the pigeon in all his glory
        penny = Find.ChildByName(this, "PennyHiResPrefabIntro/PennyBodyGeo");
        pennyRenderer = Find.ComponentOnGameObject<SkinnedMeshRenderer>(this, penny);
        pennyEyes = Find.ChildByName(this, "PennyHiResPrefabIntro/Character1_Hips");
        pennyPoof = Find.ChildByName(this, "PennyHiResPrefabIntro/PennyPoofDisappear");

        // Make it all dissolve in - prepare the shader for this
        backgroundMaterial.SetFloat(propertyIDColorMultiplier, 0);
    }

    void Start()
    {
        if (!ZangiefStartup.HasBooted())
        {
            return;
        }

        // start async operation
        loadSceneOperation = SceneManager.LoadSceneAsync(nextScene, LoadSceneMode.Additive);
        loadSceneOperation.allowSceneActivation = false;
        state = State.LoadingScene;

        GarteTro.Instance.AddInputEventListener(GarteTro.Button.Click, InputPriorities.introScreen, OnClickButtonPressed);
    }

    void Update()
    {
        if (state == State.ActivatingWorld)
        {
            if (loadSceneOperation.isDone)
            {
                OnLoaded();
            }
        }
        else if (state == State.WaitingForGDPR)
        {
            // Wait until GDPR window hides
            if (!gdprWindow.IsShowing)
            {
                OnGDPRWindowHide();
            }
        }
    }

    GarteTro.CallbackResult OnClickButtonPressed()
    {
        if (state == State.WaitingForClick)
        {
            state = State.RevealingScene;

            prompt.SetActive(false);
            disclaimer.SetActive(false);

            StartCoroutine(RevealScene());

            // Play sounds
            MasterAudio.PlaySound3DAtTransformAndForget("PennySmoke", transform);
            MasterAudio.PlaySound3DAtTransformAndForget("Chimes", transform);
            MasterAudio.FadeOutAllOfSound("psyducktestIntroLoop", 1.0f);

            // Swap logo prefabs
            logo.SetActive(false);
            logoDissolve.SetActive(true);

            // Get rid of penny
            pennyRenderer.enabled = false;
            pennyEyes.SetActive(false);
            pennyPoof.SetActive(true);
        }

        return GarteTro.CallbackResult.Consumed;
    }

    // In-Scene callback
    public void ACB_OnLoop()
    {
        if (state == State.LoadingScene)
        {
            if (loadSceneOperation.progress == 0.9f)
            {
                OnReadyToActivate();
            }
            else
            {
                myAnimator.SetFloat("Rand", UnityEngine.Random.value);
            }
        }
    }

    void OnReadyToActivate()
    {
        StartCoroutine(ActivateScene());
    }

    public void FadeComplete()
    {
        fadeComplete = !fadeComplete;
    }

    IEnumerator ActivateScene()
    {
        fadeComplete = false;
        GlobalFading.Instance.FadeOut(FadeComplete);
        do
        {
            yield return new WaitForEndOfFrame();
        } while (fadeComplete == false);

        // The scene is loading - once it's loaded, the data will activate it.
        loadingLabel.SetActive(false);

        state = State.FadingInBlur;
        loadSceneOperation.allowSceneActivation = true;
        yield return null;

        // Fade in the background
        float color = backgroundMaterial.GetFloat(propertyIDColorMultiplier);
        while (color < 1)
        {
            color = Mathf.Min(1, color + Time.fixedDeltaTime);
            backgroundMaterial.SetFloat(propertyIDColorMultiplier, color);

            yield return null;
        }

        fadeComplete = false;
        GlobalFading.Instance.FadeIn(FadeComplete);
        do
        {
            yield return new WaitForEndOfFrame();
        } while (fadeComplete == false);

        state = State.ActivatingWorld;
    }

    void OnLoaded()
    {
        Debug.Log("World loaded");

        // Camera is just showing us the standin; we're leaving now.
        Camera camera = Camera.main;
        camera.gameObject.SetActive(false);

        // Allow systems to disable themselves
        Debug.LogFormat("Dispatching sceneLoadedButNotActive for {0}", nextScene);
        Signals.sceneLoadedButNotActive.Dispatch(nextScene);

        state = State.WaitingForGDPR;

        // Start the minigame music when we're done loading
        MasterAudio.PlaySound3DAndForget("psyducktestIntroLoop");
    }

    void OnGDPRWindowHide()
    {
        prompt.SetActive(true);
        state = State.WaitingForClick;
    }

    IEnumerator RevealScene()
    {
        Scene scene = SceneManager.GetSceneByName(nextScene);
        yield return null;
        bool loaded = SceneManager.SetActiveScene(scene);

        float alpha = backgroundMaterial.GetFloat(propertyIDAlpha);
        while (alpha > 0f)
        {
            alpha = Mathf.Max(0, alpha - Time.fixedDeltaTime);
            backgroundMaterial.SetFloat(propertyIDAlpha, alpha);

            yield return null;
        }

        Debug.LogFormat("Dispatching sceneLoaded for {0}", nextScene);

        // Allow systems to activate themselves
        Signals.sceneLoaded.Dispatch(nextScene);

        AsyncOperation unloaded = SceneManager.UnloadSceneAsync("Intro");
    }

    private void SetRenderQueues()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        foreach (Renderer renderer in renderers)
        {
            if (renderer != backgroundRenderer)
            {
                renderer.material.renderQueue = foregroundRenderQueue;
            }
        }
        backgroundMaterial.renderQueue = backgroundRenderQueue;
    }

    void OnDestroy()
    {
        GarteTro.RemoveInputEventListener(GarteTro.Button.Click, InputPriorities.introScreen, OnClickButtonPressed);
    }
}
