/*
 * Registers the running build with a remote version service and quits the application unless the
 * service answers with HTTP 200. RegisterProject stores the platform enum's name in a static
 * field. ResisterClick then builds a Data record from that name, the given version, the device
 * name and the current UTC time. RegisterVersion posts the record as JSON and blocks until the
 * request finishes.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using LitJson;
using UnityEngine.Networking;

public static class VersionRegister
{
    private static string pingtai_str = "";
    private static string url = "https://versions.example/auth/app/version/";
    public static Target_Duan target_duan;

    private class Data
    {
        public string version;
        public string build_machine;
        public string build_time;
        public string description;
        public string build_type;
        public string expiration;
        public string password;
    }

    public static void RegisterProject(TargetPlatform current_platform, string current_verison)
    {
        // Enum.GetName returns null for a value the enum does not define. The version text then
        // ends in "()".
        pingtai_str = Enum.GetName(typeof(TargetPlatform), current_platform);
        ResisterClick(current_verison);
    }

    static void ResisterClick(string current_verison)
    {
        var d = new Data();
        // Example: version "1.2" on a platform named Android gives "OTT4-1.2(Android)".
        d.version = "OTT4-" + current_verison + "(" + pingtai_str + ")";
        d.build_machine = SystemInfo.deviceName;
        // ToString() uses the current culture's format, so the build_time text varies with device
        // locale.
        string currentTime = DateTime.UtcNow.ToString();
        d.build_time = currentTime;
        d.description = "描述";
        d.build_type = "Release";
        d.expiration = "9999-12-31";
        d.password = "YOUR_PASSWORD";
        RegisterVersion(d);
    }

    private static void RegisterVersion(Data data)
    {
        var UploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(data)));
        var DownloadHandler = new DownloadHandlerBuffer();
        var webRequest=new UnityWebRequest(url + "register", "POST"){uploadHandler =UploadHandler, downloadHandler = DownloadHandler };
        webRequest.SetRequestHeader("Content-Type", "application/json");
        var asyncOperation = webRequest.SendWebRequest();
        Debug.Log("send");
        // Spins until the request completes, so the response code below is only read after the
        // request has finished.
        while (!asyncOperation.isDone){ }

        if (webRequest.responseCode==200)
        {
            Debug.Log("res:" + webRequest.downloadHandler.text);
            Debug.Log("登录成功");
        }
        else
        {
            Debug.Log("登陆失败");
            // Any code other than 200 quits the application, so a failed registration stops the
            // app from running on.
            Application.Quit();
        }
        Debug.Log(webRequest.responseCode+ "......................");
        webRequest.Dispose();
    }
}
