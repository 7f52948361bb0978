// The home screen's scene (RootScene): the toolbar, the game grid, the settings and the popups
// that RootScene, ApplyOrder(Specific), Promotion and YHXY_Controller find or are given, with
// the buttons wired as in the Unity scene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using OTTUtils_1_0;

public static partial class Scenes
{
    static void RootScene()
    {
        var canvas = Build.Canvas("RootScene", 0);
        var root = Build.Add<RootScene.RootScene>(canvas);
        Build.Audio(canvas);
        var subviews = Build.Node(canvas, "subviews", 0, 0, 1920, 1080);

        var selection = Build.Node(subviews, "selection", 0, 0, 1920, 1080);
        // Automatic navigation is off and tracking is on for the game grid's navigator.
        var navi = Build.Add<RowMajorNavi>(selection);
        navi._auto_navi = false;
        navi._tracking = true;
        var scroll = Build.Node(selection, "Scroll View", 0, -60, 1500, 840);
        Build.Add<ScrollToSelection>(scroll)._direction = ScrollToSelection.Direction.Vertical;
        // With the pivot at the top, y 420 (half of 840) places the viewport's top edge at the
        // scroll view's top. The Mask clips the grid to the viewport.
        var viewport = Build.Image(scroll, "Viewport", 0, 420, 1500, 840);
        ((RectTransform)viewport.transform).pivot = new Vector2(0.5f, 1);
        Build.Add<Mask>(viewport.transform);
        // The content starts 0 tall with a top pivot, so any height it gains extends downward from
        // the viewport's top.
        var content = Build.Node(viewport.transform, "Content", 0, 0, 1500, 0);
        ((RectTransform)content).pivot = new Vector2(0.5f, 1);
        var grid = Build.Add<GridLayoutGroup>(content);
        // Five 260-wide cells with 30 spacing take 1420 of the 1500 width. Each row needs 340 of
        // height including spacing.
        grid.cellSize = new Vector2(260, 300);
        grid.spacing = new Vector2(30, 40);
        grid.constraintCount = 5;
        Build.Add<ContentSizeFitter>(content);
        root._unit_container = content;
        Build.Node(selection, "dots", 860, 0, 40, 400);

        // At y 460 and 120 tall, the toolbar spans 400 to 520 below the 540 top of a 1080 screen.
        var toolbar = Build.Node(subviews, "toolbar", 0, 460, 1920, 120);
        var user = Build.Node(toolbar, "user", -700, 0, 300, 100);
        // The login button ("scan to log in") calls ClickLogin with "login_button". The account
        // node shares the same 300×100 user area.
        root._toolbar.login = Label(Build.Button(user, "login", 0, 0, 300, 100), "扫码登录");
        root._toolbar.login.onClick.AddPersistentListener(root, "ClickLogin", "login_button");
        root._toolbar.account = Build.Node(user, "account", 0, 0, 300, 100, false);
        Build.Text(root._toolbar.account, "Text");
        root._toolbar.settings = Label(Build.Button(toolbar, "settings", 400, 0, 120, 100), "设置");
        root._toolbar.settings.onClick.AddPersistentListener(root, "ClickSettings");
        root._toolbar.promotion = Label(Build.Button(toolbar, "promotion", 550, 0, 120, 100), "活动");
        root._toolbar.promotion.onClick.AddPersistentListener(root, "ClickPromotion");
        // The promotion button gets a CursorEvent, and its Animator is kept in promotion_anim.
        Build.Add<CursorEvent>(root._toolbar.promotion.transform);
        root._toolbar.promotion_anim = Build.Add<Animator>(root._toolbar.promotion.transform);
        root._toolbar.shop = Label(Build.Button(toolbar, "shop", 700, 0, 120, 100), "购买");
        // ClickShop is called with "shop_button" here and with "renew" from the settings, so one
        // handler receives both, told apart by the argument.
        root._toolbar.shop.onClick.AddPersistentListener(root, "ClickShop", "shop_button");

        var setting = Panel(subviews, "setting");
        // The settings items stack downward from y 400 to y -320.
        root._settings.app_version = Build.Text(setting, "app_version", "", 0, 400);
        root._settings.account_id = Build.Text(setting, "account_id", "", 0, 330);
        root._settings.logout = Choice(setting, "logout", "", 0, 220, root, "ClickLogout");
        root._settings.eyecare = Choice(setting, "eyecare", "", 0, 100, root, "ClickEyeCare");
        root._settings.help = Choice(setting, "help", "帮助", 0, -20, root, "ClickHelp");
        root._settings.renew = Choice(setting, "renew", "续费", 0, -140, root, "ClickShop", "renew");
        // renew_ui lists the renew button together with its info text.
        root._settings.renew_ui = new List<GameObject> { root._settings.renew.gameObject, Build.Text(setting, "renew_info", "", 0, -220, 900, 80).gameObject };
        root.yonghuxieyi_ui = Choice(setting, "yonghuxieyi", "用户协议", 0, -320, root, "YongHuXieYi").gameObject;
        // The settings panel's navigator is set to automatic navigation, unlike the dialogs below,
        // which get explicit _targets.
        Build.Add<RowMajorNavi>(setting)._auto_navi = true;
        var eyecare_options = Build.Image(setting, "EyeCareOptions", 0, 0, 1920, 300, false).transform;
        var options = Build.Node(eyecare_options, "options", 0, 150, 1800, 300);
        var options_grid = Build.Add<GridLayoutGroup>(options);
        // Six 200-wide cells with 40 spacing take 1400 of the 1800 width. Only one template
        // "option" button with an empty label is built here.
        options_grid.cellSize = new Vector2(200, 100);
        options_grid.spacing = new Vector2(40, 0);
        options_grid.constraintCount = 6;
        Label(Build.Button(options, "option", 0, 0, 200, 100), "");
        Build.Add<DynamicNavi>(eyecare_options);
        Build.Add<Popup>(eyecare_options);
        root._settings.eyecare_options = eyecare_options;

        // Yes calls DoQuit or DoLogout on root; see Question for the no button.
        Question(subviews, "确认退出程序", "确定要退出吗？", root, "DoQuit");
        Question(subviews, "确认退出账号", "确定要退出账号吗？", root, "DoLogout");
        var login = Panel(subviews, "扫码登录");
        Build.Text(login, "Text", "请用手机扫码登录", 0, 300);
        Build.Add<RawImage>(Build.Node(login, "RawImage", 0, 0, 400, 400));
        var tip = Panel(subviews, "Tip");
        Build.Text(tip, "Text", "", 0, 100);
        var tip_button = Choice(tip, "Button", "", 0, -150, root, "ClickTipOK").transform;
        var tip_navi = Build.Add<RowMajorNavi>(tip);
        tip_navi._auto_navi = false;
        // The tip's only navigation target is its single button, which is also the popup's default
        // button.
        tip_navi._targets = new List<Transform> { tip_button };
        tip.GetComponent<Popup>()._defaultButton = tip_button;
        Build.Text(Panel(subviews, "帮助"), "Text", "用遥控器的方向键选择，按确认键进入，按返回键返回");
        var agreement = Panel(subviews, "用户协议");
        var xieyi = Build.Text(agreement, "xieyi_text", "用户协议", 0, 0, 1600, 17659);
        // The tall agreement text is the transform given to YHXY_Controller.
        Build.Add<YHXY_Controller>(agreement).xieyi_text = xieyi.transform;
        Build.Text(Panel(subviews, "登录解锁更多课程"), "Text", "登录解锁更多课程");
        Build.Text(Panel(subviews, "购买解锁更多课程"), "Text", "购买解锁更多课程");

        var shop = Panel(subviews, "shop");
        var ao = Build.Add<RootScene.ApplyOrder>(shop);
        // ApplyOrder holds root, and root holds it back through root.ao.
        ao.rootScene = root;
        ao.p1 = Build.Node(shop, "p1", 0, 0, 1600, 800).gameObject;
        // The one- and three-month price labels share the spot (0, 300), and the two QR images
        // share (300, 0).
        ao.yue1_show = Build.Text(ao.p1.transform, "yue1_show", "29元/一个月", 0, 300).gameObject;
        ao.yue3_show = Build.Text(ao.p1.transform, "yue3_show", "69元/三个月", 0, 300).gameObject;
        ao.qrcodep1 = Build.Add<RawImage>(Build.Node(ao.p1.transform, "qrcodep1", 300, 0, 400, 400));
        ao.qrcodep2 = Build.Add<RawImage>(Build.Node(ao.p1.transform, "qrcodep2", 300, 0, 400, 400));
        ao.yue1_btn = Label(Build.Button(ao.p1.transform, "yue1_btn", -400, 100, 300, 100), "一个月");
        ao.yue3_btn = Label(Build.Button(ao.p1.transform, "yue3_btn", -400, -100, 300, 100), "三个月");
        Build.Add<RowMajorNavi>(shop)._auto_navi = false;
        root.ao = ao;
        var shop_mi = Panel(subviews, "shop_mi");
        var ao_mi = Build.Add<RootScene.ApplyOrderSpecific>(shop_mi);
        ao_mi.rootScene = root;
        ao_mi.btn_29 = Label(Build.Button(shop_mi, "btn_29", -250, 0, 300, 150), "");
        ao_mi.btn_69 = Label(Build.Button(shop_mi, "btn_69", 250, 0, 300, 150), "");
        var navi_mi = Build.Add<RowMajorNavi>(shop_mi);
        navi_mi._auto_navi = false;
        // Navigation runs between the two purchase buttons, and btn_29 is the default.
        navi_mi._targets = new List<Transform> { ao_mi.btn_29.transform, ao_mi.btn_69.transform };
        shop_mi.GetComponent<Popup>()._defaultButton = ao_mi.btn_29.transform;
        root.aoMI = ao_mi;

        root._prefab_unit = Build.Prefab(Unit);
        root._prefab_dot = Build.Prefab(() =>
        {
            var dot = Build.Image(null, "dot", 0, 0, 20, 20);
            dot.raycastTarget = false;
            Build.Add<Animator>(dot.transform);
            return dot.gameObject;
        });
        root._default_promotion = Build.Prefab(Promotion);
        // The atlas is created with an empty name list.
        root._rootscene_atlas = new SpriteAtlas("RootScene", new string[0]);
        var names = new[] { "need_login", "need_buy", "quit_confirm", "bye", "login", "login_first", "go_buy", "wait_more" };
        var clips = new AudioClip[names.Length];
        // names[i] becomes clips[i], and each clip goes to the field at the same index. For
        // example, names[4] "login" becomes clips[4], which goes to login, so the name order and
        // the field order must agree.
        for (int i = 0; i < names.Length; i++) clips[i] = Build.Clip(names[i], 2);
        root._audios = new RootScene.RootScene.AudioClips { need_login = clips[0], need_buy = clips[1], quit_confirm = clips[2], bye = clips[3],
            login = clips[4], login_first = clips[5], go_buy = clips[6], wait_more = clips[7] };
    }

