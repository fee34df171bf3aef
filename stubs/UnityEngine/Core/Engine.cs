// Stand-in for the Unity engine's player loop, plus the driver that only the host and the tests
// use: reset, step frames or seconds, register prefabs and scene contents.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public readonly int order;

        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }
    }

    public static class Engine
    {
        /// <summary>Unscaled seconds that one frame lasts.</summary>
        public static float frameTime = 1f / 60f;
        public static bool quitRequested;
        /// <summary>The player is a development build (Debug.isDebugBuild); by default a release build.</summary>
        public static bool developmentBuild;
        /// <summary>Runs after each FixedUpdate step (physics), after each Update (tweens) and on Reset.</summary>
        internal static event Action FixedStep, AfterUpdate, ResetEvent;

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<float, Object>> pendingDestroys = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static bool buildingAsset;

        class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public float repeat;
        }

        /// <summary>Clears every scene, object and clock and opens one empty, active scene.</summary>
        public static void Reset(string sceneName = "Untitled")
        {
            foreach (var root in SceneManager.AllScenes().SelectMany(s => s.roots.ToArray()).ToArray())
            {
                root.DestroyNow();
            }
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            sceneBuilders.Clear();
            Resources.prefabs.Clear();
            quitRequested = false;
            Time.ResetClocks();
            SceneManager.ResetScenes(sceneName);
            if (ResetEvent != null) ResetEvent();
        }

        /// <summary>Contents of a scene: run each time the scene loads, objects made in it land in that scene.</summary>
        public static void OnSceneLoad(string sceneName, Action build)
        {
            sceneBuilders[sceneName] = build;
        }

        internal static void BuildScene(string sceneName)
        {
            Action build;
            if (sceneBuilders.TryGetValue(sceneName, out build)) build();
        }

        /// <summary>Makes a prefab: an asset object that is never active itself; Instantiate copies it.</summary>
        public static GameObject NewPrefab(string name)
        {
            buildingAsset = true;
            try
            {
                return new GameObject(name);
            }
            finally
            {
                buildingAsset = false;
            }
        }

        /// <summary>Registers a prefab or other asset for Resources.Load under a path such as "Hammers/Default".</summary>
        public static void RegisterPrefab(string path, Object prefab)
        {
            Resources.prefabs[path] = prefab;
        }

        public static void StepFrames(int frames)
        {
            for (int i = 0; i < frames && !quitRequested; i++) Step();
        }

        /// <summary>Steps frames until this many unscaled seconds have passed.</summary>
        public static void StepSeconds(float seconds)
        {
            StepFrames(Mathf.CeilToInt(seconds / frameTime));
        }

        /// <summary>Steps until the condition holds; false if it did not within maxFrames.</summary>
        public static bool StepUntil(Func<bool> condition, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames && !quitRequested; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        /// <summary>One frame: fixed steps and physics, Start, Update, coroutines, Invoke, LateUpdate, tweens, end of frame, destroys.</summary>
        public static void Step()
        {
            Time.BeginFrame(frameTime);
            Input.BeginFrame();
            SceneManager.UpdateLoading();
            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.BeginFixedStep();
                SendPhase("FixedUpdate");
                if (FixedStep != null) FixedStep();
                ResumeCoroutines(Coroutine.Wait.FixedUpdate);
                Time.EndFixedStep();
            }
            RunStarts();
            SendPhase("Update");
            ResumeCoroutines(Coroutine.Wait.Frame);
            RunInvokes();
            SendPhase("LateUpdate");
            if (AfterUpdate != null) AfterUpdate();
            GUILayout.laidOut.Clear();
            SendPhase("OnGUI");
            ResumeCoroutines(Coroutine.Wait.EndOfFrame);
            RunDestroys();
        }

        static void RunStarts()
        {
            foreach (var b in behaviours.ToList())
            {
                if (b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                var start = FindMethod(b.GetType(), "Start");
                if (start == null) continue;
                var result = SafeInvoke(b, start, null) as IEnumerator;
                if (result != null) StartCoroutine(b, result, null);
            }
        }

        /// <summary>Sends a phase's message to the behaviours due when it begins; one disabled meanwhile is skipped.</summary>
        static void SendPhase(string message)
        {
            foreach (var b in behaviours.Where(b => b.started && b.isActiveAndEnabled).ToList())
            {
                if (b.isActiveAndEnabled) SendLifecycle(b, message);
            }
        }

        /// <summary>The device pauses (true) or resumes the app: OnApplicationPause to every active behaviour.</summary>
        public static void ApplicationPause(bool paused)
        {
            SendToActive("OnApplicationPause", paused);
        }

        /// <summary>The app gains (true) or loses its focus: OnApplicationFocus to every active behaviour.</summary>
        public static void ApplicationFocus(bool focus)
        {
            SendToActive("OnApplicationFocus", focus);
        }

        static void SendToActive(string message, bool value)
        {
            foreach (var b in behaviours.Where(b => b.isActiveAndEnabled).ToList()) SendLifecycle(b, message, value);
        }

        /// <summary>Adds a behaviour after those whose execution order is not later than its own.</summary>
        internal static void AddBehaviour(MonoBehaviour b)
        {
            int index = behaviours.FindLastIndex(other => other.executionOrder <= b.executionOrder);
            behaviours.Insert(index + 1, b);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
        }

        static void RunDestroys()
        {
            var due = pendingDestroys.Where(p => p.Key <= Time.time).ToList();
            foreach (var p in due)
            {
                pendingDestroys.Remove(p);
                if (p.Value) p.Value.DestroyNow();
            }
        }

        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        /// <summary>Finds a message method by name on the type or its bases, any visibility.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            }
            return methodCache[key] = found;
        }

        internal static void SendLifecycle(MonoBehaviour b, string message, params object[] args)
        {
            var method = FindMethod(b.GetType(), message);
            if (method != null && method.GetParameters().Length == args.Length) SafeInvoke(b, method, args);
        }

        /// <summary>Calls a script method; like the engine, an exception is logged and the loop goes on.</summary>
        internal static object SafeInvoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine(owner, routine, methodName);
            coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner && (match == null || match(c))).ToList())
            {
                c.Stop();
            }
        }

        static void ResumeCoroutines(Coroutine.Wait phase)
        {
            foreach (var c in coroutines.ToList())
            {
                if (!c.done && c.ReadyIn(phase)) c.Advance();
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (var entry in invokes.ToList())
            {
                if (entry.time > Time.time || !invokes.Contains(entry)) continue;
                if (entry.repeat > 0f) entry.time += entry.repeat;
                else invokes.Remove(entry);
                if (!entry.target || !entry.target.gameObject.activeInHierarchy) continue;
                var m = FindMethod(entry.target.GetType(), entry.method);
                if (m != null) SafeInvoke(entry.target, m, null);
            }
        }
    }
}
