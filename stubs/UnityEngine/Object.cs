// Stand-in for Unity's object model (UnityEngine): objects, the hierarchy, components and the
// script lifecycle (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), with
// Instantiate copying what Unity serializes. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int s_next_id;
        readonly int _id = ++s_next_id;
        internal bool _destroyed;
        string _name = "";
        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && _destroyed;
        public override int GetHashCode() => _id;
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object o, float t = 0)
        {
            if (IsNull(o)) return;
            if (t > 0) Engine.After(t, () => DestroyImmediate(o));
            else Engine.s_to_destroy.Add(o);
        }
        public static void DestroyImmediate(Object o, bool allowDestroyingAssets = false)
        {
            if (IsNull(o)) return;
            // Destroying a Transform takes its whole GameObject with it here. Unity refuses to
            // destroy a Transform component and logs an error instead.
            if (o is GameObject go) go.DestroyTree();
            else if (o is Transform t) t.gameObject.DestroyTree();
            else if (o is Component c) c.DestroyComponent();
            else o._destroyed = true;
        }
        public static void DontDestroyOnLoad(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            // The root of the object's hierarchy is kept even when a child is passed. Unity
            // applies DontDestroyOnLoad only to root objects and warns when given a child.
            if (go != null) go.transform.root.gameObject._dont_destroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Engine.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Engine.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Engine.Clone(original, parent, true, position, rotation);
        public static Object Instantiate(Object original) => Engine.Clone(original, null, true, null, null);

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Engine.Live()
            .SelectMany(go => go.activeInHierarchy ? go._components.Cast<Object>().Prepend(go) : Enumerable.Empty<Object>())
            .Where(o => type.IsInstanceOfType(o)).ToArray();
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    }

    [Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _active = true;
        internal bool _is_asset;
        internal bool _dont_destroy;
        Transform _transform;
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws for a tag not
        /// defined in the project. The layer below likewise takes any int, where Unity accepts only
        /// 0 to 31.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _is_asset = Engine.s_asset_depth > 0;
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            _transform = rect ? new RectTransform() : new Transform();
            _transform._game_object = this;
            _components.Add(_transform);
            if (!_is_asset) Engine.s_objects.Add(this);
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _active;
        public bool activeInHierarchy => !_destroyed && !_is_asset && _active && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Always the active scene here. Unity returns the scene the object belongs to, which
        /// differs for objects kept by DontDestroyOnLoad or living in additively loaded scenes.
        /// </summary>
        public Scene scene => SceneManagement.SceneManager.GetActiveScene();

        public void SetActive(bool value)
        {
            if (_active == value || _destroyed) return;
            bool was = activeInHierarchy;
            _active = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }
        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(RectTransform).IsAssignableFrom(type) && !(_transform is RectTransform))
            {
                var rt = new RectTransform();
                rt.CopyFrom(_transform);
                _transform = rt;
                _components[0] = rt;
                foreach (var c in rt._children) c._parent = rt;
                return rt;
            }
            foreach (var req in type.GetCustomAttributes<RequireComponent>(true))
                foreach (var r in req.types)
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            // DisallowMultipleComponent is not checked, so a second copy of such a component is
            // added. Unity refuses it and returns null.
            var comp = (Component)Activator.CreateInstance(type, true);
            Engine.InitSerialized(comp);
            comp._game_object = this;
            _components.Add(comp);
            Engine.Added(comp);
            return comp;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
        public Component GetComponent(string type) => _components.FirstOrDefault(c => !c._destroyed && c.GetType().Name == type);
        public bool TryGetComponent<T>(out T c) { c = GetComponent<T>(); return c != null; }
        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        /// This object always, then its children, skipping inactive ones unless includeInactive.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Below(_transform, includeInactive)
            .SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
        static IEnumerable<Transform> Below(Transform t, bool inactive) =>
            new[] { t }.Concat(t._children.ToList().Where(c => inactive || c.gameObject.activeSelf).SelectMany(c => Below(c, inactive)));
        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = _transform; t != null; t = t._parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored, so a message that no script handles passes
            // silently. With RequireReceiver, Unity logs an error in that case.
            foreach (var c in _components.OfType<MonoBehaviour>().ToList())
            {
                var mi = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (mi != null) mi.Invoke(c, mi.GetParameters().Length == 0 ? null : new[] { value });
            }
        }

        /// By path ("a/b") or by name, among active objects.
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.Live().Where(g => g.transform.parent == null && g.activeInHierarchy).ToList())
            {
                if (!name.Contains('/') ) { var hit = go.transform.Walk().FirstOrDefault(t => t.name == name && t.gameObject.activeInHierarchy); if (hit != null) return hit.gameObject; }
                else
                {
                    var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                    if (go.name == parts[0]) { var t = go.transform.Find(parts[1]); if (t != null && t.gameObject.activeInHierarchy) return t.gameObject; }
                }
            }
            return null;
        }

        internal void DestroyTree()
        {
            if (_destroyed) return;
            if (activeInHierarchy) Engine.ActiveChanged(this, false);
            foreach (var child in _transform._children.ToList()) child.gameObject.DestroyTree();
            foreach (var c in _components.Skip(1).ToList()) c.DestroyComponent();
            _transform._destroyed = true;
            _transform._parent?._children.Remove(_transform);
            _transform._parent = null;
            _destroyed = true;
            Engine.s_objects.Remove(this);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        internal GameObject _game_object;
        public GameObject gameObject => _game_object;
        public Transform transform => _game_object?.transform;
        public override string name { get => _game_object.name; set => _game_object.name = value; }
        public string tag { get => _game_object.tag; set => _game_object.tag = value; }
        public bool CompareTag(string t) => _game_object.tag == t;
        public T GetComponent<T>() => _game_object.GetComponent<T>();
        public Component GetComponent(Type t) => _game_object.GetComponent(t);
        public bool TryGetComponent<T>(out T c) => _game_object.TryGetComponent(out c);
        public T[] GetComponents<T>() => _game_object.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _game_object.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _game_object.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _game_object.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => _game_object.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string method, object value = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => _game_object.SendMessage(method, value, o);

        internal virtual void DestroyComponent()
        {
            if (_destroyed) return;
            if (this is Behaviour b) Engine.Removed(b);
            _game_object?._components.Remove(this);
            _destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && !_destroyed && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started, _enabled_called;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string method) => StartCoroutine((IEnumerator)GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null));
        public void StopCoroutine(Coroutine c) { if (c != null) c._stopped = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.s_coroutines.Where(c => c._owner == this && c._stack.Contains(routine))) c._stopped = true; }
        public void StopAllCoroutines() { foreach (var c in Engine.s_coroutines.Where(c => c._owner == this)) c._stopped = true; }
        public void Invoke(string method, float time) => InvokeRepeating(method, time, -1);
        public void InvokeRepeating(string method, float time, float rate)
        {
            var mi = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Engine.s_invokes.Add(new Engine.Invocation { owner = this, method = method, at = Time.time + time, rate = rate, call = () => mi.Invoke(this, null) });
        }
        public void CancelInvoke() => Engine.s_invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string method) => Engine.s_invokes.RemoveAll(i => i.owner == this && i.method == method);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the instance. Unity's CreateInstance also runs the object's Awake and
        /// OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;

        internal virtual void CopyFrom(Transform t)
        {
            _game_object = t._game_object; _parent = t._parent;
            _children.AddRange(t._children);
            m_LocalPosition = t.m_LocalPosition; m_LocalRotation = t.m_LocalRotation; m_LocalScale = t.m_LocalScale;
            if (_parent != null) _parent._children[_parent._children.IndexOf(t)] = this;
        }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                var ps = p != null ? p.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (was != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !was);
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount => _children.Count;
        public Transform GetChild(int i) => _children[i];
        public int GetSiblingIndex() => _parent == null ? 0 : _parent._children.IndexOf(this);
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t._parent) if (t == p) return true; return false; }
        /// A path of child names, inactive children included.
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t._children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) => Find(path);
        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();
        internal IEnumerable<Transform> Walk()
        {
            yield return this;
            foreach (var c in _children.ToList())
                foreach (var t in c.Walk()) yield return t;
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => _parent == null ? m_LocalPosition : _parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? m_LocalRotation : _parent.rotation * m_LocalRotation;
            set => m_LocalRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => _parent == null ? m_LocalScale : Vector3.Scale(_parent.lossyScale, m_LocalScale);
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = (_parent == null ? p : _parent.InverseTransformPoint(p)) - m_LocalPosition;
            var v = Quaternion.Inverse(m_LocalRotation) * local;
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
        public void Translate(Vector3 d) => position += rotation * d;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Translate(Vector3 d, Space space) { if (space == Space.World) position += d; else Translate(d); }
        public void Rotate(Vector3 euler) => m_LocalRotation = m_LocalRotation * Quaternion.Euler(euler);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(Vector3 axis, float angle) => m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);

        internal override void DestroyComponent() => gameObject.DestroyTree();
    }

    public enum Space { World, Self }

    /// A UI rect: the anchored position is the local position (anchors are kept but do not move
    /// it); the rect is sizeDelta around the pivot.
    public class RectTransform : Transform
    {
        [SerializeField] internal Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r) { m_SizeDelta = r.m_SizeDelta; m_Pivot = r.m_Pivot; anchorMin = r.anchorMin; anchorMax = r.anchorMax; }
        }
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Rect rect => new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y);
        /// <summary>
        /// The setters of offsetMin and offsetMax do nothing here. In Unity they change sizeDelta
        /// and anchoredPosition to move that edge of the rect.
        /// </summary>
        public Vector2 offsetMin { get => anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); set { } }
        public Vector2 offsetMax { get => anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); set { } }
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }

    public static class RectTransformUtility
    {
        /// Screen point to the rect's local space: through the camera, or as is for an overlay.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screen, Camera cam, out Vector2 local)
        {
            var world = cam != null ? cam.ScreenToWorldPoint(screen) : (Vector3)screen;
            local = rect.InverseTransformPoint(world);
            // Always true here. Unity returns false when the screen ray does not meet the rect's
            // plane.
            return true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float a, float b) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float h = 8) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute(int a = 3, int b = 3) { } }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string m) { } public AddComponentMenu(string m, int order) { } }
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(Type a, Type b = null, Type c = null) { types = new[] { a, b, c }; }
    }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }
    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() : this(RuntimeInitializeLoadType.AfterSceneLoad) { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { loadType = t; }
    }
}
