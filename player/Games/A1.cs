// The scenes of games batch A1 (the async style): each game's GameLogic with the objects and
// fields it uses.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using OTTUtils_1_0;

public static partial class Scenes
{
    /// <summary>
    /// Each call pairs a scene name with the parameterless builder below it; a builder returns
    /// nothing, so all its effect is the objects it creates and the fields it assigns on the game's
    /// GameLogic.
    /// </summary>
    static partial void RegisterA1()
    {
        Engine.RegisterScene("OTT_Shiwukeyizhemefen_1_0", Shiwukeyizhemefen);
        Engine.RegisterScene("OTT_Panduanxingzhuang_1_0", Panduanxingzhuang);
        Engine.RegisterScene("OTT_Shuzilankuang_1_0", Shuzilankuang);
        Engine.RegisterScene("OTT_Chitanglidexiaoyazi_1_0", Chitanglidexiaoyazi);
        Engine.RegisterScene("OTT_Changduanliangyiliang_1_0", Changduanliangyiliang);
        Engine.RegisterScene("OTT_Lajifenlei_1_0", Lajifenlei);
    }

    /// <summary>
    /// Gives each sound its own child node named after the clip, holding an AudioSource with a
    /// blank clip of that name and length; Build.Audio leaves playOnAwake false, so nothing plays
    /// until the game asks.
    /// </summary>
    static AudioSource Sound(Transform parent, string clip, float seconds) => Build.Audio(Build.Node(parent, clip), Build.Clip(clip, seconds));

    /// <summary>
    /// Puts the RowMajorNavi on its own default node (centered, 100 by 100) under parent and copies
    /// auto_navi into _auto_navi; it is true unless a builder passes false.
    /// </summary>
    static RowMajorNavi Rmn(Transform parent, bool auto_navi = true)
    {
        var rmn = Build.Add<RowMajorNavi>(Build.Node(parent, "rmn"));
        rmn._auto_navi = auto_navi;
        return rmn;
    }

    /// A row of three option buttons, each with a Text child.
    static Transform Options(Transform parent)
    {
        // The row sits 350 pixels below the middle; buttons go at x = (i - 1) * 400, so option0 is
        // at -400, option1 at 0 and option2 at 400, each 300 by 120.
        var content = Build.Node(parent, "content", 0, -350, 1600, 200);
        for (int i = 0; i < 3; i++)
            Build.Text(Build.Button(content, "option" + i, (i - 1) * 400, 0, 300, 120).transform, "Text");
        return content;
    }

    static void Shiwukeyizhemefen()
    {
        var c = Build.Canvas("Canvas", 0);
        // The GameLogic gets its own node under the canvas, and its transform t parents every
        // sound node, so all sources stay grouped under it.
        var g = Build.Add<OTT_Shiwukeyizhemefen_1_0.GameLogic>(Build.Node(c, "GameLogic"));
        var t = g.transform;
        g.right = Sound(t, "right", 1);
        g.tip = Sound(t, "tip", 2);
        g.add = Sound(t, "add", 0.3f);
        g.小趣分给了小狗 = Sound(t, "小趣分给了小狗", 1.5f);
        g.个桃子_分给了小猪 = Sound(t, "个桃子_分给了小猪", 1.5f);
        g.个桃子_共分给小动物们 = Sound(t, "个桃子_共分给小动物们", 1.5f);
        g.个桃子_列成算式就是 = Sound(t, "个桃子_列成算式就是", 1.5f);
        g.加 = Sound(t, "加", 0.5f);
        g.等于 = Sound(t, "等于", 0.5f);
        // Ten sources in order, where index i holds the clip named i (0 to 9); number[n] is
        // therefore the source for digit n.
        g.number = Enumerable.Range(0, 10).Select(i => Sound(t, i.ToString(), 0.5f)).ToList();
        g.qusetion = Build.Text(c, "qusetion", "", 0, 450);
        // Builds two mirrored sides, L at x = -500 and R at x = 500, and routes each side's
        // content, animator, count text and button into the matching L or R fields by the side
        // string.
        foreach (var (side, x) in new[] { ("L", -500), ("R", 500) })
        {
            var content = Build.Node(c, "content" + side, x, 150, 600, 300);
            for (int i = 0; i < 9; i++)
                Build.Image(content, "peach" + i, -200 + 100 * (i % 5), 60 - 120 * (i / 5), 80, 80, false);
            var anim = Build.Add<Animator>(Build.Image(c, side == "L" ? "dog" : "pig", x, -150, 200, 200).transform);
            var count = Build.Text(c, "count" + side, "0", x, -300);
            var btn = Build.Button(c, "btn" + side, x, -420).transform;
            if (side == "L") { g.contentL = content; g.animL = anim; g.countL = count; g.btnL = btn; }
            else { g.contentR = content; g.animR = anim; g.countR = count; g.btnR = btn; }
        }
        // The result panel starts inactive; this builder keeps no reference to its formula and
        // text children, so they can only be reached through the result node.
        g.result = Build.Node(c, "result", 0, 0, 1600, 400, false);
        Build.Text(g.result, "formula", "", 0, 100);
        Build.Text(g.result, "text", "", 0, -50, 1600, 200);
        g.rmn = Rmn(c);
    }

