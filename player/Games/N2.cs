// Batch N2: the scenes of the games started by Navigator.Set("dialog_ok", ...), built in code.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using OTTUtils_1_0;

public static partial class Scenes
{
    static partial void RegisterN2()
    {
        // Every builder below goes through N2Part.Game, which also makes the navi that each
        // N2Part.Option call fills.
        Engine.RegisterScene("OTT_Yanlidabipin_1_0", Yldbp);
        Engine.RegisterScene("OTT_Zhaixigua_1_0", Zxg);
        Engine.RegisterScene("OTT_Xiaoqucunqianguan_1_0", Xqcqg);
        Engine.RegisterScene("ZZJJ", Zzjj);
        Engine.RegisterScene("FKGSC", Fkgsc);
        Engine.RegisterScene("DQQ", Dqq);
        Engine.RegisterScene("SJFC", Sjfc);
        Engine.RegisterScene("ZPY", Zpy);
    }

    static void Yldbp()
    {
        // Game returns the canvas and an empty navi on the controller's object; each N2Part.Option
        // call below appends to it, so the navi order is the order of the Option calls.
        var g = N2Part.Game<OTT_Yanlidabipin_1_0.YLDBP_Controller>(out var canvas, out var navi);
        g.tigan_parent = Build.Node(canvas, "tigan_parent", 0, 380, 200, 150);
        Build.Image(g.tigan_parent, "tu", 0, 0, 150, 150);
        // Six options in two rows of three: i % 3 picks x -500, 0 or 500 and i / 3 picks y 150 or
        // -250, so option 4 lands at (0, -250).
        for (int i = 0; i < 6; i++)
        {
            var sprite = new Sprite("wu" + i);
            g.xuanxiang_sprite_list.Add(sprite);
            var b = N2Part.Option(canvas, "xuanxiang" + i, -500 + 500 * (i % 3), 150 - 400 * (i / 3), g, navi);
            // The button's own image gets a second Sprite with the same name, a separate object
            // from the one in xuanxiang_sprite_list; the hidden "tu" child holds the listed one.
            b.image.sprite = new Sprite("wu" + i);
            Build.Image(b.transform, "tu", 0, 0, 200, 200, false).sprite = sprite;
            // Here shou_pos_list holds the buttons themselves, in the same order as the navi.
            g.shou_pos_list.Add(b.transform);
        }
        g.texiao = Build.Node(canvas, "texiao", active: false).gameObject;
        g.zhezhaoPanel = Build.Mask(canvas);
        // The navi is stored only after every option has been appended to it.
        g.rowMajorNavi = navi;
    }

