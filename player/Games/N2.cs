// Batch N2: the scenes of the games started by Navigator.Set("dialog_ok", ...), built in code.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using OTTUtils_1_0;

public static partial class Scenes
{
    static partial void RegisterN2()
    {
        Engine.RegisterScene("OTT_Yanlidabipin_1_0", Yldbp);
    }

    /// The game's canvas and its controller, with its AudioSources, its clips (named after the
    /// field, 1 s long) and its navi.
    static T Game<T>(out Transform canvas, out RowMajorNavi navi) where T : MonoBehaviour
    {
        canvas = Build.Canvas("Canvas", 0);
        var c = new GameObject(typeof(T).Name).AddComponent<T>();
        navi = Build.Add<RowMajorNavi>(c.transform);
        navi._targets = new List<Transform>();
        foreach (var f in typeof(T).GetFields())
            if (f.FieldType == typeof(AudioSource)) f.SetValue(c, Build.Audio(c.transform));
            else if (f.FieldType == typeof(AudioClip)) f.SetValue(c, Build.Clip(f.Name.Replace("_clip_", ""), 1));
        return c;
    }

    /// An option: a Button calling the controller's BtnClick with itself, an Animator, in the navi.
    static Button Option(Transform parent, string name, float x, float y, MonoBehaviour c, RowMajorNavi navi)
    {
        var b = Build.Button(parent, name, x, y, 200, 200);
        Build.Add<Animator>(b.transform);
        b.onClick.AddPersistentListener(c, "BtnClick", b.gameObject);
        navi._targets.Add(b.transform);
        return b;
    }

    static GameObject Mask(Transform canvas) => Build.Image(canvas, "zhezhaoPanel", 0, 0, 1920, 1080).gameObject;

    static void Yldbp()
    {
        var g = Game<OTT_Yanlidabipin_1_0.YLDBP_Controller>(out var canvas, out var navi);
        g.tigan_parent = Build.Node(canvas, "tigan_parent", 0, 380, 200, 150);
        Build.Image(g.tigan_parent, "tu", 0, 0, 150, 150);
        for (int i = 0; i < 6; i++)
        {
            var sprite = new Sprite("wu" + i);
            g.xuanxiang_sprite_list.Add(sprite);
            var b = Option(canvas, "xuanxiang" + i, -500 + 500 * (i % 3), 150 - 400 * (i / 3), g, navi);
            b.image.sprite = new Sprite("wu" + i);
            Build.Image(b.transform, "tu", 0, 0, 200, 200, false).sprite = sprite;
            g.shou_pos_list.Add(b.transform);
        }
        g.texiao = Build.Node(canvas, "texiao", active: false).gameObject;
        g.zhezhaoPanel = Mask(canvas);
        g.rowMajorNavi = navi;
    }
}
