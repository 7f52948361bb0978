// The scenes of batch D2 (issue 14): each game's controller with the objects and wired fields it
// uses, its answer buttons wired as the Unity scene does, blank art, clips with a length. The
// two-player parts come from the WisGlobal3 prefab's Canvas1/Adaptors; the helpers are D1's.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void RegisterD2()
    {
        Engine.RegisterScene("OTT_Zizhilajixiang_1_0", ZZLJT);
        Engine.RegisterScene("YL_Shougemaizi_1_0", SGMZ);
    }

    static List<Sprite> D2Sprites(string name, int n) => Enumerable.Range(1, n).Select(i => new Sprite(name + i)).ToList();

    static void ZZLJT()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = D1Controller<OTT_Zizhilajixiang_1_0.ZZLJT_Controller>(canvas);
        (c.che_Image, c.che_start_pos, c.che_end_pos) = D1Truck(canvas);
        c.lajitong_sprite_list = D2Sprites("lajitong", 3);
        c.gaizi_sprite_list = D2Sprites("gaizi", 3);
        c.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -300, 1200, 260);
        c.shou_pos_list = D1Cards(c.xuanxiang_Group, c);
        c.gaizi_pos = Build.Node(canvas, "gaizi_pos", 600, 300);
        c.texiao = Build.Image(canvas, "texiao", 0, 0, 800, 600, false).gameObject;
        c.zhezhaoPanel = D1Mask(canvas);
    }

    static void SGMZ()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = D1Controller<YL_Shougemaizi_1_0.SGMZ_Controller>(canvas);
        c.liandao_daan = Build.Image(canvas, "liandao_daan", 0, 300, 200, 200).gameObject;
        Build.Text(c.liandao_daan.transform, "Text", "", 0, 0, 200, 100);
        c.liandao = Build.Image(Build.Node(canvas, "liandao_parent", 0, 300), "liandao", 0, 0, 200, 200, false).gameObject;
        Build.Add<Animator>(c.liandao.transform);
        Build.Text(c.liandao.transform, "Text", "", 0, 0, 200, 100);
        c.maidi_Group = Build.Node(canvas, "maidi_Group", 0, -200, 1200, 600);
        c.texiao = Build.Node(canvas, "texiao").gameObject;
        for (int i = 0; i < 4; i++)
        {
            var plot = Build.Node(c.maidi_Group, "maidi" + i, (i % 2 - 0.5f) * 600, i < 2 ? 150 : -150, 500, 250);
            Build.Image(plot, "xuanzhong", 0, 0, 500, 250, false);
            Build.Image(plot, "maizi", 0, 0, 500, 250).raycastTarget = false;
            Build.Image(plot, "maizi_ge", 0, 0, 500, 250, false);
            var sign = Build.Button(plot, "paizi", 0, 0, 300, 120);
            sign.onClick.AddPersistentListener(c, "EnsureBtnClick", sign.gameObject);
            Build.Text(sign.transform, "Text");
            c.shou_pos_list.Add(sign.transform);
            Build.Image(c.texiao.transform, "texiao" + i, 0, 0, 500, 250, false);
        }
        c.zhezhaoPanel = D1Mask(canvas);
    }
}
