// Stand-in for UnityEngine's Application, Debug, SystemInfo, Screen (720x1280), Input (driven by the host) and Time
// (simulated: each Engine.Step advances 1/30 s, scaled by timeScale).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        internal static LogCallback logCallback;
        public static void RegisterLogCallback(LogCallback handler) => logCallback = handler;
        /// <summary>
        /// Prints the URL instead of opening it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[Application.OpenURL] " + url);
        public static void Quit() { Engine.QuitRequested = true; Console.WriteLine("[Application.Quit]"); }
        /// <summary>
        /// Fixed values, whatever the host runs on, where Unity reports the real platform and
        /// device.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsEditor;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
    }

    public static class Debug
    {
        static bool busy;
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
            if (busy || Application.logCallback == null) return;
            busy = true;
            // The stack trace is always empty here, whereas Unity passes one.
            try { Application.logCallback(text, "", type); } finally { busy = false; }
        }
    }

    public static class SystemInfo
    {
        // $TRIANGLE_DEVICE_ID if set (to simulate another device), else derived from the machine name.
        public static string deviceUniqueIdentifier => Environment.GetEnvironmentVariable("TRIANGLE_DEVICE_ID") is string s && s.Length > 0 ? s
            : Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
        public static DeviceType deviceType => DeviceType.Desktop;
    }

    public static class Screen
    {
        public static int width => 720;
        public static int height => 1280;
    }

    public static class Time
    {
        internal static double t, ut;
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = Engine.FrameTime;
        public static float deltaTime => Engine.FrameTime * timeScale;
        public static float unscaledDeltaTime => Engine.FrameTime;
        public static float time => (float)t;
        public static float realtimeSinceStartup => (float)ut;
        public static int frameCount { get; private set; }
        internal static void Advance() { frameCount++; t += timeScale / 30.0; ut += 1 / 30.0; }
        internal static void Reset() { t = ut = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = Engine.FrameTime; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        static bool held, downNext, upNext, down, up;
        static Vector3 pointer;
        // Host side: the next frame sees GetKeyUp(key) for that one frame.
        public static void PressKey(KeyCode key) => pending.Add(key);
        // Host side: the pointer (mouse button 0) moves to screenPosition, held or not; Down/Up on the frame it changes.
        public static void SetPointer(Vector3 screenPosition, bool held)
        {
            pointer = screenPosition;
            if (held != Input.held) { if (held) downNext = true; else upNext = true; Input.held = held; }
        }
        internal static void Begin() { keys.UnionWith(pending); pending.Clear(); down = downNext; up = upNext; downNext = upNext = false; }
        internal static void End() { keys.Clear(); down = up = false; }
        internal static void Reset() { pending.Clear(); End(); held = downNext = upNext = false; pointer = Vector3.zero; }
        public static bool GetKeyUp(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// Only button 0 is ever held here; Unity reports the other buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static Vector3 mousePosition => pointer;
        /// <summary>
        /// Scroll, tilt and touches are fixed at zero, so none of them ever reaches the game,
        /// unlike on a device.
        /// </summary>
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static Vector3 acceleration => Vector3.zero;
        public static int touchCount => 0;
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage { Chinese = 6, English = 10 }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum LogType { Error, Assert, Warning, Log, Exception }
}
