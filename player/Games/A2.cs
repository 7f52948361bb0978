// The scenes of games batch A2 (the async style): each game's GameLogic with the objects and
// fields it uses.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterA2()
    {
        // Each scene name is paired with its builder in this file, as in RegisterA1.
        Engine.RegisterScene("OTT_Yiqilaizhongshu_1_0", Yiqilaizhongshu);
        Engine.RegisterScene("OTT_Tiaoyitiao_1_0", Tiaoyitiao);
        Engine.RegisterScene("OTT_Xiaoqutiaofangzi_1_0", Xiaoqutiaofangzi);
        Engine.RegisterScene("OTT_Yunsongqiqudan_1_0", Yunsongqiqudan);
        Engine.RegisterScene("OTT_Woshuonizhao_1_0", Woshuonizhao);
        Engine.RegisterScene("OTT_Xiaohouchixiangjiao_1_0", Xiaohouchixiangjiao);
    }

    static void Yiqilaizhongshu()
    {
        var c = Build.Canvas("Canvas", 0);
        var g = Build.Add<OTT_Yiqilaizhongshu_1_0.GameLogic>(Build.Node(c, "GameLogic"));
        g.right = Sound(g.transform, "right", 1);
        g.wrong = Sound(g.transform, "wrong", 1);
        // The five names drive both aus and the button names in the same order, so aus[i] and
        // button i share a name.
        var sounds = new[] { "小鸟", "青蛙", "小狗", "小猫", "小鸡" };
        g.aus = sounds.Select(n => Sound(g.transform, n, 2)).ToList();
        g.content = Build.Node(c, "content", 0, -100, 1600, 700);
        for (int i = 0; i < 5; i++)
        {
            // The first two buttons form a top row at y = 200 (x = -200 and 200); the other three
            // form a bottom row at y = -150 with x = -400 + 400 * (i - 2), so i = 3 lands at x =
            // 0.
            var b = Build.Button(g.content, sounds[i], i < 2 ? -200 + 400 * i : -400 + 400 * (i - 2), i < 2 ? 200 : -150, 250, 250).transform;
            // Every button holds a hidden tree and a hidden marker, both centered on it.
            Build.Image(b, "tree", 0, 0, 200, 200, false);
            Build.Image(b, "marker", 0, 0, 250, 250, false);
        }
        // A separate visible tree at the upper left; it shares the name "tree" with the per-button
        // children but hangs straight off the canvas, and g.tree holds this one.
        g.tree = Build.Image(c, "tree", -700, 300, 200, 200).transform;
        g.rmn = Rmn(c, false);
    }

    static void Tiaoyitiao()
    {
        var c = Build.Canvas("Canvas", 0);
        var g = Build.Add<OTT_Tiaoyitiao_1_0.GameLogic>(Build.Node(c, "GameLogic"));
        var t = g.transform;
        (g.right, g.wrong, g.tryagain, g.goodjob) = (Sound(t, "right", 1), Sound(t, "wrong", 1), Sound(t, "tryagain", 1.5f), Sound(t, "goodjob", 1.5f));
        g.question = Build.Text(c, "question", "", -100, 300);
        g.answer = Build.Text(c, "answer", "", 200, 300);
        g.anim = Build.Add<Animator>(Build.Image(c, "xiaoqu", -600, 0, 300, 400).transform);
        // rootanim is an Animator on the canvas object itself, next to its Canvas component.
        g.rootanim = Build.Add<Animator>(c);
        g.content = Options(c);
        // Adds an Animator to each of the three option buttons.
        foreach (Transform b in g.content)
            Build.Add<Animator>(b);
        g.rmn = Rmn(c);
    }

    static void Xiaoqutiaofangzi()
    {
        var c = Build.Canvas("Canvas", 0);
        var g = Build.Add<OTT_Xiaoqutiaofangzi_1_0.GameLogic>(Build.Node(c, "GameLogic"));
        g.right = Sound(g.transform, "right", 1);
        g.wrong = Sound(g.transform, "wrong", 1);
        g.op = Build.Text(c, "op", "", -100, 300);
        g.answer = Build.Text(c, "answer", "", 200, 300);
        g.content = Build.Node(c, "content", 0, -300, 1800, 200);
        // Seven squares at x = -750 + 250 * i (from -750 to 750); each button also carries its own
        // AudioSource with a 0.5 s clip named after it, so every square has its own sound.
        for (int i = 0; i < 7; i++)
            Build.Audio(Build.Button(g.content, "square" + i, -750 + 250 * i, 0, 200, 200).transform, Build.Clip("square" + i, 0.5f));
        // The figure's root starts at x = -750, right over square0.
        var root = Build.Node(c, "xiaoqu", -750, -300, 200, 300);
        var xiaoqu = Build.Image(root, "anim", 0, 0, 200, 300);
        // With raycastTarget off, the figure lying over square0 doesn't block clicks on that
        // square.
        xiaoqu.raycastTarget = false;
        g.anim = Build.Add<Animator>(xiaoqu.transform);
        // cur is an empty node at the canvas center.
        g.cur = Build.Node(c, "cur").gameObject;
        g.rmn = Rmn(c);
    }

    static void Yunsongqiqudan()
    {
        var c = Build.Canvas("Canvas", 0);
        var g = Build.Add<OTT_Yunsongqiqudan_1_0.GameLogic>(Build.Node(c, "GameLogic"));
        (g.right, g.wrong, g.huoche_au) = (Sound(g.transform, "right", 1), Sound(g.transform, "wrong", 1), Sound(g.transform, "huoche", 5));
        // The Animator sits on huoche, the parent of the wagon row and cur_huoche, so animating it
        // moves all of them together.
        g.huoche = Build.Node(c, "huoche", 0, -63.9f, 1800, 300);
        g.anim = Build.Add<Animator>(g.huoche);
        g.content_huoche = Build.Node(g.huoche, "content_huoche", 0, 0, 1800, 300);
        // Five wagon images from x = -700 to 700 in steps of 350, each with a Text child.
        for (int i = 0; i < 5; i++)
            Build.Text(Build.Image(g.content_huoche, "wagon" + i, -700 + 350 * i, 0, 300, 200).transform, "Text");
        // cur_huoche starts inactive, centered inside the train.
        g.cur_huoche = Build.Node(g.huoche, "cur_huoche", 0, 0, 300, 200, false);
        g.content_btn = Build.Node(c, "content_btn", 0, -380, 1200, 200);
        for (int i = 0; i < 3; i++)
        {
            // Three egg buttons at x = -400, 0 and 400, each with a Text and an Animator.
            var b = Build.Button(g.content_btn, "egg" + i, (i - 1) * 400, 0, 200, 200).transform;
            Build.Text(b, "Text");
            Build.Add<Animator>(b);
        }
        // Five blank sprites named egg0 to egg4; no image uses them yet.
        g.sprites = Enumerable.Range(0, 5).Select(i => new Sprite("egg" + i)).ToList();
        g.sfx = Build.Node(c, "sfx", 0, 0, 100, 100, false).gameObject;
        g.rmn = Rmn(c);
    }

    static void Woshuonizhao()
    {
        var c = Build.Canvas("Canvas", 0);
        var g = Build.Add<OTT_Woshuonizhao_1_0.GameLogic>(Build.Node(c, "GameLogic"));
        var t = g.transform;
        (g.right, g.wrong, g.daduile, g.zaishishi) = (Sound(t, "right", 1), Sound(t, "wrong", 1), Sound(t, "daduile", 1.5f), Sound(t, "zaishishi", 1.5f));
        (g.zft, g.cft, g.qt, g.yzhut, g.yzhuit) = (Sound(t, "正方体", 2), Sound(t, "长方体", 2), Sound(t, "球体", 2), Sound(t, "圆柱体", 2), Sound(t, "圆锥体", 2));
        g.animator = Build.Add<Animator>(Build.Image(c, "xiaoqu", -700, 150, 300, 400).transform);
        g.content = Build.Node(c, "content", 0, -300, 1600, 300);
        for (int i = 0; i < 4; i++)
        {
            // Four buttons at x = -600 + 400 * i, that is -600, -200, 200 and 600.
            var b = Build.Button(g.content, "core" + i, -600 + 400 * i, 0, 300, 300).transform;
            Build.Add<Animator>(b);
            var core = Build.Add<OTT_Woshuonizhao_1_0.Core>(b);
            // The local function captures this iteration's b, so all six solids of a Core are
            // visible 250 by 250 images stacked at the center of that Core's own button.
            GameObject Solid(string name) => Build.Image(b, name, 0, 0, 250, 250).gameObject;
            (core.zft, core.cft, core.qt, core.yzhut, core.yzhuit, core.sfx) = (Solid("正方体"), Solid("长方体"), Solid("球体"), Solid("圆柱体"), Solid("圆锥体"), Solid("sfx"));
        }
        g.rmn = Rmn(c, false);
    }

    static void Xiaohouchixiangjiao()
    {
        var c = Build.Canvas("Canvas", 0);
        var g = Build.Add<OTT_Xiaohouchixiangjiao_1_0.GameLogic>(Build.Node(c, "GameLogic"));
        var t = g.transform;
        (g.right, g.wrong, g.goodjob, g.add, g.eat) = (Sound(t, "right", 1), Sound(t, "wrong", 1), Sound(t, "goodjob", 1.5f), Sound(t, "add", 0.3f), Sound(t, "eat", 0.3f));
        // number_eat holds ten sources for 1 to 10, so index n - 1 is count n; number holds eleven
        // bare clips for 0 to 10 with index equal to value and no AudioSource.
        g.number_eat = Enumerable.Range(1, 10).Select(i => Sound(t, $"我想吃{i}根香蕉", 2)).ToList();
        g.number = Enumerable.Range(0, 11).Select(i => Build.Clip(i.ToString(), 0.5f)).ToList();
        // The queue gets its own node with a single AudioSource. Its twelve entries alternate a
        // named 1 s clip at even indexes and null at odd ones, in this order.
        g.sqa = Build.Add<RootScene.SoundQueueAsync>(Build.Node(t, "sqa"));
        g.sqa.audioSource = Build.Audio(g.sqa.transform);
        g.sqa.audioClips = new[] { "盘子里共有", null, "根香蕉小猴吃了", null, "根还剩下", null, "根列成算式就是", null, "减", null, "等于", null }
            .Select(n => n == null ? null : Build.Clip(n, 1)).ToList();
        g.anim = Build.Add<Animator>(Build.Image(c, "xiaohou", -600, 150, 300, 400).transform);
        // mouse is an empty node 100 pixels above the monkey image's center.
        g.mouse = Build.Node(c, "mouse", -600, 250);
        // The pop bubble starts hidden and carries one Text.
        g.pop = Build.Image(c, "pop", -200, 350, 400, 150, false).gameObject;
        Build.Text(g.pop.transform, "Text");
        // The result starts inactive and holds two 800-wide texts, up and down, 100 pixels apart.
        g.result = Build.Node(c, "result", 300, 350, 800, 200, false).gameObject;
        Build.Text(g.result.transform, "up", "", 0, 50, 800);
        Build.Text(g.result.transform, "down", "", 0, -50, 800);
        g.contentUp = Build.Node(c, "contentUp", 200, 50, 1000, 150);
        g.contentDown = Build.Node(c, "contentDown", 200, -150, 1000, 150);
        // Ten visible bananas in contentUp and ten hidden drawings in contentDown share x = -450 +
        // 100 * i, so drawing i sits directly under banana i.
        for (int i = 0; i < 10; i++)
        {
            Build.Image(g.contentUp, "banana" + i, -450 + 100 * i, 0, 80, 150);
            Build.Image(g.contentDown, "drawing" + i, -450 + 100 * i, 0, 80, 150, false);
        }
        g.count = Build.Text(c, "count", "", 800, 50);
        // The trigger button starts inactive.
        g.trigger = Build.Button(c, "trigger", 600, -380, 300, 150, false).transform;
        g.rmn = Rmn(c, false);
    }
}
