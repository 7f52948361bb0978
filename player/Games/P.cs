// The scenes of games batch P (physics triggers or their own loop, pinyin): each game's objects and
// wired fields, blank art, clips with a length; their data files are in src/Resources/<res_prefix>.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using OTTUtils_1_0;

public static partial class Scenes
{
    /// <summary>
    /// Runs once for this batch. Each scene key is tied to the method below that builds it, and
    /// that method builds the scene's objects when called. The resource entry is different: it ties
    /// an asset path to PinyinCamera, which returns the root it built.
    /// </summary>
    static partial void RegisterP()
    {
        Engine.RegisterScene("PY_Zhuawawa_1_0", Zhuawawa);
        Engine.RegisterScene("OTT_PICKPINENUTS_1_0", PickPineNuts);
        Engine.RegisterScene("OTT_GameSelect_1_0", GameSelect);
        Engine.RegisterScene("OTTpinyin_Wajinkuang_1_0", Wajinkuang);
        Engine.RegisterScene("OTT_PQ_1_0", PQ);
        Engine.RegisterResource("PinyinCamera/PY03/Prefabs/OYCAMERA_M3.prefab", PinyinCamera);
    }

    static void Zhuawawa()
    {
        var canvas = Build.Canvas("Canvas", 0);
        // The controller sits under the canvas. Each of its fields assigned below points at an
        // object built in this method.
        var c = Build.Add<PY_Zhuawawa_1_0.ZWW_Controller>(Build.Node(canvas, "ZWW_Controller"));
        c._audio = Build.Audio(c.transform);
        c._audioAgain = Build.Audio(Build.Node(c.transform, "audioAgain"));
        Build.Clips(c);
        // Range(1, 5) yields the five values 1 to 5, so the sprites are wawa1 to wawa5 and there
        // is no wawa0.
        c.wawa_sprite_list = Enumerable.Range(1, 5).Select(i => new Sprite("wawa" + i)).ToList();
        c.xiaoqu_anim = Build.Add<Animator>(Build.Image(canvas, "xiaoqu", -750, -100, 300, 400).transform);
        c.zhuashou_up_pos = Build.Node(canvas, "zhuashou_up_pos", 0, 380);
        c.zhuashou_down_pos = Build.Node(canvas, "zhuashou_down_pos", 0, 0);
        // zhuashou_ui starts at y 380, the same point as zhuashou_up_pos, while zhuashou_down_pos
        // is at y 0. The claw's Animator goes on that same node.
        c.zhuashou_ui = Build.Node(canvas, "zhuashou_ui", 0, 380, 200, 200);
        c.zhuashou_anim = Build.Add<Animator>(c.zhuashou_ui);
        Build.Image(c.zhuashou_ui, "wawa", 0, -100, 200, 200, false);
        Build.Text(Build.Node(c.zhuashou_ui, "jinbi", 0, 100), "Text");
        c.wawa_group = Build.Node(canvas, "wawa_group", 0, -100, 1600, 250);
        var wawas = Build.Node(c.wawa_group, "wawas", 0, 0, 1600, 250);
        c.jinbi_start_pos = Build.Node(canvas, "jinbi_start_pos", 0, -800);
        c.panzi_end_pos = Build.Node(canvas, "panzi_end_pos", 0, -400);
        c.jinbi_group = Build.Node(canvas, "jinbi_group", 0, -800, 1600, 200);
        var jinbis = Build.Node(c.jinbi_group, "jinbis", 0, 0, 1600, 200);
        // Builds four columns. x = (i - 1.5) * 380 gives -570, -190, 190 and 570, centred on 0.
        // The toy in wawas and the coin in jinbis of the same column share that x.
        for (int i = 0; i < 4; i++)
        {
            var toy = Build.Button(Build.Node(wawas, "slot" + i, (i - 1.5f) * 380, 0, 300, 250), "wawa", 0, 0, 200, 200);
            // The persistent listener passes the clicked toy's own GameObject to WaWaBtnClick. One
            // handler serves all four toys and receives which one was pressed.
            toy.onClick.AddPersistentListener(c, "WaWaBtnClick", toy.gameObject);
            Build.Add<Animator>(toy.transform);
            // The label holds three texts side by side at x -60, 0 and 60, in the order shengmu,
            // jiemu, yunmu.
            var label = Build.Node(toy.transform, "label", 0, 0, 180, 100);
            Build.Text(label, "shengmu", "", -60, 0, 60);
            Build.Text(label, "jiemu", "", 0, 0, 60);
            Build.Text(label, "yunmu", "", 60, 0, 60);
            Build.Text(toy.transform, "hanzi", "", 0, -110, 100);
            var coin = Build.Button(Build.Node(jinbis, "slot" + i, (i - 1.5f) * 380, 0, 160, 160), "jinbi", 0, 0, 140, 140);
            // Coins follow the same pattern: JinBinBtnClick receives the clicked coin's
            // GameObject.
            coin.onClick.AddPersistentListener(c, "JinBinBtnClick", coin.gameObject);
            Build.Add<Animator>(coin.transform);
            Build.Text(coin.transform, "Text", "", 0, 0, 140);
        }
        // Both zhezhao panels are added after the loop, so each is the last child of its group and
        // draws over that group's buttons in uGUI.
        c.jinbizhezhaoPanel = Build.Image(c.jinbi_group, "jinbizhezhaoPanel", 0, 0, 1600, 200).gameObject;
        c.wawazhezhaoPanel = Build.Image(c.wawa_group, "wawazhezhaoPanel", 0, 0, 1600, 250).gameObject;
        c.moveParent = Build.Node(canvas, "moveParent");
        c.jinbi_kou_pos = Build.Node(canvas, "jinbi_kou_pos", 700, 300);
        // toujinbi starts at 700, 300, the same point as jinbi_kou_pos.
        c.toujinbi_obj = Build.Image(canvas, "toujinbi", 700, 300, 100, 100, false).gameObject;
        c.wawa_luoxia_start_pos = Build.Node(canvas, "wawa_luoxia_start_pos", 0, 380);
        c.wawa_luoxia_end_pos = Build.Node(canvas, "wawa_luoxia_end_pos", 700, -400);
        // wawa_luoxia starts at 0, 380, the same point as wawa_luoxia_start_pos. Its end point is
        // 700, -400.
        c.wawa_luoxia = Build.Image(canvas, "wawa_luoxia", 0, 380, 200, 200, false).transform;
        c.zhezhaoPanel = Build.Mask(canvas);
        c.rowMajorNavi = Build.Add<RowMajorNavi>(Build.Node(canvas, "rmn"));
    }

