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
    static partial void RegisterW1()
    {
        Engine.RegisterScene("OTT_FenXiangWanJu_1_0", FenXiangWanJu);
    }

    /// WisGlobal2 with its WisGlobal2_OTT first child and the cursor navi; returns the game's canvas.
    static Transform Wis2Scene()
    {
        var root = new GameObject("WisGlobal2");
        var ott = Build.Add<WisGlobal2_OTT>(Build.Node(root.transform, "WisGlobal2_OTT"));
        root.AddComponent<WisGlobal2>();
        ott._rmn = Build.Add<RowMajorNavi>(ott.transform);
        ott._rmn._targets = new List<Transform>();
        ott._audio_source = Build.Audio(ott.transform);
        ott._speaker = Build.Node(ott.transform, "speaker");
        ott._playerModeSwitch = Build.Add<RadioButtons>(Build.Node(ott.transform, "PlayerModeSwitch", active: false));
        ott._playerModeSwitch._radioEventHandler = new RadioButtons.RadioEvent();
        ott._playerModeSwitch._buttons = new Button[0];
        return Build.Canvas("Canvas", 0);
    }

    static T Logic<T>() where T : Component => new GameObject(typeof(T).Namespace).AddComponent<T>();

    static Sprite[] Sprites(string name, int n) => Enumerable.Range(0, n).Select(i => new Sprite(name + i)).ToArray();

    /// A row of options: instantiated children are laid out side by side.
    static Transform Row(Transform parent, string name, float y, float spacing = 60)
    {
        var t = Build.Node(parent, name, 0, y, 1600, 250);
        Build.Add<HorizontalLayoutGroup>(t).spacing = spacing;
        return t;
    }

    static void FenXiangWanJu()
    {
        var canvas = Wis2Scene();
        var g = Logic<OTT_FenXiangWanJu_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        g._total = Build.Text(canvas, "total", "", 0, 320, 200, 120);
        g._left = Build.Node(canvas, "left", -400, 60, 600, 400);
        for (int i = 0; i < 9; i++)
            Build.Image(g._left, "block" + i, -150 + 150 * (i % 3), 150 - 150 * (i / 3), 120, 120);
        g._right = Build.Node(canvas, "right", 400, 60, 600, 400);
        Build.Image(g._right, "answer", 0, 0, 400, 400);
        Build.Image(g._right, "hint", 0, 0, 200, 200);
        g._options = Row(canvas, "options", -350);
        g._sprite_blocks = Sprites("blocks", 10);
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
}