    static void Panduanxingzhuang()
    {
        var c = Build.Canvas("Canvas", 0);
        var g = Build.Add<OTT_Panduanxingzhuang_1_0.GameLogic>(Build.Node(c, "GameLogic"));
        var t = g.transform;
        g.cfx = Sound(t, "cfx", 2);
        g.zfx = Sound(t, "zfx", 2);
        g.qt = Sound(t, "qt", 2);
        g.right = Sound(t, "right", 1);
        g.wrong = Sound(t, "wrong", 1);
        g.content = Build.Node(c, "content", 0, 100, 600, 400);
        // Local helper that makes two hidden 400 by 300 images named name0 and name1 at the center
        // of content; each of the three lists gets two images stacked in the same place.
        List<GameObject> Shapes(string name) => Enumerable.Range(0, 2).Select(i => Build.Image(g.content, name + i, 0, 0, 400, 300, false).gameObject).ToList();
        g.cfxsps = Shapes("cfx");
        g.zfxsps = Shapes("zfx");
        g.qtsps = Shapes("qt");
        // sfx and sfx_right share the same spot above the center and both start hidden.
        g.sfx = Build.Image(c, "sfx", 0, 400, 200, 100, false).gameObject;
        g.sfx_right = Build.Image(c, "sfx_right", 0, 400, 200, 100, false).gameObject;
        g.yes = Build.Button(c, "yes", -250, -350);
        g.no = Build.Button(c, "no", 250, -350);
        g.rmn = Rmn(c, false);
    }

    static void Shuzilankuang()
    {
        var c = Build.Canvas("Canvas", 0);
        var g = Build.Add<OTT_Shuzilankuang_1_0.GameLogic>(Build.Node(c, "GameLogic"));
        var t = g.transform;
        g.right = Sound(t, "right", 1);
        g.wrong = Sound(t, "wrong", 1);
        g.toulan = Sound(t, "toulan", 1);
        g.cheer = Sound(t, "cheer", 2);
        // Six texts, 150 wide, in one row at y = 300 with x = -500 + 200 * i (num0 at -500 through
        // answer at 500). The array order feeds the tuple on the next line, so reordering the
        // names moves the fields.
        var texts = new[] { "num0", "op0", "num1", "op1", "num2", "answer" }.Select((n, i) => Build.Text(c, n, "", -500 + 200 * i, 300, 150)).ToArray();
        (g.num0, g.op0, g.num1, g.op1, g.num2, g.answer) = (texts[0], texts[1], texts[2], texts[3], texts[4], texts[5]);
        // The Animator is put on the basket image itself, not on a separate node.
        g.anim = Build.Add<Animator>(Build.Image(c, "basket", 0, 0, 300, 300).transform);
        g.content = Options(c);
        g.rmn = Rmn(c);
    }

