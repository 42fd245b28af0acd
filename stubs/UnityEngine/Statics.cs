// Stand-in for the Unity engine: Time, Screen, Application, Debug (to stderr), Input (the mouse
// as the host sets it) and an empty Random.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double exactTime;

        public static float deltaTime { get; private set; } = StandIn.FrameTime;

        public static float time => (float)exactTime;

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            // Each frame lasts exactly 1/60 s scaled by timeScale, so deltaTime and time are fixed
            // steps; Unity measures the real frame time.
            deltaTime = StandIn.FrameTime * timeScale;
            exactTime += deltaTime;
        }
    }

    public static class Screen
    {
        private static Rect? m_SafeArea;

        public static int width { get; set; } = 750;

        public static int height { get; set; } = 1334;

        public static Rect safeArea
        {
            get { return m_SafeArea ?? new Rect(0, 0, width, height); }
            set { m_SafeArea = value; }
        }
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "data");

        public static string productName { get; set; } = "Program";

        public static string version { get; set; } = "1.0";

        /// <summary>
        /// Quitting here destroys every root and clears the queues, with no OnApplicationQuit call
        /// and without ending the process, unlike a Unity player.
        /// </summary>
        public static void Quit() => StandIn.Quit();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message ?? "Null");

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogWarning(object message) => Log("Warning: " + message);

        public static void LogError(object message) => Log("Error: " + message);

        public static void LogException(Exception exception) => Log("Exception: " + exception);
    }

    public static class Input
    {
        private static bool pendingHeld;
        private static Vector3 pendingPosition;
        private static bool held;
        private static bool down;
        private static bool up;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        public static bool GetMouseButton(int button) => button == 0 && held;

        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        public static void SetMouse(bool held, Vector3 position)
        {
            pendingHeld = held;
            pendingPosition = position;
        }

        internal static void Advance()
        {
            down = pendingHeld && !held;
            up = !pendingHeld && held;
            held = pendingHeld;
            mousePosition = pendingPosition;
        }
    }

    public static class Random
    {
    }
}
