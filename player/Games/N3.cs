// Batch N3's game scenes (issue 8): the objects and wired fields each controller uses, blank art.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using OTTUtils_1_0;

public static partial class Scenes
{
    static partial void RegisterN3()
    {
        // These builders mostly make their controllers and helper objects with N3World, as bare
        // objects outside the canvas.
        Engine.RegisterScene("YL_Maxiaocongchuangguan_1_0", MXCCG);
        Engine.RegisterScene("YL_PlantTheSeed_1_0", PlantTheSeed);
        Engine.RegisterScene("YL_TakeTheLift_1_0", TakeTheLift);
        Engine.RegisterScene("YL_Xiuguandao_1_0", Xiuguandao);
        Engine.RegisterScene("YL_Xiaoxiaojianyanyuan_1_0", Xiaoxiaojianyanyuan);
        Engine.RegisterScene("YL_Yuzhoushijianzhan_1_0", Yuzhoushijianzhan);
        Engine.RegisterScene("YL_ZhaiGuoZi_1_0", ZhaiGuoZi);
        Engine.RegisterScene("YL_Shouyintai_1_0", Shouyintai);
        Engine.RegisterScene("YL_Zizhucanting_1_0", Zizhucanting);
    }

    /// A RowMajorNavi over the given targets in one row (a null starts a new row).
    static RowMajorNavi N3Navi(Transform canvas, params Transform[] targets)
    {
        // The navi lives on its own "RowMajorNavi" node under the canvas rather than on the
        // controller, with _auto_navi set to false.
        var navi = Build.Add<RowMajorNavi>(Build.Node(canvas, "RowMajorNavi"));
        navi._auto_navi = false;
        // ToList copies the params array into a new list, so later changes to the caller's array
        // do not reach the navi; a null entry is kept as is.
        navi._targets = targets.ToList();
        return navi;
    }

    static Animator N3Anim(Transform t) => Build.Add<Animator>(t);
    static GameObject N3World(string name, Transform parent = null)
    {
        // With a parent, SetParent(parent, false) keeps the new object's local position, rotation
        // and scale rather than its world ones.
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }
    /// Three option buttons under group (option i, child 0 the Button with an Animator, its child 0 a Text), calling method(button).
    static List<Transform> N3Options(Transform group, MonoBehaviour c, string method)
    {
        var buttons = new List<Transform>();
        for (int i = 0; i < 3; i++)
        {
            // Holders sit at -400, 0 and 400; each Button is made first so the Animator and Text
            // below attach to it, not to the holder.
            var b = Build.Button(Build.Node(group, "xuanxiang" + i, -400 + 400 * i, 0, 200, 200), "Button", 0, 0, 200, 200);
            N3Anim(b.transform);
            Build.Text(b.transform, "Text");
            // The listener passes the button's GameObject to the named method.
            b.onClick.AddPersistentListener(c, method, b.gameObject);
            buttons.Add(b.transform);
        }
        return buttons;
    }

