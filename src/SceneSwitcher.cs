/*
 * Loads scenes additively through a singleton coroutine and keeps a static set of permanent
 * scenes, which starts with "Startup". LoadTransient unloads every loaded scene outside that set
 * before loading. LoadPermanent registers the name first, so later transient loads keep that
 * scene. The coroutine holds activation until loading reaches 0.9 and dispatches
 * sceneLoadedButNotActive. It then activates the scene, makes it the active scene, dispatches
 * sceneLoaded and calls onDone. Tracking records the load time so the next load can report time
 * spent in the previous scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvbeDex;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneSwitcher : SingletonBehavior<SceneSwitcher>
{
	static HashSet<string> permanentScenes = new HashSet<string>(new[] { "Startup" });
	static string lastLevelLoadedName = string.Empty;

	GameObject loadingGameObject;

	static float lastLevelLoadTimeStamp;

	public override void Awake()
	{
		base.Awake();

		loadingGameObject = Find.ChildByName(this, "LoadingGameObject");
	}

	public static void LoadTransient(string sceneName, bool showLoadingObject = true, System.Action onDone = null)
	{
		CheckName(sceneName);

		// Names are collected first and unloaded in a second loop. This keeps the index loop over
		// sceneCount and GetSceneAt from being changed by unloads partway through.
		var scenesToUnload = new List<string>();
		Debug.LogFormat("Permanent scenes: {0}", string.Join(",", permanentScenes.ToArray()));
		for (int i = 0; i < SceneManager.sceneCount; i++)
		{
			var scene = SceneManager.GetSceneAt(i);
			if (!permanentScenes.Contains(scene.name))
			{
				Debug.LogFormat("Going to unload {0}", scene.name);
				scenesToUnload.Add(scene.name);
			}
			else
			{
				Debug.LogFormat("Not unloading {0}", scene.name);
			}
		}

		for (int i = 0; i < scenesToUnload.Count; i++)
		{
			Debug.LogFormat("Unloading {0}", scenesToUnload[i]);
			SceneManager.UnloadScene(scenesToUnload[i]);
		}

		LoadScene(sceneName, showLoadingObject, onDone);
	}

	public static void LoadPermanent(string sceneName)
	{
		CheckName(sceneName);
		MakePermanent(sceneName);
		LoadScene(sceneName, false);
	}

	static void LoadScene(string sceneName, bool showLoadingObject, System.Action onDone = null)
	{
		var instance = Instance;
		instance.StartCoroutine(instance.LoadAndInitialize(sceneName, showLoadingObject, onDone));
	}

	IEnumerator LoadAndInitialize(string sceneName, bool showLoadingObject, System.Action onDone = null)
	{
		// Done like this so that the loading is displayed as quickly as possible even when switching scenes immediately on app start.
		if (showLoadingObject)
		{
            loadingGameObject.SetActive(true);
            yield return null;
        }

        if (lastLevelLoadedName != string.Empty)
        {
            TrackLevelLeave(lastLevelLoadedName);
        }

        var asyncLoad = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
		asyncLoad.allowSceneActivation = false;

		// While allowSceneActivation is false, Unity's async progress stops at 0.9. This loop
		// therefore waits for loading to finish without activating the scene.
		while (asyncLoad.progress < 0.9f)
		{
			yield return null;
		}

		yield return null;

		var scene = SceneManager.GetSceneByName(sceneName);
		Debug.LogFormat("Loaded scene {0}: {1}", sceneName, scene.name);
		// Listeners to this signal run while the scene is loaded but still inactive.
		Signals.sceneLoadedButNotActive.Dispatch(sceneName);
        asyncLoad.allowSceneActivation = true;

        yield return null;

        // Activation finishes over later frames, so the loop polls isLoaded before the scene can
        // be made active.
        while (!scene.isLoaded)
        {
            yield return null;
        }

        if (showLoadingObject)
		{
			loadingGameObject.SetActive(false);
		}

        bool loaded = SceneManager.SetActiveScene(scene);
        // The name and timestamp update only when SetActiveScene succeeds. Otherwise the next
        // leave event still refers to the previously tracked scene.
        if(loaded)
        {
            TrackLevelLoad(sceneName);
        }

		Signals.sceneLoaded.Dispatch(sceneName);

		if (onDone != null) onDone();
	}

	public static void MakePermanent(string sceneName)
	{
		CheckName(sceneName);
		permanentScenes.Add(sceneName);
	}

	static void CheckName(string sceneName)
	{
	}

	static void TrackLevelLoad(string sceneName)
	{
		var trackingEvent = Tracking.Track(string.Format("rg_scene_load_{0}", sceneName));
        lastLevelLoadTimeStamp = Time.realtimeSinceStartup;
        lastLevelLoadedName = sceneName;
		trackingEvent.Submit();
	}

    static void TrackLevelLeave(string sceneName)
    {
		var trackingEvent = Tracking.Track(string.Format("rg_scene_unload_{0}", sceneName));
        // Seconds since the last successful TrackLevelLoad, measured in real time that is
        // unaffected by time scale.
        trackingEvent.AddParameter("time_spent_in_scene", Time.realtimeSinceStartup - lastLevelLoadTimeStamp);
		trackingEvent.Submit();
    }
}
