// Stand-in for Unity's runtime services (UnityEngine): virtual Time, Input from a queue of key
// presses (the TV remote), Debug to Engine.Output, Application, PlayerPrefs (kept in a file when
// Engine sets PrefsFile), Resources (registered by the player), a seeded Random, Screen, SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        static long s_frames;
        public static int frameCount => (int)s_frames;
        /// <summary>
        /// Frames times the engine's step, so timeScale has no effect on it here, unlike Unity,
        /// where time advances by the scaled delta each frame.
        /// </summary>
        public static float time => (float)(s_frames * (double)Engine.DeltaTime);
        public static float deltaTime => Engine.DeltaTime * timeScale;
        public static float unscaledDeltaTime => Engine.DeltaTime;
        public static float timeScale { get; set; } = 1;
        internal static void Advance() => s_frames++;
        internal static void Reset() { s_frames = 0; timeScale = 1; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        static readonly List<(int frame, KeyCode key, bool down)> s_queue = new List<(int, KeyCode, bool)>();
        static int s_free_frame;
        public static Vector3 mousePosition { get; set; }

        /// The remote: the key goes down on the next free frame and up on the frame after.
        public static void Press(KeyCode key)
        {
            int f = Math.Max(s_free_frame, Time.frameCount + 1);
            s_queue.Add((f, key, true));
            s_queue.Add((f + 1, key, false));
            s_free_frame = f + 2;
        }
        internal static void NextFrame()
        {
            s_down.Clear(); s_up.Clear();
            foreach (var e in s_queue.Where(e => e.frame <= Time.frameCount).ToList())
            {
                s_queue.Remove(e);
                if (e.down) { s_down.Add(e.key); s_held.Add(e.key); }
                else { s_up.Add(e.key); s_held.Remove(e.key); }
            }
        }
        internal static void Reset() { s_held.Clear(); s_down.Clear(); s_up.Clear(); s_queue.Clear(); s_free_frame = 0; mousePosition = Vector3.zero; }
        public static bool Busy => s_queue.Count > 0;

        public static bool GetKey(KeyCode k) => s_held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => s_down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => s_up.Contains(k);
        /// <summary>
        /// Mouse buttons, axes, named buttons and touches always read as idle here; Unity reports
        /// the devices' real state.
        /// </summary>
        public static bool GetMouseButton(int b) => false;
        public static bool GetMouseButtonDown(int b) => false;
        public static bool GetMouseButtonUp(int b) => false;
        public static float GetAxisRaw(string name) => 0;
        public static bool GetButtonDown(string name) => false;
        public static int touchCount => 0;
        public static bool mousePresent => false;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Menu = 319, Mouse0 = 323, Mouse1, Mouse2,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3,
    }

    public static class Debug
    {
        public static void Log(object m) => Engine.Output("log: " + m);
        /// <summary>
        /// The context is ignored; Unity uses it to link the message to that object in the Console.
        /// </summary>
        public static void Log(object m, Object context) => Log(m);
        public static void LogWarning(object m) => Engine.Output("warning: " + m);
        public static void LogWarning(object m, Object context) => LogWarning(m);
        public static void LogError(object m) => Engine.Output("error: " + m);
        public static void LogError(object m, Object context) => LogError(m);
        public static void LogException(Exception e) => Engine.Output("exception: " + e);
        public static void LogException(Exception e, Object context) => LogException(e);
        public static void Assert(bool c, object m = null) { if (!c) LogError("Assertion failed " + m); }
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        static string s_root = Path.Combine(Path.GetTempPath(), "ott-player");
        /// Where the caches live; the player and the tests set it.
        public static string DataRoot { get => s_root; set { s_root = value; } }
        public static string temporaryCachePath => Dir("cache");
        static string Dir(string n) { var d = Path.Combine(s_root, n); Directory.CreateDirectory(d); return d; }
        /// <summary>
        /// Fixed values here; Unity reports the real platform and the build settings.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isPlaying => true;
        public static string version => "1.0.2";
        public static string productName => "OTT4";
        /// <summary>
        /// Only sets the engine's flag and prints once; Unity shuts the player down.
        /// </summary>
        public static void Quit()
        {
            if (Engine.QuitRequested) return;
            Engine.QuitRequested = true;
            Engine.Output("quit");
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_prefs = new Dictionary<string, object>();
        /// When set, the prefs are read from and saved to this file (one "key\ttype\tvalue" a line).
        public static string File { get; set; }
        internal static void Reset()
        {
            s_prefs = new Dictionary<string, object>();
            if (File == null || !System.IO.File.Exists(File)) return;
            foreach (var line in System.IO.File.ReadAllLines(File))
            {
                var p = line.Split('\t');
                if (p.Length == 3) s_prefs[p[0]] = p[1] == "i" ? int.Parse(p[2]) : p[1] == "f" ? float.Parse(p[2], System.Globalization.CultureInfo.InvariantCulture) : (object)p[2];
            }
        }
        public static void SetInt(string k, int v) => s_prefs[k] = v;
        public static void SetFloat(string k, float v) => s_prefs[k] = v;
        public static void SetString(string k, string v) => s_prefs[k] = v;
        public static int GetInt(string k, int d = 0) => s_prefs.TryGetValue(k, out var v) && v is int i ? i : d;
        public static float GetFloat(string k, float d = 0) => s_prefs.TryGetValue(k, out var v) && v is float f ? f : d;
        public static string GetString(string k, string d = "") => s_prefs.TryGetValue(k, out var v) && v is string s ? s : d;
        public static bool HasKey(string k) => s_prefs.ContainsKey(k);
        public static void DeleteKey(string k) => s_prefs.Remove(k);
        public static void Save()
        {
            // With no file set nothing is kept; Unity writes the prefs to the platform's storage.
            if (File == null) return;
            System.IO.File.WriteAllLines(File, s_prefs.Select(kv => kv.Key + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t"
                + (kv.Value is float f ? f.ToString(System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString())));
        }
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.LoadResource(path);
        public static T Load<T>(string path) where T : Object
        {
            var o = Engine.LoadResource(path);
            if (o is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent(typeof(T)) as T;
            return o as T;
        }
        /// <summary>
        /// The type is ignored, unlike Unity, which loads only an asset of that type.
        /// </summary>
        public static Object Load(string path, Type t) => Engine.LoadResource(path);
    }

    public static class Random
    {
        /// <summary>
        /// Fixed seed 0 gives the same sequence each run, unlike Unity, which seeds itself at
        /// start.
        /// </summary>
        static System.Random s_rng = new System.Random(0);
        public static void InitState(int seed) => s_rng = new System.Random(seed);
        public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max);
        public static float Range(float min, float max) => min + (float)s_rng.NextDouble() * (max - min);
        public static float value => (float)s_rng.NextDouble();
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size; Unity reports the real display.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "stand-in-device";
        public static string deviceModel => "stand-in TV box";
        public static string deviceName => "stand-in";
        public static string operatingSystem => "Android OS (stand-in)";
        public static string processorType => "stand-in";
        public static int systemMemorySize => 2048;
        public static string graphicsDeviceName => "none";
        public static int graphicsMemorySize => 0;
    }
}

namespace UnityEngine.Assertions
{
    /// Stand-in for Unity's assertions: RootScene imports the namespace and calls nothing in it.
    public static class Assert
    {
    }
}