    /// A tile of the grid: the Button with its icon, title, frames and lock.
    static GameObject Unit()
    {
        var unit = Build.Node(null, "unit", 0, 0, 260, 300);
        // CursorEvent sits on the outer unit node, not on the Button.
        Build.Add<CursorEvent>(unit);
        var button = Build.Button(unit, "Button", 0, 0, 260, 300).transform;
        Build.Image(button, "frame1", 0, 0, 260, 300);
        Build.Image(button, "icon", 0, 20, 220, 220);
        // frame2 is added after the icon, so it draws over both frame1 and the icon.
        Build.Image(button, "frame2", 0, 0, 260, 300);
        Build.Text(button, "title", "", 0, -120, 260, 50);
        // The lock "suo" sits at (90, 110), toward the top-right of the 260×300 tile.
        Build.Image(button, "suo", 90, 110, 60, 60, false);
        return unit.gameObject;
    }

    /// The promotion pages, each a popup with its close button.
    static GameObject Promotion()
    {
        var t = Build.Node(null, "Promotion", 0, 0, 1920, 1080);
        var promotion = Build.Add<OTTUtils_1_0.Promotion>(t);
        promotion._type = OTTUtils_1_0.Promotion.Type.ShowAdSelf;
        Build.Audio(t);
        // Each page puts its text at y 300 and a close button at (800, 450), top-right. That close
        // button is the page's only navigation target and its default button.
        Transform Page(string name, string text)
        {
            var page = Build.Image(t, name, 0, 0, 1920, 1080, false).transform;
            Build.Text(page, "Text", text, 0, 300, 1200, 100);
            var close = Label(Build.Button(page, "close", 800, 450, 120, 80), "关闭").transform;
            Build.Add<CursorEvent>(close);
            var navi = Build.Add<RowMajorNavi>(page);
            navi._auto_navi = false;
            navi._targets = new List<Transform> { close };
            Build.Add<Popup>(page)._defaultButton = close;
            return page;
        }
        promotion._pages.ad1 = Page("ad1", "扫码登录，免费体验更多课程");
        // Only ad1 gets a 400×400 QR image.
        Build.Add<RawImage>(Build.Node(promotion._pages.ad1, "qrcode", 0, 0, 400, 400));
        promotion._pages.pr1 = Page("pr1", "双十一活动");
        promotion._pages.pr2 = Page("pr2", "双十一特惠");
        // pr1 and pr2 each get an empty "code" text at the centre.
        foreach (var page in new[] { promotion._pages.pr1, promotion._pages.pr2 })
            Build.Text(page, "code", "", 0, 0);
        promotion._pages.ad2 = Page("ad2", "活动参加成功");
        promotion._pages.ad0 = Page("ad0", "更多精彩课程");
        // There is one clip per page, each named "promotion_" plus the page name.
        promotion._audios = new OTTUtils_1_0.Promotion.Audios { ad1 = Build.Clip("promotion_ad1", 3), pr1 = Build.Clip("promotion_pr1", 3),
            pr2 = Build.Clip("promotion_pr2", 3), ad2 = Build.Clip("promotion_ad2", 3), ad0 = Build.Clip("promotion_ad0", 3) };
        return t.gameObject;
    }