    static void Chitanglidexiaoyazi()
    {
        var c = Build.Canvas("Canvas", 0);
        var g = Build.Add<OTT_Chitanglidexiaoyazi_1_0.GameLogic>(Build.Node(c, "GameLogic"));
        g.right = Sound(g.transform, "right", 1);
        g.wrong = Sound(g.transform, "wrong", 1);
        g.target = Build.Image(c, "target", 0, 150, 800, 400);
        // ops drives two lists that stay index-aligned with it: gos[i] is a hidden image under
        // target and aus[i] is a 3 s sound named after ops[i], six of each.
        g.ops = new List<string> { "2+3=5", "4+1=5", "6-2=4", "3+3=6", "7-3=4", "5-1=4" };
        g.gos = g.ops.Select((_, i) => Build.Image(g.target.transform, "ducks" + i, 0, 0, 800, 400, false).gameObject).ToList();
        g.aus = g.ops.Select(op => Sound(g.transform, op, 3)).ToList();
        g.content = Options(c);
        // Enumerating a Transform visits its direct children, so this reaches the three option
        // buttons. Each gets a hidden dui image 100 pixels to its right and an Animator on the
        // button itself.
        foreach (Transform b in g.content)
        {
            Build.Image(b, "dui", 100, 0, 60, 60, false);
            Build.Add<Animator>(b);
        }
        g.rmn = Rmn(c, false);
    }

    static void Changduanliangyiliang()
    {
        var c = Build.Canvas("Canvas", 0);
        var g = Build.Add<OTT_Changduanliangyiliang_1_0.GameLogic>(Build.Node(c, "GameLogic"));
        g.right = Sound(g.transform, "right", 1);
        g.wrong = Sound(g.transform, "wrong", 1);
        g.values = new List<string> { "3厘米", "5厘米", "6厘米", "8厘米", "10厘米", "12厘米" };
        var things = new[] { "eraser", "crayon", "pencil", "brush", "ruler", "book" };
        // Image names join things[i] and values[i], so index 2 gives "pencil_6厘米"; things must
        // have at least as many entries as values or the lookup goes out of range.
        g.sps = g.values.Select((v, i) => Build.Image(c, things[i] + "_" + v, 0, 150, 800, 400, false).gameObject).ToList();
        g.content = Options(c);
        foreach (Transform b in g.content)
            Build.Add<Animator>(b);
        g.rmn = Rmn(c);
        // Cast<Transform> is needed because a Transform enumerates its children as object;
        // _targets receives the three option buttons in child order.
        g.rmn._targets = g.content.Cast<Transform>().ToList();
    }

    static void Lajifenlei()
    {
        var c = Build.Canvas("Canvas", 0);
        var g = Build.Add<OTT_Lajifenlei_1_0.GameLogic>(Build.Node(c, "GameLogic"));
        g.right = Sound(g.transform, "right", 1);
        g.wrong = Sound(g.transform, "wrong", 1);
        // items drives aus and sps at the same indexes: aus[i] is a 2 s sound and sps[i] is a
        // blank sprite named items[i] that is attached to no image.
        var items = new[] { "果皮", "电池", "报纸", "塑料瓶", "菜叶", "药瓶" };
        g.aus = items.Select(n => Sound(g.transform, n, 2)).ToList();
        g.sps = items.Select(n => new Sprite(n)).ToList();
        g.anim = Build.Add<Animator>(Build.Image(c, "bin", 0, 150, 400, 400).transform);
        // An empty node 100 pixels above the bin's center (250 versus 150).
        g.mouth = Build.Node(c, "mouth", 0, 250);
        g.content = Build.Node(c, "content", 0, -350, 1600, 200);
        for (int i = 0; i < 3; i++)
            Build.Add<Animator>(Build.Button(g.content, "option" + i, (i - 1) * 400, 0, 200, 200).transform);
        g.rmn = Rmn(c, false);
    }
}
