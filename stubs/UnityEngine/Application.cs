// A plain stand-in for the Unity engine: application, time, input, logging and saved settings.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        /// <summary>
        /// Settable here, and set from --platform in Program.Main; in Unity, Application.platform
        /// is a read-only property that reports the running platform.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }

        /// <summary>Loads the scene that the host registered under this index, after the frame.</summary>
        public static void LoadLevel(int index) { Host.pendingLevel = index; }

        public static void Quit()
        {
            Host.Print("quit");
            Host.quitting = true;
        }
    }

    public static class Time
    {
        internal const float step = 0.02f;
        public static float timeScale = 1;
        public static float time { get; internal set; }
        /// <summary>
        /// Every frame lasts the fixed 0.02 s step scaled by timeScale, whereas Unity's deltaTime
        /// is the measured length of the last frame.
        /// </summary>
        public static float deltaTime { get { return step * timeScale; } }
        internal static float fixedDeltaTime { get { return step; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Print(message == null ? "Null" : message.ToString()); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public enum KeyCode { None = 0, Return = 13, Escape = 27, BackQuote = 96, B = 98, C = 99, L = 108, M = 109, N = 110, Q = 113, R = 114, S = 115, V = 118 }

    public struct Touch
    {
        public Vector2 position;
    }

    /// <summary>Answers from the host's key, axis and touch commands.</summary>
    public static class Input
    {
        internal static KeyCode pressed, released;
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Vector2? touch;

        public static bool GetKeyDown(KeyCode key) { return key == pressed; }
        public static bool GetKeyUp(KeyCode key) { return key == released; }
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0; }
        public static int touchCount { get { return touch == null ? 0 : 1; } }
        public static Touch[] touches { get { return touch is Vector2 p ? new[] { new Touch { position = p } } : new Touch[0]; } }
    }

    /// <summary>Kept in a plain file, playerprefs.txt in the working directory, written at each Set.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> values;
        const string file = "playerprefs.txt";

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(file) ? File.ReadAllLines(file).Where(l => l.Contains("="))
                        .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1)) : new Dictionary<string, string>();
                return values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            // The whole table is rewritten to the file on every Set, whereas Unity keeps changes
            // in memory until PlayerPrefs.Save or the application quits.
            File.WriteAllLines(file, Values.Select(p => p.Key + "=" + p.Value));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static string GetString(string key) { return Values.TryGetValue(key, out string v) ? v : string.Empty; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static void SetString(string key, string value) { Set(key, value); }
    }
}
