// Plain stand-in for Unity's engine (UnityEngine): Time, Input, Screen, Application, Debug, Random, Resources, WWW.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledD;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// There is no smoothing here, unlike Unity, which averages recent frames; this is just the
        /// current frame's deltaTime.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float time => (float)timeD;
        public static float unscaledTime => (float)unscaledD;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            timeD += deltaTime;
            unscaledD += dt;
            frameCount++;
        }
        internal static void ResetAll()
        {
            timeD = unscaledD = 0;
            deltaTime = unscaledDeltaTime = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    // The host sets the mouse (UnityHost.SetMouse); each frame derives the down/up edges from it. No touches here.
    public static class Input
    {
        internal static Vector3 hostPosition;
        internal static bool hostHeld;
        static bool held, down, up;
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => new Touch();
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        internal static void Advance()
        {
            down = hostHeld && !held;
            up = !hostHeld && held;
            held = hostHeld;
            mousePosition = hostPosition;
        }
        internal static void ResetAll()
        {
            hostHeld = held = down = up = false;
            hostPosition = mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720. Unity reports the real window or display size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }

    public static class Application
    {
        /// <summary>
        /// This always reports Android, unlike Unity, which reports the platform the player runs
        /// on, so platform checks in scripts always take the Android path.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string persistentDataPath => UnityHost.PersistentDataPath;
        public static void Quit() => Engine.quitCalled = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture));
    }

    public static class Random
    {
        /// <summary>
        /// The seed is fixed and Reseed restores it, so every run repeats the same sequence. Unity
        /// seeds its generator differently on each run.
        /// </summary>
        const int Seed = 20170601;
        static System.Random rng = new System.Random(Seed);
        internal static void Reseed() => rng = new System.Random(Seed);
        // int: max exclusive; float: both ends inclusive.
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static float Range(float min, float max) => min + (max - min) * (rng.Next(0, (1 << 24) + 1) / (float)(1 << 24));
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.assets.TryGetValue(path, out var a) ? a : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    // Nothing is fetched: a request is done at once.
    public class WWW
    {
        public WWW(string url) { }
        public bool isDone => true;
    }
}