    static void MXCCG()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = N3World("MXCCG_Controller").AddComponent<YL_Maxiaocongchuangguan_1_0.MXCCG_Controller>();
        // The question panel is built at its start point (0, 800); its end point (0, 250) is
        // straight below it.
        c.chutiPanelstartPos = Build.Node(canvas, "chutiPanelstartPos", 0, 800);
        c.chutiPanelendPos = Build.Node(canvas, "chutiPanelendPos", 0, 250);
        c.chutiPanel = Build.Image(canvas, "chutiPanel", 0, 800, 800, 200).gameObject;
        c.tigan_text = Build.Text(c.chutiPanel.transform, "tigan_text", "", -100, 0);
        c.daan_text = Build.Text(c.chutiPanel.transform, "daan_text", "", 200, 0);
        // The options group starts inactive, so its three buttons are hidden when the scene is
        // built.
        c.xuanxiang_group = Build.Node(canvas, "xuanxiang_group", 0, -300, 1200, 200, false);
        var buttons = N3Options(c.xuanxiang_group, c, "BtnClick");
        // The gates, horse, black screen and path points are bare world objects with no art; only
        // the horse gets an Animator.
        c.shimen1 = N3World("shimen1").transform;
        c.shimen2 = N3World("shimen2").transform;
        c.trans_ma = N3World("ma").transform;
        N3Anim(c.trans_ma);
        c.heiping = N3World("heiping");
        c.startPos = N3World("startPos").transform;
        c.endPos = N3World("endPos").transform;
        // The AudioSource is set before Build.Clips, and both come after the controller exists.
        c._audio = Build.Audio(c.transform);
        Build.Clips(c);
        c.shou_pos_list = buttons;
        // shou_pos_list and the navi cover the same three buttons, the navi through its own copied
        // list.
        c.rowMajorNavi = N3Navi(canvas, buttons.ToArray());
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    static void PlantTheSeed()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = N3World("GameCtrl").AddComponent<YL_PlantTheSeed_1_0.GameCtrl>();
        // Sound lives on a separate AudioManager object whose four named clips are set one by one
        // on the next lines.
        var am = c.audioManager = N3World("AudioManager").AddComponent<YL_PlantTheSeed_1_0.AudioManager>();
        am.audioSource = Build.Audio(am.transform);
        am.clipRight = Build.Clip("right", 1); am.clipYe = Build.Clip("ye", 1); am.clipWrong = Build.Clip("wrong", 1); am.clipAgain = Build.Clip("again", 1);
        // Pits are made for sizes 3, 4, 5, 6 and 10 in that order, each with as many slot children
        // as its size (pit10 gets slot0..slot9), and all start inactive; pitArr keeps that order.
        c.pitArr = new[] { 3, 4, 5, 6, 10 }.Select(n =>
        {
            var pit = N3World("pit" + n);
            pit.AddComponent<YL_PlantTheSeed_1_0.PitAttribute>().pitNumber = n;
            for (int i = 0; i < n; i++) N3World("slot" + i, pit.transform);
            pit.SetActive(false);
            return pit.transform;
        }).ToArray();
        c.seedArr = new[] { 2, 5, 10 }.Select(n =>
        {
            // Each seed object is nested in a "seeds"+n parent, and the parent is what goes into
            // seedArr, so the SeedAttribute is on each entry's first child, not on the entry.
            var seed = N3World("seed" + n, N3World("seeds" + n).transform);
            seed.AddComponent<YL_PlantTheSeed_1_0.SeedAttribute>().seedNumber = n;
            N3World("seed", seed.transform).SetActive(false);
            return seed.transform.parent;
        }).ToArray();
        c.operationArr = Enumerable.Range(0, 3).Select(i =>
        {
            var b = Build.Button(canvas, "operation" + i, -400 + 400 * i, -350, 200, 150);
            Build.Text(b.transform, "Text");
            // This listener passes the button's Transform, not its GameObject as the option
            // buttons elsewhere do.
            b.onClick.AddPersistentListener(c, "OnClickOperationButton", b.transform);
            return b.transform;
        }).ToArray();
        c.anim = N3Anim(N3World("chong").transform);
        c.texiao = Build.Node(canvas, "texiao", active: false);
        // The three hand points are separate nodes at the operation buttons' places, (-400 + 400i,
        // -350), not the buttons themselves.
        c.shou_pos_list = Enumerable.Range(0, 3).Select(i => Build.Node(canvas, "shou_pos" + i, -400 + 400 * i, -350)).ToList();
        c.rowMajorNavi = N3Navi(canvas, c.operationArr);
    }

    static void TakeTheLift()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = N3World("InitGame").AddComponent<YL_TakeTheLift_1_0.DRALEMEX_InitGame>();
        var am = c.audioManager = N3World("AudioManager").AddComponent<YL_TakeTheLift_1_0.DRALEMEX_AudioManager>();
        am.audioSource = Build.Audio(am.transform);
        am.clipRight = Build.Clip("right", 1); am.clipWrong = Build.Clip("wrong", 1); am.clipBer = Build.Clip("ber", 1); am._clip_diantisheng = Build.Clip("diantisheng", 1);
        // Clips are named "1".."10" and stored at indices 0..9, so number n is at index n - 1.
        am._clip_tigan_list = Enumerable.Range(1, 10).Select(n => Build.Clip(n.ToString(), 1)).ToList();
        // Both door fields get the same array; the door buttons sit at x -500 and 500, each with
        // door0 and door1 children at -100 and 100.
        c.button_DoorArr = c.button_DoorClick = new[] { "LiftDoor_Left", "LiftDoor_Right" }.Select((n, i) =>
        {
            var b = Build.Button(canvas, n, -500 + 1000 * i, -100, 400, 600);
            Build.Node(b.transform, "door0", -100, 0);
            Build.Node(b.transform, "door1", 100, 0);
            return b;
        }).ToArray();
        // The number Text sits two levels down, under board and number_bg, at (0, 400).
        c.showNumber = Build.Text(Build.Node(Build.Node(canvas, "board", 0, 400), "number_bg"), "showNumber");
        c.bubble = Build.Image(canvas, "bubble", 0, 300, 300, 200, false).gameObject;
        c.player = N3World("player");
        N3Anim(c.player.transform);
        // The SortingGroup makes the player's renderers sort together as one unit.
        c.player.AddComponent<UnityEngine.Rendering.SortingGroup>();
        // shou_pos_list and the navi both follow the door order, left then right.
        c.shou_pos_list = c.button_DoorClick.Select(b => b.transform).ToList();
        c.rowMajorNavi = N3Navi(canvas, c.shou_pos_list.ToArray());
    }

    static void Xiuguandao()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = N3World("XGD_Controller").AddComponent<YL_Xiuguandao_1_0.XGD_Controller>();
        c.tigan_list_obj = Build.Node(canvas, "tigan_list", 0, 400, 1500, 100).gameObject;
        c.guandao_list_obj = Build.Node(canvas, "guandao_list", 0, 150, 1500, 100).gameObject;
        c.yinying_list_obj = Build.Node(canvas, "yinying_list", 0, 150, 1500, 100).gameObject;
        for (int i = 0; i < 5; i++)
        {
            // For each of five columns at -600 + 300i, a question Text with an Animator, a hidden
            // pipe and a visible shadow are made, the pipe and shadow at the same spot.
            N3Anim(Build.Text(Build.Node(c.tigan_list_obj.transform, "tigan" + i, -600 + 300 * i, 0), "Text").transform);
            Build.Image(c.guandao_list_obj.transform, "guandao" + i, -600 + 300 * i, 0, 300, 100, false);
            Build.Image(c.yinying_list_obj.transform, "yinying" + i, -600 + 300 * i, 0, 300, 100);
        }
        c.xuanxiang_group = Build.Node(canvas, "xuanxiang_group", 0, -250, 1200, 300);
        var buttons = new List<Transform>();
        for (int i = 0; i < 3; i++)
        {
            var b = Build.Button(Build.Node(c.xuanxiang_group, "xuanxiang" + i, -400 + 400 * i, 0, 300, 300), "clock", 0, 0, 300, 300);
            N3Anim(b.transform);
            // Each clock button holds thirteen hidden images, clock0..clock12, stacked on one 300
            // by 300 spot.
            for (int j = 0; j < 13; j++) Build.Image(b.transform, "clock" + j, 0, 0, 300, 300, false);
            b.onClick.AddPersistentListener(c, "BtnClick", b.gameObject);
            buttons.Add(b.transform);
        }
        // Hour clips "1_shi".."12_shi" are stored at indices 0..11, so hour h is at index h - 1.
        c._shijian_clip_list = Enumerable.Range(1, 12).Select(n => Build.Clip(n + "_shi", 1)).ToList();
        c._audio = Build.Audio(c.transform);
        Build.Clips(c);
        c.youxiang_obj = N3World("youxiang");
        N3Anim(c.youxiang_obj.transform);
        c.shou_pos_list = buttons;
        c.rowMajorNavi = N3Navi(canvas, buttons.ToArray());
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    static void Xiaoxiaojianyanyuan()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = N3World("XXJYY_Controller").AddComponent<YL_Xiaoxiaojianyanyuan_1_0.XXJYY_Controller>();
        c.wanju_sprite_list = Enumerable.Range(0, 5).Select(i => new Sprite("wanju" + i)).ToList();
        // Each factory captures its own i from Select, so prefab i builds a node named "box"+i.
        c.prefab_obj_list = Enumerable.Range(0, 5).Select(i => Build.Prefab(() =>
        {
            var box = Build.Node(null, "box" + i, 0, 0, 400, 400);
            var slots = Build.Node(box, "slots");
            // Four toy slots per box at -150, -50, 50 and 150, then a hidden label above at y 150,
            // a lid node and a hidden stamp.
            for (int j = 0; j < 4; j++) Build.Image(Build.Node(slots, "slot" + j, -150 + 100 * j, 0), "wanju");
            Build.Text(Build.Node(box, "label", 0, 150, 100, 60, false), "Text");
            Build.Node(box, "lid");
            Build.Image(box, "stamp", 0, 0, 100, 100, false);
            return box.gameObject;
        })).ToList();
        // Gifts move along x from -1200 through 0 to 1200 at y 100; the card moves from y 300 up
        // to 600, where cardSelf is placed.
        c.liwustartPos = Build.Node(canvas, "liwustartPos", -1200, 100);
        c.luwumiddlePos = Build.Node(canvas, "luwumiddlePos", 0, 100);
        c.liwuendPos = Build.Node(canvas, "liwuendPos", 1200, 100);
        c.cardstartPos = Build.Node(canvas, "cardstartPos", 0, 300);
        c.cardendPos = Build.Node(canvas, "cardendPos", 0, 600);
        c.chuansongdai_UI = Build.Node(canvas, "chuansongdai_UI", 0, 100, 1920, 400).gameObject;
        c.cardSelf = Build.Image(canvas, "cardSelf", 0, 600).gameObject;
        c.yanwu_texiao = Build.Node(canvas, "yanwu_texiao", active: false).gameObject;
        c.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -350, 1200, 200);
        var buttons = N3Options(c.xuanxiang_Group, c, "BtnClick");
        c._audio = Build.Audio(c.transform);
        Build.Clips(c);
        c.jindulanController = Build.Stars(canvas);
        c.shou_pos_list = buttons;
        c.rowMajorNavi = N3Navi(canvas, buttons.ToArray());
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    static void Yuzhoushijianzhan()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = N3World("YZSJZ_Controller").AddComponent<YL_Yuzhoushijianzhan_1_0.YZSJZ_Controller>();
        c.naozhong_sprite_list = Enumerable.Range(0, 6).Select(i => new Sprite("naozhong" + i)).ToList();
        c.kapianParent = Build.Node(canvas, "kapianParent", 0, -50, 1200, 800);
        var buttons = new List<Transform>();
        for (int i = 0; i < 6; i++)
        {
            // Two rows of three cards: i % 3 picks x -400, 0 or 400 and i / 3 picks y 200 or -200.
            var card = Build.Node(c.kapianParent, "kapian" + i, -400 + 400 * (i % 3), 200 - 400 * (i / 3), 300, 350);
            var b = Build.Button(card, "fanpai", 0, 0, 300, 350);
            var face = Build.Image(Build.Node(b.transform, "face", 0, 0, 300, 350), "naozhong", 0, 0, 300, 350);
            // The face is not a raycast target, so a click on the card reaches the "fanpai"
            // button's own image.
            face.raycastTarget = false;
            N3Anim(face.transform);
            Build.Image(card, "matched", 0, 0, 300, 350, false);
            b.onClick.AddPersistentListener(c, "GuiLvFanPaiBtnClick", b.gameObject);
            buttons.Add(b.transform);
            // A null after the third card splits the navi targets into two rows of three, seven
            // entries in all.
            if (i == 2) buttons.Add(null);
        }
        c._audio = Build.Audio(c.transform);
        Build.Clips(c);
        c.jindulanController = Build.Stars(canvas);
        // Only the first card goes into shou_pos_list; Take(1) stops before the null.
        c.shou_pos_list = buttons.Take(1).ToList();
        c.rowMajorNavi = N3Navi(canvas, buttons.ToArray());
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    static void ZhaiGuoZi()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = N3World("GameCtrl").AddComponent<YL_ZhaiGuoZi_1_0.GameCtrl>();
        var am = c.audioManager = N3World("AudioManager").AddComponent<YL_ZhaiGuoZi_1_0.AudioManager>();
        am.audioSource = Build.Audio(am.transform);
        foreach (var n in new[] { "True", "Good", "False", "Again", "Ber", "InToBasket", "Walk" })
            typeof(YL_ZhaiGuoZi_1_0.AudioManager).GetField("clip" + n).SetValue(am, Build.Clip(n.ToLower(), 1));
        // Number clips "1".."13" are stored at indices 0..12, so number n is at index n - 1.
        am.clipNumber = Enumerable.Range(1, 13).Select(n => Build.Clip(n.ToString(), 1)).ToArray();
        c.treeParent = Build.Node(canvas, "treeParent", 0, 0, 1920, 1080);
        for (int i = 0; i < 3; i++)
        {
            // Trees start inactive at x -2600, each with a ClickTree pointing back at the
            // controller, a hidden animated fruit and thirteen slots at -180 + 30j, from -180 to
            // 180.
            var tree = Build.Node(c.treeParent, "tree" + i, -2600, 0, 500, 600, false);
            Build.Add<YL_ZhaiGuoZi_1_0.ClickTree>(tree).gameCtrl = c;
            N3Anim(Build.Node(tree, "fruit", 0, 0, 60, 60, false));
            var slots = Build.Node(tree, "slots");
            for (int j = 0; j < 13; j++) Build.Node(slots, "slot" + j, -180 + 30 * j, 100);
        }
        var buttons = new[] { "LeftBtnClick", "RightBtnClick" }.Select((m, i) =>
        {
            // Each button is named after the controller method it calls with no argument; Left
            // sits at x -468, Right at 350, both at y 31.
            var b = Build.Button(canvas, m, i == 0 ? -468 : 350, 31, 500, 600);
            b.onClick.AddPersistentListener(c, m);
            return b.transform;
        }).ToList();
        c.textNumber = Build.Text(canvas, "textNumber", "", 0, 450);
        c.animator = N3Anim(N3World("tuiche").transform);
        c.target = N3World("basket").transform;
        c.texiao = Build.Node(canvas, "texiao");
        for (int i = 0; i < 2; i++) Build.Node(c.texiao, "yanhua" + i, active: false);
        c.bubble = Build.Node(canvas, "bubble", active: false).gameObject;
        c.shou_pos_list = buttons;
        c.rowMajorNavi = N3Navi(canvas, buttons.ToArray());
    }

    static void Shouyintai()
    {
        var canvas = Build.Canvas("Canvas_Main", 0);
        // The controller is added to the canvas itself, named "Canvas_Main", so it shares the
        // canvas's transform.
        var c = Build.Add<YL_Shouyintai_1_0.SYT_Controller>(canvas);
        int[] notes = { 1, 5, 10, 20, 50 };
        // Both sprite fields point at one list of five note sprites, and qian_index_list holds the
        // matching face values, so entry 3 is the "20yuan" sprite and the value 20.
        c.qian_sprite_list = c.xuanxiang_sprite_list = notes.Select(n => new Sprite(n + "yuan")).ToList();
        c.qian_index_list = notes.ToList();
        c.shangpin_sprite_list = Enumerable.Range(0, 7).Select(i => new Sprite("shangpin" + i)).ToList();
        // Seven prices, one per shangpin sprite by index: shangpin0 costs 6, shangpin6 costs 11.
        c.shangpin_qian_list = new List<int> { 6, 16, 25, 35, 55, 70, 11 };
        c.tiganPanel_trans = Build.Node(canvas, "tiganPanel", 0, 300, 600, 400);
        Build.Node(c.tiganPanel_trans, "bg");
        var shangpin = Build.Node(Build.Node(Build.Node(c.tiganPanel_trans, "shangpin_parent"), "shangpin_pos"), "shangpin");
        Build.Image(shangpin, "shangpin_img");
        Build.Text(Build.Node(shangpin, "price"), "tag");
        // GetChild(1) is the "price" node made on the line above (child 0 is shangpin_img), so
        // price ends up with two Texts, "tag" and this one at y -50.
        Build.Text(shangpin.GetChild(1), "Text", "", 0, -50);
        c.showqian_text = Build.Text(canvas, "showqian_text", "", 400, 300);
        c.showyuan_text = Build.Text(canvas, "showyuan_text", "", 500, 300);
        c.xuanxiang_Parent = Build.Node(canvas, "xuanxiang_Parent", 0, -100, 1500, 200);
        var targets = new List<Transform>();
        for (int i = 0; i < 5; i++)
        {
            var b = Build.Button(Build.Node(c.xuanxiang_Parent, "xuanxiang" + i, -600 + 300 * i, 0, 250, 150), "qian", 0, 0, 250, 150);
            b.onClick.AddPersistentListener(c, "XuanXiangBtnClick", b.gameObject);
            targets.Add(b.transform);
        }
        // The null ends the first navi row after the five note buttons; the drawer notes, then
        // Ensure and Reset, form the second row.
        targets.Add(null);
        var chouti = Build.Image(canvas, "chouti", 0, -380, 1200, 250).transform;
        c.chouti_start_pos = Build.Node(canvas, "chouti_start_pos", 0, -380);
        c.chouti_end_pos = Build.Node(canvas, "chouti_end_pos", 0, -700);
        c.qianParent = Build.Node(chouti, "qianParent", -200, 0, 800, 250);
        for (int i = 0; i < 3; i++)
        {
            // Drawer slots sit at -250, 0 and 250; their note buttons start inactive and each
            // calls BtnClick on its own SYT_QIAN_Click, added to the note itself rather than to
            // the controller.
            var note = Build.Button(Build.Node(c.qianParent, "slot" + i, -250 + 250 * i, 0, 250, 150), "note", 0, 0, 250, 150, false);
            note.onClick.AddPersistentListener(Build.Add<YL_Shouyintai_1_0.SYT_QIAN_Click>(note.transform), "BtnClick");
            targets.Add(note.transform);
        }
        foreach (var m in new[] { "EnsureBtnClick", "ResetBtnClick" })
        {
            // Ensure sits at x 500 and Reset at 750, both at y -380; each button's name is the
            // method it calls.
            var b = Build.Button(canvas, m, m == "EnsureBtnClick" ? 500 : 750, -380, 200, 120);
            b.onClick.AddPersistentListener(c, m);
            targets.Add(b.transform);
        }
        c._audio = Build.Audio(c.transform);
        Build.Clips(c);
        c.texiao = Build.Node(canvas, "texiao", active: false).gameObject;
        // Only the first note button goes into shou_pos_list.
        c.shou_pos_list = targets.Take(1).ToList();
        c.rowMajorNavi = N3Navi(canvas, targets.ToArray());
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    static void Zizhucanting()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = N3World("ZZCT_Controller").AddComponent<YL_Zizhucanting_1_0.ZZCT_Controller>();
        // Each of the three AudioSources gets its own node under the canvas.
        c._audio_again = Build.Audio(Build.Node(canvas, "audio_again"));
        c._audio_xiaoma = Build.Audio(Build.Node(canvas, "audio_xiaoma"));
        c._audio_fankui = Build.Audio(Build.Node(canvas, "audio_fankui"));
        // Three points along x: -2000, 0 and 2000.
        c.points_list = new List<Transform> { Build.Node(canvas, "point0", -2000), Build.Node(canvas, "point1"), Build.Node(canvas, "point2", 2000) };
        c.canzhuoParent = Build.Node(canvas, "canzhuoParent", 0, 0, 1800, 300);
        for (int i = 0; i < 5; i++)
        {
            // Five tables at -700 + 350i, from -700 to 700.
            var b = Build.Button(Build.Node(c.canzhuoParent, "canzhuo" + i, -700 + 350 * i, 0, 300, 300), "panzi", 0, 0, 300, 300);
            var dish = Build.Image(b.transform, "big_panzi", 0, 0, 250, 250);
            dish.raycastTarget = false;
            // The small plate starts hidden, gets an Animator, and like the big plate is not a
            // raycast target, so clicks on a table reach its "panzi" button.
            N3Anim(Build.Image(dish.transform, "small_panzi", 0, 0, 150, 150, false).transform).GetComponent<Image>().raycastTarget = false;
            Build.Node(b.transform, "tishi", active: false);
            // Each table passes its own index, read when the listener is added, so table 3 calls
            // CanZhuoBtnClick(3).
            b.onClick.AddPersistentListener(c, "CanZhuoBtnClick", i);
            // shou_pos_list must already exist on the controller, since the table buttons are
            // added to it.
            c.shou_pos_list.Add(b.transform);
        }
        c.canpanStartPos = Build.Node(canvas, "canpanStartPos", 0, -350);
        c.canpanEndPos = Build.Node(canvas, "canpanEndPos", 0, -700);
        c.canpanParent = Build.Node(canvas, "canpanParent", 0, -350, 1000, 200);
        // Five tray images at -400 + 200i, none a raycast target.
        for (int i = 0; i < 5; i++) Build.Image(c.canpanParent, "canpan" + i, -400 + 200 * i, 0, 150, 150).raycastTarget = false;
        c.moveParent = Build.Node(canvas, "moveParent");
        c.chuansongdai = Build.Node(canvas, "chuansongdai").gameObject;
        // Clips left1..left5 and right1..right5 are stored at indices 0..4, so clip n is at index
        // n - 1, and are made with 2 as the second Build.Clip argument rather than 1.
        c._clip_lefttoright = Enumerable.Range(1, 5).Select(n => Build.Clip("left" + n, 2)).ToList();
        c._clip_righttoleft = Enumerable.Range(1, 5).Select(n => Build.Clip("right" + n, 2)).ToList();
        c.big_panzi_sprite_list = Enumerable.Range(0, 6).Select(i => new Sprite("big_panzi" + i)).ToList();
        c.small_panzi_sprite_list = Enumerable.Range(0, 6).Select(i => new Sprite("small_panzi" + i)).ToList();
        c._clip_list = new List<AudioClip> { Build.Clip("zaishishi", 1), Build.Clip("zhenbang", 1) };
        Build.Clips(c);
        c.maxiaocong_anim = N3Anim(N3World("maxiaocong").transform);
        // This navi is made here rather than by N3Navi, so _auto_navi is not set and its target
        // list starts empty, without the table buttons.
        c.rowMajorNavi = Build.Add<RowMajorNavi>(Build.Node(canvas, "RowMajorNavi"));
        c.rowMajorNavi._targets = new List<Transform>();
        c.zhezhaoPanel = Build.Mask(canvas);
    }
}
