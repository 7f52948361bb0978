using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UniRx;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZXing;
using ZXing.QrCode;

/// <summary>
/// The app's calls to its backend: free games, version check, promotion, the account and the
/// bundle files. Each call starts at once and keeps its result for subscribers early or late, so a
/// call nobody subscribes to still takes effect.
/// </summary>
public static class CacheHelper
{
    public const string c_backend_url = "http://ott-backend.example:800/ott/v1/";

    public class AccountInfo
    {
        public int account_id;
        public bool is_paid;
        public bool is_trial;
        public bool show_promotion;
        public List<int> perms = new List<int>();
        public string product;
        public string expire;
    }

    public class Credential
    {
        public int account_id;
        public string session_token;
    }

    public static AccountInfo s_account_info;
    public static HashSet<int> s_trial_units = new HashSet<int>();
    public static HashSet<int> s_login_units = new HashSet<int>();
    /// <summary>
    /// Local path of the downloaded promotion bundle, or null.
    /// </summary>
    public static string s_promotion;
    public static string s_session_token;
    private static Credential s_credential;

    public static Credential GetCredential()
    {
        return s_credential;
    }

    private static object DeviceInfo()
    {
        return new
        {
            tag = AppConfig.Tag,
            version = AppConfig.Version,
            platform = AppConfig.targetPlatform.ToString(),
            device_id = SystemInfo.deviceUniqueIdentifier,
        };
    }

    /// <summary>
    /// Emits the sets of units that are free to try and free once logged in.
    /// </summary>
    public static IObservable<Unit> GetFreeGames()
    {
        return Start(Post("free_games", DeviceInfo()).Select(json =>
        {
            s_trial_units = new HashSet<int>(json["trial_units"].ToObject<List<int>>());
            s_login_units = new HashSet<int>(json["login_units"].ToObject<List<int>>());
            return Unit.Default;
        }));
    }

    /// <summary>
    /// Emits the notice of a newer version, or null when this one is the newest.
    /// </summary>
    public static IObservable<string> CheckNewVersion()
    {
        return Start(Post("check_version", DeviceInfo()).Select(json => (string)json["notice"]));
    }

    /// <summary>
    /// Downloads the current promotion bundle, if any, into s_promotion.
    /// </summary>
    public static IObservable<Unit> UpdatePromotion()
    {
        return Start(Post("promotion", DeviceInfo()).SelectMany(json =>
        {
            var bundle = (string)json["bundle"];
            if (bundle == null)
            {
                return Observable.ReturnUnit();
            }
            return DownloadAsset(bundle, null).Select(path =>
            {
                s_promotion = path;
                return Unit.Default;
            });
        }));
    }

    /// <summary>
    /// Signs in again with the session saved by the last login; emits nothing when none is saved.
    /// </summary>
    public static IObservable<Unit> ReLogin()
    {
        var token = PlayerPrefs.GetString("session_token", null);
        if (string.IsNullOrEmpty(token))
        {
            return Observable.Empty<Unit>();
        }
        return Start(Post("relogin", new { session_token = token }).Select(json =>
        {
            s_session_token = token;
            s_credential = new Credential { account_id = (int)json["account_id"], session_token = token };
            return Unit.Default;
        }));
    }

    /// <summary>
    /// Reads the signed-in account into s_account_info; reason tells the backend why.
    /// </summary>
    public static IObservable<AccountInfo> GetAccountInfo(int reason)
    {
        return Start(Post("account_info", new { session_token = s_session_token, reason = reason }).Select(json =>
        {
            s_account_info = json.ToObject<AccountInfo>();
            return s_account_info;
        }));
    }

