// The scenes of batch N1 (issue 6): each game's controller with the objects and wired fields it
// uses, its answer buttons wired to BtnClick(button) as the Unity scene does, blank art, clips.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using OTTUtils_1_0;

public static partial class Scenes
{
    /// <summary>
    /// Each call maps a scene name to the method that builds it; the last two scenes share
    /// N1Equations and differ only in the operator and the two operand arrays passed to it.
    /// </summary>
    static partial void RegisterN1()
    {
        Engine.RegisterScene("OTT_Bangmangzhaoshuitong_1_0", BMZST);
        Engine.RegisterScene("OTT_Bangmangzhaoshiwu_1_0", BMZSW);
        Engine.RegisterScene("OTT_Caifengmi_1_0", CFM);
        Engine.RegisterScene("OTT_Fenxiangshiwu_1_0", FXSW);
        Engine.RegisterScene("OTT_Saipaozhunbei_1_0", SPZB);
        Engine.RegisterScene("OTT_Shuziwanjuche_1_0", SZWJC);
        // Subtraction operands give 15-3=12, 9-4=5, 18-7=11, 7-7=0 and 20-6=14, so every answer
        // here stays at or above zero.
        Engine.RegisterScene("OTT_Jianyijian_1_0", () => N1Equations<OTT_Jianyijian_1_0.JianYiJian_Controller>("-", new[] { 15, 9, 18, 7, 20 }, new[] { 3, 4, 7, 7, 6 }));
        // Addition operands give 3+4=7, 8+9=17, 6+6=12, 10+10=20 and 0+9=9.
        Engine.RegisterScene("OTT_Jiayijia_1_0", () => N1Equations<OTT_Jiayijia_1_0.JiaYiJia_Controller>("+", new[] { 3, 8, 6, 10, 0 }, new[] { 4, 9, 6, 10, 9 }));
    }

    /// The controller on its own object, with its AudioSource and every _clip_* field a 1 s clip.
    static T N1Controller<T>() where T : MonoBehaviour
    {
        // The object is named after the controller type and is not parented to the canvas, so the
        // controller sits outside the UI tree.
        var c = new GameObject(typeof(T).Name).AddComponent<T>();
        // T is generic here, so the field is set by reflection; Type.GetField(string) finds only a
        // public field, and the AudioSource is created on the controller's own transform.
        typeof(T).GetField("_audio").SetValue(c, Build.Audio(c.transform));
        // Runs after the component exists and its AudioSource is set, since it fills fields on the
        // finished controller instance.
        Build.Clips(c);
        return c;
    }

    /// A row of n option holders (a highlight Image, off) under group, each holding a button that
    /// shakes (Animator) and calls target.BtnClick(button); a RowMajorNavi on the group over them.
    static List<Transform> N1Options(Transform group, int n, MonoBehaviour target, bool labels = false, string method = "BtnClick")
    {
        var buttons = new List<Transform>();
        for (int i = 0; i < n; i++)
        {
            // Centres the row on the group: holder i sits at (i - (n-1)/2) * 300, so n = 4 gives
            // -450, -150, 150, 450 and n = 3 gives -300, 0, 300.
            var holder = Build.Image(group, "xuanxiang" + i, (i - (n - 1) / 2f) * 300, 0, 260, 220);
            holder.enabled = false;
            var b = Build.Button(holder.transform, "btn", 0, 0, 240, 200);
            Build.Add<Animator>(b.transform);
            // The listener is persistent and passes the button's own GameObject, so one handler on
            // the controller can tell the options apart by the object it receives; method defaults
            // to "BtnClick".
            b.onClick.AddPersistentListener(target, method, b.gameObject);
            // Only labelled rows get a Text child; callers that pass false add their own art to
            // the returned buttons instead.
            if (labels) Build.Text(b.transform, "Text");
            buttons.Add(b.transform);
        }
        // The navi targets the buttons, not the holders, in left-to-right creation order, and is
        // put on the group itself, where callers later fetch it with GetComponent.
        Build.Add<RowMajorNavi>(group)._targets = buttons;
        return buttons;
    }

