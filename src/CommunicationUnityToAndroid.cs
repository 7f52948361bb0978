/*
 * Forwards calls from Unity C# to the current Android activity through JNI. Each method looks up
 * the static currentActivity field of UnityPlayer, calls the Java method of the same name on it
 * with its arguments, and disposes both handles through nested using blocks. Every CreateOrder
 * method sends custOrderId first and the product name or id second, which swaps the first two C#
 * parameters. Methods that take a dictionary turn it into a JSON string with LitJson before the
 * call. Only GetUnit reads a value back from the Java side.
 */
using UnityEngine;
using LitJson;

public class CommunicationUnityToAndroid
{
    /// <summary>
    /// Reads the activity's int field index and then writes -1 to it, so each value set by the Java
    /// side is returned once. A second call before the Java side sets the field again returns -1.
    /// </summary>
    public static int GetUnit()
    {
        // Any exception from the class lookup or from field access is swallowed and ends at the
        // final return -1. That is the same value as the reset state, so callers can't tell a
        // failure from "nothing pending".
        try
        {
            using (AndroidJavaClass Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = Player.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    var index = jo.Get<int>("index");
                    // The reset must come after the read. Swapping the two lines would always
                    // return -1.
                    jo.Set("index", -1);
                    // Example: if the Java side set index to 3, this call returns 3, leaves the
                    // field at -1, and the next call returns -1.
                    return index;
                }
            }
        }
        catch
        {

        }
        return -1;
    }
    /// <summary>
    /// The Java side receives (custOrderId, productName, price, desc, extraData, order_id). The
    /// last four keep their C# order. Unlike GetUnit, nothing here catches exceptions, so a missing
    /// Java method or a signature mismatch reaches the caller.
    /// </summary>
    public static void CreateOrderMi(string productName, string custOrderId, long price, string desc, string extraData, long order_id)
    {
        using (AndroidJavaClass Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = Player.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("CreateOrderMi", custOrderId, productName, price, desc, extraData, order_id);
            }
        }
    }
    /// <summary>
    /// Same argument order and types as CreateOrderMi. Only the Java method name differs.
    /// </summary>
    public static void CreateOrderHW(string productName, string custOrderId, long price, string desc, string extraData, long order_id)
    {
        using (AndroidJavaClass Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = Player.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("CreateOrderHW", custOrderId, productName, price, desc, extraData, order_id);
            }
        }
    }
    /// <summary>
    /// Same argument order and types as CreateOrderMi, sent to its own Java method name.
    /// </summary>
    public static void CreateOrderHuaWei(string productName,string custOrderId,long price ,string desc,string extraData ,long order_id)
    {
        using (AndroidJavaClass Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = Player.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("CreateOrderHuaWei", custOrderId, productName, price, desc, extraData, order_id);
            }
        }
    }
    /// <summary>
    /// productID takes the second slot that the other order methods use for the product name. A
    /// string year replaces the long order id at the end, so the Java method must accept (String,
    /// String, long, String, String, String).
    /// </summary>
    public static void CreateOrderFX(string productID, string custOrderId, long price, string desc, string extraData, string year)
    {
        using (AndroidJavaClass Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = Player.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("CreateOrderFX", custOrderId, productID, price, desc, extraData, year);
            }
        }
    }
    /// <summary>
    /// The final argument is the string productID rather than a long order id. The log line is
    /// written before the activity is looked up, so it appears even if the JNI call then throws.
    /// </summary>
    public static void CreateOrderWeiLaiTV(string productName, string custOrderId, long price, string desc, string extraData, string productID)
    {
        Debug.LogError("调用成功WeiLaiTV");
        using (AndroidJavaClass Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = Player.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("CreateOrderWeiLaiTV", custOrderId, productName, price, desc, extraData, productID);
            }
        }
    }
    /// <summary>
    /// Same argument order and types as CreateOrderMi.
    /// </summary>
    public static void CreateOrderALiYun(string productName, string custOrderId, long price, string desc, string extraData , long order_id)
    {
        using (AndroidJavaClass Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = Player.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("CreateOrderALiYun", custOrderId, productName, price, desc, extraData, order_id);
            }
        }
    }
    /// <summary>
    /// The final argument is the string appid, so the Java signature ends in String rather than
    /// long.
    /// </summary>
    public static void CreateOrderDB(string productName, string custOrderId, long price, string desc, string extraData, string appid)
    {
        using (AndroidJavaClass Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = Player.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("CreateOrderDB", custOrderId, productName, price, desc, extraData, appid);
            }
        }
    }
    /// <summary>
    /// Same shape as CreateOrderDB, with appid sent as the last String argument.
    /// </summary>
    public static void CreateOrderHaiXin(string productName, string custOrderId, long price, string desc, string extraData, string appid)
    {
        using (AndroidJavaClass Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = Player.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("CreateOrderHaiXin", custOrderId, productName, price, desc, extraData, appid);
            }
        }
    }
    public static void HideView()
    {
        using (AndroidJavaClass Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = Player.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("HideView");
            }
        }
    }
    public static void PauseVideo(string str)
    {
        using (AndroidJavaClass Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = Player.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // The string is passed through unchanged. ContinueVideo sends its argument the
                // same way.
                jo.Call("PauseVideo",str);
            }
        }
    }
    public static void ContinueVideo(string str)
    {
        using (AndroidJavaClass Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = Player.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("ContinueVideo",str);
            }
        }
    }
    /// <summary>
    /// 登录
    /// </summary>
    public static void Login(string thridPartyName,string userID)
    {
        // userID is concatenated into the log, so a null userID prints as an empty string. The JNI
        // call itself still receives null.
        Debug.Log("调用Android登录接口---------------- " + userID);
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("Login", thridPartyName,userID);
            }
        }
    }
    /// <summary>
    /// 登出
    /// </summary>
    public static void Logout()
    {
        Debug.Log("调用Android登出接口----------------");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("Logout");
            }
        }
    }

    /// <summary>
    /// The two strings are sent in the order given, with no conversion.
    /// </summary>
    public static void OnEventTwoParameter(string var1, string var2)
    {
        Debug.Log("调用Android两个参数的接口----------------");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("OnEventTwoParameter", var1, var2);
            }
        }
    }


    public static void OnEventOneParameterAndJson(string var1,System.Collections.Generic.Dictionary<string, string> dict)
    {

        // The dictionary is serialized before anything is logged. For example, a single pair "a" →
        // "1" becomes {"a":"1"}. If dict is null, the foreach below throws NullReferenceException
        // before the JNI call happens.
        string dictStr = JsonMapper.ToJson(dict);
        Debug.Log("调用Android一个参数和Json的接口----------------event:" + var1);
        // Writes one log entry per key on every call, in the dictionary's enumeration order, in
        // addition to the event line above.
        foreach (string key in dict.Keys)
        {
            Debug.Log("key:" + key + "  value:" + dict[key]);
        }

        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // The Java side receives the event name and the JSON text. The dictionary object
                // itself is not passed.
                jo.Call("OnEventOneParameterAndJson", var1, dictStr);

            }
        }
    }

    /// <summary>
    /// Like OnEventOneParameterAndJson, but without per-key logging. The JSON text is the third
    /// Java argument, after both strings.
    /// </summary>
    public static void OnEventTwoParameterAndJson(string var1,string var2, System.Collections.Generic.Dictionary<string, string> dict)
    {

        string dictStr = JsonMapper.ToJson(dict);
        Debug.Log("调用Android两个参数和Json的接口----------------");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("OnEventTwoParameterAndJson", var1, var2, dictStr);

            }
        }
    }

    /// <summary>
    /// 开始关卡
    /// </summary>
    /// <param name="level">关卡</param>
    public static void StartLevel(string level)
    {
        Debug.Log("调用Android开始关卡接口---------------- " + level);
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // StartLevel, FinishLevel and FailLevel differ only in the Java method name. Each
                // sends the level string as-is.
                jo.Call("StartLevel", level);
            }
        }
    }


    /// <summary>
    /// 完成关卡
    /// </summary>
    /// <param name="level">关卡</param>
    public static void FinishLevel(string level)
    {
        Debug.Log("调用Android完成关卡接口---------------- " + level);
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("FinishLevel", level);
            }
        }
    }

    /// <summary>
    /// 失败关卡
    /// </summary>
    /// <param name="level">关卡</param>
    public static void FailLevel(string level)
    {
        Debug.Log("调用Android失败关卡接口---------------- " + level);
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("FailLevel", level);
            }
        }
    }
    /// <summary>
    /// 购买
    /// </summary>
    /// <param name="item">物品</param>
    /// <param name="number">数量</param>
    /// <param name="price">价格</param>
    public static void Buy(string item, int number, double price)
    {
        // string.Format renders price with the device's current culture, so the logged decimal
        // separator can vary. The value sent through JNI is unaffected.
        Debug.Log(string.Format("调用Android购买接口---------------- '{0}' {1} {2}", item, number, price));

        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // number and price are passed as a Java int and a Java double. The Java Buy method
                // must match (String, int, double).
                jo.Call("Buy", item, number, price);
            }
        }
    }

    public static void OnEventValue(string eventID, System.Collections.Generic.Dictionary<string, string> dict, int du)
    {
        // Serializes the dictionary the same way as the other Json methods. du is sent unchanged
        // as the last, int, argument.
        string dictStr = JsonMapper.ToJson(dict);
        Debug.Log("调用Android计数接口----------------");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("OnEventValue", eventID, dictStr,du);
            }
        }
    }
}
