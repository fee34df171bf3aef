// Stand-in for the Unity engine's clocks (Time), log (Debug), Application, SystemInfo, Screen and
// QualitySettings. The frame loop advances the clocks by Engine.frameTime each frame.
using System;

namespace UnityEngine
{
    public static class Time
    {
        static float delta;
        static bool inFixedStep;
        static float levelLoadTime;

        public static float timeScale { get; set; }
        public static float fixedDeltaTime { get; set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedTime { get; private set; }
        public static int frameCount { get; private set; }
        internal static int fixedStepCount { get; private set; }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : delta; }
        }

        public static float timeSinceLevelLoad
        {
            get { return time - levelLoadTime; }
        }

        static Time()
        {
            ResetClocks();
        }

        internal static void ResetClocks()
        {
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            time = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = delta = levelLoadTime = 0f;
            frameCount = fixedStepCount = 0;
        }

        internal static void BeginFrame(float frameTime)
        {
            frameCount++;
            unscaledDeltaTime = frameTime;
            unscaledTime += frameTime;
            // Advances by the frame time it is given instead of reading the real clock as Unity
            // does, so it stays equal to unscaledTime.
            realtimeSinceStartup += frameTime;
            delta = frameTime * timeScale;
            time += delta;
        }

        internal static void BeginFixedStep()
        {
            inFixedStep = true;
            fixedTime += fixedDeltaTime;
            fixedStepCount++;
        }

        internal static void EndFixedStep()
        {
            inFixedStep = false;
        }

        internal static void LevelLoaded()
        {
            levelLoadTime = time;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild
        {
            get { return Engine.developmentBuild; }
        }

        /// <summary>
        /// Writes only to the console and ignores context, which Unity uses to highlight the object
        /// in the Editor.
        /// </summary>
        public static void Log(object message, Object context = null)
        {
            Console.WriteLine(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarning(object message, Object context = null)
        {
            Log("Warning: " + message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogError(object message, Object context = null)
        {
            Log("Error: " + message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogException(Exception exception, Object context = null)
        {
            Log("Exception: " + exception);
        }

        /// <summary>
        /// Draws nothing here, unlike Unity, which shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f)
        {
        }

        /// <summary>
        /// Does nothing, unlike Unity, which pauses the Editor.
        /// </summary>
        public static void Break()
        {
        }
    }

    public static class Application
    {
        /// <summary>
        /// Fixed at true, and isEditor is fixed at false, whatever the host does.
        /// </summary>
        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static int targetFrameRate { get; set; }

        public static void Quit()
        {
            PlayerPrefs.Save();
            Engine.quitRequested = true;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))); }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }

        public static string deviceModel
        {
            get { return "Stand-in device"; }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public class UnityException : System.Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