    static void BMZST()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = N1Controller<OTT_Bangmangzhaoshuitong_1_0.BMZST_Controller>();
        c.qipao_UI = Build.Image(canvas, "qipao_UI", 0, 250, 600, 200, false).gameObject;
        // The question text sits in a "kuang" node inside the bubble at x -100, left of the answer
        // text at 150, so the bubble reads question then "?".
        Build.Text(Build.Node(c.qipao_UI.transform, "kuang"), "tigan", "", -100);
        c.daan_Text = Build.Text(c.qipao_UI.transform, "daan_Text", "?", 150);
        Build.Add<Animator>(c.daan_Text.transform);
        c._gou_anim = Build.Add<Animator>(Build.Image(canvas, "gou", -600, 0, 300, 300).transform);
        c.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -300, 1200, 220);
        c.shou_pos_list = N1Options(c.xuanxiang_Group, 4, c, true);
        // Must come after N1Options, which is what adds the RowMajorNavi to this group.
        c.rowMajorNavi = c.xuanxiang_Group.GetComponent<RowMajorNavi>();
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    static void CFM()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = N1Controller<OTT_Caifengmi_1_0.CFM_Controller>();
        var qiqiu = Build.Image(canvas, "qiqiu", 0, 250, 300, 300).transform;
        c.daan_Text = Build.Text(qiqiu, "daan_Text");
        // The hidden "liekai" image under the balloon is stored in no field, so only its name and
        // place in the hierarchy identify it.
        Build.Image(qiqiu, "liekai", active: false);
        c.texiao = Build.Image(canvas, "texiao", 0, 0, 600, 600, false).gameObject;
        c.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -300, 1200, 220);
        c.shou_pos_list = N1Options(c.xuanxiang_Group, 4, c, true);
        c.rowMajorNavi = c.xuanxiang_Group.GetComponent<RowMajorNavi>();
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    /// JianYiJian and JiaYiJia: five equations "a,op,b,=," (the fifth part is the answer's box,
    /// where daan_Text shows) with their answers, and three options.
    static void N1Equations<T>(string op, int[] a, int[] b) where T : MonoBehaviour
    {
        var canvas = Build.Canvas("Canvas", 0);
        // c is dynamic because T is only known to be a MonoBehaviour; the game fields below are
        // bound by name at run time, so both controllers must expose them with these names and
        // compatible types.
        dynamic c = N1Controller<T>();
        // With a[0] = 15 and b[0] = 3 the first subtraction entry is "15,-,3,=,"; b is read by a's
        // index, so it needs at least as many items as a.
        c.tigan_str_list = a.Select((x, i) => x + "," + op + "," + b[i] + ",=,").ToList();
        // Any op other than "+" subtracts, giving answers 12, 5, 11, 0, 14 for the subtraction
        // scene and 7, 17, 12, 20, 9 for the addition scene, in the same order as the equation
        // strings.
        c.daan_index_list = a.Select((x, i) => op == "+" ? x + b[i] : x - b[i]).ToList();
        c.tigan_parent = Build.Node(canvas, "tigan_parent", 0, 250, 1000, 120);
        // The five part texts sit at -400, -200, 0, 200 and 400; daan_Text below is placed at 400
        // as well, over tigan4, the empty answer part.
        for (int i = 0; i < 5; i++) Build.Text(c.tigan_parent, "tigan" + i, "", -400 + 200 * i, 0, 180, 120);
        c.daan_Text = Build.Text(canvas, "daan_Text", "?", 400, 250, 180, 120);
        c.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -300, 1200, 220);
        c.shou_pos_list = N1Options(c.xuanxiang_Group, 3, c, true);
        // The cast gives the call a static Transform receiver, so GetComponent<RowMajorNavi> binds
        // normally instead of through the dynamic binder.
        c.rowMajorNavi = ((Transform)c.xuanxiang_Group).GetComponent<RowMajorNavi>();
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    static void BMZSW()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = N1Controller<OTT_Bangmangzhaoshiwu_1_0.BMZSW_Controller>();
        // Sprites are numbered 1 to 5, not from 0, and are appended to a list the controller must
        // already have created.
        for (int i = 1; i <= 5; i++) c.xiangjiao_sprite_list.Add(new Sprite("xiangjiao" + i));
        c.qipao_obj = Build.Image(canvas, "qipao_obj", 0, 250, 800, 300, false).gameObject;
        c.qipao_UI = Build.Node(c.qipao_obj.transform, "qipao_UI", 0, 0, 800, 300, false).gameObject;
        var tu = Build.Node(c.qipao_UI.transform, "tu", 0, 0, 800, 300);
        var zi = Build.Node(c.qipao_UI.transform, "zi", 0, 0, 800, 300, false);
        // The visible "tu" row holds two banana images at -250 and 0 and a Text at 250, while the
        // hidden "zi" row holds three Texts at those same three places.
        for (int i = 0; i < 3; i++)
        {
            if (i < 2) Build.Image(tu, "xiangjiao" + i, -250 + 250 * i, 0, 200, 200);
            else Build.Text(tu, "Text", "", 250, 0, 200, 200);
            Build.Text(zi, "Text" + i, "", -250 + 250 * i, 0, 200, 200);
        }
        c.hou_anim = Build.Add<Animator>(Build.Image(canvas, "hou", -600, 0, 300, 300).transform);
        c.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -300, 1200, 220);
        // Without labels, each option button instead gets its own frame and banana image on the
        // next line.
        c.shou_pos_list = N1Options(c.xuanxiang_Group, 3, c);
        foreach (var b in c.shou_pos_list) { Build.Image(b, "kuang", 0, 0, 220, 180); Build.Image(b, "xiangjiao", 0, 0, 200, 160); }
        c.rowMajorNavi = c.xuanxiang_Group.GetComponent<RowMajorNavi>();
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    /// Five food items in a row under a new "food" node.
    static Transform N1Food(Transform parent)
    {
        var food = Build.Node(parent, "food", 0, 0, 250, 60);
        // Items sit at -100, -50, 0, 50 and 100, spread across the 250-wide node.
        for (int i = 0; i < 5; i++) Build.Image(food, "shiwu" + i, -100 + 50 * i, 0, 40, 40);
        return food;
    }

    static void FXSW()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = N1Controller<OTT_Fenxiangshiwu_1_0.FXSW_Controller>();
        c.tigan_Group = Build.Node(canvas, "tigan_Group", 0, 200, 1500, 300);
        for (int i = 0; i < 3; i++)
        {
            // Plate 0 is the upper, centred one at (0, 100); plates 1 and 2 sit lower at x -500
            // and 500, and each gets a food row and a hidden question mark.
            var pan = Build.Image(c.tigan_Group, "panzi" + i, new[] { 0, -500, 500 }[i], i == 0 ? 100 : -100, 300, 120).transform;
            N1Food(pan);
            Build.Image(pan, "wenhao", 0, 0, 60, 60, false);
        }
        c.texiao = Build.Node(canvas, "texiao");
        // The two hidden effects sit at x -500 and 500, the same x as the two lower plates.
        for (int i = 0; i < 2; i++) Build.Image(c.texiao, "texiao" + i, i == 0 ? -500 : 500, 100, 300, 300, false);
        c.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -300, 1200, 220);
        c.shou_pos_list = N1Options(c.xuanxiang_Group, 3, c);
        // Each option button carries its own five-item food row, built the same way as the
        // plates'.
        foreach (var b in c.shou_pos_list) N1Food(b);
        c.rowMajorNavi = c.xuanxiang_Group.GetComponent<RowMajorNavi>();
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    static void SZWJC()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = N1Controller<OTT_Shuziwanjuche_1_0.SZWJC_Controller>();
        c.kache_start_pos = Build.Node(canvas, "kache_start_pos", 0, 200);
        // Start and end share y = 200 and are 1500 apart, the width of kache_Parent.
        c.kache_end_pos = Build.Node(canvas, "kache_end_pos", 1500, 200);
        c.kache_Parent = Build.Image(canvas, "kache_Parent", 0, 200, 1500, 250).transform;
        c.tigan_parent = Build.Node(c.kache_Parent, "tigan_parent", 0, 0, 1500, 250).gameObject;
        var t = new Text[6];
        // Six texts at -625 + 250i, giving -625, -375, -125, 125, 375, 625; the name array fixes
        // which text goes into which field on the next line, so both must keep the same order.
        for (int i = 0; i < 6; i++) t[i] = Build.Text(c.tigan_parent.transform, new[] { "left_text", "left_hao", "middle_text", "right_hao", "right_text", "daan_Text" }[i], "", -625 + 250 * i, 0, 200, 120);
        c.left_text = t[0]; c.left_hao = t[1]; c.middle_text = t[2]; c.right_hao = t[3]; c.right_text = t[4]; c.daan_Text = t[5];
        Build.Add<Animator>(c.daan_Text.transform);
        c.xigua_start_pos = Build.Node(canvas, "xigua_start_pos", 600, 0);
        // The watermelon's two points share x = 600 and differ only in y, from 0 to 200; the
        // watermelon itself starts hidden at its start point.
        c.xigua_end_pos = Build.Node(canvas, "xigua_end_pos", 600, 200);
        c.xigua = Build.Image(canvas, "xigua", 600, 0, 150, 150, false).gameObject;
        Build.Text(c.xigua.transform, "Text");
        c.texiao = Build.Image(canvas, "texiao", 0, 0, 600, 600, false).gameObject;
        c.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -300, 1200, 220);
        c.shou_pos_list = N1Options(c.xuanxiang_Group, 4, c, true);
        c.rowMajorNavi = c.xuanxiang_Group.GetComponent<RowMajorNavi>();
        c.zhezhaoPanel = Build.Mask(canvas);
    }

    static void SPZB()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = N1Controller<OTT_Saipaozhunbei_1_0.SPZB_Controller>();
        c.paodao_Group = Build.Node(canvas, "paodao_Group", 0, 200, 1500, 200);
        c.quan_group = Build.Node(canvas, "quan_group", 0, -300, 1200, 220);
        c.dongwu_group = Build.Node(canvas, "dongwu_group", 0, -100, 1200, 220);
        for (int i = 0; i < 5; i++)
        {
            // Five lanes at -600, -300, 0, 300, 600, each with a "pos/di/Text" label stack and a
            // hidden "guang" highlight.
            var paodao = Build.Image(c.paodao_Group, "paodao" + i, -600 + 300 * i, 0, 260, 200).transform;
            Build.Text(Build.Image(Build.Node(paodao, "pos", 0, 0, 240, 200), "di", 0, 0, 240, 200).transform, "Text");
            Build.Image(Build.Node(paodao, "guang"), "guang", 0, 0, 260, 200, false);
        }
        c.xuanxiang_Group = Build.Node(canvas, "xuanxiang_Group", 0, -300, 1200, 220);
        c.shou_pos_list = N1Options(c.xuanxiang_Group, 4, c);
        for (int i = 0; i < 4; i++)
        {
            // GetChild(i) is the i-th holder N1Options made, since the group had no children
            // before it; this renames "xuanxiang0".."xuanxiang3" to "0".."3".
            c.xuanxiang_Group.GetChild(i).name = i.ToString();
            Build.Text(Build.Image(c.shou_pos_list[i], "di", 0, 0, 240, 200).transform, "Text");
            // Rings and animals sit at -450 + 300i, matching the x of the four option holders
            // (-450, -150, 150, 450), one ring and one animal per option.
            Build.Image(c.quan_group, "quan" + i, -450 + 300 * i, 0, 280, 240, false);
            Build.Add<Animator>(Build.Image(c.dongwu_group, "dongwu" + i, -450 + 300 * i, 0, 200, 160).transform);
        }
        c.texiao = Build.Image(canvas, "texiao", 0, 0, 600, 600, false).gameObject;
        c.rowMajorNavi = c.xuanxiang_Group.GetComponent<RowMajorNavi>();
        c.zhezhaoPanel = Build.Mask(canvas);
    }
}
