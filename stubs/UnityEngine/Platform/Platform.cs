// Stand-in for Unity's Time, Application, Screen, Input, PlayerPrefs and Debug on a simulated Android player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    // Game time advances by FrameTime * timeScale per frame; real time by FrameTime (simulated, not the wall clock).
    public static class Time
    {
        internal static double s_Time, s_Real, s_LevelStart;
        static float s_Delta, s_Scale = 1f;
        static int s_Frame;

        internal static void Reset() { s_Time = s_Real = s_LevelStart = 0; s_Delta = 0; s_Scale = 1f; s_Frame = 0; }
        internal static void Advance()
        {
            s_Frame++;
            s_Real += Engine.FrameTime;
            s_Delta = Engine.FrameTime * s_Scale;
            s_Time += s_Delta;
        }
        internal static void LevelLoaded() { s_LevelStart = s_Time; }

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get { return s_Delta; } }
        public static float timeScale { get { return s_Scale; } set { s_Scale = Math.Max(0f, value); } }
        public static float unscaledDeltaTime { get { return s_Frame == 0 ? 0f : Engine.FrameTime; } }
        public static float realtimeSinceStartup { get { return (float)s_Real; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelStart); } }
        internal static int frameCount { get { return s_Frame; } }
    }

    public static class Application
    {
        /// <summary>
        /// isEditor and platform are fixed to a non-editor Android player here, whatever machine
        /// runs the code.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.DataDir); return Engine.DataDir; } }
        /// <summary>
        /// In this stub dataPath is the persistent data folder, whereas in Unity it is the game's
        /// own data folder.
        /// </summary>
        public static string dataPath { get { return persistentDataPath; } }
        public static int targetFrameRate { get; set; } = -1;
        public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.RequestLoad(levelName); }
        public static void Quit() { Engine.QuitRequested = true; }
        /// <summary>
        /// OpenURL and CaptureScreenshot do nothing here, whereas Unity opens the URL and writes a
        /// screenshot file.
        /// </summary>
        public static void OpenURL(string url) { }
        public static void CaptureScreenshot(string filename) { }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 720 by 1280 here, while Unity reports the device's real
        /// resolution.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public enum KeyCode
    {
        None = 0, Escape = 27,
        A = 97, D = 100, F = 102, G = 103, Q = 113, S = 115, W = 119, X = 120, Z = 122
    }

    // Scripted input: keys held by Engine.HoldKey for one frame, mouse button 0 set by Engine.Click.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_Pending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        internal static bool s_MouseDown, s_MouseUp;

        internal static void Reset() { s_Pending.Clear(); s_Down.Clear(); s_MouseDown = s_MouseUp = false; mousePosition = Vector3.zero; }
        internal static void BeginFrame() { s_Down.Clear(); s_Down.UnionWith(s_Pending); s_Pending.Clear(); }
        internal static void EndFrame() { s_Down.Clear(); }

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        /// <summary>
        /// Only button 0 is ever reported as pressed here, while Unity reports every mouse button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_MouseUp; }
        public static Vector3 mousePosition { get; internal set; }
    }

    // Ints and strings kept apart as Unity does; written at once to DataDir/playerprefs.txt, one "i|s key value" per line, escaped.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, KeyValuePair<char, string>> s_Values = new Dictionary<string, KeyValuePair<char, string>>();
        static string s_Loaded;

        static string FilePath { get { return Path.Combine(Engine.DataDir, "playerprefs.txt"); } }

        internal static void Reload()
        {
            s_Values.Clear();
            s_Loaded = FilePath;
            if (!File.Exists(s_Loaded)) return;
            foreach (string line in File.ReadAllLines(s_Loaded, Encoding.UTF8))
            {
                string[] p = line.Split('\t');
                if (p.Length == 3 && p[0].Length == 1) s_Values[Unescape(p[1])] = new KeyValuePair<char, string>(p[0][0], Unescape(p[2]));
            }
        }
        static void Ensure() { if (s_Loaded != FilePath) Reload(); }
        static void Save()
        {
            Directory.CreateDirectory(Engine.DataDir);
            var sb = new StringBuilder();
            foreach (var kv in s_Values) sb.Append(kv.Value.Key).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.Value)).Append('\n');
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
        }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
        static void Set(string key, char kind, string value) { Ensure(); s_Values[key] = new KeyValuePair<char, string>(kind, value ?? ""); Save(); }
        static string Get(string key, char kind) { Ensure(); return s_Values.TryGetValue(key, out var v) && v.Key == kind ? v.Value : null; }

        public static int GetInt(string key) { return int.TryParse(Get(key, 'i'), out int v) ? v : 0; }
        public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static string GetString(string key) { return Get(key, 's') ?? ""; }
        public static void SetString(string key, string value) { Set(key, 's', value); }
        public static bool HasKey(string key) { Ensure(); return s_Values.ContainsKey(key); }
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard error here rather than to Unity's console and player log.
        /// </summary>
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }
}
