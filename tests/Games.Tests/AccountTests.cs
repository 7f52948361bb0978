/*
 * Checks sign-in, buying, promotion, settings, eye care and logout from the home screen, with
 * StandIn.Backend opening sessions, taking scan logins and paying orders. Home boots the Player,
 * waits for RootScene and presses Escape. When an account is passed, its session token is stored
 * in PlayerPrefs before the boot. Tests read the results from CacheHelper.s_account_info, the
 * played clips and the AndroidJavaObject.Calls log. Locked and NeedLogin read a unit's lock badge
 * or grey icon by its index in _unit_container.
 */
using System.Linq;
using OTTUtils_1_0;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AccountTests
{
    /// The home screen with the first promotion closed (signed in first when a session is given).
    static RootScene.RootScene Home(StandIn.Backend.Account account = null)
    {
        // The token is written before Boot, so the boot finds a session.
        if (account != null) PlayerPrefs.SetString("session_token", StandIn.Backend.OpenSession(account));
        Player.Boot();
        Assert.True(Stage.Until(() => Stage.Scene == "RootScene"));
        Engine.Run(0.5f);
        Stage.Press(KeyCode.Escape);
        return Object.FindObjectOfType<RootScene.RootScene>();
    }
    static Transform Find(RootScene.RootScene home, string path) => home.transform.Find("subviews/" + path);
    /// <summary>
    /// A unit is locked while its "Button/suo" child is active.
    /// </summary>
    static bool Locked(RootScene.RootScene home, int i) => home._unit_container.GetChild(i).Find("Button/suo").gameObject.activeSelf;
    /// <summary>
    /// A unit needs login while its icon is tinted exactly Color.gray.
    /// </summary>
    static bool NeedLogin(RootScene.RootScene home, int i) => home._unit_container.GetChild(i).Find("Button/icon").GetComponent<Image>().color == Color.gray;

    [Fact]
    public void Login_ShowsTheQRCode_AScanSignsInAndUnlocksLoginUnits_ACancelledOneDoesNot()
    {
        using (new Stage())
        {
            var home = Home();
            var login = home._toolbar.login.transform;
            Stage.Click(login);
            // Opening login shows a QR code texture 256 pixels wide.
            Assert.Equal(256, Find(home, "扫码登录/RawImage").GetComponent<RawImage>().texture.width);
            Stage.Press(KeyCode.Escape);
            // A scan made after the dialog was closed still returns a nonzero id, yet three
            // seconds later no account is cached and unit 2 still needs login.
            Assert.NotEqual(0, StandIn.Backend.ScanLogin());
            Engine.Run(3);
            Assert.Null(CacheHelper.s_account_info);
            Assert.True(NeedLogin(home, 2));

            Stage.Click(login);
            // With the dialog open, a scan signs in, and the id it returns must show in the
            // toolbar and reach the Android Login call as its second argument.
            int id = StandIn.Backend.ScanLogin();
            Assert.True(Stage.Until(() => CacheHelper.s_account_info != null));
            Engine.Run(0.5f);
            Assert.Equal(id.ToString(), home._toolbar.account.Find("Text").GetComponent<Text>().text);
            Assert.False(NeedLogin(home, 2));
            Assert.Equal("go_buy", AudioSource.Played.Last());
            Assert.False(Find(home, "扫码登录").gameObject.activeSelf);
            Assert.Contains(AndroidJavaObject.Calls, c => c.method == "Login" && (string)c.args[1] == id.ToString());
        }
    }

    [Fact]
    public void Buying_AsksForLoginFirst_ThenTheOrderGoesToTheChannel_AndOnlyAPaymentUnlocks()
    {
        using (new Stage())
        {
            var home = Home();
            Stage.Click(home._toolbar.shop.transform);
            // Shop without an account opens the login dialog and plays "login_first"; signing in
            // then leads to shop_mi.
            Assert.True(Find(home, "扫码登录").gameObject.activeSelf);
            Assert.Equal("login_first", AudioSource.Played.Last());
            StandIn.Backend.ScanLogin();
            Assert.True(Stage.Until(() => Find(home, "shop_mi").gameObject.activeSelf));

            Stage.Click(home.aoMI.btn_29.transform);
            Assert.True(Stage.Until(() => AndroidJavaObject.Calls.Any(c => c.method == "CreateOrderMi")));
            var call = AndroidJavaObject.Calls.Last(c => c.method == "CreateOrderMi");
            // args[2] is compared as an object, so it has to be a boxed long 2900; an int of the
            // same value would fail.
            Assert.Equal(2900L, call.args[2]);
            // Creating an order alone must not unlock: after 3 s the account is unpaid and unit 5
            // stays locked.
            Engine.Run(3);
            Assert.False(CacheHelper.s_account_info.is_paid);
            Assert.True(Locked(home, 5));

            // Paying the order by its id, args[0], unlocks unit 5, marks the account paid and
            // closes the shop.
            StandIn.Backend.PayOrder((string)call.args[0]);
            Assert.True(Stage.Until(() => !Locked(home, 5)));
            Assert.True(CacheHelper.s_account_info.is_paid);
            Assert.False(Find(home, "shop_mi").gameObject.activeSelf);
        }
    }

    [Fact]
    public void Shop_WeChatPlatformsShowTheOrdersQRCodes_AndAFailedOrderGivesItsButtonBack()
    {
        using (new Stage())
        {
            var home = Home(new StandIn.Backend.Account());
            // targetPlatform is static, so it is put back to Mi in finally even when an assertion
            // throws.
            AppConfig.targetPlatform = TargetPlatform.HuaWei;
            try
            {
                Stage.Click(home._toolbar.shop.transform);
                Assert.True(Find(home, "shop").gameObject.activeSelf);
                // On this platform the shop is "shop", and both QR textures, 824 pixels wide,
                // load.
                Assert.True(Stage.Until(() => home.ao.qrcodep1.texture != null && home.ao.qrcodep2.texture != null));
                Assert.Equal(824, home.ao.qrcodep1.texture.width);
            }
            finally { AppConfig.targetPlatform = TargetPlatform.Mi; }

            Stage.Press(KeyCode.Escape);
            // With the expired token, the order for btn_69 must create no Mi order and must enable
            // the button again within 2 s.
            CacheHelper.s_session_token = "expired";
            Stage.Click(home._toolbar.shop.transform);
            Stage.Click(home.aoMI.btn_69.transform);
            Engine.Run(2);
            Assert.True(home.aoMI.btn_69.enabled);
            Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.method == "CreateOrderMi");
        }
    }

    [Fact]
    public void Promotion_ByAccount_UnpaidWithAPromotionGetsACodeThenThanks_PaidGetsTheDefault()
    {
        using (new Stage())
        {
            // Boots without Home, so the first promotion is not closed and can be watched.
            PlayerPrefs.SetString("session_token", StandIn.Backend.OpenSession(new StandIn.Backend.Account { account_id = 20002, show_promotion = true }));
            Player.Boot();
            Assert.True(Stage.Until(() => Stage.Scene == "RootScene"));
            var home = Object.FindObjectOfType<RootScene.RootScene>();
            // The null-conditional operator lets the wait run before the promotion clone exists;
            // the comparison with true treats that missing case as false.
            Assert.True(Stage.Until(() => Find(home, "Promotion(Clone)/ad2")?.gameObject.activeSelf == true));
            // The code shown ends with the account id.
            Assert.Equal("D11-20002", Find(home, "Promotion(Clone)/pr1/code").GetComponent<Text>().text);
            // ad2 must hide again within the limit of 4 passed to Until.
            Assert.True(Stage.Until(() => !Find(home, "Promotion(Clone)/ad2").gameObject.activeSelf, 4));

            // Once paid, the promotion button opens ad0.
            CacheHelper.s_account_info.is_paid = true;
            Stage.Click(home._toolbar.promotion.transform);
            Assert.True(Find(home, "Promotion(Clone)/ad0").gameObject.activeSelf);
        }
    }

    [Fact]
    public void Settings_ShowTheAccountVersionHelpRenewalOnlyWhenPaid_AndTheAgreementScrollsWithinItsBounds()
    {
        using (new Stage())
        {
            var home = Home();
            Stage.Click(home._toolbar.settings.transform);
            // Signed out, the account field shows the text asserted here and renew_ui[1] stays
            // hidden.
            Assert.Equal("未登录", home._settings.account_id.text);
            Assert.Equal("1.0.2", home._settings.app_version.text);
            Assert.False(home._settings.renew_ui[1].activeSelf);
            Stage.Click(home._settings.help.transform);
            Assert.True(Find(home, "帮助").gameObject.activeSelf);
            Stage.Press(KeyCode.Escape);
            Stage.Click(home.yonghuxieyi_ui.transform);
            var text = (RectTransform)Find(home, "用户协议").GetComponent<YHXY_Controller>().xieyi_text;
            // Up at the top keeps the agreement at 0; 25 Downs must stop at 16939 and go no
            // further.
            Input.Press(KeyCode.UpArrow);
            Engine.Run(0.2f);
            Assert.Equal(0, text.anchoredPosition.y);
            for (int i = 0; i < 25; i++) Input.Press(KeyCode.DownArrow);
            Engine.Run(1.5f);
            Assert.Equal(16939, text.anchoredPosition.y);

            // Account info is set directly, and ClickSettings refreshes the panel from it.
            CacheHelper.s_account_info = new CacheHelper.AccountInfo { account_id = 5, is_paid = true, product = "29元/一个月", expire = "2027-01-13" };
            home.ClickSettings();
            Assert.Equal("5", home._settings.account_id.text);
            Assert.Equal("您购买的29元/一个月,\n有效期至2027-01-13", home._settings.renew_ui[1].GetComponent<Text>().text);
        }
    }

    [Fact]
    public void EyeCare_AsksToLogInFirst_ThenTheChosenMinutesAreKeptAndTheRestComesAfterThem()
    {
        using (new Stage())
        {
            var home = Home();
            Stage.Click(home._toolbar.settings.transform);
            Stage.Click(home._settings.eyecare.transform);
            // Signed out, eye care shows a tip; its button opens the login dialog.
            Assert.Equal("登录后即可设置护眼模式的时间", Find(home, "Tip/Text").GetComponent<Text>().text);
            Stage.Click(Find(home, "Tip/Button"));
            Assert.True(Find(home, "扫码登录").gameObject.activeSelf);
            StandIn.Backend.ScanLogin();
            Assert.True(Stage.Until(() => CacheHelper.s_account_info != null));
            Engine.Run(0.5f);

            Stage.Click(home._toolbar.settings.transform);
            Stage.Click(home._settings.eyecare.transform);
            Assert.True(home._settings.eyecare_options.gameObject.activeSelf);
            // The first option stores 10 in EyeCareTime and labels the button with it.
            Stage.Click(home._settings.eyecare_options.GetChild(0).GetChild(0));
            Assert.Equal(10, PlayerPrefs.GetInt("EyeCareTime"));
            Assert.Equal("10 分钟", home._settings.eyecare.GetComponentInChildren<Text>().text);
            Assert.False(Stage.Popup("EyeCare").activeSelf);
            // The popup may wait up to 11 × 60 = 660; 10 minutes is 600 s, and precision 1
            // compares Time.time rounded to one decimal place.
            Assert.True(Stage.Until(() => Stage.Popup("EyeCare").activeSelf, 11 * 60));
            Assert.Equal(600, Time.time, 1);
        }
    }

    [Fact]
    public void Logout_AsksFirst_ThenLoginUnitsLockAgain()
    {
        using (new Stage())
        {
            var home = Home(new StandIn.Backend.Account());
            // Signed in through Home, unit 2 is open; a confirmed logout greys it again, clears
            // the cached account and deletes the session_token key.
            Assert.False(NeedLogin(home, 2));
            Stage.Click(home._toolbar.settings.transform);
            Assert.Equal("退出登录", home._settings.logout.GetComponentInChildren<Text>().text);
            Stage.Click(home._settings.logout.transform);
            Stage.Click(Find(home, "确认退出账号/yes"));
            Assert.Null(CacheHelper.s_account_info);
            Assert.True(NeedLogin(home, 2));
            Assert.False(PlayerPrefs.HasKey("session_token"));
        }
    }
}
