// Stand-in for the Unity player loop (not a Unity API): the one thread that runs everything.
// A frame is: input, Start, Update, invokes, coroutines, the Rx frame scheduler, tweens,
// LateUpdate, destroys. Time is virtual (Engine.DeltaTime a frame), so the same input gives the
// same run. The player and the tests drive it: Reset, RegisterScene, RegisterResource, Boot,
// Frame, Run, RunUntil; what it prints goes to Output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float DeltaTime = 0.02f;
        /// Every line the stand-in prints: logs, sounds, scene changes, quit.
        public static Action<string> Output = _ => { };
        /// Exceptions thrown by scripts (Unity logs them and goes on).
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool QuitRequested { get; internal set; }

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> s_to_destroy = new List<Object>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly List<MonoBehaviour> s_pending = new List<MonoBehaviour>();
        internal static int s_asset_depth, s_suspend;
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<Object>> s_resource_makers = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
        internal static string s_scene = "";
        internal static string s_pending_scene;
        /// Hooks run each frame after coroutines: the Rx frame scheduler and the tweens.
        internal static event Action s_frame_hooks;
        internal static event Action s_reset_hooks;
        static FrameContext s_context = new FrameContext();

        internal class Invocation { public MonoBehaviour owner; public string method; public float at, rate; public Action call; }

        public static void Reset()
        {
            foreach (var go in s_objects.ToList()) go.DestroyTree();
            s_objects.Clear(); s_behaviours.Clear(); s_to_destroy.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_pending.Clear();
            s_scenes.Clear(); s_resource_makers.Clear(); s_resources.Clear();
            s_asset_depth = s_suspend = 0; s_scene = ""; s_pending_scene = null;
            Errors.Clear(); QuitRequested = false;
            Time.Reset(); Input.Reset(); PlayerPrefs.Reset(); AudioSource.s_played.Clear(); AssetBundle.UnloadAllAssetBundles(true);
            Random.InitState(int.TryParse(Environment.GetEnvironmentVariable("OTT_SEED"), out var seed) ? seed : 0);
            SceneManager.sceneLoaded = null;
            SynchronizationContext.SetSynchronizationContext(s_context = new FrameContext());
            s_reset_hooks?.Invoke();
        }

        public static void RegisterScene(string name, Action build) => s_scenes[name] = build;
        public static bool HasScene(string name) => s_scenes.ContainsKey(name);
        /// A resource for Resources.Load, made once on first load; GameObjects made by it are
        /// prefab assets (outside the scene, no lifecycle) that Instantiate copies.
        public static void RegisterResource(string path, Func<Object> make) { s_resource_makers[path] = make; s_resources.Remove(path); }
        internal static Object LoadResource(string path)
        {
            if (s_resources.TryGetValue(path, out var o)) return o;
            if (!s_resource_makers.TryGetValue(path, out var make)) return null;
            return s_resources[path] = MakeAsset(make);
        }
        public static T MakeAsset<T>(Func<T> make)
        {
            s_asset_depth++;
            try { return make(); } finally { s_asset_depth--; }
        }

        /// Runs the RuntimeInitializeOnLoadMethod methods around the first scene, as the player does.
        public static void Boot(string first_scene, params Assembly[] assemblies)
        {
            var methods = assemblies.SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>())).Where(x => x.a != null).ToList();
            foreach (var (m, a) in methods.Where(x => x.a.loadType == RuntimeInitializeLoadType.BeforeSceneLoad)) Call(() => m.Invoke(null, null));
            LoadScene(first_scene);
            foreach (var (m, a) in methods.Where(x => x.a.loadType == RuntimeInitializeLoadType.AfterSceneLoad)) Call(() => m.Invoke(null, null));
        }

        internal static IEnumerable<GameObject> Live() => s_objects.Where(g => !g._destroyed).ToList();

        internal static bool LoadScene(string name)
        {
            if (!s_scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            foreach (var go in s_objects.Where(g => g.transform.parent == null && !g._dont_destroy).ToList()) go.DestroyTree();
            s_scene = name;
            Output("scene: " + name);
            Suspend(() => build());
            SceneManager.sceneLoaded?.Invoke(SceneManager.GetActiveScene(), LoadSceneMode.Single);
            return true;
        }

        /// Lifecycle calls wait until the whole tree is made, as when Unity loads a scene.
        internal static void Suspend(Action make)
        {
            s_suspend++;
            try { make(); }
            finally
            {
                if (--s_suspend == 0)
                {
                    var list = s_pending.ToList();
                    s_pending.Clear();
                    foreach (var mb in list)
                        if (!mb._destroyed && mb.gameObject.activeInHierarchy) Activate(mb);
                }
            }
        }

        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(s_context);
            Time.Advance();
            Input.NextFrame();
            if (s_pending_scene != null) { var s = s_pending_scene; s_pending_scene = null; LoadScene(s); }
            foreach (var mb in s_behaviours.ToList())
                if (mb.isActiveAndEnabled && mb._awoken && !mb._started)
                {
                    mb._started = true;
                    var r = Send(mb, "Start");
                    if (r is IEnumerator e) mb.StartCoroutine(e);
                }
            foreach (var mb in s_behaviours.ToList())
                if (mb._started && mb.isActiveAndEnabled) Send(mb, "Update");
            foreach (var inv in s_invokes.Where(i => i.at <= Time.time + 1e-4f).ToList())
            {
                if (inv.rate >= 0) inv.at += Math.Max(inv.rate, DeltaTime); else s_invokes.Remove(inv);
                if (inv.owner == null || inv.owner.isActiveAndEnabled) Call(inv.call);
            }
            foreach (var c in s_coroutines.ToList()) c.Step();
            s_coroutines.RemoveAll(c => c._done);
            s_context.Run();
            Call(() => s_frame_hooks?.Invoke());
            foreach (var mb in s_behaviours.ToList())
                if (mb._started && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
            foreach (var o in s_to_destroy.ToList()) Object.DestroyImmediate(o);
            s_to_destroy.Clear();
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Round(seconds / DeltaTime);
            for (int i = 0; i < n && !QuitRequested; i++) Frame();
        }

        /// Frames until the condition holds; false if it still fails after the given time.
        public static bool RunUntil(Func<bool> cond, float seconds = 60)
        {
            int n = (int)Math.Round(seconds / DeltaTime);
            for (int i = 0; i < n; i++)
            {
                if (cond()) return true;
                if (QuitRequested) return false;
                Frame();
            }
            return cond();
        }

        internal static void After(float t, Action a) => s_invokes.Add(new Invocation { at = Time.time + t, rate = -1, call = a });

        internal static void Call(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Errors.Add(e);
                Debug.LogException(e);
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Message(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out var mi)) return mi;
            for (var t = type; t != null && mi == null; t = t.BaseType)
                mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return s_methods[(type, name)] = mi;
        }
        internal static object Send(MonoBehaviour mb, string name)
        {
            var mi = Message(mb.GetType(), name);
            object r = null;
            if (mi != null) Call(() => r = mi.Invoke(mb, null));
            return r;
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.gameObject._is_asset) return;
            s_behaviours.Add(mb);
            if (s_suspend > 0) s_pending.Add(mb);
            else if (mb.gameObject.activeInHierarchy) Activate(mb);
        }
        static void Activate(MonoBehaviour mb)
        {
            if (!mb._awoken) { mb._awoken = true; Send(mb, "Awake"); }
            if (mb.enabled && !mb._enabled_called && !mb._destroyed && mb.gameObject.activeInHierarchy) { mb._enabled_called = true; Send(mb, "OnEnable"); }
        }
        static void Deactivate(MonoBehaviour mb)
        {
            if (mb._enabled_called) { mb._enabled_called = false; Send(mb, "OnDisable"); }
        }
        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (s_suspend > 0 || go._is_asset) return;
            foreach (var t in go.transform.Walk().ToList())
                foreach (var mb in t.gameObject._components.OfType<MonoBehaviour>().ToList())
                {
                    if (active && mb.gameObject.activeInHierarchy) Activate(mb);
                    else if (!active)
                    {
                        Deactivate(mb);
                        foreach (var c in s_coroutines.Where(c => c._owner == mb)) c._stopped = true;
                    }
                }
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb._awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Activate(mb); else Deactivate(mb);
        }
        internal static void Removed(Behaviour b)
        {
            if (!(b is MonoBehaviour mb)) return;
            Deactivate(mb);
            if (mb._awoken) Send(mb, "OnDestroy");
            foreach (var c in s_coroutines.Where(c => c._owner == mb)) c._stopped = true;
            s_invokes.RemoveAll(i => i.owner == mb);
            s_behaviours.Remove(mb);
            s_pending.Remove(mb);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { _owner = owner };
            c._stack.Push(routine);
            s_coroutines.Add(c);
            c.Step();
            return c;
        }

        // ---- Instantiate: copies the tree and what Unity serializes (public and [SerializeField]
        // fields), pointing references inside the copied tree at the copies.
        internal static Object Clone(Object original, Transform parent, bool world_stays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var src_go = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject root = null;
            Suspend(() =>
            {
                root = CloneTree(src_go, map);
                root.name = src_go.name + "(Clone)";
                foreach (var kv in map.ToList())
                    if (kv.Key is Component sc) CopyFields(sc, kv.Value, map);
                var rt = root.transform;
                if (parent != null) { rt._parent = parent; parent._children.Add(rt); }
                if (world_stays && parent != null) { rt.position = src_go.transform.position; rt.rotation = src_go.transform.rotation; }
                if (pos.HasValue) rt.position = pos.Value;
                if (rot.HasValue) rt.rotation = rot.Value;
            });
            return (Object)map[original];
        }
        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            dst._active = src._active; dst.tag = src.tag; dst.layer = src.layer;
            map[src] = dst; map[src.transform] = dst.transform;
            foreach (var c in src._components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc._game_object = dst;
                dst._components.Add(nc);
                map[c] = nc;
                Added(nc);
            }
            foreach (var child in src.transform._children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform._parent = dst.transform;
                dst.transform._children.Add(cc.transform);
            }
            return dst;
        }
        static bool Serialized(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)
            || (t.IsValueType && t.Namespace == "UnityEngine")
            || (t.IsArray && Serialized(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]))
            || (!t.IsPrimitive && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace != "System");
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serialized(f.FieldType)) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map));
                }
        }
        /// What Unity's serializer gives a new component: no null string, list, array, event or
        /// serializable class in a serialized field.
        internal static void InitSerialized(object o)
        {
            for (var t = o.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var ft = f.FieldType;
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        || !Serialized(ft) || typeof(Object).IsAssignableFrom(ft) || ft.IsValueType || f.GetValue(o) != null) continue;
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (!ft.IsAbstract) { var v = Activator.CreateInstance(ft, true); f.SetValue(o, v); if (!(v is IList) && !(v is Events.UnityEventBase)) InitSerialized(v); }
                }
        }
        internal static object CloneValue(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Events.UnityEventBase e: return e.CloneWith(x => CloneValue(x, map));
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CloneValue(a.GetValue(i), map), i);
                    return arr;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(CloneValue(x, map));
                    return nl;
            }
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || (type.IsValueType && type.Namespace == "UnityEngine")) return v;
            var copy = Activator.CreateInstance(type, true);
            CopyFields(v, copy, map);
            return copy;
        }
    }

    /// Unity's UnitySynchronizationContext: what is posted to the main thread (await
    /// continuations) runs in the next frame, after the coroutines.
    sealed class FrameContext : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback, object)> _queue = new Queue<(SendOrPostCallback, object)>();
        public override void Post(SendOrPostCallback d, object state) { lock (_queue) _queue.Enqueue((d, state)); }
        /// <summary>
        /// Send runs the callback at once on whatever thread calls it. Unity's context does that
        /// only on the main thread; from any other thread it queues the work and blocks until the
        /// main thread has run it.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override SynchronizationContext CreateCopy() => this;
        internal void Run()
        {
            int n;
            lock (_queue) n = _queue.Count;
            for (int i = 0; i < n; i++)
            {
                (SendOrPostCallback d, object state) w;
                lock (_queue) w = _queue.Dequeue();
                Engine.Call(() => w.d(w.state));
            }
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal Func<bool> _ready;
        internal bool _stopped, _done;

        internal void Step()
        {
            while (!_done)
            {
                if (_stopped || _owner == null) { _done = true; return; }
                if (_ready != null && !_ready()) return;
                _ready = null;
                var top = _stack.Peek();
                bool moved = false;
                Engine.Call(() => moved = top.MoveNext());
                if (!moved) { _stack.Pop(); if (_stack.Count == 0) _done = true; continue; }
                var y = top.Current;
                if (y is IEnumerator e) { _stack.Push(e); continue; }
                _ready = Wait(y);
                return;
            }
        }
        static Func<bool> Wait(object y)
        {
            int frame = Time.frameCount;
            switch (y)
            {
                case WaitForSeconds w: { float until = Time.time + w._seconds - 1e-4f; return () => Time.time >= until; }
                case WaitForSecondsRealtime w: { float until = Time.time + w._seconds - 1e-4f; return () => Time.time >= until; }
                case Coroutine c: return () => c._done;
                case CustomYieldInstruction cy: return () => !cy.keepWaiting;
                case AsyncOperation op: return () => op.isDone;
                default: return () => Time.frameCount > frame;
            }
        }
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float _seconds; public WaitForSeconds(float s) { _seconds = s; } }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        internal float _seconds; float _until;
        /// <summary>
        /// The end time is counted on the virtual Time.time, so this waits exactly as many frames
        /// as a WaitForSeconds of the same length. Unity counts WaitForSecondsRealtime in unscaled
        /// real time, which time scale and pauses do not affect.
        /// </summary>
        public WaitForSecondsRealtime(float s) { _seconds = s; _until = Time.time + s; }
        public override bool keepWaiting => Time.time < _until - 1e-4f;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _p; public WaitUntil(Func<bool> p) { _p = p; }
        public override bool keepWaiting => !_p();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _p; public WaitWhile(Func<bool> p) { _p = p; }
        public override bool keepWaiting => _p();
    }

    public class AsyncOperation : YieldInstruction
    {
        bool _done;
        /// Asked when isDone is read before the end is served (a web request's transfer that is over).
        internal Action _poll;
        public bool isDone { get { if (!_done) _poll?.Invoke(); return _done; } }
        /// <summary>
        /// Progress is only ever 0 or 1 in this stub. In Unity it rises by steps while the
        /// operation runs.
        /// </summary>
        public float progress => _done ? 1 : 0;
        /// <summary>
        /// Priority is only stored here and changes no order of completion. In Unity it sets the
        /// order in which queued asynchronous loads are served.
        /// </summary>
        public int priority { get; set; }
        /// <summary>
        /// A handler added after Finish is never called in this stub. Unity calls a handler at once
        /// if it is registered after the operation has already completed.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Finish() { _done = true; completed?.Invoke(this); }
    }
}
