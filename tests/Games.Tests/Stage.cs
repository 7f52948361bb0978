// Each test starts the program afresh, as the player does: new engine, backend and data folder,
// and the app's static state as at process start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Stage : IDisposable
{
    public readonly List<string> Lines = new List<string>();
    public static readonly string Dir = Path.Combine(Path.GetTempPath(), "ott-tests-" + Environment.ProcessId);

    public Stage()
    {
        if (Directory.Exists(Dir)) Directory.Delete(Dir, true);
        Player.Setup(Dir, Lines.Add);
        CacheHelper.s_account_info = null;
        CacheHelper.s_session_token = null;
        CacheHelper.s_promotion = null;
        CacheHelper.s_trial_units = new HashSet<int>();
        CacheHelper.s_login_units = new HashSet<int>();
        ((IDictionary)typeof(DownloadManager).GetField("s_dict", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        foreach (var f in new[] { "s_game_info", "s_game_list_orig", "s_game_list", "s_promotion_bundle" })
            typeof(RootScene.RootScene).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(RootScene.RootScene).GetField("s_last_sel", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        typeof(OTTUtils_1_0.Promotion).GetField("s_is_first", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
    }

    /// Signs in an account that the test itself paid for, starts the program to the home screen,
    /// closes its first promotion and launches the game with the given id by its tile.
    public static Navigator.GameInfo Launch(int id)
    {
        var token = StandIn.Backend.OpenSession(new StandIn.Backend.Account { is_paid = true });
        PlayerPrefs.SetString("session_token", token);
        Player.Boot();
        Assert.True(Until(() => Scene == "RootScene"));
        Engine.Run(0.5f);
        Press(KeyCode.Escape);
        var home = UnityEngine.Object.FindObjectOfType<RootScene.RootScene>();
        var info = Navigator._cur_game;
        Click(home._unit_container.Cast<Transform>().First(t => t.Find("Button/icon").GetComponent<UnityEngine.UI.Image>().sprite.name == "game_" + id).Find("Button"));
        Assert.True(Until(() => Navigator._cur_game != info && Scene == Navigator._cur_game.scene));
        Engine.Run(1);
        Assert.True(Until(() => Popup("Loading")?.activeSelf == false));
        return Navigator._cur_game;
    }

    public static string Scene => SceneManager.GetActiveScene().name;

    /// A key of the remote, then half a second.
    public static void Press(KeyCode key)
    {
        Input.Press(key);
        Engine.Run(0.5f);
    }

    /// A key of the remote, then a tenth of a second.
    public static void Key(KeyCode k)
    {
        Input.Press(k);
        Engine.Run(0.1f);
    }

    /// Moves the cursor right until it is on the target, then clicks it.
    public static void Pick(Transform target, int tries = 8)
    {
        for (int i = 0; i < tries && Player.Focus()?.transform.IsChildOf(target) != true; i++) Key(KeyCode.RightArrow);
        Assert.True(Player.Focus()?.transform.IsChildOf(target) == true, "the cursor can't reach " + target.name);
        Key(KeyCode.Return);
    }

    /// Waits for the question to take input, with q stars done.
    public static void Ready(GameObject mask, int q)
    {
        Assert.True(Until(() => !mask.activeSelf));
        var stars = ((JinDuTiao_Controller)OTTUtils_1_0.WisGlobal3.WisGet("progressbar")).jindu_dian;
        Assert.Equal(q, stars.Cast<Transform>().Count(s => s.GetChild(0).gameObject.activeSelf));
    }

    /// The win screen, and no script error on the way.
    public static void Won()
    {
        Assert.True(Until(() => Popup("GameReplayPanel").activeSelf));
        Assert.Empty(Engine.Errors);
    }

    /// Launches the game by its tile, then five questions: each waits for the game's zhezhaoPanel
    /// to lift with q stars done and is answered by round(game, q); then the win screen.
    public static void Play<T>(int id, Action<T, int> round) where T : UnityEngine.Object
    {
        using (new Stage())
        {
            Launch(id);
            var c = UnityEngine.Object.FindObjectOfType<T>();
            for (int q = 0; q < 5; q++)
            {
                Ready(((dynamic)c).zhezhaoPanel, q);
                round(c, q);
            }
            Won();
        }
    }

    /// The remote's arrows toward the object until the cursor is on it, then OK.
    public static void Click(Transform t)
    {
        var mih = OTTUtils_1_0.WisGlobal3.WisGet("MultiInputHelper") as OTTUtils_1_0.MultiInputHelper;
        for (int i = 0; i < 30 && !(Player.Focus() != null && Player.Focus().transform.IsChildOf(t)); i++)
        {
            var d = (Vector2)OTTUtils_1_0.MultiInputHelper.GetScreenPos(t) - mih.GetPos();
            Press(Mathf.Abs(d.y) > Mathf.Abs(d.x) ? (d.y > 0 ? KeyCode.UpArrow : KeyCode.DownArrow) : (d.x > 0 ? KeyCode.RightArrow : KeyCode.LeftArrow));
        }
        Assert.True(Player.Focus() != null && Player.Focus().transform.IsChildOf(t), "the cursor can't reach " + t.name);
        Press(KeyCode.Return);
    }
    /// The value of a sum such as "3+5-2=", read left to right.
    public static int Eval(string sum) => Convert.ToInt32(new System.Data.DataTable().Compute(sum.TrimEnd('='), null));
    public static bool Until(Func<bool> cond, float seconds = 60) => Engine.RunUntil(cond, seconds);
    public bool Logged(string part) => Lines.Any(l => l.Contains(part));
    public static GameObject Popup(string name) => OTTUtils_1_0.WisGlobal3.WisGet(name) as GameObject;

    public void Dispose()
    {
        Engine.Reset();
        StandIn.Backend.Reset();
    }
}
