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
        Engine.RegisterScene("YL_Maxiaocongchuangguan_1_0", MXCCG);
    }

    /// A RowMajorNavi over the given targets, one row each (null splits rows).
    static RowMajorNavi N3Navi(Transform canvas, params Transform[] targets)
    {
        var navi = Build.Add<RowMajorNavi>(Build.Node(canvas, "RowMajorNavi"));
        navi._auto_navi = false;
        navi._targets = targets.ToList();
        return navi;
    }

    static Animator N3Anim(Transform t) => Build.Add<Animator>(t);
    static GameObject N3World(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }
    /// Sets each field _clip_NAME of c to a 1 s clip NAME.
    static void N3Clips(object c, params string[] names)
    {
        foreach (var n in names) c.GetType().GetField("_clip_" + n).SetValue(c, Build.Clip(n, 1));
    }
    static GameObject N3Mask(Transform canvas) => Build.Image(canvas, "zhezhaoPanel", 0, 0, 1920, 1080).gameObject;

    static void MXCCG()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = N3World("MXCCG_Controller").AddComponent<YL_Maxiaocongchuangguan_1_0.MXCCG_Controller>();
        c.chutiPanelstartPos = Build.Node(canvas, "chutiPanelstartPos", 0, 800);
        c.chutiPanelendPos = Build.Node(canvas, "chutiPanelendPos", 0, 250);
        c.chutiPanel = Build.Image(canvas, "chutiPanel", 0, 800, 800, 200).gameObject;
        c.tigan_text = Build.Text(c.chutiPanel.transform, "tigan_text", "", -100, 0);
        c.daan_text = Build.Text(c.chutiPanel.transform, "daan_text", "", 200, 0);
        c.xuanxiang_group = Build.Node(canvas, "xuanxiang_group", 0, -300, 1200, 200, false);
        var buttons = new List<Transform>();
        for (int i = 0; i < 3; i++)
        {
            var b = Build.Button(Build.Node(c.xuanxiang_group, "xuanxiang" + i, -400 + 400 * i, 0, 200, 200), "Button", 0, 0, 200, 200);
            N3Anim(b.transform);
            Build.Text(b.transform, "Text");
            b.onClick.AddPersistentListener(c, "BtnClick", b.gameObject);
            buttons.Add(b.transform);
        }
        c.shimen1 = N3World("shimen1").transform;
        c.shimen2 = N3World("shimen2").transform;
        c.trans_ma = N3World("ma").transform;
        N3Anim(c.trans_ma);
        c.heiping = N3World("heiping");
        c.startPos = N3World("startPos").transform;
        c.endPos = N3World("endPos").transform;
        c._audio = Build.Audio(c.transform);
        N3Clips(c, "kecha", "good", "bad", "shoot", "kaishimen", "zou", "zaishishi", "sou", "youhou");
        c.shou_pos_list = buttons;
        c.rowMajorNavi = N3Navi(canvas, buttons.ToArray());
        c.zhezhaoPanel = N3Mask(canvas);
    }
}
