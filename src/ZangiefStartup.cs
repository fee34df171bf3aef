/*
 * Boots the game once per run. The first Start connects the event queues, keeps its own scene
 * loaded and loads the platform setup scene. It shows black through a temporary camera for two
 * frames, then loads the warning scene and waits up to four seconds or a click before loading the
 * initial scene. A static flag makes later copies of this component do nothing. StartWithScene
 * picks the initial scene and loads the boot scene additively to run this flow.
 */
using System.Collections;
using UnityEngine;
using EvbeDex;
using UnityEngine.SceneManagement;

public class ZangiefStartup : MonoBehaviour
{

    private const string bootScene = "Startup";
    private const string defaultInitialScene = "Intro";
    /// <summary>
    /// Static, so a value set by StartWithScene is still there when the boot scene's Start reads
    /// it.
    /// </summary>
    private static string initialScene = defaultInitialScene;

    const float warningDisplayTime = 4;

    static bool hasBooted = false;

    IEnumerator Start()
    {
        if (hasBooted)
        {
            yield break;
        }

        // Set before any yield, so another instance starting in the same frame also exits.
        hasBooted = true;

        Debug.LogFormat("Locale.Instance : {0}", Locale.Instance);

        SingleInstanceBehavior<BelvaNia.EventsConfiguration>.Instance.SetQueues(Signals.localQueue, Signals.remoteQueue);
        SingleInstanceBehavior<BelvaNia.EventsConfiguration>.Instance.StartLocal();

        SceneSwitcher.MakePermanent(gameObject.scene.name);

        ZangiefConfiguration config = ZangiefConfiguration.Instance;

        Debug.Log("Loading platform scene");
        // No default case: any other platform value loads no setup scene.
        switch (config.platform)
        {
            case ZangiefConfiguration.Platform.AndroidVR:
                SceneSwitcher.LoadPermanent("CardboardSetup");
                break;
            case ZangiefConfiguration.Platform.GearVR:
                SceneSwitcher.LoadPermanent("GearVRSetup");
                break;
        }

        // Temporarily use our own camera until we know a scene is loaded.
        var tempCamera = gameObject.AddComponent<Camera>();
        tempCamera.clearFlags = CameraClearFlags.SolidColor;
        tempCamera.backgroundColor = Color.black;

        // …and wait a few frames in case there is any setup left to do.
        yield return null;
        yield return null;

        // Show a special start-up-only warning, or some other content.
        bool showWarning = true;
        if (showWarning)
        {
            Universe.LoadScene("Warning", false);
            Destroy(tempCamera);
            SingleInstanceBehavior<ControllerUI>.Instance.enabled = true;
            // Wait for a button, or a timeout.
            float timeOut = Time.time + warningDisplayTime;
            // Time.time is scaled game time; a click ends the wait early.
            while (Time.time < timeOut)
            {
                if (SingleInstanceBehavior<GarteTro>.Instance.ButtonWasPressed(GarteTro.Button.Click))
                {
                    break;
                }
                yield return null;
            }
        }

        Debug.LogFormat("Loading initial scene {0}", initialScene);
        Universe.LoadScene(initialScene, false);

        if (!showWarning)
        {
            Destroy(tempCamera);
            SingleInstanceBehavior<ControllerUI>.Instance.enabled = true;
        }
    }

    public static bool HasBooted()
    {
        return hasBooted;
    }

    public static void StartWithScene(string sceneName)
    {
        initialScene = sceneName;
        // Additive, so the scenes already loaded stay.
        SceneManager.LoadScene(bootScene, LoadSceneMode.Additive);
    }
}
