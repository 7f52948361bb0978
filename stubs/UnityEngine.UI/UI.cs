// Stand-in for UnityEngine.UI and UnityEngine.EventSystems: graphics with a colour and a rect,
// buttons, and the EventSystem whose input module raycasts the pointer (from its input override)
// into the topmost active graphic and sends it pointer down, up and click. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Pointer input flows from EventSystem.Update to the current system's module, which raycasts
    /// through RaycastTop, tracks press, click and drag targets in its own fields, and reaches
    /// handlers through ExecuteEvents.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public virtual void SetNativeSize() { }
    }
    public abstract class MaskableGraphic : Graphic { public bool maskable = true; }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
        public float fillAmount = 1;
    }
    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize = 14;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] bool m_Interactable = true;
        public Graphic targetGraphic;
        public Transition transition = Transition.ColorTint;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        /// <summary>
        /// Every CanvasGroup among the parents counts here; Unity stops climbing at a group set to
        /// ignore parent groups.
        /// </summary>
        public bool IsInteractable() => m_Interactable && isActiveAndEnabled && GetComponentsInParent<CanvasGroup>().All(g => g.interactable);
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public virtual void Select() { if (EventSystem.current) EventSystem.current.SetSelectedGameObject(gameObject); }
        public virtual void OnPointerDown(PointerEventData e) { if (IsInteractable() && EventSystem.current) EventSystem.current.SetSelectedGameObject(gameObject, e); }
        public virtual void OnPointerUp(PointerEventData e) { }
        public virtual void OnPointerEnter(PointerEventData e) { }
        public virtual void OnPointerExit(PointerEventData e) { }
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        public ColorBlock colors;
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        public virtual void OnPointerClick(PointerEventData e)
        {
            // Any pointer button clicks here, and OnSubmit passes null; Unity's Button ignores all
            // but the left button. The output line below is this stub's own, not Unity's.
            if (!IsInteractable()) return;
            Engine.Output("click: " + name);
            m_OnClick.Invoke();
        }
        public virtual void OnSubmit(BaseEventData e) => OnPointerClick(null);
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        /// <summary>
        /// The group is never told of a change here, so toggles in one ToggleGroup are not switched
        /// off in turn as in Unity.
        /// </summary>
        public bool isOn { get => m_IsOn; set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
        public void OnPointerClick(PointerEventData e) { if (IsInteractable()) isOn = !isOn; }
    }
    public class ToggleGroup : UIBehaviour { public bool allowSwitchOff; }

    public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
    public class RectMask2D : UIBehaviour { }
    public abstract class LayoutGroup : UIBehaviour
    {
        /// The children it lays out: the active ones, not those waiting to be destroyed.
        protected List<Transform> Children() => transform.Cast<Transform>().Where(c => c.gameObject.activeSelf && !Engine.s_to_destroy.Contains(c.gameObject)).ToList();
    }
    /// Lays its children out in a row centred on it, each as wide as its rect, spacing apart.
    public class HorizontalLayoutGroup : LayoutGroup
    {
        public float spacing;
        void LateUpdate()
        {
            var cs = Children().OfType<RectTransform>().ToList();
            float x = -(cs.Sum(c => c.sizeDelta.x) + spacing * (cs.Count - 1)) / 2;
            foreach (var c in cs) { c.anchoredPosition = new Vector2(x + c.sizeDelta.x * c.pivot.x, 0); x += c.sizeDelta.x + spacing; }
        }
    }
    /// Lays its children out in rows of constraintCount cells from the top, each frame;
    /// with a ContentSizeFitter beside it, its height fits the rows.
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize = new Vector2(100, 100), spacing;
        public Constraint constraint = Constraint.FixedColumnCount;
        public int constraintCount = 2;
        void LateUpdate()
        {
            var children = Children();
            // Flexible counts here as constraintCount columns, centred on the group; Unity fits as
            // many columns as the width allows and starts at the upper-left corner by default.
            int cols = Math.Max(constraintCount, 1);
            if (constraint == Constraint.FixedRowCount) cols = Math.Max((children.Count + cols - 1) / cols, 1);
            for (int i = 0; i < children.Count; i++)
                children[i].localPosition = new Vector3((i % cols - (cols - 1) / 2f) * (cellSize.x + spacing.x), -(i / cols) * (cellSize.y + spacing.y) - cellSize.y / 2, 0);
            // The fitted height counts spacing after every row and no padding: three rows of 100
            // with spacing 10 give 330 here, where Unity's preferred height would be 320.
            if (GetComponent<ContentSizeFitter>() != null && transform is RectTransform rt)
                rt.sizeDelta = new Vector2(rt.sizeDelta.x, (children.Count + cols - 1) / cols * (cellSize.y + spacing.y));
        }
    }
    public class ContentSizeFitter : UIBehaviour { }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData e); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData e); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData e); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData e); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem es) { currentInputModule = es != null ? es.GetComponent<BaseInputModule>() : null; }
        public BaseInputModule currentInputModule { get; }
        public bool used { get; private set; }
        public void Use() => used = true;
    }
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem es) : base(es) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject rawPointerPress { get; set; }
        public bool dragging { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        /// <summary>
        /// Always null in this stub; Unity gives the camera of the raycast that entered.
        /// </summary>
        public Camera enterEventCamera => null;
    }
    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
    }

    /// The pointer's source: the real mouse (Input) unless an input override replaces it.
    public class BaseInput : UIBehaviour
    {
        public virtual Vector2 mousePosition => Input.mousePosition;
        public virtual bool mousePresent => Input.mousePresent;
        public virtual bool GetMouseButton(int b) => Input.GetMouseButton(b);
        public virtual bool GetMouseButtonDown(int b) => Input.GetMouseButtonDown(b);
        public virtual bool GetMouseButtonUp(int b) => Input.GetMouseButtonUp(b);
        public virtual bool GetButtonDown(string b) => Input.GetButtonDown(b);
        public virtual float GetAxisRaw(string a) => Input.GetAxisRaw(a);
        public virtual int touchCount => Input.touchCount;
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        BaseInput _default_input;
        public BaseInput inputOverride { get; set; }
        public BaseInput input => inputOverride != null ? inputOverride : (_default_input ??= GetComponent<BaseInput>() ?? gameObject.AddComponent<BaseInput>());
        public abstract void Process();
    }

    /// The pointer part of Unity's standalone module: enter and exit as the pointer moves, down
    /// on press, up and click on release over the pressed object.
    public class StandaloneInputModule : BaseInputModule
    {
        GameObject _enter, _press, _click, _drag;
        PointerEventData _data;
        public override void Process()
        {
            var es = GetComponent<EventSystem>();
            var pos = input.mousePosition;
            var d = _data ??= new PointerEventData(es);
            // The raycast is made again when the pointer moves or a button changes.
            bool pressed = input.GetMouseButtonDown(0), released = input.GetMouseButtonUp(0);
            var hit = pos != d.position || pressed || released || (_enter && !_enter.activeInHierarchy) ? EventSystem.RaycastTop(pos) : _enter;
            d.delta = pos - d.position; d.position = pos;
            d.pointerCurrentRaycast = new RaycastResult { gameObject = hit, screenPosition = pos };
            if (hit != _enter)
            {
                if (_enter) ExecuteEvents.ExecuteHierarchy<IPointerExitHandler>(_enter, d, (h, e) => h.OnPointerExit((PointerEventData)e));
                _enter = hit;
                d.pointerEnter = hit;
                if (hit) ExecuteEvents.ExecuteHierarchy<IPointerEnterHandler>(hit, d, (h, e) => h.OnPointerEnter((PointerEventData)e));
            }
            if (pressed)
            {
                d.pressPosition = pos; d.pointerPressRaycast = d.pointerCurrentRaycast; d.rawPointerPress = hit;
                _press = hit ? ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(hit, d, (h, e) => h.OnPointerDown((PointerEventData)e)) : null;
                _click = hit ? ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit) : null;
                d.pointerPress = _press ?? _click;
                _drag = hit ? ExecuteEvents.GetEventHandler<IDragHandler>(hit) : null;
                d.pointerDrag = _drag;
                // Dragging begins on the press itself here; Unity waits until the pointer moves
                // past the event system's drag threshold.
                if (_drag) { d.dragging = true; ExecuteEvents.Execute<IBeginDragHandler>(_drag, d, (h, e) => h.OnBeginDrag((PointerEventData)e)); }
            }
            else if (_drag && input.GetMouseButton(0) && d.delta != Vector2.zero)
                ExecuteEvents.Execute<IDragHandler>(_drag, d, (h, e) => h.OnDrag((PointerEventData)e));
            if (released)
            {
                if (_press) ExecuteEvents.Execute<IPointerUpHandler>(_press, d, (h, e) => h.OnPointerUp((PointerEventData)e));
                if (_click && hit && ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit) == _click)
                    ExecuteEvents.Execute<IPointerClickHandler>(_click, d, (h, e) => h.OnPointerClick((PointerEventData)e));
                if (_drag) { d.dragging = false; ExecuteEvents.Execute<IEndDragHandler>(_drag, d, (h, e) => h.OnEndDrag((PointerEventData)e)); }
                _press = _click = _drag = null;
                d.pointerPress = d.pointerDrag = null;
            }
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_systems = new List<EventSystem>();
        /// <summary>
        /// The most recently enabled live system is current here; Unity takes the first one
        /// enabled.
        /// </summary>
        public static EventSystem current => s_systems.LastOrDefault(s => s);
        public bool sendNavigationEvents = true;
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>
        /// Selection only stores the object here; Unity also sends deselect to the old selection
        /// and select to the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject go) => currentSelectedGameObject = go;
        public void SetSelectedGameObject(GameObject go, BaseEventData d) => currentSelectedGameObject = go;
        void OnEnable() { s_systems.Remove(this); s_systems.Add(this); }
        void OnDisable() => s_systems.Remove(this);
        void Update()
        {
            var m = GetComponent<BaseInputModule>();
            if (m != null && m.isActiveAndEnabled && current == this) m.Process();
        }

        /// The topmost active raycast target under a screen point: canvases by sorting order,
        /// then later in the hierarchy on top.
        public static GameObject RaycastTop(Vector2 screen)
        {
            GameObject top = null;
            var canvases = Object.FindObjectsOfType<Canvas>().Where(c => c.isActiveAndEnabled && c.GetComponentsInParent<Canvas>().Length == 1)
                .OrderBy(c => c.sortingOrder).ToList();
            foreach (var c in canvases)
                foreach (var g in c.GetComponentsInChildren<UI.Graphic>())
                {
                    if (!g.raycastTarget || !g.isActiveAndEnabled || !(g.transform is RectTransform rt)) continue;
                    if (g.GetComponentsInParent<CanvasGroup>().Any(cg => !cg.blocksRaycasts)) continue;
                    if (ScreenRect(rt, c).Contains(screen) && !Clipped(g, screen)) top = g.gameObject;
                }
            return top;
        }

        /// Whether a point of a graphic is cut off by a mask above it (not Unity API: the player's
        /// test of what is on screen).
        public static bool Clipped(UI.Graphic g, Vector2 screen) =>
            g.GetComponentsInParent<UIBehaviour>().Where(m => (m is UI.Mask || m is UI.RectMask2D) && m.isActiveAndEnabled && m.gameObject != g.gameObject)
                .Any(m => !ScreenRect(m.transform as RectTransform, g.canvas).Contains(screen));

        /// A rect's bounds on screen, through its canvas's camera unless the canvas is an overlay.
        public static Rect ScreenRect(RectTransform rt, Canvas c)
        {
            if (rt == null) return new Rect(float.MinValue / 2, float.MinValue / 2, float.MaxValue, float.MaxValue);
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            var cam = c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera != null ? c.worldCamera : Camera.main;
            if (cam != null) for (int i = 0; i < 4; i++) corners[i] = cam.WorldToScreenPoint(corners[i]);
            float x0 = corners.Min(p => p.x), x1 = corners.Max(p => p.x), y0 = corners.Min(p => p.y), y1 = corners.Max(p => p.y);
            return new Rect(x0, y0, x1 - x0 + 1e-3f, y1 - y0 + 1e-3f);
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData data);
        public static GameObject GetEventHandler<T>(GameObject go) where T : IEventSystemHandler
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
                if (t.GetComponents<T>().Any(h => !(h is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }
        public static bool Execute<T>(GameObject go, BaseEventData d, EventFunction<T> f) where T : IEventSystemHandler
        {
            var hs = go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
            foreach (var h in hs) Engine.Call(() => f(h, d));
            return hs.Count > 0;
        }
        public static GameObject ExecuteHierarchy<T>(GameObject go, BaseEventData d, EventFunction<T> f) where T : IEventSystemHandler
        {
            var target = GetEventHandler<T>(go);
            if (target != null) Execute(target, d, f);
            return target;
        }
    }
}