    /// A full-screen popup.
    static Transform Panel(Transform parent, string name)
    {
        var t = Build.Image(parent, name, 0, 0, 1920, 1080, false).transform;
        // Question and the tip and shop panels call GetComponent<Popup> on what Panel returns, and
        // they rely on the Popup added here.
        Build.Add<Popup>(t);
        return t;
    }

    static Button Label(Button button, string text)
    {
        // The label is always 200×60 and centred, whatever the button's size.
        Build.Text(button.transform, "Text", text, 0, 0, 200, 60);
        return button;
    }

    static Button Choice(Transform parent, string name, string text, float x, float y, Object target, string method, string arg = null)
    {
        var b = Label(Build.Button(parent, name, x, y, 400, 90), text);
        // Only null selects the no-argument listener; an empty string still goes through the
        // overload that takes an argument.
        if (arg == null) b.onClick.AddPersistentListener(target, method);
        else b.onClick.AddPersistentListener(target, method, arg);
        return b;
    }

    /// A yes/no question: yes calls the method, no hides it.
    static void Question(Transform parent, string name, string question, Object target, string method)
    {
        var t = Panel(parent, name);
        Build.Text(t, "Text", question, 0, 150);
        var yes = Choice(t, "yes", "确定", -250, -100, target, method);
        // "no" calls HidePopup with "no" on the same target.
        var no = Choice(t, "no", "取消", 250, -100, target, "HidePopup", "no");
        var navi = Build.Add<RowMajorNavi>(t);
        navi._auto_navi = false;
        navi._targets = new List<Transform> { yes.transform, no.transform };
        // "no" is the default button, not "yes".
        t.GetComponent<Popup>()._defaultButton = no.transform;
    }
}
