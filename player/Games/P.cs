// The scenes of games batch P (physics triggers or their own loop, pinyin): each game's objects and
// wired fields, blank art, clips with a length; their data files are in src/Resources/<res_prefix>.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using OTTUtils_1_0;

public static partial class Scenes
{
    static partial void RegisterP()
    {
        Engine.RegisterScene("PY_Zhuawawa_1_0", Zhuawawa);
        Engine.RegisterScene("OTT_PICKPINENUTS_1_0", PickPineNuts);
    }

    /// Every AudioClip field of c whose name starts with prefix: a clip of that length named after the rest.
    static void PClips(object c, string prefix, float seconds = 1)
    {
        foreach (var f in c.GetType().GetFields().Where(f => f.FieldType == typeof(AudioClip) && f.Name.StartsWith(prefix)))
            f.SetValue(c, Build.Clip(f.Name.Substring(prefix.Length), seconds));
    }

    static void Zhuawawa()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var c = Build.Add<PY_Zhuawawa_1_0.ZWW_Controller>(Build.Node(canvas, "ZWW_Controller"));
        c._audio = Build.Audio(c.transform);
        c._audioAgain = Build.Audio(Build.Node(c.transform, "audioAgain"));
        PClips(c, "_clip_");
        c.wawa_sprite_list = Enumerable.Range(1, 5).Select(i => new Sprite("wawa" + i)).ToList();
        c.xiaoqu_anim = Build.Add<Animator>(Build.Image(canvas, "xiaoqu", -750, -100, 300, 400).transform);
        c.zhuashou_up_pos = Build.Node(canvas, "zhuashou_up_pos", 0, 380);
        c.zhuashou_down_pos = Build.Node(canvas, "zhuashou_down_pos", 0, 0);
        c.zhuashou_ui = Build.Node(canvas, "zhuashou_ui", 0, 380, 200, 200);
        c.zhuashou_anim = Build.Add<Animator>(c.zhuashou_ui);
        Build.Image(c.zhuashou_ui, "wawa", 0, -100, 200, 200, false);
        Build.Text(Build.Node(c.zhuashou_ui, "jinbi", 0, 100), "Text");
        c.wawa_group = Build.Node(canvas, "wawa_group", 0, -100, 1600, 250);
        var wawas = Build.Node(c.wawa_group, "wawas", 0, 0, 1600, 250);
        c.jinbi_start_pos = Build.Node(canvas, "jinbi_start_pos", 0, -800);
        c.panzi_end_pos = Build.Node(canvas, "panzi_end_pos", 0, -400);
        c.jinbi_group = Build.Node(canvas, "jinbi_group", 0, -800, 1600, 200);
        var jinbis = Build.Node(c.jinbi_group, "jinbis", 0, 0, 1600, 200);
        for (int i = 0; i < 4; i++)
        {
            var toy = Build.Button(Build.Node(wawas, "slot" + i, (i - 1.5f) * 380, 0, 300, 250), "wawa", 0, 0, 200, 200);
            toy.onClick.AddPersistentListener(c, "WaWaBtnClick", toy.gameObject);
            Build.Add<Animator>(toy.transform);
            var label = Build.Node(toy.transform, "label", 0, 0, 180, 100);
            Build.Text(label, "shengmu", "", -60, 0, 60);
            Build.Text(label, "jiemu", "", 0, 0, 60);
            Build.Text(label, "yunmu", "", 60, 0, 60);
            Build.Text(toy.transform, "hanzi", "", 0, -110, 100);
            var coin = Build.Button(Build.Node(jinbis, "slot" + i, (i - 1.5f) * 380, 0, 160, 160), "jinbi", 0, 0, 140, 140);
            coin.onClick.AddPersistentListener(c, "JinBinBtnClick", coin.gameObject);
            Build.Add<Animator>(coin.transform);
            Build.Text(coin.transform, "Text", "", 0, 0, 140);
        }
        c.jinbizhezhaoPanel = Build.Image(c.jinbi_group, "jinbizhezhaoPanel", 0, 0, 1600, 200).gameObject;
        c.wawazhezhaoPanel = Build.Image(c.wawa_group, "wawazhezhaoPanel", 0, 0, 1600, 250).gameObject;
        c.moveParent = Build.Node(canvas, "moveParent");
        c.jinbi_kou_pos = Build.Node(canvas, "jinbi_kou_pos", 700, 300);
        c.toujinbi_obj = Build.Image(canvas, "toujinbi", 700, 300, 100, 100, false).gameObject;
        c.wawa_luoxia_start_pos = Build.Node(canvas, "wawa_luoxia_start_pos", 0, 380);
        c.wawa_luoxia_end_pos = Build.Node(canvas, "wawa_luoxia_end_pos", 700, -400);
        c.wawa_luoxia = Build.Image(canvas, "wawa_luoxia", 0, 380, 200, 200, false).transform;
        c.zhezhaoPanel = Build.Image(canvas, "zhezhaoPanel", 0, 0, 1920, 1080).gameObject;
        c.rowMajorNavi = Build.Add<RowMajorNavi>(Build.Node(canvas, "rmn"));
    }

    static void PickPineNuts()
    {
        var canvas = Build.Canvas("Canvas", 0);
        var g = Build.Add<OTT_PICKPINENUTS_1_0.JSZ_GameLogic>(Build.Node(canvas, "JSZ_GameLogic"));
        g.audioSource = Build.Audio(g.transform);
        PClips(g, "clip_");
        g.doublePlayer = Build.Add<OTT_PICKPINENUTS_1_0.JSZ_DoublePlayers>(Build.Node(canvas, "DoublePlayers"));
        g.doublePlayer.rowMajorNavi = Build.Add<RowMajorNavi>(g.doublePlayer.transform);
        g.item = Build.Prefab(() =>
        {
            var nut = Build.Button(null, "nut").gameObject;
            Build.Add<Animator>(nut.transform);
            Build.Add<OTT_PICKPINENUTS_1_0.JSZ_Attribute>(nut.transform);
            Build.Text(nut.transform, "Text", "", 0, 0, 120);
            return nut;
        }).transform;
        g.itemParents = Enumerable.Range(0, 7).Select(i => Build.Node(canvas, "item" + i, i < 4 ? (i - 1.5f) * 400 : (i - 5) * 400, i < 4 ? 100 : -250)).ToArray();
        g.xq = Build.Add<Animator>(new GameObject("xq").transform).transform;
        var body = new GameObject("body").transform;
        body.SetParent(g.xq, false);
        for (int i = 0; i < 9; i++)
            new GameObject("part" + i).transform.SetParent(body, false);
    }
}
