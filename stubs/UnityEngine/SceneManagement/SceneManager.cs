// Stand-in for the Unity engine's scene management: named scenes that load empty (or with what
// Engine.OnSceneLoad puts in them), single or additive, async with held activation, and unloading.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; }
        /// <summary>
        /// Held but never read in this stub; Unity uses it to order queued async operations.
        /// </summary>
        public int priority { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        public string name;
        public bool isLoaded;
        public readonly List<GameObject> roots = new List<GameObject>();
        public AsyncOperation loading;
        public LoadSceneMode mode;
    }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data == null ? null : data.name; }
        }

        public bool isLoaded
        {
            get { return data != null && data.isLoaded; }
        }

        public bool IsValid()
        {
            return data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            return data.roots.ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.data == b.data;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.data != b.data;
        }

        public override bool Equals(object other)
        {
            return other is Scene && (Scene)other == this;
        }

        public override int GetHashCode()
        {
            return data == null ? 0 : data.GetHashCode();
        }
    }

    public static class SceneManager
    {
        static readonly List<SceneData> scenes = new List<SceneData>();
        static SceneData active;
        static SceneData building;
        internal static SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void ResetScenes(string firstScene)
        {
            scenes.Clear();
            sceneLoaded = null;
            building = null;
            dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
            active = new SceneData { name = firstScene, isLoaded = true };
            scenes.Add(active);
        }

        internal static IEnumerable<SceneData> AllScenes()
        {
            return scenes.Concat(new[] { dontDestroyScene });
        }

        internal static SceneData CreationScene()
        {
            return building ?? active;
        }

        public static int sceneCount
        {
            get { return scenes.Count; }
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(scenes[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(scenes.FirstOrDefault(s => s.name == name));
        }

        public static Scene GetActiveScene()
        {
            return new Scene(active);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            active = scene.data;
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(sceneName, mode).progress = 0.9f;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation { allowSceneActivation = true };
            // Any name is accepted and queued in this stub. Unity rejects a scene name that is not
            // in the build settings.
            scenes.Add(new SceneData { name = sceneName, loading = op, mode = mode });
            return op;
        }

        /// <summary>Called by the frame loop: loading moves toward 0.9, then activates when allowed.</summary>
        internal static void UpdateLoading()
        {
            foreach (var scene in scenes.Where(s => s.loading != null).ToList())
            {
                var op = scene.loading;
                if (op.progress < 0.9f)
                {
                    op.progress = Mathf.Min(0.9f, op.progress + 0.3f);
                }
                else if (op.allowSceneActivation)
                {
                    Activate(scene);
                }
            }
        }

        static void Activate(SceneData scene)
        {
            if (scene.mode == LoadSceneMode.Single)
            {
                foreach (var other in scenes.Where(s => s != scene).ToList()) Unload(other);
            }
            building = scene;
            try
            {
                Engine.BuildScene(scene.name);
            }
            finally
            {
                building = null;
            }
            scene.isLoaded = true;
            GameObject.RefreshActive(scene.roots.ToArray());
            var op = scene.loading;
            scene.loading = null;
            op.progress = 1f;
            op.isDone = true;
            if (scene.mode == LoadSceneMode.Single || active == null) active = scene;
            Time.LevelLoaded();
            if (sceneLoaded != null) sceneLoaded(new Scene(scene), scene.mode);
        }

        public static bool UnloadScene(string sceneName)
        {
            var scene = scenes.FirstOrDefault(s => s.name == sceneName);
            if (scene == null) return false;
            // This stub unloads any named scene, even the only loaded one, which Unity refuses to
            // unload.
            Unload(scene);
            return true;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            // Returned already done, even for an unknown name. Unity unloads over later frames and
            // gives null when the scene cannot be unloaded.
            var op = new AsyncOperation { progress = 1f, isDone = true };
            UnloadScene(sceneName);
            return op;
        }

        static void Unload(SceneData scene)
        {
            scenes.Remove(scene);
            foreach (var root in scene.roots.ToArray()) root.DestroyNow();
            scene.isLoaded = false;
            scene.loading = null;
            if (active == scene) active = scenes.FirstOrDefault(s => s.isLoaded);
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            go.MoveToScene(scene.data);
        }
    }
}
