// The prefabs and scenes of the Unity project, built in code: the objects and wired fields each
// script needs, found from its fields and its Find/GetChild calls. Art is blank; clips have a
// length.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using OTTUtils_1_0;

public static partial class Scenes
{
    public static void Register()
    {
        Engine.RegisterResource("WisGlobal3", WisGlobal3);
        // The EmptyScene builder creates no objects, so loading that scene leaves nothing in it.
        Engine.RegisterScene("EmptyScene", () => { });
        Engine.RegisterScene("Logo", Logo);
        Engine.RegisterScene("RootScene", RootScene);
        // Game batches register after the shared scenes; none of their registrations are made
        // until Register itself is called.
        RegisterN1(); RegisterN2(); RegisterN3(); RegisterW1(); RegisterW2();
        RegisterA1(); RegisterA2(); RegisterD1(); RegisterD2(); RegisterP(); RegisterUtilities();
    }

    // Each batch of games registers its scenes in its own file under player/Games/.
    static partial void RegisterN1();
    static partial void RegisterN2();
    static partial void RegisterN3();
    static partial void RegisterW1();
    static partial void RegisterW2();
    static partial void RegisterA1();
    static partial void RegisterA2();
    static partial void RegisterD1();
    static partial void RegisterD2();
    static partial void RegisterP();
    static partial void RegisterUtilities();

    /// The global services: WisGlobal3 with WisGlobal3_OTT as its first child.
    static GameObject WisGlobal3()
    {
        var root = new GameObject("WisGlobal3");
        root.AddComponent<WisGlobal3>();
        var ott = new GameObject("WisGlobal3_OTT").transform;
        // Passing false to SetParent keeps the child's local position and scale as created instead
        // of adjusting them to keep its world placement under the root.
        ott.SetParent(root.transform, false);
        var g = Build.Add<WisGlobal3_OTT>(ott);
        Build.Audio(ott);
        Build.Camera(ott);

        var canvas1 = Build.Canvas("Canvas1", 50, ott);
        // The stars object gets its own audio source and a half-second "tan" clip wired into its
        // fields.
        var pb = Build.Stars(canvas1, "Jindutiao_Parent");
        pb._audio = Build.Audio(pb.transform);
        pb._clip_tan = Build.Clip("tan", 0.5f);
        Build.Button(canvas1, "playagain", 860, 440, 120, 120, active: false);
        var adaptors = Build.Node(canvas1, "Adaptors", 700, 440, active: false);
        Build.Add<Button>(adaptors);
        Build.Add<Toggle>(adaptors);
        Build.Add<EmbeddedWebServer>(adaptors);
        Build.Add<QRCodePanel>(adaptors);
        Build.Add<ParentPanel>(adaptors);
        Build.Add<OTTUtils_1_0.PlayMode>(adaptors);
        // The QR code picture sits under qrcode/code and has raycastTarget off, which in Unity's
        // graphic raycasting keeps it from being hit under the cursor.
        Build.Add<RawImage>(Build.Node(Build.Node(adaptors, "qrcode"), "code")).raycastTarget = false;
        Build.Node(adaptors, "tip");
        Build.Text(adaptors, "ip");
        Build.Node(adaptors, "scan");
        Build.Node(adaptors, "switch_ip");

        var popups = Build.Canvas("Popups", 100, ott);
        Build.Text(Build.Image(popups, "Error", 0, 0, 1920, 1080, false).transform, "Text", "加载失败，请检查网络");
        var loading = Build.Image(popups, "Loading", 0, 0, 1920, 1080, false).transform;
        // A Filled image draws only part of itself by its fill amount, which is what lets
        // "progress" show how far loading has gone inside its 1000 by 40 bar.
        Build.Image(Build.Image(loading, "ProgressBar", 0, -300, 1000, 40).transform, "progress", 0, 0, 1000, 40).type = Image.Type.Filled;
        Build.Text(loading, "Text", "", 0, -360);
        Build.Image(popups, "Mask", 0, 0, 1920, 1080, false);
        Dialog(popups, "GameReplayPanel", "真棒！再玩一次吗？", "再玩一次", "返回首页");
        // Only GamePanel's transform is kept: it becomes PopupManager's default popup below.
        var game_panel = Dialog(popups, "GamePanel", "要退出游戏吗？", "继续游戏", "退出游戏");
        var eyecare = Build.Image(popups, "EyeCare", 0, 0, 1920, 1080, false).transform;
        Build.Text(eyecare, "Text", "休息一下，保护眼睛", 0, 100);
        // EyeCare has a single button, which Navi makes both the only navigation target and the
        // one focused.
        Navi(eyecare, Build.Button(eyecare, "Button", 0, -200).transform);

        var pm = Build.Add<PopupManager>(ott);
        pm._default_popup = game_panel;

        var input = new GameObject("EventSystem").transform;
        input.SetParent(ott, false);
        // Player.Focus looks this helper up through WisGlobal3 and raycasts at its GetPos, so the
        // cursor and event system must be wired into it here.
        var mih = Build.Add<MultiInputHelper>(input);
        mih._event_system = Build.Add<EventSystem>(input);
        mih._base_input_module = Build.Add<StandaloneInputModule>(input);
        var cursor = Build.Image(Build.Canvas("CursorCanvas", 200, ott), "cursor", 0, 0, 60, 60);
        // The cursor image lies on the highest canvas; with raycasting off it is not itself what
        // Focus reports under the cursor.
        cursor.raycastTarget = false;
        Build.Add<OTTUtils_1_0.Cursor>(cursor.transform);
        Build.Audio(cursor.transform, Build.Clip("cursor_move", 0.2f));
        mih._cursor = cursor.transform;

        // The OTT component's fields are set last, once every part they point to exists; GameWin's
        // prefab is just an empty named object.
        g._mih = mih;
        g._pm = pm;
        g._popups = popups;
        g._prefab_gamewin = Build.Prefab(() => new GameObject("GameWin"));
        return root;
    }

