// The scenes of batch W2: games that talk through WisGlobal2 (W1Wis2 builds it with the canvas).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using OTTUtils_1_0;

public static partial class Scenes
{
    /// <summary>
    /// Each name is paired with the method that builds its scene. The string is the key the engine
    /// registers, so renaming one separates that scene from its builder.
    /// </summary>
    static partial void RegisterW2()
    {
        Engine.RegisterScene("OTT_XingZhuangXiaoGuai_1_0", XingZhuangXiaoGuai);
        Engine.RegisterScene("OTT_ZhaoZuoWei_1_0", ZhaoZuoWei);
        Engine.RegisterScene("OTT_ShangChe_1_0", ShangChe);
        Engine.RegisterScene("OTT_WanJuWangGuo_1_0", WanJuWangGuo);
        Engine.RegisterScene("YL_Quchunyou_1_0", Quchunyou);
        Engine.RegisterScene("OTT_ShiJianMaoMaoChong_1_0", ShiJianMaoMaoChong);
        Engine.RegisterScene("OTT_ZhengQueZuoZi_1_0", ZhengQueZuoZi);
        Engine.RegisterScene("OTT_XiaoTongHuiJia_1_0", XiaoTongHuiJia);
        Engine.RegisterScene("OTT_YiQiPinDa_1_0", YiQiPinDa);
        Engine.RegisterScene("OTT_SongGeiMaMaDeHua_1_0", SongGeiMaMaDeHua);
    }

