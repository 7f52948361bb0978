/*
 * Checks framework services shared by all games, outside any single game. It covers the bundle
 * filter that maps common/ resources to a cached archive and a JsonMapper round trip of the game
 * table. It checks WisGlobal3 key lookups before and after Player.Boot. It also checks
 * DownloadManager's progress events, ordered result paths, shared requests and recovery after a
 * refused download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using FenlaBex;
using OTTUtils_1_0;
using UniRx;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
    [Fact]
    public void BundleFilters_CommonIsReadFromTheCachedBundle_AndOnlyOnOTT()
    {
        using (new Stage())
        {
            var filter = Assert.Single(AppConfig.GetBundleFilters());
            Assert.Equal("common/", filter.prefix);
            Assert.Equal(Tools.BundleFilter.StoreType.LocalFile, filter.store_type);
            Assert.Equal(Application.temporaryCachePath + "/OTT4/v1.0.1/res/common.ab", filter.url);

            // The zip is written at the filter's own url, and its entry path is the same one
            // loaded below.
            Directory.CreateDirectory(Path.GetDirectoryName(filter.url));
            using (var zip = ZipFile.Open(filter.url, ZipArchiveMode.Create))
                using (var w = new StreamWriter(zip.CreateEntry("Common/note.json").Open())) w.Write("[1,2]");
            // _bundle_filters is reassigned from GetBundleFilters before the load, so the load
            // goes through the filter just checked.
            Tools._bundle_filters = AppConfig.GetBundleFilters();
            Assert.Equal("[1,2]", Tools.LoadResourceByPath<TextAsset>("Common/note.json").text);

            AppConfig.target_duan = Target_Duan.YiDong;
            // The finally block puts target_duan back to OTT even when the assertion fails, so
            // later code still sees OTT.
            try { Assert.Empty(AppConfig.GetBundleFilters()); }
            finally { AppConfig.target_duan = Target_Duan.OTT; }
        }
    }

    [Fact]
    public void JsonMapper_ReadsTheGameTableAndWritesItBack()
    {
        var json = "{\"12\":{\"scene\":\"S\",\"name\":\"N\",\"res_prefix\":\"Abc/\"}}";
        var table = JsonMapper_1_0.JsonMapper.ToObject<Dictionary<string, Navigator.GameInfo>>(json);
        Assert.Equal("S", table["12"].scene);
        Assert.Equal("Abc/", table["12"].res_prefix);
        // pic is absent from the JSON and reads back as null.
        Assert.Null(table["12"].pic);
        // Writing the table to JSON and parsing it again must keep its fields.
        var again = JsonMapper_1_0.JsonMapper.ToObject<Dictionary<string, Navigator.GameInfo>>(JsonMapper_1_0.JsonMapper.ToJson(table));
        Assert.Equal("N", again["12"].name);
    }

    [Fact]
    public void WisGlobal3_WithoutAnInstanceGivesNullAndStillCallsBack_WithOneServesItsKeys()
    {
        using (var stage = new Stage())
        {
            // The non-null start value shows whether the callback ran: after WisDo it must hold
            // the callback's null argument.
            object got = "not called";
            Assert.Null(WisGlobal3.WisGet("PopupManager"));
            Assert.Null(WisGlobal3.WisDo("Reset", null, o => got = o));
            Assert.Null(got);
            Assert.True(stage.Logged("WisGlobal3 is required"));

            Player.Boot();
            Assert.IsType<PopupManager>(WisGlobal3.WisGet("PopupManager"));
            // Both play-mode keys resolve to the same object.
            Assert.Same(WisGlobal3.WisGet("playmode_single"), WisGlobal3.WisGet("playmode_double"));
            Assert.Null(WisGlobal3.WisGet("NoSuchPopup"));
            var mask = (GameObject)WisGlobal3.WisDo("Show:Mask");
            Assert.True(mask.activeSelf);
            WisGlobal3.WisDo("Hide:Mask");
            Assert.False(mask.activeSelf);
            WisGlobal3.WisSet("EyeCareTime", 15);
            Assert.Equal(15, WisGlobal3.WisGet("EyeCareTime"));
        }
    }

    [Fact]
    public void DownloadManager_SumsProgressAndGivesPathsInOrder_AndRetriesAFailure()
    {
        using (new Stage())
        {
            Player.Boot();
            var events = new List<DownloadManager.DownloadMultiEvent>();
            bool done = false;
            var assets = new[] { "OTT4/v1.0.1/res/common.ab", "OTT4/v1.0.1/scene/A.scene" };
            DownloadManager.DownloadMulti(assets).Subscribe(events.Add, () => done = true);
            Assert.True(Stage.Until(() => done));

            var progress = events.Where(e => e.progress != null).ToList();
            Assert.Equal(new[] { 0, 10001 }, progress[0].progress);
            // Progress is a two-entry array, and the last progress event must have both entries
            // equal.
            Assert.Equal(progress.Last().progress[0], progress.Last().progress[1]);
            // The final event lists one path per asset under temporaryCachePath, in request order.
            Assert.Equal(assets.Select(a => Path.Combine(Application.temporaryCachePath, a)), events.Last().paths);
            // Requesting the same asset twice gives the very same object.
            Assert.Same(DownloadManager.Download(assets[0]), DownloadManager.Download(assets[0]));
            string[] none = null;
            // No wait follows, so an empty request must deliver its empty paths before Subscribe
            // returns.
            DownloadManager.DownloadMulti(new string[0]).Subscribe(e => none = e.paths);
            Assert.Empty(none);

            StandIn.Backend.RefuseDownloads = true;
            Exception error = null;
            // With RefuseDownloads set, this download fails with an error. The same asset then
            // succeeds once the flag is cleared, so a failure does not stick to later requests.
            DownloadManager.Download("OTT4/v1.0.1/scene/B.scene").Subscribe(_ => { }, e => error = e);
            Assert.True(Stage.Until(() => error != null));
            StandIn.Backend.RefuseDownloads = false;
            string path = null;
            DownloadManager.Download("OTT4/v1.0.1/scene/B.scene").Subscribe(e => path = e.path);
            Assert.True(Stage.Until(() => path != null));
        }
    }
}
