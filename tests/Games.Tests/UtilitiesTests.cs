using System.Collections.Generic;
using System.Linq;
using System.Text;
using FenlaBex;
using OTTUtils_1_0;
using PinyinDB_1_0;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public class UtilitiesTests
{
    [Fact]
    public void PinyinDB_ParsesASyllableAndWritesItBackWithItsToneMark()
    {
        var p = PinyinDB.ParsePinyin("xiǎng");
        // For this syllable the shown and stored medial and final agree, and the tone comes back
        // as the digit string "3".
        Assert.Equal(new[] { "x", "i", "i", "ang", "ang", "3" }, new[] { p.initial, p.medial, p.medial_show, p.final, p.final_show, p.tone });
        // The two conversions round-trip: a plain syllable with a tone digit becomes the marked
        // form and back.
        Assert.Equal("xiǎng", PinyinDB.PinyinToUnicode("xiang3"));
        Assert.Equal("xiang3", PinyinDB.UnicodeToPlain("xiǎng"));
    }

    [Fact]
    public void RequestUtil_PostsToTheBackendAndParsesTheAnswer_AndDownloadsAnImage()
    {
        using (new Stage())
        {
            var token = StandIn.Backend.OpenSession(new StandIn.Backend.Account { account_id = 777, is_paid = true });
            // Result only waits for the request to be built; sending happens on the next line, and
            // Until steps the engine until it is done.
            var req = RequestUtil.PostRequestAsync(CacheHelper.c_backend_url + "account_info", new { session_token = token }).Result;
            req.SendWebRequest();
            Assert.True(Stage.Until(() => req.isDone));
            var info = RequestUtil.ParseText<CacheHelper.AccountInfo>(req);
            Assert.Equal(777, info.account_id);
            Assert.True(info.is_paid);

            // The values hold '&', '+', '=' and spaces, so splitting the body on '&' and '='
            // yields exactly two fields only if every value was escaped.
            var form = RequestUtil.PostRequestFormAsync(CacheHelper.c_backend_url + "account_info", new { a = "1&b=2", c = "x+y z" }).Result;
            var fields = Encoding.UTF8.GetString(form.uploadHandler.data).Split('&').Select(f => f.Split('=')).ToDictionary(f => f[0], f => UnityWebRequest.UnEscapeURL(f[1]));
            Assert.Equal(new Dictionary<string, string> { ["a"] = "1&b=2", ["c"] = "x+y z" }, fields);

            var image = RequestUtil.DownloadImage(CacheHelper.c_backend_url + "images/star.png");
            Assert.True(Stage.Until(() => image.IsCompleted));
            Assert.Equal((3, 2), (image.Result.width, image.Result.height));
        }
    }

    [Fact]
    public void VersionRegister_AcceptedGoesOn_RefusedQuits()
    {
        using (var stage = new Stage())
        {
            VersionRegister.RegisterProject(AppConfig.targetPlatform, AppConfig.Version);
            // Single proves exactly one registration reached the backend, and its JSON carries the
            // platform and version string.
            Assert.Contains("\"version\":\"OTT4-1.0.2(Mi)\"", StandIn.Backend.Versions.Single());
            Assert.True(stage.Logged("登录成功"));
            Assert.False(Engine.QuitRequested);

            // With the refusal flag set, the same call logs the failure line and requests a quit,
            // which the accepted call did not.
            StandIn.Backend.RefuseVersionRegister = true;
            VersionRegister.RegisterProject(AppConfig.targetPlatform, AppConfig.Version);
            Assert.True(stage.Logged("登陆失败"));
            Assert.True(Engine.QuitRequested);
        }
    }

    [Fact]
    public void WinDiff_ShowsThePanelOfTheDifficulty_AndItsButtonClosesIt()
    {
        using (new Stage())
        {
            var win = Boot<WinDiff>();
            // Ok's Return reaches the panel's button only once a RowMajorNavi is attached as the
            // cursor navigation.
            Navigator.Do("AttachCursorNavi", win.GetComponent<RowMajorNavi>());
            // Difficulty 1 shows p1 alone and 2 shows p2 alone; each time Return closes the whole
            // window.
            win.SetDiff(1);
            Assert.True(win.p1.activeSelf && !win.p2.activeSelf);
            Ok();
            Assert.False(win.gameObject.activeSelf);

            win.SetDiff(2);
            Assert.True(!win.p1.activeSelf && win.p2.activeSelf);
            Ok();
            Assert.False(win.gameObject.activeSelf);
        }
    }

    [Fact]
    public void DragUI_ADragMovesTheContentWithinItsBounds_AndUndoPutsItBack()
    {
        using (new Stage())
        {
            var drag = Boot<DragUI>();
            var rt = drag.imgRect;
            var start = rt.anchoredPosition;
            RectTransform pressed = null;
            drag.DownPointerEvent.AddListener(r => pressed = r);
            // As the EventSystem sends them: screen positions, the canvas's middle at (960,540).
            var d = new PointerEventData(EventSystem.current) { position = start + new Vector2(980, 550) };
            // The canvas middle is (960,540), so the pointer grabs the content 20,10 pixels off
            // its anchor. The drag keeps that offset, so moving the pointer by (300,200) moves the
            // content by exactly (300,200).
            drag.OnPointerDown(d);
            d.position += new Vector2(300, 200);
            drag.OnDrag(d);
            Assert.Same(rt, pressed);
            Assert.Equal(start + new Vector2(300, 200), rt.anchoredPosition);
            // The Button is switched off while dragging, so the release after a drag is not a
            // click. It comes back one frame after pointer up and end drag.
            Assert.False(drag.GetComponent<Button>().interactable);
            // A further 2000 pixels left would take the content out of its bounds, and the
            // position stays where the last valid drag left it.
            d.position += new Vector2(-2000, 0);
            drag.OnDrag(d);
            Assert.Equal(start + new Vector2(300, 200), rt.anchoredPosition);
            drag.OnPointerUp(d);
            drag.OnEndDrag(d);
            Engine.Frame();
            Assert.True(drag.GetComponent<Button>().interactable);

            // Undo hands back the start position at once through back but moves the content over
            // 0.5 seconds, so it is still away until the engine has run that long.
            drag.Undo(0.5f, out var back);
            Assert.Equal(start, back);
            Assert.NotEqual(start, rt.anchoredPosition);
            Engine.Run(0.5f);
            Assert.Equal(start, rt.anchoredPosition);

            // With dragging off the button stays clickable.
            drag.canDrag = false;
            // With canDrag false the same press, drag and release sequence never disables the
            // Button.
            drag.OnPointerDown(d);
            drag.OnDrag(d);
            drag.OnPointerUp(d);
            Engine.Frame();
            Assert.True(drag.GetComponent<Button>().interactable);
        }
    }

    [Fact]
    public void DragUI_OnACanvasSeenThroughACamera_TheContentFollowsThePointer()
    {
        using (new Stage())
        {
            var drag = Boot<DragUI>();
            var rt = drag.imgRect;
            var start = rt.anchoredPosition;
            // The camera sees the canvas's pixels one to one.
            var canvas = drag.GetComponentInParent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = Camera.main;
            canvas.worldCamera.orthographicSize = 540;
            canvas.worldCamera.transform.position = new Vector3(960, 540, -10);
            // These are the same offsets as the screen-space test. Because the camera maps canvas
            // pixels one to one, the content must land on the same (300,200) shift.
            var d = new PointerEventData(EventSystem.current) { position = start + new Vector2(980, 550) };
            drag.OnPointerDown(d);
            d.position += new Vector2(300, 200);
            drag.OnDrag(d);
            Assert.Equal(start + new Vector2(300, 200), rt.anchoredPosition);
        }
    }

    [Fact]
    public void Follower_FollowsItsTargetWithTheOffset_InTheWorldAndOnTheCanvas()
    {
        using (new Stage())
        {
            Boot<Follower>();
            var target = GameObject.Find("Target").transform;
            var follower = GameObject.Find("Follower").GetComponent<Follower>();
            var label = (RectTransform)GameObject.Find("Label").transform;
            // With the target at (1,2) the follower sits at (1,0.67), an offset of -1.33 units.
            // The label is at 100 pixels per unit times (1,2), minus 80, giving (100,120).
            target.position = new Vector3(1, 2, 0);
            Engine.Frame();
            Assert.True(follower.transform.position == new Vector3(1, 0.67f, 0));
            // 100 canvas pixels to the world unit (the main camera's orthographic size 5.4).
            Assert.True(label.anchoredPosition == new Vector2(100, 120));

            // canFollow stops only the follower, which stays at (1,0.67). The label still tracks
            // the target at the origin, at (0,-80).
            follower.canFollow = false;
            target.position = Vector3.zero;
            Engine.Frame();
            Assert.True(follower.transform.position == new Vector3(1, 0.67f, 0));
            Assert.True(label.anchoredPosition == new Vector2(0, -80));
        }
    }

    [Theory]
    [InlineData("zhuang1", "zhuāng")]
    [InlineData("an4", "àn")]
    [InlineData("er2", "ér")]
    [InlineData("hao3", "hǎo")]
    [InlineData("gou1", "gōu")]
    [InlineData("gui4", "guì")]
    [InlineData("liu2", "liú")]
    [InlineData("bing3", "bǐng")]
    [InlineData("ju3", "jǔ")]
    [InlineData("quan2", "quán")]
    [InlineData("xue2", "xué")]
    [InlineData("lv4", "lǜ")]
    [InlineData("nue4", "nüè")]
    [InlineData("ma", "ma")]
    [InlineData("m", null)]
    [InlineData("gra1", null)]
    [InlineData("boa1", null)]
    [InlineData("ba5", null)]
    public void PinyinDB_Rules_InitialsFinalsTonesAndInvalidSyllables(string plain, string written)
    {
        // Null means the string is rejected as a syllable: a lone consonant, an unknown initial or
        // final, or a tone digit out of range.
        Assert.Equal(written, PinyinDB.PinyinToUnicode(plain));
        // ü is written back as v, so nue returns as nve, while lv already uses v.
        if (written != null) Assert.Equal(plain.Replace("nue", "nve"), PinyinDB.UnicodeToPlain(written));
    }

    static T Boot<T>() where T : Object
    {
        // Loads the Utilities scene instead of the normal start-up. One frame lets the scene's
        // objects run their start code before they are looked up.
        Player.Boot("Utilities");
        Engine.Frame();
        return Object.FindObjectOfType<T>();
    }

    static void Ok()
    {
        Input.Press(KeyCode.Return);
        Engine.Run(0.2f);
    }
}