    static void XingZhuangXiaoGuai()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_XingZhuangXiaoGuai_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        // These four names feed the sprites, the clips and the per-shape actor prefabs, so index i
        // means the same shape in all three arrays. For example, "star" is index 3 in
        // _sprite_shapes, in _audio_shapes ("shape_star") and in _prefab_actors ("monster_star").
        var shapes = new[] { "circle", "square", "triangle", "star" };
        g._sprite_shapes = shapes.Select(s => new Sprite(s)).ToArray();
        g._audio_shapes = shapes.Select(s => Build.Clip("shape_" + s, 1.5f)).ToArray();
        // _prefab_actor0 is the plain "monster" image. It is built apart from the four per-shape
        // prefabs, so it is not counted in their indexing.
        g._prefab_actor0 = Build.Prefab(() => Build.Image(null, "monster", 0, 0, 300, 300).gameObject);
        g._prefab_actors = shapes.Select(s => Build.Prefab(() => Build.Image(null, "monster_" + s, 0, 0, 300, 300).gameObject)).ToArray();
        g._actor = Build.Node(canvas, "actor", 0, 200, 300, 300);
        g._options = Build.Node(canvas, "options", 0, -300, 1600, 300);
        // Three option buttons sit at x = -450 + 450·i, that is -450, 0 and 450. Each holds a
        // 240×240 "shape" image inside its 300×300 button, so there are three slots for the four
        // shapes.
        for (int i = 0; i < 3; i++)
            Build.Image(Build.Button(g._options, "option" + i, -450 + 450 * i, 0, 300, 300).transform, "shape", 0, 0, 240, 240);
        // The particles node is created inactive, with no size or position given.
        g._particles = Build.Node(canvas, "particles", active: false).gameObject;
        g._ae_ber = Build.Clip("ber", 0.3f);
        g._ae_change = Build.Clip("change", 1);
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
    }

    static void ZhaoZuoWei()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_ZhaoZuoWei_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        g._sprite_tables = W1Sprites("table", 2);
        g._actor1 = Build.Image(canvas, "actor1", -700, 300, 200, 300).transform;
        g._ticket = Build.Image(canvas, "ticket", -400, 300, 300, 150).transform;
        // The ticket's label starts empty and covers the whole 300×150 ticket.
        Build.Text(g._ticket, "Text", "", 0, 0, 300, 150);
        g._actor2 = Build.Node(canvas, "actor2", 0, 0, 200, 300, false);
        // The Animator is added to actor2's node itself, not to a child image.
        Build.Add<Animator>(g._actor2);
        g._options = Build.Node(canvas, "seats", 200, -100, 1200, 600);
        // Six seats form a 3×2 grid. Column i % 3 gives x -400, 0 or 400, and row i / 3 gives y
        // 150 or -150. Seat 4, for instance, sits at (0, -150).
        for (int i = 0; i < 6; i++)
        {
            var seat = Build.Button(g._options, "seat" + i, -400 + 400 * (i % 3), 150 - 300 * (i / 3), 300, 250).transform;
            // Each seat gets an "anchor" child and a "table" child. The table carries a
            // SpriteRenderer rather than a UI Image, and _sprite_tables supplies its two sprites.
            Build.Node(seat, "anchor");
            Build.Add<SpriteRenderer>(Build.Node(seat, "table"));
        }
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
    }

    static void ShangChe()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_ShangChe_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        // The five question clips are "quest_" plus each entry, kept in array order. For example,
        // index 0 is "quest_right_actor4" and index 4 is "quest_front_actor4".
        g._audio_quests = new[] { "right_actor4", "left_actor4", "front_actor5", "front_actor3", "front_actor4" }.Select(q => Build.Clip("quest_" + q, 2)).ToArray();
        // The pool node is created inactive. Each of the six actors is nested as pool → actorN →
        // container → actorN image, with the Animator on the innermost image.
        g._objpool_actors = Build.Node(canvas, "pool", active: false);
        for (int i = 0; i < 6; i++)
            Build.Add<Animator>(Build.Image(Build.Node(Build.Node(g._objpool_actors, "actor" + i), "container"), "actor" + i, 0, 0, 160, 200).transform);
        g._platform = Build.Node(canvas, "platform", -750, -200, 200, 200);
        g._bus = Build.Image(canvas, "bus", 200, -100, 1300, 650).transform;
        // The seats are children of the bus image, so they move with it. They use the same 3×2
        // layout as ZhaoZuoWei, and each seat button has a "slot" child.
        g._options = Build.Node(g._bus, "seats", 0, 0, 1300, 650);
        for (int i = 0; i < 6; i++)
            Build.Node(Build.Button(g._options, "seat" + i, -400 + 400 * (i % 3), 150 - 300 * (i / 3), 300, 250).transform, "slot");
        g._ae_ber = Build.Clip("ber", 0.3f);
        g._ae_car = Build.Clip("car", 1);
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
    }

    static void WanJuWangGuo()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_WanJuWangGuo_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        var toys = new[] { "bear", "car", "ball" };
        g._prefab_objects = toys.Select(t => Build.Prefab(() =>
        {
            var img = Build.Image(null, t, 0, 0, 200, 200);
            // Turning raycastTarget off keeps the toy images from catching pointer hits meant for
            // the buttons beneath them.
            img.raycastTarget = false;
            return img.gameObject;
        })).ToArray();
        // Each pair (a, b) yields two clips, left then right, placing toy b relative to toy a. For
        // example, (0, 2) gives "quest_ball_left_of_bear" at index 0 and
        // "quest_ball_right_of_bear" at index 1. Pair n's clips therefore sit at 2n and 2n+1,
        // making 12 clips in all.
        var pairs = new[] { (0, 2), (1, 2), (2, 0), (1, 0), (2, 1), (0, 1) };
        g._audio_questions = pairs.SelectMany(p => new[] { "left", "right" }.Select(side => Build.Clip($"quest_{toys[p.Item2]}_{side}_of_{toys[p.Item1]}", 2))).ToArray();
        g._options = Build.Node(canvas, "options", 0, -150, 1400, 300);
        // Three slots sit at x -450, 0 and 450. Only the outer two get a "bg" button; the middle
        // one gets a plain "stand" image. Every slot has a 200×200 "holder".
        for (int i = 0; i < 3; i++)
        {
            var o = Build.Node(g._options, "option" + i, -450 + 450 * i, 0, 300, 300);
            if (i == 1)
                Build.Image(o, "stand", 0, 0, 300, 300);
            else
                Build.Button(o, "bg", 0, 0, 300, 300);
            Build.Node(o, "holder", 0, 0, 200, 200);
        }
        // This single option floats above the row at y 300. Its bubble is behind a holder of the
        // same 200×200 size as the row's holders.
        g._option = Build.Node(canvas, "option", 0, 300, 300, 300);
        Build.Image(g._option, "bubble", 0, 0, 300, 300);
        Build.Node(g._option, "holder", 0, 0, 200, 200);
        g._ae_ber = Build.Clip("ber", 0.3f);
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
    }

    static void Quchunyou()
    {
        var canvas = W1Wis2();
        var g = W1Logic<YL_Quchunyou_1_0.QCY_Controller_OTT>();
        g._audio_source = Build.Audio(g.transform);
        g.xiaodongwu_Parent = Build.Node(canvas, "xiaodongwu", 300, -150, 1000, 400);
        g.xuanxiang_Group = Build.Node(canvas, "xuanxiang", 300, 100, 1000, 100);
        // Slot i (animal button plus a 10×10 cursor) and sign i (an empty text) share x = -250 +
        // 500·i. This places them at -250 and 250, so each sign lines up above its animal.
        for (int i = 0; i < 2; i++)
        {
            var slot = Build.Node(g.xiaodongwu_Parent, "slot" + i, -250 + 500 * i, 0, 300, 300);
            Build.Button(slot, "animal", 0, 0, 300, 300);
            Build.Node(slot, "cursor", 0, 0, 10, 10);
            Build.Text(Build.Image(g.xuanxiang_Group, "sign" + i, -250 + 500 * i, 0, 160, 100).transform, "Text", "", 0, 0, 160, 100);
        }
        g.gongjiaoche_Parent = Build.Image(canvas, "bus", -600, 200, 600, 300).transform;
        var seats = Build.Node(g.gongjiaoche_Parent, "seats", 0, 0, 600, 300);
        // Five seats across the bus sit at x -240, -120, 0, 120 and 240. Being 100 wide and 120
        // apart, they leave 20 between neighbours.
        for (int i = 0; i < 5; i++)
            Build.Node(seats, "seat" + i, -240 + 120 * i, 0, 100, 100);
        g.end_pos = Build.Node(canvas, "end_pos", 1500, 200);
        // The six animal names are index-aligned across dongwu_sprite_list and _obj_dongwu_list,
        // so index 2 is "cat" in both.
        var animals = new[] { "bear", "rabbit", "cat", "dog", "pig", "monkey" };
        g.dongwu_sprite_list = animals.Select(a => new Sprite(a)).ToList();
        g._obj_dongwu_list = animals.Select(a => Build.Prefab(() => Build.Image(null, a, 0, 0, 100, 100).gameObject)).ToList();
        g._audio_larger = Build.Clip("larger", 1.5f);
        g._audio_smaller = Build.Clip("smaller", 1.5f);
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
        g._clip_che = Build.Clip("che", 1);
    }

    static void ShiJianMaoMaoChong()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_ShiJianMaoMaoChong_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        g._ews = Build.Add<EmbeddedWebServer>(g.transform);
        g._clock = Build.Image(canvas, "clock", -500, 150, 400, 400).transform;
        // Both hands are centred children of the clock. The hour hand is shorter and wider
        // (20×120) than the minute hand (12×180).
        Build.Image(g._clock, "hour", 0, 0, 20, 120);
        Build.Image(g._clock, "minute", 0, 0, 12, 180);
        g._train = Build.Node(canvas, "train", 300, 150, 900, 300);
        g._blanks = Build.Node(g._train, "blanks", 0, 0, 600, 200);
        // The two wagons sit at x -300 and 300 on the train, each with its own Animator. The two
        // text blanks sit at -150 and 150 inside "blanks", between the wagons.
        for (int i = 0; i < 2; i++)
        {
            Build.Add<Animator>(Build.Image(g._train, "wagon" + i, -300 + 600 * i, 0, 250, 200).transform);
            Build.Text(Build.Image(g._blanks, "blank" + i, -150 + 300 * i, 0, 200, 160).transform, "Text", "", 0, 0, 200, 160);
        }
        // The cast throws if Build.Node does not return a RectTransform. FrameFocus then receives
        // W1Frame() as its prefab.
        g._focus_frame = (RectTransform)Build.Node(canvas, "focus_frame");
        Build.Add<FrameFocus>(g._focus_frame)._prefab = W1Frame();
        g._options = Build.Node(canvas, "options", 0, -300, 1600, 200);
        // The four option buttons sit at x -540, -180, 180 and 540, 360 apart, each filled by an
        // empty text.
        for (int i = 0; i < 4; i++)
            Build.Text(Build.Button(g._options, "option" + i, -540 + 360 * i, 0, 300, 160).transform, "Text", "", 0, 0, 300, 160);
        // The tip reads "please answer on the phone" and starts inactive at the top, y 450.
        g._tips = Build.Text(canvas, "tips", "请用手机作答", 0, 450, active: false).gameObject;
        g._ae_huoche = Build.Clip("huoche", 2);
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
    }

    static void ZhengQueZuoZi()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_ZhengQueZuoZi_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        g._options = Build.Node(canvas, "options", 0, -100, 1600, 400);
        for (int i = 0; i < 4; i++)
            Build.Node(Build.Button(Build.Node(g._options, "option" + i, -540 + 360 * i, 0, 300, 300), "thumb", 0, 0, 300, 300).transform, "CursorPosition", 0, 0, 10, 10);
        // There are four card sprites and four clips, "narration0" to "narration3", matched by
        // index.
        g._sprites = W1Sprites("card", 4);
        g._audios = Enumerable.Range(0, 4).Select(i => Build.Clip("narration" + i, 3)).ToArray();
        var popup = Build.Image(canvas, "popup", 0, 0, 1600, 900).transform;
        g._popup = Build.Add<CanvasGroup>(popup);
        g._popup_content = Build.Image(popup, "content", 0, 0, 1400, 800);
        g._aspect_keeper = Build.Add<AspectKeeper>(g._popup_content.transform);
        // The close button at (700, 380) lies inside the 1600×900 popup's top-right corner, 100 in
        // from the side and 70 from the top. No listener is attached to it here.
        Build.Button(popup, "close", 700, 380, 120, 120);
        g._ae_click = Build.Clip("click", 0.3f);
    }

    static void XiaoTongHuiJia()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_XiaoTongHuiJia_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        g._sprite_blocks = new[] { "end", "straight", "corner" }.Select(b => new Sprite("block_" + b)).ToArray();
        // The actor sprites are ordered left, up, right, down. This differs from the up, left,
        // right, down order in which the control buttons are created below.
        g._sprite_actor = new[] { "left", "up", "right", "down" }.Select(d => new Sprite("actor_" + d)).ToArray();
        g._prefab_block = Build.Prefab(() =>
        {
            var b = Build.Node(null, "block", 0, 0, 140, 140);
            Build.Image(b, "road", 0, 0, 140, 140);
            // The "home" image is added after "road", so it draws on top of the road within each
            // block.
            Build.Image(b, "home", 0, 0, 140, 140, false);
            return b.gameObject;
        });
        g._map = Build.Add<GridLayoutGroup>(Build.Node(canvas, "map", 0, 380, 1400, 700));
        // The cells are 140×140 with no spacing in a 1400×700 area, which fits 10 cells per row
        // and 5 rows.
        g._map.cellSize = new Vector2(140, 140);
        g._actor = Build.Node(canvas, "actor", 0, 0, 140, 140, false);
        Build.Image(g._actor, "xiaotong", 0, 0, 120, 120);
        g._tips = Build.Image(canvas, "tips", 0, 0, 800, 400).transform;
        Build.Button(g._tips, "ok", 0, -120, 200, 100);
        g._controls = Build.Node(canvas, "controls", 700, -420, 400, 200);
        // The direction buttons form a cross: up at (0, 50) above down at (0, -50), with left and
        // right at x ∓120 level with down.
        foreach (var (c, x, y) in new[] { ("up", 0, 50), ("left", -120, -50), ("right", 120, -50), ("down", 0, -50) })
            Build.Button(g._controls, c, x, y, 100, 90);
        g._ae_ber = Build.Clip("ber", 0.3f);
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
    }

    static void YiQiPinDa()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_YiQiPinDa_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        g._ews = Build.Add<EmbeddedWebServer>(g.transform);
        g._sprite_blocks = W1Sprites("block", 6);
        // Each path is the sprite's name plus ".png", so _path_blocks[i] belongs to
        // _sprite_blocks[i].
        g._path_blocks = g._sprite_blocks.Select(b => b.name + ".png").ToArray();
        g._prefab_quests = Enumerable.Range(0, 5).Select(p => Build.Prefab(() =>
        {
            var pic = Build.Node(null, "picture" + p, 0, 0, 400, 400);
            for (int k = 0; k < 4; k++)
                Build.Image(pic, "part" + k, -100 + 200 * (k % 2), 100 - 200 * (k / 2), 200, 200).sprite = g._sprite_blocks[(p + k % 3) % 6];
            return pic.gameObject;
        })).ToArray();
        g._blanks = Build.Node(canvas, "blanks", -300, 150, 400, 400);
        g._ask_bubble = Build.Node(canvas, "ask_bubble", 400, 150, 500, 500);
        Build.Image(g._ask_bubble, "bubble", 0, 0, 500, 500);
        g._focus_frame = (RectTransform)Build.Node(canvas, "focus_frame");
        Build.Add<FrameFocus>(g._focus_frame)._prefab = W1Frame();
        g._options = Build.Node(canvas, "options", 0, -330, 1600, 300);
        // The shelf is added before the row and ignores raycasts, so it draws behind the option
        // buttons without blocking them.
        Build.Image(g._options, "shelf", 0, 0, 1600, 300).raycastTarget = false;
        var row = Build.Node(g._options, "row", 0, 0, 1600, 300);
        for (int i = 0; i < 4; i++)
        {
            // The four options sit at x -540 to 540. Each 240×240 button layers a 220 "bg" under a
            // 200 "piece".
            var o = Build.Button(row, "option" + i, -540 + 360 * i, 0, 240, 240).transform;
            Build.Image(o, "bg", 0, 0, 220, 220);
            Build.Image(o, "piece", 0, 0, 200, 200);
        }
        g._tips = Build.Text(canvas, "tips", "请用手机作答", 0, 450, active: false).gameObject;
        g._particles = Build.Node(canvas, "particles", active: false).gameObject;
        g._ae_ber = Build.Clip("ber", 0.3f);
        g._ae_kacha = Build.Clip("kacha", 0.3f);
        g._ae_win = Build.Clip("win", 2);
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
    }

    static void SongGeiMaMaDeHua()
    {
        var canvas = W1Wis2();
        var g = W1Logic<OTT_SongGeiMaMaDeHua_1_0.GameLogic>();
        g._audio_source = Build.Audio(g.transform);
        g._ews = Build.Add<EmbeddedWebServer>(g.transform);
        g._sprite_bottles = W1Sprites("bottle", 3);
        g._sprite_flowers = W1Sprites("flower", 4);
        g._value_cashes = new[] { 1, 5, 10, 20 };
        // The values and sprites are index-aligned: "cash1", "cash5", "cash10", "cash20".
        g._sprite_cashes = g._value_cashes.Select(v => new Sprite("cash" + v)).ToArray();
        g._prefab_models = Enumerable.Range(0, 3).Select(m => Build.Prefab(() =>
        {
            var model = Build.Node(null, "model" + m, 0, 0, 400, 500);
            for (int k = 0; k < 4; k++)
                Build.Image(model, "flower" + k, -150 + 100 * k, 100, 100, 150).sprite = g._sprite_flowers[(m + k) % 4];
            Build.Image(model, "bottle", 0, -100, 200, 250).sprite = g._sprite_bottles[m];
            return model.gameObject;
        })).ToArray();
        g._target = Build.Node(canvas, "target", 500, 150, 400, 500);
        g._center = Build.Node(canvas, "center");
        g._cashes = Build.Node(canvas, "cashes", -400, 200, 800, 200);
        Build.Image(g._cashes, "wallet", 0, 0, 800, 200);
        for (int i = 0; i < 3; i++)
            Build.Image(Build.Node(g._cashes, "cash" + i, -250 + 250 * i, 0, 200, 100), "cash", 0, 0, 200, 100);
        g._prefab_option = Build.Prefab(() =>
        {
            var o = Build.Button(null, "option", 0, 0, 300, 300).transform;
            Build.Image(o, "goods", 0, 40, 200, 200);
            // The price tag sits under the goods image; its bg and its empty "price" text fill the
            // whole 160×60 tag.
            var tag = Build.Image(o, "tag", 0, -110, 160, 60).transform;
            Build.Image(tag, "bg", 0, 0, 160, 60);
            Build.Text(tag, "price", "", 0, 0, 160, 60);
            return o.gameObject;
        });
        g._options = W1Row(canvas, "options", -300);
        g._particle = Build.Node(canvas, "particle", active: false).gameObject;
        g._ae_ber = Build.Clip("ber", 0.3f);
        g._ae_right = Build.Clip("right", 1);
        g._ae_wrong = Build.Clip("wrong", 1);
        g._audio_bonus = Build.Clip("bonus", 2);
    }
}