    /// A popup asking a question, with its two buttons under a RowMajorNavi.
    static Transform Dialog(Transform parent, string name, string question, string left, string right)
    {
        // Each dialog is a full-screen 1920 by 1080 image with the question 150 above the middle
        // and its buttons 250 left and right of it at 100 below.
        var t = Build.Image(parent, name, 0, 0, 1920, 1080, false).transform;
        Build.Text(t, "Text", question, 0, 150);
        var l = Build.Button(t, "ButtonLeft", -250, -100).transform;
        Build.Text(l, "Text", left);
        var r = Build.Button(t, "ButtonRight", 250, -100).transform;
        Build.Text(r, "Text", right);
        // Left is passed first, so the left button is the one focused when the dialog shows.
        Navi(t, l, r);
        return t;
    }

    /// A popup's own navi over its buttons, the first one focused when it shows.
    static void Navi(Transform popup, params Transform[] buttons)
    {
        var navi = Build.Add<RowMajorNavi>(popup);
        // With automatic navigation off, the remote moves only among the listed targets in the
        // order given.
        navi._auto_navi = false;
        navi._targets = new List<Transform>(buttons);
        // buttons must hold at least one entry, since the first one is read as the default.
        Build.Add<Popup>(popup)._defaultButton = buttons[0];
    }

    static void Logo()
    {
        var canvas = Build.Canvas("Canvas", 0);
        // The Logo component lives on its own object outside the canvas, and every object it needs
        // is wired into its fields here.
        var logo = new GameObject("Logo").AddComponent<Logo>();
        logo.bg_blue = Build.Image(canvas, "bg_blue", 0, 0, 1920, 1080, false).gameObject;
        logo.anim = Build.Image(canvas, "anim", 0, 0, 800, 400).gameObject;
        logo.dangbei_Img = Build.Image(canvas, "dangbei_Img", 0, -300, 300, 100).gameObject;
        // The logo sound is a three-second clip.
        logo.au = Build.Audio(logo.transform, Build.Clip("logo", 3), true);
        logo.loading_gushi = Build.Node(canvas, "loading_gushi", 0, 100, 1200, 600);
        // Three story pictures, gushi0 to gushi2, share one 1200 by 600 rect inside loading_gushi.
        for (int i = 0; i < 3; i++)
            Build.Image(logo.loading_gushi, "gushi" + i, 0, 0, 1200, 600, false);
        // The slider is a Filled image inside its background bar, so its fill shows loading
        // progress; the update notice clip below lasts four seconds.
        logo._slider = Build.Image(Build.Image(canvas, "slider_bg", 0, -400, 1000, 40, false).transform, "slider", 0, 0, 1000, 40);
        logo._slider.type = Image.Type.Filled;
        logo.jiazai_text = Build.Text(canvas, "jiazai_text", "", 0, -460, active: false);
        logo.gengxin_panel = Build.Image(canvas, "gengxin_panel", 0, 0, 1000, 500, false).gameObject;
        logo.genxin_tishi_text = Build.Text(logo.gengxin_panel.transform, "Text", "", 0, 0, 900, 400);
        logo._clip_gengxin = Build.Clip("gengxin", 4);
    }

}
