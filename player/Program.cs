// The start: sets up the stand-ins, registers the prefabs and scenes, boots the first scene and
// runs frames on virtual time, reading the remote's keys from standard input and printing what
// happens and what the screen shows.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using OTTUtils_1_0;

public static class Player
{
    /// Fresh engine and backend stand-ins, the player's scenes, and the data kept in data_dir.
    public static void Setup(string data_dir, Action<string> output)
    {
        Directory.CreateDirectory(data_dir);
        Application.DataRoot = data_dir;
        PlayerPrefs.File = Path.Combine(data_dir, "prefs.txt");
        Engine.Output = output;
        Engine.Reset();
        StandIn.Backend.StateFile = Path.Combine(data_dir, "backend.json");
        StandIn.Backend.Reset();
        StandIn.Backend.Start(Path.Combine(AppContext.BaseDirectory, "Resources"));
        Scenes.Register();
    }

    public static void Boot(string scene = "Logo") => Engine.Boot(scene, typeof(Loader).Assembly);

    static readonly (string name, KeyCode key)[] s_keys =
    {
        ("up", KeyCode.UpArrow), ("down", KeyCode.DownArrow), ("left", KeyCode.LeftArrow), ("right", KeyCode.RightArrow),
        ("ok", KeyCode.Return), ("enter", KeyCode.Return), ("back", KeyCode.Escape),
    };
    const string c_help = "keys: up down left right ok back; commands: scan (a phone scans the login QR code), wait SECONDS, screen, quit";

    static int Main(string[] args)
    {
        string scene = "Logo", data = Path.Combine(Path.GetTempPath(), "ott-player");
        var backend = new System.Collections.Generic.List<Action>();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data") data = args[++i];
            else if (args[i] == "--refuse-downloads") backend.Add(() => StandIn.Backend.RefuseDownloads = true);
            else if (args[i] == "--new-version") { var notice = args[++i]; backend.Add(() => StandIn.Backend.NewVersionNotice = notice); }
            else scene = args[i];
        }
        // A game opens from its tile, behind the home screen's login and purchase checks.
        var contents = File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Common", "contents.json"));
        if (JsonMapper_1_0.JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, Navigator.GameInfo>>(contents).Values.Any(g => g.scene == scene))
        {
            Console.Error.WriteLine(scene + " is a game: games start from the home screen");
            return 2;
        }
        Setup(data, line => Console.WriteLine($"[{Time.time,8:F2}] {line}"));
        backend.ForEach(a => a());
        Console.WriteLine(c_help);
        Boot(scene);
        Run(120, () => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == (scene == "Logo" ? "RootScene" : scene));
        Run(1);
        PrintScreen();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            var key = s_keys.FirstOrDefault(k => k.name == words[0]);
            if (key.name != null)
            {
                Input.Press(key.key);
                Run(1);
            }
            else if (words[0] == "wait" && words.Length > 1 && float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var s)) Run(s);
            else if (words[0] == "quit") break;
            else if (words[0] == "scan")
            {
                var account = StandIn.Backend.ScanLogin();
                Console.WriteLine(account == 0 ? "no login QR code is waiting" : $"account {account} signed in on the phone");
                Run(2);
            }
            else if (words[0] != "screen") { Console.WriteLine(c_help); continue; }
            PrintScreen();
        }
        return 0;
    }

    static System.Collections.Generic.Dictionary<Text, string> s_shown = new System.Collections.Generic.Dictionary<Text, string>();

    /// Frames for the given time or until the condition holds, printing each text that appears
    /// or changes on screen.
    static void Run(float seconds, Func<bool> until = null)
    {
        for (int i = 0; i < Math.Round(seconds / Engine.DeltaTime) && !Engine.QuitRequested && !(until?.Invoke() ?? false); i++)
        {
            Engine.Frame();
            var shown = Shown().ToDictionary(t => t, t => t.text);
            foreach (var kv in shown.Where(kv => !s_shown.TryGetValue(kv.Key, out var old) || old != kv.Value))
                Console.WriteLine($"[{Time.time,8:F2}] text {PathOf(kv.Key.transform)}: {kv.Value.Replace("\n", " ")}");
            s_shown = shown;
        }
    }

    /// The active texts in hierarchy order and the object under the cursor.
    public static void PrintScreen()
    {
        Console.WriteLine($"[{Time.time,8:F2}] == screen: {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}");
        foreach (var t in Shown())
            Console.WriteLine($"           text {PathOf(t.transform)}: {t.text.Replace("\n", " ")}");
        var sprite = Focus()?.GetComponent<Image>()?.sprite;
        Console.WriteLine($"           focus: {PathOf(Focus()?.transform)}" + (sprite != null ? $" (picture {sprite.name})" : ""));
    }

    /// The texts on screen: active, not empty, their middle inside the screen and their masks.
    static System.Collections.Generic.IEnumerable<Text> Shown() => UnityEngine.Object.FindObjectsOfType<Text>().Where(t =>
    {
        if (t.text.Length == 0 || !(t.transform is RectTransform rt) || t.canvas == null) return false;
        var middle = EventSystem.ScreenRect(rt, t.canvas).center;
        return middle.x >= 0 && middle.x <= Screen.width && middle.y >= 0 && middle.y <= Screen.height && !EventSystem.Clipped(t, middle);
    });

    /// What the remote's cursor is on: the topmost graphic under it.
    public static GameObject Focus()
    {
        var mih = WisGlobal3.WisGet("MultiInputHelper") as MultiInputHelper;
        return mih == null ? null : EventSystem.RaycastTop(mih.GetPos());
    }

    public static string PathOf(Transform t) => t == null ? "(none)" : t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
}
