// The scenes of batch W1: games that talk through WisGlobal2, which each scene holds with its
// WisGlobal2_OTT first child.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using OTTUtils_1_0;

public static partial class Scenes
{
    /// <summary>
    /// Each key matches the namespace of the logic type its builder uses, including the doubled
    /// OTT_OTT_ prefix.
    /// </summary>
    static partial void RegisterW1()
    {
        Engine.RegisterScene("OTT_FenXiangWanJu_1_0", FenXiangWanJu);
        Engine.RegisterScene("OTT_JiNianPin_1_0", JiNianPin);
        Engine.RegisterScene("OTT_HuanRanYiXinDeZhong_1_0", HuanRanYiXinDeZhong);
        Engine.RegisterScene("OTT_CeLiangZhongLiang_1_0", CeLiangZhongLiang);
        Engine.RegisterScene("OTT_OTT_ZhengLiCeLiangGongJu_1_0", ZhengLiCeLiangGongJu);
        Engine.RegisterScene("OTT_JuYuanTongXingZheng_1_0", JuYuanTongXingZheng);
        Engine.RegisterScene("OTT_Menpai_1_0", Menpai);
        Engine.RegisterScene("OTT_DaWuTai_1_0", DaWuTai);
        Engine.RegisterScene("OTT_FaSheHuoJian_1_0", FaSheHuoJian);
    }

    /// WisGlobal2 with its WisGlobal2_OTT first child and the cursor navi; returns the game's canvas.
    static Transform W1Wis2()
    {
        // WisGlobal2_OTT is the root's only child, which makes it the first child.
        var root = new GameObject("WisGlobal2");
        var ott = Build.Add<WisGlobal2_OTT>(Build.Node(root.transform, "WisGlobal2_OTT"));
        root.AddComponent<WisGlobal2>();
        ott._rmn = Build.Add<RowMajorNavi>(ott.transform);
        // The navi targets start as an empty list, the buttons as an empty array, and the radio
        // handler is created here, so these fields hold empty values rather than null.
        // PlayerModeSwitch starts inactive.
        ott._rmn._targets = new List<Transform>();
        ott._audio_source = Build.Audio(ott.transform);
        ott._speaker = Build.Node(ott.transform, "speaker");
        ott._playerModeSwitch = Build.Add<RadioButtons>(Build.Node(ott.transform, "PlayerModeSwitch", active: false));
        ott._playerModeSwitch._radioEventHandler = new RadioButtons.RadioEvent();
        ott._playerModeSwitch._buttons = new Button[0];
        // The canvas is a separate root, not under WisGlobal2.
        return Build.Canvas("Canvas", 0);
    }

    /// <summary>
    /// Creates a fresh root GameObject named after T's namespace and adds T to it. For example,
    /// FenXiangWanJu gets one named OTT_FenXiangWanJu_1_0. It is not placed under the canvas.
    /// </summary>
    static T W1Logic<T>() where T : Component => new GameObject(typeof(T).Namespace).AddComponent<T>();

    /// <summary>
    /// Names run from name0 to name plus (n - 1), so W1Sprites("blocks", 10) gives blocks0 to
    /// blocks9.
    /// </summary>
    static Sprite[] W1Sprites(string name, int n) => Enumerable.Range(0, n).Select(i => new Sprite(name + i)).ToArray();

    /// A row of options: instantiated children are laid out side by side.
    static Transform W1Row(Transform parent, string name, float y, float spacing = 60)
    {
        // Children placed under this node are arranged side by side by the HorizontalLayoutGroup,
        // 60 apart by default, rather than by their own positions.
        var t = Build.Node(parent, name, 0, y, 1600, 250);
        Build.Add<HorizontalLayoutGroup>(t).spacing = spacing;
        return t;
    }