    static void PickPineNuts()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var g = Build.Add<OTT_PICKPINENUTS_1_0.JSZ_GameLogic>(Build.Node(canvas, "JSZ_GameLogic"));
        g.audioSource = Build.Audio(g.transform);
        Build.Clips(g, "clip_");
        g.doublePlayer = Build.Add<OTT_PICKPINENUTS_1_0.JSZ_DoublePlayers>(Build.Node(canvas, "DoublePlayers"));
        // The row navigation is added to the DoublePlayers object itself rather than to a separate
        // child.
        g.doublePlayer.rowMajorNavi = Build.Add<RowMajorNavi>(g.doublePlayer.transform);
        // g.item is the transform of a prefab template. Each nut is a button carrying an Animator,
        // a JSZ_Attribute and a text.
        g.item = Build.Prefab(() =>
        {
            var nut = Build.Button(null, "nut").gameObject;
            Build.Add<Animator>(nut.transform);
            Build.Add<OTT_PICKPINENUTS_1_0.JSZ_Attribute>(nut.transform);
            Build.Text(nut.transform, "Text", "", 0, 0, 120);
            return nut;
        }).transform;
        // Seven parents form two rows. i = 0 to 3 use (i - 1.5) * 400, giving -600, -200, 200 and
        // 600 at y 100. i = 4 to 6 use (i - 5) * 400, giving -400, 0 and 400 at y -250, so the
        // lower three sit centred between the upper four.
        g.itemParents = Enumerable.Range(0, 7).Select(i => Build.Node(canvas, "item" + i, i < 4 ? (i - 1.5f) * 400 : (i - 5) * 400, i < 4 ? 100 : -250)).ToArray();
        // xq is a bare GameObject outside the canvas that carries an Animator. Its child body gets
        // nine empty children, part0 to part8.
        g.xq = Build.Add<Animator>(new GameObject("xq").transform).transform;
        var body = new GameObject("body").transform;
        body.SetParent(g.xq, false);
        for (int i = 0; i < 9; i++)
            new GameObject("part" + i).transform.SetParent(body, false);
    }

    static void GameSelect()
    {
        // GameSelect gets no canvas. Its three fields hold "Prefabs/", "OYCAMERA_" and "M3", the
        // pieces of the OYCAMERA_M3 prefab name that RegisterP registers.
        var s = Build.Add<OTT_GameSelect_1_0.OYCAMERA_GameSelect>(new GameObject("GameSelect").transform);
        (s.m_ParfabPath, s.m_ParfabNameTip, s.m_CSHName) = ("Prefabs/", "OYCAMERA_", "M3");
    }

    /// The pinyin camera game that GameSelect loads for lesson M3: a syllable with a blank, three
    /// answer buttons calling DoButton(i), the camera's feedback (Fankui1) and a progress slider.
    static GameObject PinyinCamera()
    {
        var canvas = Build.Canvas("OYCAMERA_M3", 0);
        var g = Build.Add<OTTpinyin_PinyinCamera_1_0.OYCAMERA_GameLogic>(Build.Node(canvas, "GameLogic"));
        Build.Audio(g.transform);
        Build.Clips(g, "m_Au_");
        g.m_Text = Build.Text(canvas, "Text", "", 0, 200);
        g.m_HzText = Build.Text(canvas, "HzText", "", 0, 300);
        g.m_JinduSlider = Build.Add<Slider>(Build.Node(canvas, "JinduSlider", 0, 480, 800, 40));
        // Both arrays are sized 3 to match the loop, and slot i of each belongs to button i.
        g.ButtonsObjs = new GameObject[3];
        g.m_ButtonTexts = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            // x = (i - 1) * 400 places the three buttons at -400, 0 and 400.
            var b = Build.Button(canvas, "Button" + i, (i - 1) * 400, -300);
            // Each listener passes its own index i to DoButton, so button i reports answer i.
            b.onClick.AddPersistentListener(g, "DoButton", i);
            g.ButtonsObjs[i] = b.gameObject;
            g.m_ButtonTexts[i] = Build.Text(b.transform, "Text", "", 0, 0, 200);
        }
        g.m_RowMajorNavi = Build.Add<RowMajorNavi>(Build.Node(canvas, "rmn"));
        g.m_Tar1Names = new[] { "b", "m", "t", "p", "d" };
        g.m_Tar2Names = new[] { "a", "i", "u", "o", "e" };
        // Item1 of each tuple goes to m_TargetName, Item2 to m_PinyinName, and Item3 names the
        // clip and the sprite. m_TargetKU, m_ZaopianSprite and m_PinyinClips are all built from
        // this array in the same order, so index i names the same word in each, and m_ID equals
        // that index. For example, the first tuple gives ID 0, clip ba and sprite zaopian_ba.
        var words = new[] { ("八", "b,a", "ba"), ("马", "m,a", "ma"), ("爱", "a ,i", "ai"), ("兔", "t,u", "tu") };
        g.m_TargetKU = words.Select((w, i) => new OTTpinyin_PinyinCamera_1_0.OYCAMERA_GameLogic.Targets { m_ID = i, m_TargetName = w.Item1, m_PinyinName = w.Item2, m_PinyinAudio = Build.Clip(w.Item3, 1) }).ToArray();
        var camera = new GameObject("Fankui");
        camera.transform.SetParent(canvas, false);
        var f = Build.Add<OTTpinyin_PinyinCamera_1_0.OYCAMERA_Fankui1>(camera.transform);
        Build.Audio(camera.transform);
        g.m_FankuiOBJ = camera;
        // Part makes a named child of the Fankui object and sets its active state before returning
        // it. ZaopianAnima and ZaopianObj start hidden, and CameraTouch starts shown.
        GameObject Part(string name, bool active) { var o = new GameObject(name); o.transform.SetParent(camera.transform, false); o.SetActive(active); return o; }
        f.ZaopianAnima = Part("ZaopianAnima", false);
        Build.Add<SpriteRenderer>(f.ZaopianAnima.transform);
        f.ZaopianObj = Part("ZaopianObj", false);
        f.m_SPRender = Build.Add<SpriteRenderer>(f.ZaopianObj.transform);
        f.m_CameraTouch = Part("CameraTouch", true);
        f.m_ZaopianSprite = words.Select(w => new Sprite("zaopian_" + w.Item3)).ToArray();
        f.m_KuaimenClip = Build.Clip("kuaimen", 0.5f);
        f.m_PinyinClips = words.Select(w => Build.Clip(w.Item3, 1)).ToArray();
        // The canvas root is what the resource factory registered in RegisterP hands back.
        return canvas.gameObject;
    }

    /// The gold miner, in world units: the claw swings below its pivot and fires down to the
    /// nuggets laid out at 5.5 units around it.
    static void Wajinkuang()
    {
        var canvas = Build.Canvas("Canvas", 0);
        // The logic object lives outside the canvas; only the target text, tips and navi are UI.
        var g = Build.Add<OTTpinyin_Wajinkuang_1_0.WJK_GameLogic>(new GameObject("GameLogic").transform);
        Build.Audio(g.transform);
        Build.Clips(g, "m_Au_");
        // The NPC object carries both the AudioSource and the Animator, because the Animator is
        // added to m_NPCAudio's transform.
        g.m_NPCAudio = Build.Audio(new GameObject("NPC").transform);
        g.m_AnimaNPC = Build.Add<Animator>(g.m_NPCAudio.transform);
        g.m_TarText = Build.Text(canvas, "TarText", "", 0, 450);
        // Six tip images are spaced 80 apart from x -800, giving -800, -720, ..., -400.
        g.m_ZSTips = Enumerable.Range(0, 6).Select(i => Build.Image(canvas, "tip" + i, -800 + 80 * i, 450, 60, 60, false).gameObject).ToArray();
        g.m_RowMajorNavi = Build.Add<RowMajorNavi>(Build.Node(canvas, "rmn"));
        g.m_ZhuaGouLizi = new GameObject("ZhuaGouLizi");
        g.m_ZhuaGouLiziKaca = new GameObject("ZhuaGouLiziKaca");
        // Both claw effect objects are created inactive.
        g.m_ZhuaGouLizi.SetActive(false);
        g.m_ZhuaGouLiziKaca.SetActive(false);
        g.m_LineRen = Build.Add<LineRenderer>(new GameObject("Line").transform);
        (g.m_RotSP, g.m_MoveSP) = (40, 5);
        // RotPos sits at (0, 3). The claw Zhuagou is its child at local (0, 0), so rotating RotPos
        // carries the claw around that point.
        g.m_RotPos = Build.Node(null, "RotPos", 0, 3, 0.4f, 0.4f);
        g.m_AnimaZhua = Build.Add<Animator>(g.m_RotPos);
        g.m_ZhuagouTar = Build.Node(g.m_RotPos, "Zhuagou", 0, 0, 0.4f, 0.4f);
        Build.Add<PolygonCollider2D>(g.m_ZhuagouTar);
        g.m_Zhuagou = Build.Add<OTTpinyin_Wajinkuang_1_0.MJK_Zhuagou>(g.m_ZhuagouTar);
        // Two layouts of five points each. Angle a in degrees places a point at (5.5 sin a, 3 -
        // 5.5 cos a), on a circle of radius 5.5 around RotPos. a = 0 gives (0, -2.5), and a = 50
        // gives about (4.21, -0.54). Each angle in the second layout is 10 degrees below its
        // partner in the first.
        g.GoldPoss = new[] { new[] { -50, -25, 0, 25, 50 }, new[] { -60, -35, -10, 15, 40 } }.Select((angles, n) =>
        {
            var layout = new GameObject("GoldPos" + n).transform;
            foreach (var a in angles)
                Build.Node(layout, "pos" + a, 5.5f * Mathf.Sin(a * Mathf.Deg2Rad), 3 - 5.5f * Mathf.Cos(a * Mathf.Deg2Rad));
            return layout;
        }).ToArray();
        g.m_GoldPar = new GameObject("GoldPar").transform;
        // The MainCamera tag makes this the camera that Camera.main returns.
        Build.Camera(null, "Main Camera").tag = "MainCamera";
        // The gold template has a collider, five inactive look children and a label canvas.
        // WorldSpace makes the label render in the scene at the gold's position, and its 1 by 1
        // size is in world units.
        g.m_GoldObj = Build.Prefab(() =>
        {
            var gold = Build.Node(null, "Gold", 0, 0, 1, 1);
            Build.Add<PolygonCollider2D>(gold);
            var looks = Build.Node(gold, "looks");
            for (int i = 0; i < 5; i++)
                Build.Node(looks, "look" + i, active: false);
            var label = Build.Add<Canvas>(Build.Node(gold, "Canvas", 0, 0, 1, 1));
            label.renderMode = RenderMode.WorldSpace;
            Build.Add<OTTpinyin_Wajinkuang_1_0.MJK_Gold>(gold).m_ShowText = Build.Text(label.transform, "Text", "", 0, 0, 1, 1);
            return gold.gameObject;
        });
    }

    /// The runner: two 1920-wide grounds scroll left under Xiaoqu, each with its obstacles (obs),
    /// two decor layers and its two answer slots (up, down); the finish gate comes on ground 0.
    static void PQ()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var g = Build.Add<OTT_PQ_1_0.PQ_GameLogic>(Build.Node(canvas, "PQ_GameLogic"));
        g.audioSource = Build.Audio(g.transform);
        Build.Clips(g, "clip_", 0.5f);
        // The background is 3840 wide, twice a ground, and moves at 100 while each ground moves at
        // 400.
        var bg = Build.Add<OTT_PQ_1_0.PQ_MoveBG1>(Build.Image(canvas, "bg", 0, 0, 3840, 1080).transform);
        bg.speed_Move = 100;
        g.moveBG1 = new[] { bg };
        g.tran_Grounds = new Transform[2];
        var arrows = new List<Button>();
        for (int n = 0; n < 2; n++)
        {
            // Ground n is at x = 1920 n, that is 0 and 1920, so the second begins where the first
            // ends.
            var ground = Build.Node(canvas, "ground" + n, 1920 * n, 0, 1920, 1080);
            var move = Build.Add<OTT_PQ_1_0.PQ_MoveBG>(ground);
            move.speed_Move = 400;
            var obs = Build.Node(ground, "obs");
            foreach (var name in new[] { "river", "house", "stone" })
            {
                // All three obstacles share the spot 700, -200. The river gets a CapsuleCollider
                // and the others a BoxCollider.
                var o = Build.Image(obs, name, 700, -200, 150, 150, false).transform;
                if (name == "river") Build.Add<CapsuleCollider>(o); else Build.Add<BoxCollider>(o);
            }
            Build.Node(ground, "road");
            Build.Node(ground, "decor");
            var slots = Build.Node(ground, "btns");
            for (int i = 0; i < 2; i++)
            {
                // up sits at y 250 and down at y 50, from 250 - 200 i.
                var slot = Build.Button(slots, i == 0 ? "up" : "down", 700, 250 - 200 * i, 150, 150);
                Build.Image(slot.transform, "light", 0, 0, 150, 150, false);
                Build.Text(Build.Node(slot.transform, "letter"), "Text", "", 0, 0, 150);
                // arrows fills in build order: ground0 up, ground0 down, ground1 up, ground1 down.
                // In btn_Arrows, ground n's up slot is at index 2n and its down slot at 2n + 1.
                arrows.Add(slot);
            }
            // g.end is set only for ground 0. It must exist before PQ_End reads g.end.transform
            // below, which the loop ensures by running first.
            if (n == 0) g.end = Build.Image(ground, "end", 700, 0, 150, 600, false).gameObject;
            g.tran_Grounds[n] = ground;
        }
        (g.moveSub1, g.moveSub2) = (g.tran_Grounds[0].GetComponent<OTT_PQ_1_0.PQ_MoveBG>(), g.tran_Grounds[1].GetComponent<OTT_PQ_1_0.PQ_MoveBG>());
        g.btn_Arrows = arrows.ToArray();
        // The End node sits at x 5000, beyond both grounds. Its PQ_End is handed ground 0's gate.
        g.end1 = Build.Node(canvas, "End", 5000, 0, 150, 600, false).gameObject;
        Build.Add<BoxCollider>(g.end1.transform);
        Build.Add<PQ_End>(g.end1.transform).end = g.end.transform;
        g.player = Build.Add<OTT_PQ_1_0.PQ_Player>(Build.Image(canvas, "xiaoqu", -700, -200, 150, 200).transform);
        Build.Add<Animator>(g.player.transform);
        Build.Add<CapsuleCollider>(g.player.transform);
        g.player.effect = Build.Image(g.player.transform, "effect", 0, 0, 200, 200, false).gameObject;
        g.slider = Build.Add<Slider>(Build.Node(canvas, "slider", 0, 480, 800, 40));
    }
}
