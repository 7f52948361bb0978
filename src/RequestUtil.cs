/*
 * Builds Unity web requests for posting JSON, URL-encoded forms or XML, converts times and escaped
 * text, parses JSON replies and downloads images as textures. The Post methods only configure a
 * request with a body, header and buffer download handler and hand it back unsent, so the caller
 * must send it and read downloadHandler afterwards, where ParseText can turn the reply into a
 * typed object. DownloadImage is the only method here that sends a request itself.
 */
using System.Text;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using System;
using Random = UnityEngine.Random;
using System.Text.RegularExpressions;

public class RequestUtil
{
    /// <summary>
    /// Null data is serialized as an empty dictionary, so the body becomes {}. The method has no
    /// await, so it completes synchronously.
    /// </summary>
    public static async Task<UnityWebRequest> PostRequestAsync(string url, object data)
    {
        byte[] postData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data??new Dictionary<string,object>()));
        UnityWebRequest webRequest = new UnityWebRequest(url, "POST");
        webRequest.SetRequestHeader("Content-Type", "application/json");
        webRequest.uploadHandler = new UploadHandlerRaw(postData);
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        return webRequest;
    }


    public static async Task<UnityWebRequest> PostRequestFormAsync(string url, object data)
    {
        // Round-tripping through JSON flattens the object's properties into string key/value
        // pairs, so numbers arrive as their text form.
        Dictionary<string,string> keyValuePairs = JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(data??new Dictionary<string,string>()));

        string formBody = "";
        foreach(var key in keyValuePairs.Keys)
        {
            // Only values are escaped here; each pair ends with &, so {a:1,b:2} becomes a=1&b=2&
            // before trimming.
            formBody += key + "=" + UnityWebRequest.EscapeURL(keyValuePairs[key]) + "&";
        }

        // An empty dictionary leaves formBody empty, and the check skips the trim that would
        // otherwise throw on a negative length.
        if (formBody.Length > 0)
        {
            formBody=formBody.Substring(0,formBody.Length-1);
        }
        byte[] postData = Encoding.UTF8.GetBytes(formBody);
        UnityWebRequest webRequest = new UnityWebRequest(url, "POST");
        webRequest.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        webRequest.uploadHandler = new UploadHandlerRaw(postData);
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        return webRequest;
    }

    /// <summary>
    /// Sends the string as the form body unchanged, so the caller must already have encoded it.
    /// </summary>
    public static async Task<UnityWebRequest> PostRequestFormAsync(string url, string data)
    {
        byte[] postData = Encoding.UTF8.GetBytes(data);
        UnityWebRequest webRequest = new UnityWebRequest(url, "POST");
        webRequest.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
        webRequest.uploadHandler = new UploadHandlerRaw(postData);
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        return webRequest;
    }

    public static async Task<UnityWebRequest> PostRequestFormAsyncXML(string url, string data)
    {
        byte[] postData = Encoding.UTF8.GetBytes(data);
        UnityWebRequest webRequest = new UnityWebRequest(url, "POST");
        webRequest.SetRequestHeader("Content-Type", "application/xml");
        webRequest.uploadHandler = new UploadHandlerRaw(postData);
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        return webRequest;
    }

    /// <summary>
    /// Same JSON body as PostRequestAsync, returned directly without a Task.
    /// </summary>
    public static UnityWebRequest PostRequest(string url, object data)
    {
        byte[] postData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data ?? new Dictionary<string, object>()));
        UnityWebRequest webRequest = new UnityWebRequest(url, "POST");
        webRequest.SetRequestHeader("Content-Type", "application/json");
        webRequest.uploadHandler = new UploadHandlerRaw(postData);
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        return webRequest;
    }

    public static long ConvertDateTimeToLong(System.DateTime time)
    {
        // The Unix epoch is converted to local time, so time should be a local DateTime; the cast
        // drops fractional seconds.
        System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
        return (long)(time - startTime).TotalSeconds;
    }

    public static string UnicodeToString(string srcText)
    {
        return Regex.Unescape(srcText);
    }

    public static T ParseText<T>(UnityWebRequest unityWebRequest)
    {
        try
        {
            // First tries the body without its first character; if that fails to parse, the catch
            // parses the whole text.
            return JsonConvert.DeserializeObject<T>(unityWebRequest.downloadHandler.text.Substring(1, unityWebRequest.downloadHandler.text.Length - 1));

        }
        catch (Exception)
        {
            return JsonConvert.DeserializeObject<T>(unityWebRequest.downloadHandler.text);
        }
    }
    public static T ParseText<T>(string text)
    {
        try
        {
            return JsonConvert.DeserializeObject<T>(text.Substring(1, text.Length - 1));

        }
        catch (Exception)
        {
            return JsonConvert.DeserializeObject<T>(text);
        }
    }

    /// <summary>
    /// Polls the operation once per Task.Yield until it finishes; returns null after logging on a
    /// network or HTTP error. The using disposes the request, while the returned texture stays
    /// usable.
    /// </summary>
    public static async Task<Texture2D> DownloadImage(string MediaUrl)
    {
        using UnityWebRequest request = UnityWebRequestTexture.GetTexture(MediaUrl);
        UnityWebRequestAsyncOperation operation = request.SendWebRequest();
        while (!operation.isDone)
        {
            await Task.Yield();
        }
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log(request.error);
            return null;
        }
        else
        {
            return ((DownloadHandlerTexture)request.downloadHandler).texture;
        }
    }
}
