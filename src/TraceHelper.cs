/*
 * Collects analytics events as records in one shared bundle that also holds device and app info.
 * The bundle is uploaded as JSON by POST at most once every three seconds of
 * AudioSettings.dspTime. Each public tracking method builds a tag and a parameter dictionary and
 * passes them to Trace. Trace stamps the UTC time and user id, queues the record through AddTrace,
 * and mirrors it to an Android analytics bridge through CallUMeng. Static fields track the current
 * class, the play-together session and the autoplay session, so their exit events can report
 * durations; the enter and exit calls must come in pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using FenlaBex;

public static class TraceHelper
{
    private static string s_app_info = null;
    private static string s_device_info = null;

    /// <summary>
    /// One event: Trace always sets trace_type to 0, and user_type and user_id stay -1 when no
    /// account is known.
    /// </summary>
    private class Record
    {
         public string create_time = "";
         public int trace_type = -1; //0app 1追踪 2userid 3deviceid
         public int user_type = -1;
         public int user_id = -1;
         public string tags = "";
         public string msg = "";
         public string att = "";
    }
    /// <summary>
    /// Serialized whole as the upload body; traces holds the queued records that no upload has yet
    /// removed.
    /// </summary>
    private class TraceBundle
    {
        public string device_id = "";
        public string device_info = "";
        public string app_info = "";
        public List<Record> traces = new List<Record>();
    }       

    /// <summary>
    /// Created on first use; s_tb_is_sending prevents overlapping uploads, and s_tb_last_send_time
    /// is in dspTime seconds.
    /// </summary>
    private static TraceBundle s_tb = null;
    private static bool s_tb_is_sending = false;
    private static double s_tb_last_send_time = 0;

	public static string s_last_login_from = "auto";
    public static string s_last_buy_from = null;

    private static string s_current_class = null;
    private static double s_current_class_starttime;

    private static bool s_is_in_together = false;
    private static double s_together_starttime = 0;

    private static string s_autoplay_info = null;
    private static double s_autoplay_starttime = 0;

    /// <summary>
    /// Built once and cached, with its fields joined by ';'.
    /// </summary>
    private static string GetAppInfo(){
        if(s_app_info == null)
        {
			s_app_info = "OTT4;" + AppConfig.Version + ";" + AppConfig.targetPlatform + ";" + AppConfig.target_duan;
        }
        return s_app_info;
    }
    private static string GetDeviceID(){
        return SystemInfo.deviceUniqueIdentifier;
    }
    /// <summary>
    /// Built once and cached as newline-separated label:value pairs.
    /// </summary>
    private static string GetDeviceInfo(){
        if(s_device_info == null)
        {
            s_device_info =
                "DM:" + SystemInfo.deviceModel +
                "\nDN:" + SystemInfo.deviceName +
                "\nCPU:" + SystemInfo.processorType +
                "\nMem:" + SystemInfo.systemMemorySize +
                "\nGDN:" + SystemInfo.graphicsDeviceName +
                "\nGMem:" + SystemInfo.graphicsMemorySize +
                "\nOS:" + SystemInfo.operatingSystem;
        }
        return s_device_info;
    }

    /// <summary>
    /// Appends a record, or with null only tries to send. A send happens when no upload is running,
    /// records exist, and more than 3 s have passed since the last send. The count captured at that
    /// moment is what a successful upload removes, so records added during the upload stay queued.
    /// </summary>
    private static void AddTrace(Record trace)
    {
        if(s_tb == null)
        {
            s_tb = new TraceBundle(){
                device_id = GetDeviceID(),
                device_info = GetDeviceInfo(),
                app_info = GetAppInfo()
            };
        }

        string tb_str = null;
        int send_len = 0;
        lock(s_tb){
            if (trace != null)
            {
                s_tb.traces.Add(trace);
            }
            if(!s_tb_is_sending && s_tb.traces.Count > 0 && (s_tb_last_send_time + 3) < AudioSettings.dspTime)
            {
                // Serialized inside the lock, so the JSON and send_len describe the same list.
                tb_str = LitJson.JsonMapper.ToJson(s_tb);
                send_len = s_tb.traces.Count;
            }
        }

        if(send_len > 0)
        {
            var buy = Encoding.UTF8.GetBytes(tb_str);
            lock(s_tb){
                s_tb_is_sending = true;
                // The timestamp is set when the send starts, so the 3 s gap counts from each
                // attempt, whether it succeeds or fails.
                s_tb_last_send_time = AudioSettings.dspTime;
            }
            NetworkHelper.GetResponse(NetworkHelper.CreateRequest("https://telemetry.example:4430/tracer/v1/upload2_h", "POST"), buy, "application/json", true)
            .Last().Select(data => data as NetworkHelper.ResponseData).Do(data => {
                // A status other than 200 throws, which skips the removal below and leaves the
                // records for the next attempt.
                if(data.status_code != 200)
                {
                    CacheHelper.LogResponseData("UploadTraceBundle", data);
                    throw new Exception("UploadTraceBundle");
                }
                lock(s_tb)
                {
                    // Device info goes only with the first successful upload; later bundles carry
                    // an empty string.
                    s_tb.device_info = "";
                    s_tb.traces.RemoveRange(0, send_len);
                }
            }).Finally(() => {
                lock(s_tb)
                {
                    s_tb_is_sending = false;
                }
            }).Subscribe(_ => {}, ex => {
                Debug.LogWarning("    Trace Error: " + ex);
            });
        }
    }

    /// <summary>
    /// Zeroing the timestamp lifts the 3 s limit, so queued records are sent now unless an upload
    /// is already running.
    /// </summary>
    public static void Flush()
    {
        s_tb_last_send_time = 0;
        AddTrace(null);
    }

    /// <summary>
    /// Builds a record and routes it to the uploader and the bridge; any exception is logged, not
    /// thrown.
    /// </summary>
    public static void Trace(string tags, Dictionary<string, object> param = null)
    {
        try{
			var json = ( param == null ) ? "null" : LitJson.JsonMapper.ToJson( param );
			Debug.Log(string.Format("    Trace: '{0}', '{1}'", tags, json));
            var dtstr = System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");

            Record trace = new Record();
            trace.create_time = dtstr;
            trace.trace_type = 0;
            trace.tags = tags;

            // A login event uses the account id from its own param before the cached account; that
            // value must be a boxed int for the cast.
            if(tags == "login" && param.ContainsKey("account_id"))
            {
                trace.user_type = 0;
                trace.user_id = (int)param["account_id"];
            }
            else if(CacheHelper.s_account_info != null)
            {
                trace.user_type = 0;
                trace.user_id = CacheHelper.s_account_info.account_id;
            }

            if (param != null)
            {
                // msg holds the param JSON; with no param it stays empty, although the log line
                // shows null.
                trace.msg = json;
            }
            AddTrace(trace);
            CallUMeng(trace, param);
        }catch(Exception ex){
            Debug.LogException(ex);
        }
    }

    public static void ClickLogin(string from)
    {
        // Stored so the later login event can report where it started.
        s_last_login_from = from;
        Trace("click_login", new Dictionary<string, object>(){
            {"from", from}
        });
    }
    public static void Login()
    {
        Trace("login", new Dictionary<string, object>(){
            {"from", s_last_login_from},
            {"info", "yes"},
            {"account_id", CacheHelper.GetCredential().account_id}
        });
    }

    public static void ClickBuy(string from)
    {
        s_last_buy_from = from;
        Trace("click_buy", new Dictionary<string, object>(){
            {"from", from}
        });
    }
    /// <summary>
    /// product is not recorded; the event carries the price and the source from the last ClickBuy.
    /// </summary>
    public static void Buy(string product, double price)
    {
        Trace("buy", new Dictionary<string, object>(){
            {"from", s_last_buy_from},
            {"price", price},
        });
    }

	public static void Logout() {
        Trace("logout", null);
	}

    public static void ClickUnit(string unit, int pos, int type)
    {
        Trace("click_game", new Dictionary<string, object>(){
            {"game_id", unit},
            {"pos", pos},
            {"type", type}
        });
    }

    /// <summary>
    /// An explicit name wins. Otherwise a two-entry Navigator.Location names the class from its
    /// zero-based indices plus one: e.g. [0, 4] gives class_01_05. A class still open is dropped
    /// with a warning and gets no game_out.
    /// </summary>
    public static void ClassIn(string class_name = null)
    {
        if(s_current_class != null)
        {
            Debug.LogWarning("    Trace Warning: ClassIn prev class not out");
            s_current_class = null;
        }
        var location = Navigator.Location;
        if(class_name != null)
        {
            s_current_class = class_name;
            s_current_class_starttime = AudioSettings.dspTime;
            Trace("game_start", new Dictionary<string, object>(){
                {"game_id", s_current_class}
            });
        }
        else if(location.Count == 2)
        {
            s_current_class = string.Format("class_{0:d2}_{1:d2}", location[0] + 1, location[1] + 1);
            s_current_class_starttime = AudioSettings.dspTime;
            Trace("game_start", new Dictionary<string, object>(){
                {"game_id", s_current_class}
            });
        }
        else
        {
            Debug.LogWarning("    Trace Warning: ClassIn not in class");
        }
    }
    /// <summary>
    /// Closes any play-together session first, then reports the class duration in dspTime seconds
    /// since ClassIn.
    /// </summary>
    public static void ClassOut(int type)
    {
        if(s_current_class == null)
        {
            Debug.LogWarning("    Trace Warning: ClassOut no current class");
            return;
        }
        if(s_is_in_together) ExitPlayTogether();
        var duration = AudioSettings.dspTime - s_current_class_starttime;
        Trace("game_out", new Dictionary<string, object>(){
            {"game_id", s_current_class},
            {"type", type},
            {"duration", duration}
        });
        s_current_class = null;
    }

    /// <summary>
    /// Index 0 maps to type 1 and leaves the class open; a positive index closes it as type 2, a
    /// negative one as type 3. classid is read first because ClassOut clears s_current_class.
    /// </summary>
    public static void TraceCECRA(int index)
    {
        int type = 0;
        var classid = s_current_class;
        if(index == 0) type = 1;
        else if(index > 0)
        {
            type = 2;
            ClassOut(2);
        }
        else if(index < 0)
        {
            type = 3;
            ClassOut(3);
        }
        Trace("page_cecra", new Dictionary<string, object>(){
            {"classid", classid},
            {"type", type}
        });
    }

    public static void ClickPlayTogether()
    {
        Trace("click_play_together", new Dictionary<string, object>(){
            {"classid", s_current_class}
        });
    }
    public static void EnterPlayTogether()
    {
        // Needs an open class and no session already running.
        if(s_current_class == null || s_is_in_together)
        {
            Debug.LogWarning("    Trace Warning: EnterPlayTogether in wrong state");
            return;
        }
        s_is_in_together = true;
        s_together_starttime = AudioSettings.dspTime;
        Trace("play_together", new Dictionary<string, object>(){
            {"classid", s_current_class}
        });
    }
    public static void ExitPlayTogether()
    {
        if(s_current_class == null || !s_is_in_together)
        {
            Debug.LogWarning("    Trace Warning: ExitPlayTogether in wrong state");
            return;
        }
        s_is_in_together = false;
        double time = AudioSettings.dspTime - s_together_starttime;
        Trace("exit_play_together", new Dictionary<string, object>(){
            {"classid", s_current_class},
            {"time", time}
        });
    }

    public static void EnterAutoPlay(string info)
    {
        // A new call replaces any running autoplay without sending a stop event for it.
        s_autoplay_info = info;
        s_autoplay_starttime = AudioSettings.dspTime;
        Trace("start_autoplay", new Dictionary<string, object>(){
            {"info", s_autoplay_info}
        });
    }
    public static void ExitAutoPlay()
    {
        // Does nothing when no autoplay is running.
        if(s_autoplay_info != null)
        {
            double time = AudioSettings.dspTime - s_autoplay_starttime;
            Trace("stop_autoplay", new Dictionary<string, object>(){
                {"info", s_autoplay_info},
                {"duration", time}
            });
            s_autoplay_info = null;
        }
    }

    /// <summary>
    /// Flattens the record into string values. userid is the account id, or the device id when none
    /// is known. Every param value is added via string.Format, overwriting any key of the same
    /// name. A matching bridge call is made for certain tags before the generic event call.
    /// </summary>
    private static void CallUMeng(Record trace, Dictionary<string, object> param)
    {
        //统计代码预设参数
        System.Collections.Generic.Dictionary<string,string> Param = new System.Collections.Generic.Dictionary<string,string>();
        //统计参数1：时间
        Param["timestamp"] = trace.create_time;
        //统计参数2：用户名
        if (trace.user_type >= 0) 
        {
            Param["userid"] = string.Format("{0}", trace.user_id);
        }
        else{
            Param["userid"] = GetDeviceID();
        }

        //原本研究院统计代码param中有的功能参数，传入传出正常，附加到友盟预设中
        if (param != null) 
        {
            foreach (string key in param.Keys) {
                Param[key] = string.Format("{0}", param[key]);
            }
        }

        //根据统计标题的特殊情况组合预设参数
        if (trace.tags == "app_start")
        {
            //设备开机参数，获取app和设备的信息
            Param["versionid"] = GetAppInfo();
            // app_start events also carry the device id and the target platform as channel.
            Param["equipmentid"] = GetDeviceID();
            Param["channelid"] = AppConfig.targetPlatform.ToString();
        } 
        else if (trace.tags == "login")
        { 
            // The bridge login is called only when the param carries account_id.
            if (param.ContainsKey("account_id")) 
            {
                CommunicationUnityToAndroid.Login("Weixin", Param["userid"]);
            }
        }
        else if (trace.tags == "logout")
        { 
            CommunicationUnityToAndroid.Logout();
        }
        else if (trace.tags == "buy") 
        {
            if (param.ContainsKey("price")) 
            {
                // The formatted price string goes first, then a count of 1 and the numeric price,
                // which must be a boxed double.
                CommunicationUnityToAndroid.Buy(Param["price"], 1, (double)param["price"]);
            }
        }
        else if (trace.tags == "game_start")
        {
            CommunicationUnityToAndroid.StartLevel(Param["game_id"]);
        }
        else if (trace.tags == "game_out") 
        {
   
            // Types 1 and 2 count as finished and 3 as failed; e.g. TraceCECRA with a negative
            // index leads to game_out type 3 and FailLevel.
            if ((int)param["type"] < 3) 
            {
                CommunicationUnityToAndroid.FinishLevel(Param["game_id"]);
            }
            else{
                CommunicationUnityToAndroid.FailLevel(Param["game_id"]);
            }
        }
        // Every trace ends with the generic bridge event carrying the full string map.
        CommunicationUnityToAndroid.OnEventOneParameterAndJson(trace.tags, Param);
    }
}