    /// <summary>
    /// Downloads asset into temporaryCachePath/asset, reporting received and total bytes, and emits
    /// its local path.
    /// </summary>
    public static IObservable<string> DownloadAsset(string asset, Action<int, int> progress)
    {
        var path = Path.Combine(Application.temporaryCachePath, asset);
        return Start(NetworkHelper.GetResponse(NetworkHelper.CreateRequest(c_backend_url + "bundles/" + asset, "GET"), null, null, true)
            .Do(e =>
            {
                var de = e as NetworkHelper.DownloadEvent;
                if (de != null && progress != null)
                {
                    progress(de.received, de.total);
                }
            })
            .Last()
            .Select(e =>
            {
                var data = Ok("DownloadAsset " + asset, e);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, data.data);
                return path;
            }));
    }

    /// <summary>
    /// Shows the QR code of a new login through on_qrcode, then waits for a phone to scan it; emits
    /// once signed in, and saves the session for ReLogin.
    /// </summary>
    public static IObservable<Unit> Login(Action<Texture2D> on_qrcode)
    {
        return Post("login_qr", DeviceInfo()).SelectMany(json =>
        {
            on_qrcode(QRCode((string)json["url"]));
            var login_id = (string)json["login_id"];
            return Poll("login_poll", new { login_id = login_id }, poll => poll["session_token"].Type == JTokenType.String)
                .Select(poll =>
                {
                    s_session_token = (string)poll["session_token"];
                    s_credential = new Credential { account_id = (int)poll["account_id"], session_token = s_session_token };
                    PlayerPrefs.SetString("session_token", s_session_token);
                    PlayerPrefs.Save();
                    return Unit.Default;
                });
        });
    }

    public static void Logout()
    {
        if (s_session_token != null)
        {
            Start(Post("logout", new { session_token = s_session_token }));
        }
        s_session_token = null;
        s_credential = null;
        s_account_info = null;
        PlayerPrefs.DeleteKey("session_token");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Creates an order and hands it to on_order (its QR code or the channel's data); emits once
    /// the order is paid.
    /// </summary>
    public static IObservable<Unit> CreateOrder(string product, string pay_type, string channel, Action<JsonMapper_1_0.JsonData> on_order)
    {
        return Post("create_order", new { session_token = s_session_token, product = product, pay_type = pay_type, channel = channel }).SelectMany(json =>
        {
            on_order(JsonMapper_1_0.JsonMapper.ToObject<JsonMapper_1_0.JsonData>(json.ToString()));
            var order_serial = (string)json["order_serial"];
            return Poll("order_status", new { session_token = s_session_token, order_serial = order_serial }, status => (bool)status["paid"])
                .Select(_ => Unit.Default);
        });
    }

    /// <summary>
    /// Takes part in the promotion: hands its code to on_code and emits.
    /// </summary>
    public static IObservable<Unit> ApplyPromotion(Action<string> on_code)
    {
        return Post("apply_promotion", new { session_token = s_session_token }).Select(json =>
        {
            on_code((string)json["code"]);
            return Unit.Default;
        });
    }

    /// <summary>
    /// The promotion page an account sees: 1 (A) for even account ids, 2 (B) for odd ones.
    /// </summary>
    public static int Double11HuoDongAorB()
    {
        return s_account_info.account_id % 2 == 0 ? 1 : 2;
    }

    private static Texture2D QRCode(string text)
    {
        var writer = new BarcodeWriter
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new QrCodeEncodingOptions { Width = 256, Height = 256 },
        };
        var tex = new Texture2D(256, 256);
        tex.SetPixels32(writer.Write(text));
        tex.Apply();
        return tex;
    }

    public static void LogResponseData(string name, NetworkHelper.ResponseData data)
    {
        Debug.LogWarning(string.Format("{0}: {1} {2} {3}", name, data.status_code, data.content_type, Encoding.UTF8.GetString(data.data ?? new byte[0])));
    }

    private static IObservable<JObject> Post(string api, object body)
    {
        var req = NetworkHelper.CreateRequest(c_backend_url + api, "POST");
        return NetworkHelper.GetResponse(req, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)), "application/json", true)
            .Last()
            .Select(e => JObject.Parse(Encoding.UTF8.GetString(Ok(api, e).data)));
    }

    /// <summary>
    /// Posts body to api once a second until done holds for the reply; emits that reply.
    /// </summary>
    private static IObservable<JObject> Poll(string api, object body, Func<JObject, bool> done)
    {
        return Observable.Interval(TimeSpan.FromSeconds(1)).SelectMany(_ => Post(api, body)).Where(done).Take(1);
    }

    /// <summary>
    /// The last event of a response as its data; a status other than 200 is logged and thrown.
    /// </summary>
    private static NetworkHelper.ResponseData Ok(string name, NetworkHelper.ResponseEvent e)
    {
        var data = e as NetworkHelper.ResponseData;
        if (data.status_code != 200)
        {
            LogResponseData(name, data);
            throw new Exception(name + ": " + data.status_code);
        }
        return data;
    }

    private static IObservable<T> Start<T>(IObservable<T> source)
    {
        var result = new AsyncSubject<T>();
        source.Subscribe(result);
        return result;
    }
}
