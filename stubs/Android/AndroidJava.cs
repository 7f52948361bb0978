// Stand-in for the Android side (UnityEngine.AndroidJavaClass/AndroidJavaObject): one activity,
// "com.unity3d.player.UnityPlayer".currentActivity, whose fields start empty (index = -1) and
// whose method calls are recorded and printed, nothing more. There is no device here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        static readonly Dictionary<string, object> s_activity_fields = new Dictionary<string, object>();
        static readonly List<(string method, object[] args)> s_calls = new List<(string, object[])>();
        /// The calls made on the activity since the last Engine.Reset, in order.
        public static IReadOnlyList<(string method, object[] args)> Calls => s_calls;
        static AndroidJavaObject() => Engine.s_reset_hooks += () => { s_calls.Clear(); s_activity_fields.Clear(); };

        protected readonly string _class;
        public AndroidJavaObject(string className, params object[] args) { _class = className; }
        public T Get<T>(string field) => s_activity_fields.TryGetValue(field, out var v) ? (T)v : field == "index" ? (T)(object)(-1) : default;
        public void Set<T>(string field, T value) => s_activity_fields[field] = value;
        public void Call(string method, params object[] args)
        {
            s_calls.Add((method, args));
            Engine.Output("android: " + method + "(" + string.Join(", ", args.Select(a => a?.ToString() ?? "null")) + ")");
        }
        public T Call<T>(string method, params object[] args) { Call(method, args); return default; }
        public T GetStatic<T>(string field) => field == "currentActivity" && typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("currentActivity") : default;
        public void CallStatic(string method, params object[] args) => Call(method, args);
        public T CallStatic<T>(string method, params object[] args) => Call<T>(method, args);
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