    static void FenXiangWanJu()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_FenXiangWanJu_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        g._total = Build.Text(canvas, "total", "", 0, 320, 200, 120);
        g._left = Build.Node(canvas, "left", -400, 60, 600, 400);
        // A 3 by 3 grid. Column i % 3 gives x -150, 0 and 150, and row i / 3 gives y 150, 0 and
        // -150, so block4 is the centre.
        for (int i = 0; i < 9; i++)
            Build.Image(g._left, "block" + i, -150 + 150 * (i % 3), 150 - 150 * (i / 3), 120, 120);
        g._right = Build.Node(canvas, "right", 400, 60, 600, 400);
        Build.Image(g._right, "answer", 0, 0, 400, 400);
        Build.Image(g._right, "hint", 0, 0, 200, 200);
        g._options = W1Row(canvas, "options", -350);
        g._sprite_blocks = W1Sprites("blocks", 10);
        // Option template: a 300 by 220 button with a blocks image. raycastTarget false lets
        // clicks on the image reach the button underneath.
        g._prefab_option = Build.Prefab(() =>
        {
            var o = Build.Button(null, "option", 0, 0, 300, 220).transform;
            Build.Image(o, "blocks", 0, 0, 260, 180).raycastTarget = false;
            return o.gameObject;
        });
        g._ae_ber = Build.Clip("ber", 0.3f);
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
    }

    static void JiNianPin()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_JiNianPin_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        g._sprite_goods = W1Sprites("gift", 6);
        // _value_cashes and _sprite_cashes share an order. Index 0 is value 1 with sprite cash1,
        // and index 3 is value 20 with sprite cash20.
        g._value_cashes = new[] { 1, 5, 10, 20 };
        g._sprite_cashes = g._value_cashes.Select(v => new Sprite("cash" + v)).ToArray();
        g._options = Build.Node(canvas, "options", 0, -250, 1600, 300);
        // Four options at x -540 + 360 i, giving -540, -180, 180 and 540. Each has a goods image
        // and a price tag.
        for (int i = 0; i < 4; i++)
        {
            var o = Build.Button(g._options, "option" + i, -540 + 360 * i, 0, 300, 300).transform;
            Build.Image(o, "goods", 0, 40, 200, 200);
            var tag = Build.Image(o, "tag", 0, -110, 160, 60).transform;
            Build.Image(tag, "bg", 0, 0, 160, 60);
            Build.Text(tag, "price", "", 0, 0, 160, 60);
        }
        g._wallet = Build.Node(canvas, "wallet", -400, 200, 600, 200);
        // Three wallet slots sit at x -200, 0 and 200.
        for (int i = 0; i < 3; i++)
            Build.Image(Build.Node(g._wallet, "cash" + i, -200 + 200 * i, 0, 180, 100), "cash", 0, 0, 180, 100);
        g._target = Build.Node(canvas, "target", 400, 200, 300, 300);
        Build.Image(g._target, "gift", 0, 0, 300, 300);
        g._particle = Build.Node(canvas, "particle", active: false).gameObject;
        g._ae_ber = Build.Clip("ber", 0.3f);
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
    }

    static void HuanRanYiXinDeZhong()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_HuanRanYiXinDeZhong_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        // Six time strings. Each clip is named from its string, so quest i's text and clip share
        // index i; "07:30" gives quest_07:30.
        g._text_quests = new[] { "03:00", "07:30", "10:20", "05:40", "12:10", "08:50" };
        g._audio_quests = g._text_quests.Select(t => Build.Clip("quest_" + t, 2)).ToArray();
        g._actor = Build.Add<Animator>(Build.Image(canvas, "owl", -600, 100, 300, 400).transform);
        g._clock = Build.Image(canvas, "clock", 0, 150, 400, 400).transform;
        // Both hands are children of the clock at its centre. The minute hand is 180 long and the
        // hour hand 120.
        Build.Image(g._clock, "hour", 0, 0, 20, 120);
        Build.Image(g._clock, "minute", 0, 0, 12, 180);
        g._options = Build.Node(canvas, "options", 0, -300, 1600, 200);
        // Three text buttons sit at x -450, 0 and 450.
        for (int i = 0; i < 3; i++)
            Build.Text(Build.Button(g._options, "option" + i, -450 + 450 * i, 0, 360, 160).transform, "Text", "", 0, 0, 360, 160);
        g.effect = Build.Node(canvas, "effect", active: false).gameObject;
        g._ae_owl = Build.Clip("owl", 1);
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
    }

    static void CeLiangZhongLiang()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_CeLiangZhongLiang_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        g._prefab_image = Build.Prefab(() => Build.Image(null, "item", 0, 0, 60, 60).gameObject);
        // 1 << k for k = 0 to 3 gives 1, 2, 4 and 8, so the sprites are w1, w2, w4 and w8.
        g._sprite_objects = Enumerable.Range(0, 4).Select(k => new Sprite("w" + (1 << k))).ToArray();
        // items gives a node an "items" CustomLayoutGroup with 60 by 60 cells and 10 spacing. Both
        // the tray plates and the option buttons use it.
        Action<Transform> items = t =>
        {
            var c = Build.Add<OTT_CeLiangZhongLiang_1_0.CustomLayoutGroup>(Build.Node(t, "items", 0, 0, 240, 200));
            c._cellSize = new Vector2(60, 60);
            c._spacing = new Vector2(10, 10);
        };
        g._lever = Build.Image(canvas, "lever", 0, 200, 1000, 40).transform;
        // The trays are children of the lever at x -400 and 400, y -150, so they follow any move
        // or rotation of the lever.
        g._tray = new[] { -400, 400 }.Select(x => Build.Image(g._lever, "tray", x, -150, 300, 240).transform).ToArray();
        foreach (var t in g._tray)
            items(Build.Node(t, "plate"));
        g._options = Build.Node(canvas, "options", 0, -300, 1600, 300);
        for (int i = 0; i < 3; i++)
            items(Build.Button(g._options, "option" + i, -450 + 450 * i, 0, 300, 240).transform);
        g._particle = Build.Node(canvas, "particle", active: false).gameObject;
        g._ae_ber = Build.Clip("ber", 0.3f);
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
        g._audio_wrong = Build.Clip("audio_wrong", 1);
        g._audio_finish = Build.Clip("audio_finish", 1);
    }

    static void ZhengLiCeLiangGongJu()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_OTT_ZhengLiCeLiangGongJu_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        var kinds = new[] { "length", "weight", "time" };
        // One SpriteList per kind, three sprites each, such as length_tool0 to length_tool2.
        // _audio_quests is built in the same kinds order, so index k matches across both.
        g._sprite_objects = kinds.Select(k => new OTT_OTT_ZhengLiCeLiangGongJu_1_0.GameLogic.SpriteList { list = W1Sprites(k + "_tool", 3) }).ToArray();
        g._audio_quests = kinds.Select(k => Build.Clip("quest_" + k, 2)).ToArray();
        g._options = Build.Node(canvas, "options", 0, -250, 1600, 300);
        for (int i = 0; i < 3; i++)
            Build.Image(Build.Button(g._options, "option" + i, -450 + 450 * i, 0, 300, 300).transform, "tool", 0, 0, 240, 240);
        g._box = Build.Add<Animator>(Build.Image(canvas, "box", 0, 250, 400, 300).transform);
        // The target node is a child of the box, so it moves with the box.
        g._target = Build.Node(g._box.transform, "target");
        g._ae_ber = Build.Clip("ber", 0.3f);
        g._ae_close = Build.Clip("close", 0.5f);
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
    }

    static void JuYuanTongXingZheng()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_JuYuanTongXingZheng_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        g._ews = Build.Add<EmbeddedWebServer>(g.transform);
        g._sprite_box = new Sprite("box");
        g._sprite_objects = W1Sprites("obj", 9);
        // rights picks six of the nine objects. Each r becomes quest text obj plus r and clip
        // quest_obj plus r; 5 gives obj5 and quest_obj5, the same name as sprite obj5. All six
        // values lie within 0 to 8.
        var rights = new[] { 1, 2, 5, 4, 8, 6 };
        g._text_quests = rights.Select(r => "obj" + r).ToArray();
        g._audio_quests = rights.Select(r => Build.Clip("quest_obj" + r, 2)).ToArray();
        g._prefab_option = Build.Prefab(() =>
        {
            var o = Build.Button(null, "option", 0, 0, 300, 300).transform;
            // The object image is nested inside the box image, so it draws over the box.
            Build.Image(Build.Image(o, "box", 0, 0, 280, 280).transform, "object", 0, 0, 200, 200);
            return o.gameObject;
        });
        g._options = W1Row(canvas, "options", -300);
        g._car = Build.Image(canvas, "car", 0, 200, 600, 300).transform;
        // blank is a child of the car at 0, 100 and carries the seat.
        g._blank = Build.Node(g._car, "blank", 0, 100, 300, 200);
        Build.Image(g._blank, "seat", 0, 0, 300, 50);
        g._ae_ber = Build.Clip("ber", 0.3f);
        g._ae_car = Build.Clip("car", 1);
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
    }

    /// <summary>
    /// Each call builds a new frame prefab. A scene calls it once and shares the result across all
    /// its FrameFocus objects.
    /// </summary>
    static GameObject W1Frame() => Build.Prefab(() => Build.Image(null, "frame", 0, 0, 320, 320).gameObject);

    static void Menpai()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_Menpai_1_0.Menpai_Controller>();
        g._audio_source = Build.Audio(g.transform);
        g._ews = Build.Add<EmbeddedWebServer>(g.transform);
        var frame = W1Frame();
        // Four house prefabs. i is the Select lambda's own parameter, so each closure keeps its
        // own value and names house0 to house3, even if the builder runs later.
        g._prefab_houses = Enumerable.Range(0, 4).Select(i => Build.Prefab(() =>
        {
            var h = Build.Image(null, "house" + i, 0, 0, 300, 360).transform;
            Build.Text(Build.Image(Build.Node(h, "door"), "plate", 0, 0, 160, 80).transform, "number", "", 0, 0, 160, 80);
            Build.Add<FrameFocus>(Build.Node(h, "focus"))._prefab = frame;
            return h.gameObject;
        })).ToArray();
        g._houses = W1Row(canvas, "houses", 150);
        g._prefab_option = Build.Prefab(() =>
        {
            var o = Build.Button(null, "option", 0, 0, 200, 200).transform;
            Build.Image(o, "bg", 0, 0, 200, 200);
            Build.Text(o, "label", "", 0, 0, 200, 200);
            return o.gameObject;
        });
        g._options = W1Row(canvas, "options", -300);
        // The tips text starts inactive.
        g._tips = Build.Text(canvas, "tips", "请用手机作答", 0, 450, active: false).gameObject;
        g.effect = Build.Node(canvas, "effect", active: false).gameObject;
        g._ae_ber = Build.Clip("ber", 0.3f);
        g._ae_kacha = Build.Clip("kacha", 0.3f);
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
    }

    static GameObject[] W1Particles(Transform canvas, int n) => Enumerable.Range(0, n).Select(i => Build.Node(canvas, "particle" + i, active: false).gameObject).ToArray();

    static void DaWuTai()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_DaWuTai_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        g._ews = Build.Add<EmbeddedWebServer>(g.transform);
        var frame = W1Frame();
        g._blanks = Build.Node(canvas, "blanks", 0, 200, 1800, 300);
        // Five blanks at x -720 + 360 i, giving -720, -360, 0, 360 and 720. Each holds a stage, an
        // equation text and a FrameFocus using the shared frame.
        for (int i = 0; i < 5; i++)
        {
            var b = Build.Node(g._blanks, "blank" + i, -720 + 360 * i, 0, 320, 300);
            Build.Image(b, "stage", 0, 0, 320, 300);
            Build.Text(b, "equation", "", 0, 0, 300, 80);
            Build.Add<FrameFocus>(Build.Node(b, "focus"))._prefab = frame;
        }
        g._sprite_stages = W1Sprites("stage", 3);
        // The option root is a plain node with the Button as its first child, so the images and
        // texts added after it draw above it. kk and plus have raycastTarget false, so clicks on
        // them reach the button.
        g._prefab_option = Build.Prefab(() =>
        {
            var o = Build.Node(null, "option", 0, 0, 300, 200);
            Build.Button(o, "button", 0, 0, 300, 200);
            Build.Image(o, "kk", 0, 40, 260, 80).raycastTarget = false;
            Build.Text(o, "num1", "", -80, 40, 80, 80);
            Build.Image(o, "plus", 0, 40, 60, 60).raycastTarget = false;
            Build.Text(o, "num2", "", 80, 40, 80, 80);
            Build.Text(o, "sum", "", 0, -50, 120, 80);
            return o.gameObject;
        });
        g._options = W1Row(canvas, "options", -300);
        g._tips = Build.Text(canvas, "tips", "请用手机选题", 0, 450, active: false).gameObject;
        // Six inactive particle nodes, particle0 to particle5.
        g._particles = W1Particles(canvas, 6);
        g._ae_ber = Build.Clip("ber", 0.3f);
        g._ae_kacha = Build.Clip("kacha", 0.3f);
        g._ae_win = Build.Clip("win", 2);
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
    }

    static void FaSheHuoJian()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_FaSheHuoJian_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        g._ews = Build.Add<EmbeddedWebServer>(g.transform);
        var frame = W1Frame();
        g._platform = Build.Image(canvas, "platform", -600, -100, 400, 200).transform;
        g._helicopter = Build.Image(Build.Node(canvas, "rocket", -600, 100, 300, 300), "helicopter", 0, 0, 300, 300).transform;
        // The Animator is added disabled, so the helicopter does not animate until it is enabled.
        Build.Add<Animator>(g._helicopter).enabled = false;
        g._blanks = Build.Node(canvas, "blanks", 200, 150, 1200, 300);
        for (int i = 0; i < 3; i++)
        {
            // Three blanks at x -400, 0 and 400, relative to the blanks node at x 200.
            var b = Build.Node(g._blanks, "blank" + i, -400 + 400 * i, 0, 240, 240);
            // Each blank stacks empty (showing "?"), filled, a FrameFocus and mark in that order.
            // mark is added last, so it draws over the others.
            Build.Text(Build.Image(b, "empty", 0, 0, 240, 240).transform, "Text", "?", 0, 0, 200, 200);
            Build.Text(Build.Image(b, "filled", 0, 0, 240, 240, false).transform, "Text", "", 0, 0, 200, 200);
            Build.Add<FrameFocus>(Build.Node(b, "focus"))._prefab = frame;
            Build.Image(b, "mark", 0, 0, 240, 240);
        }
        g._prefab_option = Build.Prefab(() =>
        {
            var o = Build.Button(null, "option", 0, 0, 200, 200).transform;
            Build.Image(o, "bg", 0, 0, 200, 200);
            Build.Text(Build.Image(o, "num", 0, 0, 160, 160).transform, "Text", "", 0, 0, 160, 160);
            return o.gameObject;
        });
        g._options = W1Row(canvas, "options", -350);
        g._tips = Build.Text(canvas, "tips", "请用手机作答", 0, 450, active: false).gameObject;
        // Four inactive particle nodes, particle0 to particle3.
        g._particles = W1Particles(canvas, 4);
        g._ae_ber = Build.Clip("ber", 0.3f);
        g._ae_kacha = Build.Clip("kacha", 0.3f);
        g._ae_fly = Build.Clip("fly", 2);
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
    }
}
