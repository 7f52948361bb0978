// The scenes of games batch A2 (the async style): each game's GameLogic with the objects and
// fields it uses.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void RegisterA2()
    {
        Engine.RegisterScene("OTT_Yiqilaizhongshu_1_0", Yiqilaizhongshu);
    }

    static void Yiqilaizhongshu()
    {
        var c = Build.Canvas("Canvas", 0);
        var g = Build.Add<OTT_Yiqilaizhongshu_1_0.GameLogic>(Build.Node(c, "GameLogic"));
        g.right = Sound(g.transform, "right", 1);
        g.wrong = Sound(g.transform, "wrong", 1);
        var sounds = new[] { "小鸟", "青蛙", "小狗", "小猫", "小鸡" };
        g.aus = sounds.Select(n => Sound(g.transform, n, 2)).ToList();
        g.content = Build.Node(c, "content", 0, -100, 1600, 700);
        for (int i = 0; i < 5; i++)
        {
            var b = Build.Button(g.content, sounds[i], i < 2 ? -200 + 400 * i : -400 + 400 * (i - 2), i < 2 ? 200 : -150, 250, 250).transform;
            Build.Image(b, "tree", 0, 0, 200, 200, false);
            Build.Image(b, "marker", 0, 0, 250, 250, false);
        }
        g.tree = Build.Image(c, "tree", -700, 300, 200, 200).transform;
        g.rmn = Rmn(c, false);
    }
}
