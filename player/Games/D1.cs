// The scenes of batch D1 (issue 13): each game's controller with the objects and wired fields it
// uses, its answer buttons wired as the Unity scene does, blank art, clips with a length. The
// two-player parts come from the WisGlobal3 prefab's Canvas1/Adaptors.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using OTTUtils_1_0;

public static partial class Scenes
{
    /// <summary>
    /// Scene names paired with the D1 builders below.
    /// </summary>
    static partial void RegisterD1()
    {
        Engine.RegisterScene("OTT_Banyungong_1_0", BYG);
        Engine.RegisterScene("OTT_Huishouwanjuche_1_0", HSWJC);
        Engine.RegisterScene("OTT_Yunshidazhan_1_0", YSDZ);
        Engine.RegisterScene("OTT_Miludefangzi_1_0", MLDFZ);
        Engine.RegisterScene("OTT_Shuzziwawaji_1_0", SZWWJ);
    }

    /// The controller on its own object with a RowMajorNavi, its AudioSources and every _clip_*
    /// field a 1 s clip.
    static T D1Controller<T>(Transform canvas) where T : MonoBehaviour
    {
        // The controller is put on a new root GameObject named after its type, outside the canvas.
        var c = new GameObject(typeof(T).Name).AddComponent<T>();
        // GetFields returns only public fields; each AudioSource-typed one gets its own
        // AudioSource component, all on the controller's object.
        foreach (var f in typeof(T).GetFields().Where(f => f.FieldType == typeof(AudioSource)))
            f.SetValue(c, Build.Audio(c.transform));
        // Fills every public AudioClip field whose name starts with _clip_ with a 1 s clip named
        // after the rest of the field name; list fields aren't AudioClip and are left for the
        // builders.
        Build.Clips(c);
        // The RowMajorNavi is added to the canvas. T must declare a public field named
        // rowMajorNavi; otherwise GetField returns null and the call throws.
        typeof(T).GetField("rowMajorNavi").SetValue(c, Build.Add<RowMajorNavi>(canvas));
        return c;
    }

    /// Clips named by what they say, 1 s each.
    static List<AudioClip> D1Clips(IEnumerable<string> names) => names.Select(n => Build.Clip(n, 1)).ToList();

    /// Three holders (a highlight Image, off, with an Animator) in a row under group, each holding
    /// a card button that calls target.XuanXiangBtnClick(card) with a Text on it.
    static List<Transform> D1Cards(Transform group, MonoBehaviour target)
    {
        var cards = new List<Transform>();
        for (int i = 0; i < 3; i++)
        {
            // Holders at x = -400, 0 and 400 in group, 300 by 260.
            var holder = Build.Image(group, "xuanxiang" + i, (i - 1) * 400, 0, 300, 260);
            // Only the highlight Image is disabled, so the holder stays active and its card
            // remains visible and clickable.
            holder.enabled = false;
            Build.Add<Animator>(holder.transform);
            var b = Build.Button(holder.transform, "card", 0, 0, 240, 200);
            // The listener is bound to the card's own GameObject, so the handler receives the
            // clicked card.
            b.onClick.AddPersistentListener(target, "XuanXiangBtnClick", b.gameObject);
            Build.Text(b.transform, "Text");
            // The returned list holds the card buttons rather than their holders, in left-to-right
            // order.
            cards.Add(b.transform);
        }
        return cards;
    }

    /// The truck at its start, with a board (an Image) holding a card with a Text; its start and
    /// end positions.
    static (Transform, Transform, Transform) D1Truck(Transform canvas)
    {
        // The truck starts at (-500, 150), the same place as che_start_pos; callers deconstruct
        // the returned tuple in the order truck, start, end.
        var che = Build.Image(canvas, "che_Image", -500, 150, 600, 300).transform;
        var board = Build.Image(che, "board", 0, 50, 300, 200);
        Build.Text(Build.Image(board.transform, "card", 0, 0, 300, 200).transform, "Text");
        return (che, Build.Node(canvas, "che_start_pos", -500, 150), Build.Node(canvas, "che_end_pos", 1200, 150));
    }

