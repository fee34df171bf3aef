// The start: does the engine's part. It creates the objects that the boot scene ("Startup")
// and the platform setup scene would hold, loads the boot scene (or, given a scene name, starts
// in that scene as BootIntoScene does), then runs the stand-in's frame loop, printing the log,
// until the initial scene is active.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    const float maxRunSeconds = 60f;

    public static int Main(string[] args)
    {
        if (args.Length > 0 && args[0].StartsWith("--"))
        {
            return Relay.Run(args);
        }
        string initialScene = args.Length > 0 ? args[0] : "Intro";
        Boot.Prepare();
        if (args.Length > 0)
        {
            Engine.OnSceneLoad(initialScene, () =>
            {
                Boot.AddMainCamera();
                new GameObject("BootIntoScene").AddComponent<BootIntoScene>();
            });
        }
        string lastLoaded = null;
        Signals.sceneLoaded.Dispatched += name => lastLoaded = name;
        SceneManager.LoadScene(args.Length > 0 ? initialScene : "Startup");

        bool reached = Engine.StepUntil(() => lastLoaded == initialScene, (int)(maxRunSeconds / Engine.frameTime));
        Engine.StepSeconds(2f);
        PlayerPrefs.Save();
        Debug.LogFormat("Host: active scene {0} after {1} frames", SceneManager.GetActiveScene().name, Time.frameCount);
        return reached ? 0 : 1;
    }
}

/// <summary>What the boot and platform setup scenes hold, and a main camera in each scene.</summary>
public static class Boot
{
    public static void Prepare()
    {
        Engine.Reset();
        Engine.OnSceneLoad("Startup", BuildStartup);
        Engine.OnSceneLoad("CardboardSetup", () => new GameObject("CardboardSceneModifier").AddComponent<CardboardSceneModifier>());
        Engine.OnSceneLoad("GearVRSetup", () => new GameObject("GearVRSceneModifier").AddComponent<GearVRSceneModifier>());
        foreach (var scene in new[] { "Warning", "Intro", "World" })
        {
            Engine.OnSceneLoad(scene, AddMainCamera);
        }
    }

    static void BuildStartup()
    {
        new GameObject("ZangiefStartup").AddComponent<ZangiefStartup>();
        new GameObject("ZangiefConfiguration").AddComponent<ZangiefConfiguration>();
        new GameObject("EventsConfiguration").AddComponent<BelvaNia.EventsConfiguration>();
        new GameObject("TrackingSelector").AddComponent<TrackingSelector>();
        new GameObject("GarteTro").AddComponent<GarteTro>();
        new GameObject("PauseHandler").AddComponent<PauseHandler>();
        new GameObject("GlobalFading").AddComponent<GlobalFading>();

        var switcher = new GameObject("SceneSwitcher");
        Child(switcher, "LoadingGameObject").SetActive(false);
        switcher.AddComponent<SceneSwitcher>();

        var controllerUI = new GameObject("ControllerUI");
        var status = Child(controllerUI, "ControllerStatus");
        foreach (var view in new[] { "DisconnectedStatus", "ScanningStatus", "ConnectingStatus", "ErrorStatus" })
        {
            Child(status, view);
        }
        status.SetActive(false);
        controllerUI.AddComponent<ControllerUI>().enabled = false;
    }

    public static void AddMainCamera()
    {
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
    }

    public static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }
}
