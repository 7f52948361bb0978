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
}