    static void BYG()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = D1Controller<OTT_Banyungong_1_0.BYG_Controller>(canvas);
        // Twenty clips named "1" to "20" in order, so index n - 1 holds clip "n".
        c._clip_tigan_list = D1Clips(Enumerable.Range(1, 20).Select(i => i.ToString()));
        (c.che_Image, c.che_start_pos, c.che_end_pos) = D1Truck(canvas);
        c.kache_Anim = Build.Add<Animator>(c.che_Image);
        c.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -300, 1200, 260);
        c.shou_pos_list = D1Cards(c.xuanxiang_Group, c);
        c.texiao = Build.Image(canvas, "texiao", 0, 0, 800, 600, false).gameObject;
        // The mask is made last, so as the canvas's final child it draws over everything built
        // before it; every builder here follows this order.
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    static void HSWJC()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = D1Controller<OTT_Huishouwanjuche_1_0.HSWJC_Controller>(canvas);
        c.che_start_pos = Build.Node(canvas, "che_start_pos", -500, 150);
        c.che_end_pos = Build.Node(canvas, "che_end_pos", 1200, 150);
        // Built at the start node's position; its blank sprite is then replaced by one named
        // wanjuche1.
        var che = Build.Image(canvas, "che_Image", -500, 150, 600, 300);
        che.sprite = new Sprite("wanjuche1");
        c.che_Image = che.transform;
        // The tigan node is a child of the truck, so it moves with it; its text sits on a 300 by
        // 100 background.
        var tigan = Build.Add<OTT_Huishouwanjuche_1_0.Tigan_Weizhi_Controller>(Build.Node(c.che_Image, "tigan"));
        Build.Text(Build.Image(tigan.transform, "tigan_bg", 0, 0, 300, 100).transform, "Text");
        c.daan_text = Build.Text(canvas, "daan_text", "?", 400, 150);
        c.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -300, 1200, 260);
        c.shou_pos_list = D1Cards(c.xuanxiang_Group, c);
        c.texiao = Build.Image(canvas, "texiao", 0, 0, 800, 600, false).gameObject;
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    static void YSDZ()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = D1Controller<OTT_Yunshidazhan_1_0.YSDZ_Controller>(canvas);
        (c.che_Image, c.che_start_pos, c.che_end_pos) = D1Truck(canvas);
        c.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -300, 1200, 260);
        c.shou_pos_list = D1Cards(c.xuanxiang_Group, c);
        c.texiao = Build.Image(canvas, "texiao", 0, 0, 800, 600, false).gameObject;
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    static void MLDFZ()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = D1Controller<OTT_Miludefangzi_1_0.MLDFZ_Controller>(canvas);
        var tigan = Build.Image(canvas, "tigan_image", 0, 250, 600, 300);
        c.tigan_image = tigan.transform;
        // The clue starts inactive inside the top image and holds an Animator and one house image.
        var clue = Build.Node(c.tigan_image, "tigan", 0, 0, 500, 250, false);
        Build.Add<Animator>(clue);
        Build.Image(clue, "fangzi", 0, 0, 300, 200);
        c.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -250, 1400, 500);
        // texiao is a full-screen empty node that gets one hidden effect image per slot.
        c.texiao = Build.Node(canvas, "texiao", 0, 0, 1920, 1080, false).gameObject;
        for (int i = 0; i < 6; i++)
        {
            // Six slots with x = (i % 3 - 1) * 400; slots 0 to 2 form the row at y = -100 and
            // slots 3 to 5 the row at y = 100, so i = 4 gives (0, 100). Each click passes the
            // slot's own GameObject.
            var slot = Build.Button(c.xuanxiang_Group, i.ToString(), (i % 3 - 1) * 400, i < 3 ? -100 : 100, 300, 180);
            slot.onClick.AddPersistentListener(c, "XuanXiangBtnClick", slot.gameObject);
            // The slot image's blank sprite is renamed fangzi0 to fangzi5 and is then shared by
            // the lists below.
            var house = Build.Image(slot.transform, "fangzi", 0, 0, 280, 160).sprite;
            house.name = "fangzi" + i;
            // These lists are appended to rather than assigned, so the controller must start with
            // all of them non-null.
            c.sprite_tigan_list.Add(house);
            c.fangzi_name_list.Add(house.name);
            c.index_tigan_list.Add(i);
            c.shou_pos_list.Add(slot.transform);
            Build.Image(c.texiao.transform, "texiao" + i, 0, 0, 800, 600, false);
        }
        // Drops the sixth entry from the sprite and index lists only, leaving five to match the
        // five clips below, while fangzi_name_list and shou_pos_list keep all six.
        c.sprite_tigan_list.RemoveAt(5);
        c.index_tigan_list.RemoveAt(5);
        c._clip_tigan_list = D1Clips(Enumerable.Range(0, 5).Select(i => "tigan" + i));
        // qian holds slots 0 to 2 (the lower row) and hou holds slots 3 to 5 (the upper row).
        c.qian_index_list = new List<int> { 0, 1, 2 };
        c.hou_index_list = new List<int> { 3, 4, 5 };
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    static void SZWWJ()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = D1Controller<OTT_Shuzziwawaji_1_0.SZWWJ_Controller>(canvas);
        // A formula row at y = 250 with x running from 300 to 700 in steps of 100; only the two
        // operands and the "?" result are stored in fields, and the "-" and "=" texts stay fixed.
        c.jiashu_text = Build.Text(canvas, "jiashu_text", "", 300, 250, 100);
        Build.Text(canvas, "jian", "-", 400, 250, 100);
        c.beijiashu_text = Build.Text(canvas, "beijiashu_text", "", 500, 250, 100);
        Build.Text(canvas, "dengyu", "=", 600, 250, 100);
        c.he_text = Build.Text(canvas, "he_text", "?", 700, 250, 100);
        c._ma_anim = Build.Add<Animator>(Build.Image(canvas, "ma", 750, -250, 300, 400).transform);
        // Five blank sprites, wawa1 to wawa5.
        c.wawa_sprite_list = Enumerable.Range(1, 5).Select(i => new Sprite("wawa" + i)).ToList();
        c.wawaParent = Build.Node(canvas, "wawaParent", 0, -250, 1200, 300);
        for (int i = 0; i < 3; i++)
        {
            // Three slots at x = -400, 0 and 400; each holds a clickable toy whose handler
            // receives its own GameObject, plus an empty jiazi_pos 150 above the toy's center.
            var slot = Build.Node(c.wawaParent, "wawa" + i, (i - 1) * 400, 0, 300, 300);
            var toy = Build.Button(slot, "wawa", 0, 0, 200, 200);
            toy.onClick.AddPersistentListener(c, "BtnClick", toy.gameObject);
            Build.Add<Animator>(toy.transform);
            Build.Add<OTT_Shuzziwawaji_1_0.Text_pos>(Build.Text(toy.transform, "Text", "", 0, 0, 100).transform);
            Build.Node(slot, "jiazi_pos", 0, 150);
            c.shou_pos_list.Add(toy.transform);
        }
        // Start and end nodes share x = -700 and run from y = 350 down to -400; jiazi_yin and
        // true_wawa_start_pos both begin at the start point.
        c.start_jiazi_trans = Build.Node(canvas, "start_jiazi_trans", -700, 350);
        c.end_jiazi_trans = Build.Node(canvas, "end_jiazi_trans", -700, -400);
        c.jiazi_yin = Build.Node(canvas, "jiazi_yin", -700, 350, 200, 300);
        Build.Image(c.jiazi_yin, "jiazi", 0, 0, 200, 300);
        // A hidden toy with its own Text hangs 150 below the center of jiazi_yin.
        Build.Text(Build.Image(c.jiazi_yin, "wawa", 0, -150, 200, 200, false).transform, "Text", "", 0, 0, 100);
        Build.Add<OTT_Shuzziwawaji_1_0.Text_pos_2>(c.jiazi_yin);
        c.true_wawa_start_pos = Build.Node(canvas, "true_wawa_start_pos", -700, 350);
        // wawa_down starts hidden at the start point and carries its own Text.
        c.wawa_down = Build.Image(canvas, "wawa_down", -700, 350, 200, 200, false).gameObject;
        Build.Text(c.wawa_down.transform, "Text", "", 0, 0, 100);
        c.zhezhaoPanel = Build.Mask(canvas);
    }
}