    static void Zxg()
    {
        var g = N2Part.Game<OTT_Zhaixigua_1_0.ZXG_Controller>(out var canvas, out var navi);
        g.tigan_parent = Build.Node(canvas, "tigan_parent", 0, 250, 1000, 150).gameObject;
        // The three equation texts sit at -300, 0 and 300 in tigan_parent.
        g.left_text = Build.Text(g.tigan_parent.transform, "left_text", "", -300, 0, 200);
        g.right_text = Build.Text(g.tigan_parent.transform, "right_text", "", 0, 0, 200);
        g.daan_Text = Build.Text(g.tigan_parent.transform, "daan_Text", "", 300, 0, 200);
        Build.Add<Animator>(g.daan_Text.transform);
        g.xigua = Build.Image(canvas, "xigua", 0, 0, 150, 150).gameObject;
        Build.Text(g.xigua.transform, "Text");
        // The watermelon starts at (0, 0); its end point (500, -50) is the same spot as
        // kache_Parent and the truck's start, so it ends on the truck.
        g.xigua_start_pos = Build.Node(canvas, "xigua_start_pos", 0, 0);
        g.xigua_end_pos = Build.Node(canvas, "xigua_end_pos", 500, -50);
        g.kache_Parent = Build.Node(canvas, "kache_Parent", 500, -50, 400, 200);
        g.kache_start_pos = Build.Node(canvas, "kache_start_pos", 500, -50);
        // The truck moves along x from 500 to 1400 at the same y.
        g.kache_end_pos = Build.Node(canvas, "kache_end_pos", 1400, -50);
        g.xiaoqu_anim = Build.Add<Animator>(Build.Image(canvas, "xiaoqu", -700, 0, 200, 300).transform);
        g.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -350, 1600, 200);
        for (int i = 0; i < 4; i++)
        {
            // Slots at -600, -200, 200, 600; the button is a "shuzi" child of the slot, while
            // shou_pos_list records the slot itself.
            var slot = Build.Image(g.xuanxiang_Group, "xuanxiang" + i, -600 + 400 * i, 0, 200, 200).transform;
            Build.Text(N2Part.Option(slot, "shuzi", 0, 0, g, navi).transform, "Text");
            g.shou_pos_list.Add(slot);
        }
        g.zhezhaoPanel = Build.Mask(canvas);
        g.rowMajorNavi = navi;
    }

    static void Xqcqg()
    {
        var g = N2Part.Game<OTT_Xiaoqucunqianguan_1_0.XQCQG_Controller>(out var canvas, out var navi);
        // Sprites and question clips are appended in this one order, so qian_sprite_list[k] and
        // _clip_tigan_list[k] carry the same value name; index 3 is "ershiyuan" in both.
        var values = new[] { "yijiao", "wuyuan", "shiyuan", "ershiyuan", "wushiyuan", "yiyuan", "wujiao" };
        foreach (var v in values)
        {
            g.qian_sprite_list.Add(new Sprite(v));
            g._clip_tigan_list.Add(Build.Clip("tigan_" + v, 1));
        }
        foreach (var kind in new[] { "_yingbi", "_zhibi" })
        {
            g.yiyuan_sprite_list.Add(new Sprite("yiyuan" + kind));
            g.wujiao_sprite_list.Add(new Sprite("wujiao" + kind));
        }
        g.tigan_parent = Build.Image(canvas, "tigan_parent", 0, 250, 400, 150).gameObject;
        // Here "xigua" is a plain node carrying a "qian" image, with its path running from (0, 0)
        // to (600, 0).
        g.xigua = Build.Node(canvas, "xigua", 0, 0, 150, 150).gameObject;
        Build.Image(g.xigua.transform, "qian");
        g.xigua_start_pos = Build.Node(canvas, "xigua_start_pos", 0, 0);
        g.xigua_end_pos = Build.Node(canvas, "xigua_end_pos", 600, 0);
        g.dalmerix_anim = Build.Add<Animator>(Build.Image(canvas, "dalmerix", -700, 0, 200, 300).transform);
        g.texiao = Build.Node(canvas, "texiao", active: false).gameObject;
        g.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -250, 1200, 200);
        for (int i = 0; i < 3; i++)
        {
            var slot = Build.Image(g.xuanxiang_Group, "xuanxiang" + i, -400 + 400 * i, 0, 200, 200).transform;
            // Each slot's button is named "qian"; the slot, not the button, goes into
            // shou_pos_list.
            N2Part.Option(slot, "qian", 0, 0, g, navi);
            g.shou_pos_list.Add(slot);
        }
        g.zhezhaoPanel = Build.Mask(canvas);
        g.rowMajorNavi = navi;
    }

    static void Zzjj()
    {
        var g = N2Part.Game<ZZJJ_Controller>(out var canvas, out var navi);
        // The answer box holds the answer text with a "dui" mark to its right at x 100.
        var daan = Build.Image(canvas, "daan", 0, 250, 300, 200).transform;
        g.daan_Text = Build.Text(daan, "daan_Text", "", 0, 0, 200);
        Build.Image(daan, "dui", 100, 0, 80, 80);
        g.xiaoqu_anim = Build.Add<Animator>(Build.Image(canvas, "xiaoqu", -700, 200, 200, 300).transform);
        g.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -250, 1600, 200);
        for (int i = 0; i < 4; i++)
        {
            g.sprite_tu_list.Add(new Sprite("tu" + i));
            // Each option is a "suanshi" button under its own xuanxiang node at -600, -200, 200 or
            // 600, with a Text and a small "tu" image above it at y 60; the tu sprites are listed
            // in the same order.
            var b = N2Part.Option(Build.Node(g.xuanxiang_Group, "xuanxiang" + i, -600 + 400 * i, 0, 300, 200), "suanshi", 0, 0, g, navi);
            Build.Text(b.transform, "Text", "", 0, 0, 300);
            Build.Image(b.transform, "tu", 0, 60, 100, 60);
            g.shou_pos_list.Add(b.transform);
        }
        g.zhezhaoPanel = Build.Mask(canvas);
        g.rowMajorNavi = navi;
    }

    static void Fkgsc()
    {
        var g = N2Part.Game<FKGSC_Controller>(out var canvas, out var navi);
        g.cheStartPos = Build.Node(canvas, "cheStartPos", -600, 250);
        g.cheEndPos = Build.Node(canvas, "cheEndPos", 600, 250);
        // The equation starts at the car's start point (-600, 250), with "suanshi" on its left and
        // "daan" on its right.
        g.tigan_parent = Build.Node(canvas, "tigan_parent", -600, 250, 400, 100).gameObject;
        Build.Text(g.tigan_parent.transform, "suanshi", "", -100, 0, 200);
        Build.Text(g.tigan_parent.transform, "daan", "", 100, 0, 200);
        var che = Build.Image(canvas, "che", 0, 100, 400, 200).transform;
        g._che_Anim = Build.Add<Animator>(che);
        Build.Node(che, "che_body");
        // "ren" gets a SpriteRenderer rather than a UI Image, so it is drawn as a 2D sprite
        // renderer under the UI car.
        Build.Add<SpriteRenderer>(Build.Node(che, "ren"));
        g.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -300, 1200, 200);
        for (int i = 0; i < 3; i++)
        {
            var b = N2Part.Option(Build.Node(g.xuanxiang_Group, "xuanxiang" + i, -400 + 400 * i, 0, 200, 200), "shuzi", 0, 0, g, navi);
            Build.Text(b.transform, "Text", "", 0, 0, 200);
            g.shou_pos_list.Add(b.transform);
        }
        g.zhezhaoPanel = Build.Mask(canvas);
        g.rowMajorNavi = navi;
    }

    static void Dqq()
    {
        var g = N2Part.Game<DQQ_Controller>(out var canvas, out var navi);
        // Ma and Qiuqian are local functions that close over canvas, g and navi, so every horse
        // and swing they make lands on this scene's canvas, controller and navi.
        GameObject Ma(string name, float x)
        {
            var m = Build.Node(canvas, name, x, 150, 200, 200);
            Build.Add<Animator>(Build.Image(m, "ma").transform);
            return m.gameObject;
        }
        Transform Qiuqian(string name, float x)
        {
            // Each swing is an Option button, so it calls BtnClick and joins the navi; it also
            // gets the "xiaoban" tag, a BoxCollider and a Text.
            var b = N2Part.Option(canvas, name, x, -100, g, navi).transform;
            b.tag = "xiaoban";
            Build.Add<BoxCollider>(b);
            Build.Text(b, "Text", "", 0, 0, 200);
            g.shou_pos_list.Add(b);
            return b;
        }
        // The swings are made before the horses, so the navi and shou_pos_list both hold
        // left_qiuqian first and right_qiuqian second.
        g.left_qiuqian = Qiuqian("left_qiuqian", -400);
        g.right_qiuqian = Qiuqian("right_qiuqian", 400);
        g.left_Ma = Ma("left_Ma", -400);
        g.right_Ma = Ma("right_Ma", 400);
        // drag_Ma sits at x 0, between the two horses at -400 and 400.
        g.drag_Ma = Ma("drag_Ma", 0);
        g.qipao_UI = Build.Image(canvas, "qipao_UI", 0, 300, 200, 150, false).gameObject;
        Build.Text(g.qipao_UI.transform, "Text", "", 0, 0, 200);
        g.daan_Text = Build.Text(canvas, "daan_Text", "", 0, 150, 200);
        Build.Node(canvas, "moveParent");
        // The draggable horse is nested in a "ma_slot" node at (0, -350), and its DQQ_Drag reaches
        // the controller through bcd_controller.
        g.ma_ui_Drag = Build.Node(Build.Node(canvas, "ma_slot", 0, -350, 150, 150), "ma_ui_Drag", 0, 0, 150, 150);
        Build.Text(g.ma_ui_Drag, "Text", "", 0, 0, 150);
        Build.Add<DQQ_Drag>(g.ma_ui_Drag).bcd_controller = g;
        g.zhezhaoPanel = Build.Mask(canvas);
        g.rowMajorNavi = navi;
    }

    static void Sjfc()
    {
        var g = N2Part.Game<SJFC_Controller>(out var canvas, out var navi);
        // Twenty sprites, tu0 to tu19, are appended before any pit is built.
        for (int i = 0; i < 20; i++)
            g._sprite_list.Add(new Sprite("tu" + i));
        g._lunzi_anim = Build.Add<Animator>(Build.Image(canvas, "lunzi", 0, 200, 1600, 300).transform);
        g.guangquan = Build.Node(canvas, "guangquan", active: false).gameObject;
        g.motianlun_Group = Build.Node(canvas, "motianlun_Group", 0, 200, 1800, 200);
        g.guangbiao_Group = Build.Node(canvas, "guangbiao_Group", 0, 200, 1800, 200);
        for (int i = 0; i < 6; i++)
        {
            // Six pits at -750 + 300i, from -750 to 750 in steps of 300, each a frame image with a
            // picture inside.
            Build.Image(Build.Image(Build.Node(g.motianlun_Group, "keng" + i, -750 + 300 * i, 0, 200, 200), "kuang", 0, 0, 200, 200).transform, "tu", 0, 0, 200, 200);
            // Highlights sit at the same x as the pits and are not raycast targets, so they do not
            // take clicks meant for what lies under them.
            Build.Image(Build.Node(g.guangbiao_Group, "guangbiao" + i, -750 + 300 * i, 0, 200, 200), "guang", 0, 0, 220, 220, false).raycastTarget = false;
        }
        g.drag_Group = Build.Node(canvas, "drag_Group", 0, -300, 1200, 200);
        for (int i = 0; i < 3; i++)
        {
            var slot = Build.Node(g.drag_Group, "drag" + i, -400 + 400 * i, 0, 200, 200);
            // The draggable option is a "tu" button under each drag slot; shou_pos_list holds the
            // slot.
            N2Part.Option(slot, "tu", 0, 0, g, navi);
            g.shou_pos_list.Add(slot);
        }
        g.jindulanController = Build.Stars(canvas);
        g.zhezhaoPanel = Build.Mask(canvas);
        g.rowMajorNavi = navi;
    }

    static void Zpy()
    {
        var g = N2Part.Game<ZPY_Controller>(out var canvas, out var navi);
        for (int v = 1; v <= 10; v++)
        {
            // name is declared inside the loop so each factory lambda captures its own copy; a
            // for-loop variable is shared across iterations, so a lambda reading v after the loop
            // ends would see 11 for every prefab.
            var name = "shuzi" + v;
            g._shuzi_obj_list.Add(Build.Prefab(() =>
            {
                var go = new GameObject(name);
                go.AddComponent<SpriteRenderer>().sprite = new Sprite(name);
                go.AddComponent<Animator>();
                go.AddComponent<FenlaBex.Follower>();
                return go;
            }));
        }
        g.yinying_Group = Build.Node(canvas, "yinying_Group", 0, 200, 1200, 200);
        for (int i = 0; i < 3; i++)
            Build.Add<BoxCollider>(Build.Node(Build.Node(g.yinying_Group, "yinying" + i, -400 + 400 * i, 0, 200, 200), "kong", 0, 0, 200, 200));
        g.guangbiao_Group = Build.Node(canvas, "guangbiao_Group", 0, 200, 1200, 200);
        for (int i = 0; i < 2; i++)
            Build.Image(Build.Node(g.guangbiao_Group, "guangbiao" + i, -400 + 800 * i, 0, 200, 200), "guang", 0, 0, 220, 220, false).raycastTarget = false;
        g.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -300, 1600, 200);
        for (int i = 0; i < 4; i++)
        {
            var slot = Build.Node(g.xuanxiang_Group, "xuanxiang" + i, -600 + 400 * i, 0, 200, 200);
            N2Part.Option(slot, "shuzi", 0, 0, g, navi);
            g.shou_pos_list.Add(slot);
        }
        g.shuzi_yinying_Parent = Build.Node(canvas, "shuzi_yinying_Parent", 0, 0, 1920, 1080);
        g.shuzi_xuanxiang_Parent = Build.Node(canvas, "shuzi_xuanxiang_Parent", 0, 0, 1920, 1080);
        // Ensure and next share one spot at (800, -450) and both start inactive; their listeners
        // pass no argument, unlike the options.
        var ensure = Build.Button(canvas, "ensureBtn", 800, -450, active: false);
        ensure.onClick.AddPersistentListener(g, "EnsureBtnClick");
        g.ensureBtn = ensure.gameObject;
        var next = Build.Button(canvas, "nextBtn", 800, -450, active: false);
        next.onClick.AddPersistentListener(g, "NextBtnClick");
        g.nextBtn = next.gameObject;
        g.texiao = Build.Node(canvas, "texiao", active: false).gameObject;
        g.jindulanController = Build.Stars(canvas);
        g.zhezhaoPanel = Build.Mask(canvas);
        g.rowMajorNavi = navi;
    }
}

/// The parts that the batch's scenes share.
static class N2Part
{
    /// The game's canvas and its controller, with its AudioSources, its clips (named after the
    /// field, 1 s long) and its navi.
    public static T Game<T>(out Transform canvas, out RowMajorNavi navi) where T : MonoBehaviour
    {
        canvas = Build.Canvas("Canvas", 0);
        var c = new GameObject(typeof(T).Name).AddComponent<T>();
        navi = Build.Add<RowMajorNavi>(c.transform);
        navi._targets = new List<Transform>();
        foreach (var f in typeof(T).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
            f.SetValue(c, Build.Audio(c.transform));
        Build.Clips(c);
        return c;
    }

    /// An option: a Button calling the controller's BtnClick with itself, an Animator, in the navi.
    public static Button Option(Transform parent, string name, float x, float y, MonoBehaviour c, RowMajorNavi navi)
    {
        var b = Build.Button(parent, name, x, y, 200, 200);
        Build.Add<Animator>(b.transform);
        b.onClick.AddPersistentListener(c, "BtnClick", b.gameObject);
        navi._targets.Add(b.transform);
        return b;
    }
}
