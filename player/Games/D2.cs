// The scenes of batch D2 (issue 14): each game's controller with the objects and wired fields it
// uses, its answer buttons wired as the Unity scene does, blank art, clips with a length. The
// two-player parts come from the WisGlobal3 prefab's Canvas1/Adaptors; the helpers are D1's.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Scene names paired with the D2 builders; two of the names (CSTX and TorvoTo) are spelled
    /// differently from their methods' names.
    /// </summary>
    static partial void RegisterD2()
    {
        Engine.RegisterScene("OTT_Zizhilajixiang_1_0", ZZLJT);
        Engine.RegisterScene("YL_Shougemaizi_1_0", SGMZ);
        Engine.RegisterScene("YL_Xiaochouxiazi_1_0", XCXZ);
        Engine.RegisterScene("CSTX", CSTX);
        Engine.RegisterScene("TorvoTo", BJLFMJ);
    }

    /// <summary>
    /// Numbering starts at 1, so D2Sprites("gaizi", 3) gives gaizi1, gaizi2 and gaizi3.
    /// </summary>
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
        // An empty node at (600, 300) that marks a position.
        c.gaizi_pos = Build.Node(canvas, "gaizi_pos", 600, 300);
        c.texiao = Build.Image(canvas, "texiao", 0, 0, 800, 600, false).gameObject;
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    static void SGMZ()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = D1Controller<YL_Shougemaizi_1_0.SGMZ_Controller>(canvas);
        // The answer image is visible at (0, 300) and carries a 200 by 100 Text.
        c.liandao_daan = Build.Image(canvas, "liandao_daan", 0, 300, 200, 200).gameObject;
        Build.Text(c.liandao_daan.transform, "Text", "", 0, 0, 200, 100);
        // The liandao image gets its own parent node at the same spot, starts hidden, and carries
        // an Animator and a Text.
        c.liandao = Build.Image(Build.Node(canvas, "liandao_parent", 0, 300), "liandao", 0, 0, 200, 200, false).gameObject;
        Build.Add<Animator>(c.liandao.transform);
        Build.Text(c.liandao.transform, "Text", "", 0, 0, 200, 100);
        c.maidi_Group = Build.Node(canvas, "maidi_Group", 0, -200, 1200, 600);
        // An empty node that will hold one hidden effect image per plot.
        c.texiao = Build.Node(canvas, "texiao").gameObject;
        for (int i = 0; i < 4; i++)
        {
            // A two-by-two grid: x = (i % 2 - 0.5) * 600 is -300 or 300, and plots 0 and 1 form
            // the top row at y = 150, so i = 3 gives (300, -150).
            var plot = Build.Node(c.maidi_Group, "maidi" + i, (i % 2 - 0.5f) * 600, i < 2 ? 150 : -150, 500, 250);
            Build.Image(plot, "xuanzhong", 0, 0, 500, 250, false);
            // The wheat image is visible but ignores raycasts; xuanzhong and maizi_ge start
            // hidden.
            Build.Image(plot, "maizi", 0, 0, 500, 250).raycastTarget = false;
            Build.Image(plot, "maizi_ge", 0, 0, 500, 250, false);
            var sign = Build.Button(plot, "paizi", 0, 0, 300, 120);
            // The sign button is wired to EnsureBtnClick with its own GameObject and added to
            // shou_pos_list.
            sign.onClick.AddPersistentListener(c, "EnsureBtnClick", sign.gameObject);
            Build.Text(sign.transform, "Text");
            c.shou_pos_list.Add(sign.transform);
            Build.Image(c.texiao.transform, "texiao" + i, 0, 0, 500, 250, false);
        }
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    static void XCXZ()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = D1Controller<YL_Xiaochouxiazi_1_0.XCXZ_Controller>(canvas);
        // The six names drive the sprite list and the clip list in the same order, so index i
        // matches across all three.
        c.tuxing_name_list = new List<string> { "yuanxing", "fangxing", "sanjiaoxing", "changfangxing", "tuoyuanxing", "lingxing" };
        c._sprite_tigan_list = c.tuxing_name_list.Select(n => new Sprite(n)).ToList();
        c._clip_tigan_list = D1Clips(c.tuxing_name_list);
        // All five groups share one position and size, so children with the same index overlay
        // each other; x = (i - 1.5) * 400 gives -600, -200, 200 and 600.
        Transform Group(string name) => Build.Node(canvas, name, 0, -100, 1600, 300);
        c.xiangzi_Group = Group("xiangzi_Group");
        c.xiaochou_Group = Group("xiaochou_Group");
        c.texiao_lizi = Group("texiao_lizi");
        c.texiao_lihua = Group("texiao_lihua");
        c.tuxing_Group = Group("tuxing_Group");
        for (int i = 0; i < 4; i++)
        {
            float x = (i - 1.5f) * 400;
            Build.Add<Animator>(Build.Image(c.xiangzi_Group, "xiangzi" + i, x, 0, 300, 300).transform);
            var clowns = Build.Node(c.xiaochou_Group, "xiaochou" + i, x, 150, 300, 300);
            // Each clown holder gets four hidden, animated images named xiaochou0 to xiaochou3.
            for (int j = 0; j < 4; j++) Build.Add<Animator>(Build.Image(clowns, "xiaochou" + j, 0, 0, 200, 300, false).transform);
            Build.Image(c.texiao_lizi, "lizi" + i, x, 0, 300, 300, false);
            Build.Image(c.texiao_lihua, "lihua" + i, x, 150, 400, 400, false);
            // Buttons are named "0" to "3"; BtnClick receives the button's GameObject, and its
            // tuxing image carries an Animator.
            var b = Build.Button(c.tuxing_Group, i.ToString(), x, 0, 200, 200);
            b.onClick.AddPersistentListener(c, "BtnClick", b.gameObject);
            Build.Add<Animator>(Build.Image(b.transform, "tuxing", 0, 0, 160, 160).transform);
            c.shou_pos_list.Add(b.transform);
        }
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    /// CSTX's four direction buttons (1 up, 2 down, 3 left, 4 right) and five routes of steps.
    static readonly string[] CSTXDirs = { "shang", "xia", "zuo", "you" };
    /// <summary>
    /// Each digit is a step from 1 to 4 that indexes both CSTXDirs and the steps array below at a -
    /// 1.
    /// </summary>
    static readonly string[] CSTXRoutes = { "4414", "142", "33124", "41", "234" };

    static void CSTX()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = D1Controller<CSTX_Controller>(canvas);
        var map = Build.Image(canvas, "ditu", 0, 150, 1600, 700).transform;
        // Step vectors in digit order: 1 is +150 in y, 2 is -150 in y, 3 is -150 in x and 4 is
        // +150 in x.
        var steps = new Vector2[] { new Vector2(0, 150), new Vector2(0, -150), new Vector2(-150, 0), new Vector2(150, 0) };
        for (int r = 0; r < 5; r++)
        {
            // Subtracting '0' turns each digit character into its number.
            var answers = CSTXRoutes[r].Select(ch => ch - '0').ToList();
            var at = new Vector2(0, 0);
            // Point 0 is at the map center. Each step adds steps[a - 1] to at in place, and each
            // name uses the count before the add, so for route "4414" the points are (0,0),
            // (150,0), (300,0), (300,150), (450,150).
            var points = new List<Transform> { Build.Node(map, "luxian" + r + "_0") };
            foreach (var a in answers) points.Add(Build.Node(map, "luxian" + r + "_" + points.Count, (at += steps[a - 1]).x, at.y));
            // The fields are found by name with suffix r + 1, so route 0 fills luxian_list1,
            // index_list1 and tigan_clip_list1; a missing field makes GetField return null and the
            // call throw.
            typeof(CSTX_Controller).GetField("luxian_list" + (r + 1)).SetValue(c, points);
            typeof(CSTX_Controller).GetField("index_list" + (r + 1)).SetValue(c, answers);
            // The clips are named after direction words, so route "41" gives you and shang.
            typeof(CSTX_Controller).GetField("tigan_clip_list" + (r + 1)).SetValue(c, D1Clips(answers.Select(a => CSTXDirs[a - 1])));
        }
        // The car starts at the map center, which is point 0 of every route.
        c.qiche = Build.Image(map, "qiche", 0, 0, 120, 80).transform;
        Build.Add<Animator>(c.qiche);
        c.anniu_Group = Build.Node(canvas, "anniu_Group", 0, -380, 1200, 200);
        for (int i = 0; i < 4; i++)
        {
            // Buttons anniu1 to anniu4 at x = -450, -150, 150 and 450; the listener passes i + 1,
            // which is the same number the route digits use.
            var b = Build.Button(c.anniu_Group, "anniu" + (i + 1), (i - 1.5f) * 300, 0, 200, 160);
            b.onClick.AddPersistentListener(c, "BtnClick", i + 1);
            // The direction image holds a hidden xuanzhong highlight of the button's own size.
            Build.Image(Build.Image(b.transform, CSTXDirs[i], 0, 0, 160, 120).transform, "xuanzhong", 0, 0, 200, 160, false);
            c.shou_pos_list.Add(b.transform);
        }
        c.texiao = Build.Image(canvas, "texiao", 0, 0, 800, 600, false).gameObject;
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    static void BJLFMJ()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = D1Controller<TorvoTo.BJLFMJ_Controller>(canvas);
        c.sprite_list = D2Sprites("qiu", 5);
        c.sprite_buy_list = D2Sprites("dongwu", 5);
        // toptolow clips run 1 to 5 in order.
        c._clip_toptolow = D1Clips(Enumerable.Range(1, 5).Select(n => "toptolow_" + n));
        // 6 - n reverses the numbering, so index 0 holds lowtotop_5 and index 4 holds lowtotop_1.
        c._clip_lowtotop = D1Clips(Enumerable.Range(1, 5).Select(n => "lowtotop_" + (6 - n)));
        c.bingjilin_panel = Build.Node(canvas, "bingjilin_panel", -300, 0, 400, 900);
        var stack = Build.Node(c.bingjilin_panel, "qiu", 0, 0, 400, 900);
        for (int i = 0; i < 5; i++)
        {
            // Five buttons stacked from y = 300 down to -300 in steps of 150; BiJiLinBtnClick
            // receives the stack index i.
            var b = Build.Button(stack, "qiu" + i, 0, 300 - 150 * i, 300, 140);
            b.onClick.AddPersistentListener(c, "BiJiLinBtnClick", i);
            // A nested mask, tu and Image chain, all 300 by 140; the innermost image ignores
            // raycasts, so clicks go to the button.
            Build.Image(Build.Node(Build.Node(b.transform, "mask", 0, 0, 300, 140), "tu", 0, 0, 300, 140), "Image", 0, 0, 300, 140).raycastTarget = false;
            c.shou_pos_list.Add(b.transform);
        }
        // The finished ice cream starts hidden; xiaoqu gets an Animator.
        c.bingjilin = Build.Image(canvas, "bingjilin", 400, 0, 400, 400, false).gameObject;
        c.xiaoqu_bance_Anim = Build.Add<Animator>(Build.Image(canvas, "xiaoqu", 400, -300, 300, 300).transform);
        c.zhezhaoPanel = Build.Mask(canvas);
    }
}
