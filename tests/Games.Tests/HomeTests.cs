/*
 * Drives the home screen through Player.Boot and key presses, with StandIn.Backend setting trial
 * and login units, the resource directory and whether downloads are refused. Home brings the
 * screen up with its promotion dismissed and focus on the first tile. Tile, Focused and Shown read
 * the tile grid, the focused object and named subview popups. The tests cover tile order and arrow
 * movement, locked tiles and launching, finishing and leaving a game. They also cover a failed
 * download, quitting, unlocks from the account, bundle filters from the game table, the default
 * promotion and Back handling on the popup stack.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OTTUtils_1_0;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests
{
    /// The home screen, its first promotion closed and the cursor back on the first tile (the
    /// promotion puts the cursor in mouse mode until an arrow key is pressed).
    static RootScene.RootScene Home()
    {
        Player.Boot();
        // The home object is searched for only once RootScene is the current scene.
        Assert.True(Stage.Until(() => Stage.Scene == "RootScene"));
        Engine.Run(0.5f);
        var home = Object.FindObjectOfType<RootScene.RootScene>();
        // The promotion must be showing first, because Escape on a bare home screen opens the quit
        // question instead, as the Quit test shows.
        Assert.True(home.transform.Find("subviews/Promotion(Clone)/ad1").gameObject.activeSelf);
        Stage.Press(KeyCode.Escape);
        Stage.Press(KeyCode.RightArrow);
        Stage.Press(KeyCode.LeftArrow);
        return home;
    }
    static Transform Tile(RootScene.RootScene home, int i) => home._unit_container.GetChild(i);
    /// <summary>
    /// IsChildOf is also true for t itself, so focus on the tile's own object counts. A null focus
    /// gives false.
    /// </summary>
    static bool Focused(Transform t) => Player.Focus() != null && Player.Focus().transform.IsChildOf(t);
    static bool Shown(RootScene.RootScene home, string popup) => home.transform.Find("subviews/" + popup).gameObject.activeSelf;

    [Fact]
    public void Grid_PutsTrialThenLoginThenPaidTiles_AndTheArrowsMoveRowByRow()
    {
        using (new Stage())
        {
            // Unit 5 is a trial unit and unit 2 a login unit; the rest are paid.
            StandIn.Backend.TrialUnits = new List<int> { 5 };
            StandIn.Backend.LoginUnits = new List<int> { 2 };
            var home = Home();
            // Trial tiles come first, then login tiles, then paid ones in order. By the ids
            // launched in N1Tests, Jianyijian is unit 5, Bangmangzhaoshuitong 2, then
            // Bangmangzhaoshiwu 1 and Caifengmi 3.
            Assert.Equal(new[] { "Jianyijian", "Bangmangzhaoshuitong", "Bangmangzhaoshiwu", "Caifengmi" },
                home._unit_container.Cast<Transform>().Take(4).Select(t => t.Find("Button/title").GetComponent<Text>().text));
            Assert.True(Focused(Tile(home, 0)));

            Stage.Press(KeyCode.RightArrow);
            Assert.True(Focused(Tile(home, 1)));
            // Moving focus onto a tile plays its game voice, game_2 for unit 2.
            Assert.Equal("game_2", AudioSource.Played.Last());
            for (int i = 0; i < 3; i++) Stage.Press(KeyCode.DownArrow);
            // Three rows down from tile 1 lands on tile 16, so each row holds five tiles: 1 + 3 ×
            // 5 = 16.
            Assert.True(Focused(Tile(home, 16)));
            // Focusing a lower row scrolls the container upward.
            Assert.True(home._unit_container.localPosition.y > 0);
            for (int i = 0; i < 4; i++) Stage.Press(KeyCode.UpArrow);
            // Three presses return to the top row, and the fourth leaves the grid for the toolbar.
            Assert.True(Focused(home.transform.Find("subviews/toolbar")));
        }
    }

    [Fact]
    public void LockedTiles_SayWhyWithTheirVoice_AndLaunchNothing()
    {
        using (new Stage())
        {
            // Tile 0 is unit 1 (trial), tile 1 is unit 2 (login) and tile 2 is the first paid
            // unit.
            StandIn.Backend.TrialUnits = new List<int> { 1 };
            StandIn.Backend.LoginUnits = new List<int> { 2 };
            var home = Home();
            Stage.Press(KeyCode.RightArrow);
            Stage.Press(KeyCode.Return);
            // Enter on the login tile shows the popup named by this string, together with its
            // voice.
            Assert.True(Shown(home, "登录解锁更多课程"));
            Assert.Equal("need_login", AudioSource.Played.Last());
            Stage.Press(KeyCode.Escape);
            Stage.Press(KeyCode.RightArrow);
            Stage.Press(KeyCode.Return);
            Assert.True(Shown(home, "购买解锁更多课程"));
            Assert.Equal("need_buy", AudioSource.Played.Last());
            // The lock icon shows on the paid tile but not on the trial tile.
            Assert.True(Tile(home, 2).Find("Button/suo").gameObject.activeSelf);
            Assert.False(Tile(home, 0).Find("Button/suo").gameObject.activeSelf);
            Engine.Run(2);
            // The scene is still RootScene afterwards, so neither locked tile launched anything.
            Assert.Equal("RootScene", Stage.Scene);
        }
    }

    [Fact]
    public void APlayableTile_ShowsLoading_DownloadsItsScene_LoadsItAndStartsTheGame()
    {
        using (var stage = new Stage())
        {
            var home = Home();
            bool loading = false;
            Input.Press(KeyCode.Return);
            // loading is or-ed on every poll, so a Loading popup seen at any point counts even if
            // it has hidden again by the time the scene matches.
            Assert.True(Stage.Until(() => (loading |= Stage.Popup("Loading").activeSelf) && Stage.Scene == "OTT_Bangmangzhaoshiwu_1_0"));
            Assert.True(Stage.Until(() => !Stage.Popup("Loading").activeSelf));
            // The scene arrives from the backend as a bundle requested at this path.
            Assert.Contains("/ott/v1/bundles/OTT4/v1.0.1/scene/OTT_Bangmangzhaoshiwu_1_0.scene", StandIn.Backend.Requests);
            Assert.True(stage.Logged("Trace: 'game_start'"));
            // The game counts as started once its controller exists and its zhezhaoPanel is off.
            // The ?. operator keeps the check false while no controller is loaded yet.
            Assert.True(Stage.Until(() => Object.FindObjectOfType<OTT_Bangmangzhaoshiwu_1_0.BMZSW_Controller>()?.zhezhaoPanel.activeSelf == false));
        }
    }

    [Fact]
    public void TheEndOfAGame_WinsThenOffersReplay_LeftPlaysAgain_RightGoesHome_BackAsksToLeave()
    {
        using (var stage = new Stage())
        {
            Home();
            Stage.Press(KeyCode.Return);
            Assert.True(Stage.Until(() => Stage.Scene == "OTT_Bangmangzhaoshiwu_1_0" && !Stage.Popup("Loading").activeSelf));
            // Navigator.Next brings the game to its end, after which the Mask popup and a GameWin
            // object must appear.
            Navigator.Next();
            Engine.Run(0.1f);
            Assert.True(Stage.Popup("Mask").activeSelf);
            Assert.NotNull(GameObject.Find("GameWin(Clone)"));
            var replay = Stage.Popup("GameReplayPanel").transform;
            Assert.True(Stage.Until(() => replay.gameObject.activeSelf, 3));
            Stage.Click(replay.Find("ButtonLeft"));
            // Replay reloads the same scene, which shows as a second "scene:" log line for it.
            Assert.True(Stage.Until(() => stage.Lines.Count(l => l == "scene: OTT_Bangmangzhaoshiwu_1_0") == 2 && !Stage.Popup("Loading").activeSelf));

            Navigator.Next();
            Assert.True(Stage.Until(() => replay.gameObject.activeSelf, 3));
            Stage.Click(replay.Find("ButtonRight"));
            Assert.True(Stage.Until(() => Stage.Scene == "RootScene" && !Stage.Popup("Loading").activeSelf));

            Stage.Press(KeyCode.Return);
            Assert.True(Stage.Until(() => Stage.Scene == "OTT_Bangmangzhaoshiwu_1_0" && !Stage.Popup("Loading").activeSelf));
            Engine.Run(1);
            // Escape during a game opens GamePanel, whose right button returns home.
            Stage.Press(KeyCode.Escape);
            var leave = Stage.Popup("GamePanel").transform;
            Assert.True(leave.gameObject.activeSelf);
            Stage.Click(leave.Find("ButtonRight"));
            Assert.True(Stage.Until(() => Stage.Scene == "RootScene" && !Stage.Popup("Loading").activeSelf));
        }
    }

    [Fact]
    public void AGameWhoseDownloadFails_ShowsTheErrorThenGoesHome()
    {
        using (var stage = new Stage())
        {
            var home = Home();
            // Downloads are refused before Enter, so the first game's scene bundle fails.
            StandIn.Backend.RefuseDownloads = true;
            Stage.Press(KeyCode.Return);
            Assert.True(Stage.Until(() => Stage.Popup("Error").activeSelf));
            // The error popup must hide and the home object be rebuilt in RootScene.
            Assert.True(Stage.Until(() => !Stage.Popup("Error").activeSelf && Stage.Scene == "RootScene" && Object.FindObjectOfType<RootScene.RootScene>() != null));
            Assert.True(stage.Logged("LoadScene \"OTT_Bangmangzhaoshiwu_1_0\" failed"));
        }
    }

    [Fact]
    public void Quit_AsksFirst_NoClosesTheQuestion_YesSaysGoodbyeAndEnds()
    {
        using (new Stage())
        {
            var home = Home();
            Stage.Press(KeyCode.Escape);
            Assert.True(Shown(home, "确认退出程序"));
            Assert.Equal("quit_confirm", AudioSource.Played.Last());
            // Enter with no arrow press only closes the question, while Left then Enter below
            // quits, so the arrow decides between the two choices.
            Stage.Press(KeyCode.Return);
            Assert.False(Shown(home, "确认退出程序"));
            Assert.False(Engine.QuitRequested);

            Stage.Press(KeyCode.Escape);
            Stage.Press(KeyCode.LeftArrow);
            Stage.Press(KeyCode.Return);
            Assert.Equal("bye", AudioSource.Played.Last());
            // The goodbye voice plays at once, and the quit request is then waited for.
            Assert.True(Stage.Until(() => Engine.QuitRequested, 2));
        }
    }

    [Fact]
    public void UnitType_FollowsTheAccount_PaidTrialLoginAndPerms()
    {
        using (new Stage())
        {
            // Same units as before: tile 0 is trial, tile 1 login, tiles 2 and 3 paid.
            StandIn.Backend.TrialUnits = new List<int> { 1 };
            StandIn.Backend.LoginUnits = new List<int> { 2 };
            var home = Home();
            bool Locked(int i) => Tile(home, i).Find("Button/suo").gameObject.activeSelf;
            Color Icon(int i) => Tile(home, i).Find("Button/icon").GetComponent<Image>().color;
            Assert.Equal(new[] { false, false, true, true }, Enumerable.Range(0, 4).Select(Locked));
            Assert.Equal(Color.white, Icon(0));
            // The login tile is unlocked, but its icon stays gray until account info is set below.
            Assert.Equal(Color.gray, Icon(1));

            // perms lists unit 4, which unlocks tile 3 alone once SyncUnits refreshes the tiles.
            CacheHelper.s_account_info = new CacheHelper.AccountInfo { perms = new List<int> { 4 } };
            home.SyncUnits();
            Assert.Equal(new[] { false, false, true, false }, Enumerable.Range(0, 4).Select(Locked));
            Assert.Equal(Color.white, Icon(1));

            CacheHelper.s_account_info.is_paid = true;
            home.SyncUnits();
            // A paid account leaves no tile locked among the first 71.
            Assert.DoesNotContain(true, Enumerable.Range(0, 71).Select(Locked));
        }
    }

    [Fact]
    public void BundleFilters_ComeFromTheGameTable_WithOneTrailingSlashStripped()
    {
        using (new Stage())
        {
            var dir = Path.Combine(Stage.Dir, "resources");
            Directory.CreateDirectory(Path.Combine(dir, "Common"));
            // Game 7 has res_prefix "Abc/" and game 8 an empty prefix; game_list orders 8 before
            // 7.
            File.WriteAllText(Path.Combine(dir, "Common", "contents.json"),
                "{\"7\":{\"scene\":\"S\",\"name\":\"N\",\"res_prefix\":\"Abc/\"},\"8\":{\"scene\":\"T\",\"name\":\"M\",\"res_prefix\":\"\"}}");
            File.WriteAllText(Path.Combine(dir, "Common", "game_list.json"), "[8,7]");
            StandIn.Backend.ResourceDir = dir;
            Home();
            var filter = FenlaBex.Tools._bundle_filters.Last();
            // There are two filters, the common one and the one for "Abc/", so the game with an
            // empty prefix adds none.
            Assert.Equal(2, FenlaBex.Tools._bundle_filters.Count);
            // The prefix is lowercased, and the archive name drops its trailing slash: "abc/"
            // gives abc.ab.
            Assert.Equal("abc/", filter.prefix);
            Assert.Equal(Application.temporaryCachePath + "/OTT4/v1.0.1/res//abc.ab", filter.url);
        }
    }

    [Fact]
    public void APromotionBundleWithoutItsPrefab_TheDefaultPromotionShows()
    {
        using (new Stage())
        {
            CacheHelper.s_promotion = Path.Combine(Stage.Dir, "promotion.ab");
            // This creates an empty archive, so the promotion bundle holds no prefab. Home's own
            // assertion that ad1 shows is the whole check.
            using (System.IO.Compression.ZipFile.Open(CacheHelper.s_promotion, System.IO.Compression.ZipArchiveMode.Create)) { }
            Home();
        }
    }

    [Fact]
    public void PopupStack_BackHidesTheTopUnlessItPreventsBack_ThenShowsTheDefault()
    {
        using (new Stage())
        {
            Player.Boot();
            var replay = Stage.Popup("GameReplayPanel").transform;
            var mask = Stage.Popup("Mask").transform;
            // Only replay gets priority 1, and GetPopups then lists mask before replay even though
            // replay was shown first.
            replay.GetComponent<Popup>()._priority = 1;
            PopupManager.ShowPopup(replay);
            PopupManager.ShowPopup(mask);
            Assert.Equal(new[] { mask, replay }, PopupManager.GetPopups());

            // DefaultBack hides replay here.
            PopupManager.GetInstance().DefaultBack();
            Assert.False(replay.gameObject.activeSelf);
            replay.GetComponent<Popup>()._preventBack = true;
            PopupManager.ShowPopup(replay);
            // With _preventBack set, CanHide(true) refuses while CanHide(false) still allows
            // hiding.
            Assert.False(PopupManager.CanHide(true));
            Assert.True(PopupManager.CanHide(false));
            PopupManager.HidePopup(replay, "no");
            PopupManager.HidePopup(mask, "no");
            // With both popups hidden, Back falls through to the default and shows GamePanel.
            PopupManager.GetInstance().DefaultBack();
            Assert.True(Stage.Popup("GamePanel").activeSelf);
        }
    }
}
