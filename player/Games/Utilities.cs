// The utilities' scene: WinDiff's two panels (their buttons under one navi), a DragUI within its
// bounds, and a target followed by a world object (as ZPY's numbers) and by a UI label.
using System.Collections.Generic;
using UnityEngine;
using FenlaBex;
using OTTUtils_1_0;

public static partial class Scenes
{
    static partial void RegisterUtilities() => Engine.RegisterScene("Utilities", Utilities);

    static void Utilities()
    {
        Build.Camera(null, "Main Camera").tag = "MainCamera";
        var canvas = Build.Canvas("Canvas", 0);
        var win = Build.Add<WinDiff>(Build.Image(canvas, "WinDiff", 0, 100, 1200, 700).transform);
        var navi = Build.Add<RowMajorNavi>(win.transform);
        navi._auto_navi = false;
        navi._targets = new List<Transform>();
        GameObject Panel(string name, string text)
        {
            var p = Build.Node(win.transform, name, 0, 0, 1200, 700);
            Build.Text(p, "Text", text, 0, 150);
            var b = Build.Button(p, "Button", 0, -150).transform;
            Build.Text(b, "Text", "继续");
            navi._targets.Add(b);
            return p.gameObject;
        }
        win.p1 = Panel("p1", "太棒了！");
        win.p2 = Panel("p2", "挑战成功！");
        var drag = Build.Add<DragUI>(Build.Button(canvas, "Drag", -700, -400, 150, 150).transform);
        drag.content = new Vector2(900, 500);
        var target = new GameObject("Target");
        var follower = Build.Add<Follower>(new GameObject("Follower").transform);
        follower.target = target;
        follower.offset = new Vector3(0, -1.33f, 0);
        var label = Build.Add<Follower>(Build.Text(canvas, "Label", "跟随", w: 200).transform);
        label.target = target;
        label.offset = new Vector3(0, -80, 0);
    }
}
