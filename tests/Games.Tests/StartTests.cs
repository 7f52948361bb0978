using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void Start_PlaysLogoDownloadsChecksVersionReloginsAndLoadsRootScene()
    {
        using (var stage = new Stage())
        {
            // The token has to be in PlayerPrefs before Boot for the relogin to happen; account
            // 4321 is then expected in CacheHelper.s_account_info.
            var token = StandIn.Backend.OpenSession(new StandIn.Backend.Account { account_id = 4321 });
            PlayerPrefs.SetString("session_token", token);
            Player.Boot();
            var logo = Object.FindObjectOfType<Logo>();
            var slider = logo._slider;

            Assert.True(Stage.Until(() => Stage.Scene == "RootScene"));
            // The clock starts at zero with the fresh engine, so the scene may change only after
            // the logo's clip has played out.
            Assert.True(Time.time >= logo.au.clip.length);
            Assert.Equal(1, slider.fillAmount);
            foreach (var bundle in AppConfig.EssentialBundles)
                Assert.True(File.Exists(Path.Combine(Application.temporaryCachePath, bundle)));
            Assert.Contains("/ott/v1/check_version", StandIn.Backend.Requests);
            Assert.Equal(4321, CacheHelper.s_account_info.account_id);
            Assert.True(stage.Logged("Trace: 'login'"));
            Assert.Equal(new[] { "scene: Logo", "scene: EmptyScene", "scene: RootScene" }, stage.Lines.Where(l => l.StartsWith("scene:")));
        }
    }

    [Fact]
    public void Start_WithTheDownloadRefused_ShowsTheErrorThenQuits()
    {
        using (var stage = new Stage())
        {
            StandIn.Backend.RefuseDownloads = true;
            Player.Boot();

            Assert.True(Stage.Until(() => Stage.Popup("Error").activeSelf));
            float shown = Time.time;
            Assert.True(Stage.Until(() => Engine.QuitRequested));
            // The 1e-3 slack absorbs float rounding in the engine's summed frame times.
            Assert.True(Time.time - shown >= 3 - 1e-3);
            Assert.Equal("Logo", Stage.Scene);
        }
    }

    [Fact]
    public void Start_WithANewVersion_ShowsTheNoticeForItsClipThenRootScene()
    {
        using (var stage = new Stage())
        {
            StandIn.Backend.NewVersionNotice = "发现新版本 1.0.3";
            Player.Boot();
            var logo = Object.FindObjectOfType<Logo>();

            Assert.True(Stage.Until(() => logo.gengxin_panel.activeSelf));
            Assert.Equal("发现新版本 1.0.3", logo.genxin_tishi_text.text);
            Assert.Equal("gengxin", AudioSource.Played.Last());
            float shown = Time.time;
            Assert.True(Stage.Until(() => Stage.Scene == "RootScene"));
            // Timed from the moment the panel shows, RootScene must not load before the update
            // clip has run its full length.
            Assert.True(Time.time - shown >= logo._clip_gengxin.length - 1e-3);
        }
    }
}
