// A small working replacement for DOTween (namespace DG.Tweening), written for the stand-in Unity
// engine; it is not the DOTween library. Only what the game scripts call, with DOTween's meaning:
// tweens autoplay and autokill, take their start values when they start (after the delay, or
// when their sequence reaches them), and tick once a frame from the engine's frame hook by
// Time.deltaTime. A tween whose target is a destroyed UnityEngine.Object is killed silently;
// exceptions from callbacks go to the engine's error list and Debug.LogException.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UObject = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// DOTween's Ease enum also has Flash, InFlash, OutFlash and InOutFlash, which this stub lacks.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public static class DOTween
    {
        internal const float EPS = 1e-4f;
        static readonly List<Tween> s_tweens = new List<Tween>();

        static DOTween()
        {
            Engine.s_frame_hooks += Tick;
            Engine.s_reset_hooks += () => { foreach (var t in s_tweens) t._active = false; s_tweens.Clear(); };
        }
        internal static void Register(Tween t) => s_tweens.Add(t);

        static void Tick()
        {
            foreach (var t in s_tweens.ToArray())
            {
                if (!t._active || t._parent != null || !t._playing || t._complete) continue;
                try { t.Update(t._unscaled ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { Report(e); t.DoKill(true); }
            }
            s_tweens.RemoveAll(t => !t._active || t._parent != null);
        }
        internal static void Report(Exception e) { Engine.Errors.Add(e); Debug.LogException(e); }
        internal static void Call(TweenCallback cb) { if (cb != null) Engine.Call(() => cb()); }

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) => Float(null, getter, setter, endValue, duration);
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) => Vec2(null, getter, setter, endValue, duration);
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) => Vec3(null, getter, setter, endValue, duration);
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) => Col(null, getter, setter, endValue, duration);
        /// A virtual tween: calls the setter with values from startValue to endValue.
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration) => Float(null, () => startValue, setter, endValue, duration);

        static bool Matches(Tween t, object o) => t._active && t._parent == null && o != null && (Equals(t._target, o) || Equals(t._id, o));
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false) =>
            s_tweens.Exists(t => Matches(t, targetOrId) && (!alsoCheckIfIsPlaying || t.IsPlaying()));
        public static int Kill(object targetOrId, bool complete = false)
        {
            var list = s_tweens.FindAll(t => Matches(t, targetOrId));
            foreach (var t in list) t.Kill(complete);
            return list.Count;
        }

        // ---- Typed tweeners: the start value is read when the tween starts; e == 1 gives the exact end.
        static Tweener Make<T>(object target, DOGetter<T> get, DOSetter<T> set, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            T start = default, end = endValue;
            return new Tweener(target, duration, tw => { start = get(); end = tw._relative ? add(start, endValue) : endValue; },
                e => set(e == 1 ? end : e == 0 ? start : lerp(start, end, e)));
        }
        internal static Tweener Float(object target, DOGetter<float> g, DOSetter<float> s, float end, float dur) =>
            Make(target, g, s, end, dur, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        internal static Tweener Vec2(object target, DOGetter<Vector2> g, DOSetter<Vector2> s, Vector2 end, float dur) =>
            Make(target, g, s, end, dur, Vector2.LerpUnclamped, (a, b) => a + b);
        internal static Tweener Vec3(object target, DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float dur) =>
            Make(target, g, s, end, dur, Vector3.LerpUnclamped, (a, b) => a + b);
        internal static Tweener Col(object target, DOGetter<Color> g, DOSetter<Color> s, Color end, float dur) =>
            Make(target, g, s, end, dur, (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t),
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));

        // ---- Robert Penner's easing equations. Out and InOut are made from In.
        internal static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Linear) return t;
            int k = ease == Ease.Unset ? (int)Ease.OutQuad - 2 : (int)ease - 2;
            int family = k / 3;
            switch (k % 3)
            {
                case 0: return In(family, t, false);
                case 1: return 1 - In(family, 1 - t, false);
                default: return t < 0.5f ? In(family, 2 * t, true) / 2 : 1 - In(family, 2 - 2 * t, true) / 2;
            }
        }
        static float In(int family, float t, bool inOut)
        {
            switch (family)
            {
                case 0: return 1 - Mathf.Cos(t * Mathf.PI / 2);                       // Sine
                case 1: case 2: case 3: case 4: return Mathf.Pow(t, family + 1);     // Quad, Cubic, Quart, Quint
                case 5: return t == 0 ? 0 : Mathf.Pow(2, 10 * t - 10);               // Expo
                case 6: return 1 - Mathf.Sqrt(Math.Max(0, 1 - t * t));               // Circ
                case 7:                                                              // Elastic
                    float p = inOut ? 4.5f : 3f;
                    return t <= 0 ? 0 : t >= 1 ? 1 : -Mathf.Pow(2, 10 * t - 10) * Mathf.Sin((10 * t - 10 - p / 4) * 2 * Mathf.PI / p);
                case 8:                                                              // Back
                    float s = inOut ? 1.70158f * 1.525f : 1.70158f;
                    return t * t * ((s + 1) * t - s);
                default: return 1 - OutBounce(1 - t);                                // Bounce
            }
        }
        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d; return n * t * t + 0.984375f;
        }
    }

    public abstract class Tween
    {
        public TweenCallback onComplete, onKill, onUpdate, onStepComplete;
        internal TweenCallback _onStart;
        internal object _id, _target;
        internal float _duration, _delay, _delayDone, _pos;   // _pos: time played, loops included, delay not
        internal int _loops = 1, _loop;                       // _loop: the loop being played
        internal LoopType _loopType;
        internal Ease _ease = Ease.OutQuad;
        internal bool _active = true, _playing = true, _autoKill = true, _relative, _unscaled, _started, _complete, _fresh = true;
        internal Sequence _parent;

        internal Tween() { DOTween.Register(this); }

        internal abstract void Startup();
        /// Shows the eased position e of the current loop (0 start, 1 end; Incremental adds the loop).
        internal abstract void Render(float e);
        /// Puts what the tween animates back to its start.
        internal abstract void ToStart();
        internal virtual void KillChildren() { }

        internal float Span => _delay + _duration * Math.Max(1, _loops);

        internal void Update(float dt)
        {
            if (_delayDone < _delay)
            {
                _delayDone += dt;
                if (_delayDone < _delay - DOTween.EPS) return;
                dt = Math.Max(0, _delayDone - _delay);
                _delayDone = _delay;
            }
            Goto(_pos + dt);
        }

        /// Moves to time `to` (delay excluded), firing the callbacks passed on the way forward.
        internal void Goto(float to)
        {
            if (!_active) return;
            if (_target is UObject o && o == null) { DoKill(true); return; }
            if (!_started)
            {
                _started = true;
                Startup();
                DOTween.Call(_onStart);
                if (!_active) return;
            }
            float d = _duration, full = _loops < 0 ? float.PositiveInfinity : d * _loops;
            to = to >= full - DOTween.EPS ? full : Math.Max(0, to);
            if (to < _pos)
            {
                _pos = to; _complete = false;
                _loop = d < DOTween.EPS ? 0 : Math.Min((int)(to / d), Math.Max(0, _loops - 1));
                RenderLoop(to - _loop * d);
                return;
            }
            if (to == _pos && !_fresh) return;
            if (d < DOTween.EPS)
            {
                RenderLoop(0);
                if (!_active) return;
                DOTween.Call(onUpdate);
                DOTween.Call(onStepComplete);
                if (_loops >= 0) Finish(); else _fresh = true;
                return;
            }
            while (true)
            {
                float end = d * (_loop + 1);
                if (to < end - DOTween.EPS)
                {
                    RenderLoop(to - d * _loop); _pos = to;
                    if (_active) DOTween.Call(onUpdate);
                    return;
                }
                RenderLoop(d); _pos = end;
                if (!_active) return;
                if (_loops >= 0 && _loop + 1 >= _loops) { DOTween.Call(onUpdate); DOTween.Call(onStepComplete); Finish(); return; }
                DOTween.Call(onStepComplete);
                if (!_active) return;
                _loop++; _fresh = true;
                if (_loopType != LoopType.Yoyo) ToStart();
            }
        }

        void RenderLoop(float local)
        {
            float p = _duration < DOTween.EPS ? 1 : Mathf.Clamp01(local / _duration);
            if (_loopType == LoopType.Yoyo && (_loop & 1) == 1) p = 1 - p;
            Render(p >= 1 ? 1 : p <= 0 ? 0 : DOTween.Evaluate(_ease, p));
            _fresh = false;
        }

        void Finish()
        {
            _complete = true;
            DOTween.Call(onComplete);
            if (_parent == null && _autoKill && _complete) DoKill(true);
        }

        /// Called by the parent sequence with the time since this tween's insertion point.
        internal void SeqGoto(float t)
        {
            t -= _delay;
            if (t < 0 && !_started) return;
            Goto(t);
        }

        internal void Rewind()
        {
            if (_started) ToStart();
            _pos = 0; _loop = 0; _complete = false; _fresh = true;
        }

        internal void DoKill(bool callbacks)
        {
            if (!_active) return;
            _active = false; _playing = false;
            KillChildren();
            if (callbacks) DOTween.Call(onKill);
        }
    }

    public class Tweener : Tween
    {
        readonly Action<Tweener> _startup;
        readonly Action<float> _apply;
        internal Tweener(object target, float duration, Action<Tweener> startup, Action<float> apply, Ease ease = Ease.OutQuad)
        {
            _target = target; _duration = Math.Max(0, duration); _startup = startup; _apply = apply; _ease = ease;
        }
        internal override void Startup() => _startup(this);
        internal override void Render(float e) => _apply(_loopType == LoopType.Incremental ? e + _loop : e);
        internal override void ToStart() => _apply(0);
    }

    public sealed class Sequence : Tween
    {
        sealed class Item { public float at; public Tween tween; public TweenCallback callback; }
        readonly List<Item> _items = new List<Item>();   // sorted by time, insertion order for ties
        internal float _lastAt;
        float _timeline;

        internal Sequence() { _ease = Ease.Linear; }

        /// <summary>
        /// Nothing here locks a sequence once it has started. DOTween ignores, with a warning, a
        /// tween or callback added to a sequence after it has started, while this stub still
        /// inserts it and grows the duration.
        /// </summary>
        internal Sequence Add(float at, Tween t, TweenCallback cb, bool first = false)
        {
            if (t != null)
            {
                if (t._parent != null || !t._active || t == this) return this;
                t._parent = this;
                if (t._loops < 0) t._loops = 1;
                _duration = Math.Max(_duration, at + t.Span);
            }
            else if (cb == null) return this;
            else _duration = Math.Max(_duration, at);
            int i = _items.Count;
            if (first) i = 0; else while (i > 0 && _items[i - 1].at > at + 1e-6f) i--;
            _items.Insert(i, new Item { at = at, tween = t, callback = cb });
            return this;
        }
        internal Sequence Shift(float by)
        {
            foreach (var it in _items) it.at += by;
            _duration += by; _lastAt += by;
            return this;
        }

        internal override void Startup() { }
        internal override void ToStart()
        {
            for (int i = _items.Count - 1; i >= 0; i--) _items[i].tween?.Rewind();
            _timeline = 0;
        }
        internal override void KillChildren() { foreach (var it in _items) it.tween?.DoKill(false); }

        /// Moves the timeline: children are placed at the new time in time order (reverse order
        /// going back); callbacks passed fire, and those at the start too on a loop's first render.
        internal override void Render(float e)
        {
            float from = _timeline, to = e * _duration;
            bool fresh = _fresh, forward = to >= from;
            _timeline = to;
            for (int n = 0; n < _items.Count && _active; n++)
            {
                var it = _items[forward ? n : _items.Count - 1 - n];
                if (it.callback != null)
                {
                    bool hit = forward
                        ? it.at <= to + DOTween.EPS && (it.at > from + DOTween.EPS || fresh && it.at >= from - DOTween.EPS)
                        : it.at >= to - DOTween.EPS && (it.at < from - DOTween.EPS || fresh && it.at <= from + DOTween.EPS);
                    if (hit) DOTween.Call(it.callback);
                }
                else if (Math.Max(from, to) >= it.at - DOTween.EPS) it.tween.SeqGoto(to - it.at);
            }
        }
    }

    sealed class TweenWait : CustomYieldInstruction
    {
        readonly Tween _t;
        public TweenWait(Tween t) { _t = t; }
        public override bool keepWaiting => _t._active && !_t._complete;
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// DOTween also has SetEase overloads for overshoot, for amplitude and period, and for an
        /// AnimationCurve. This stub has none of them, so Back always uses 1.70158, DOTween's
        /// default overshoot.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t._ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t._loops = loops == 0 ? 1 : Math.Max(-1, loops); return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t._loopType = loopType; return t.SetLoops(loops); }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t._delay = Math.Max(0, delay); return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t._relative = isRelative; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t._autoKill = autoKillOnCompletion; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t._unscaled = isIndependentUpdate; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t._id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t._target = target; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t._onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s._lastAt = s._duration; return s.Add(s._duration, t, null); }
        public static Sequence Join(this Sequence s, Tween t) => s.Add(s._lastAt, t, null);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s._lastAt = atPosition; return s.Add(atPosition, t, null); }
        public static Sequence Prepend(this Sequence s, Tween t)
        {
            if (t == null || t._parent != null || !t._active) return s;
            s.Shift(t.Span)._lastAt = 0;
            return s.Add(0, t, null, true);
        }
        public static Sequence AppendInterval(this Sequence s, float interval) { s._duration += Math.Max(0, interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.Add(s._duration, null, callback);
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t._active || t._parent != null) return;
            if (complete) t.Complete();
            t.DoKill(true);
        }
        /// Jumps to the end, firing every callback on the way and onComplete (not for infinite loops).
        public static void Complete(this Tween t)
        {
            // In this stub, sequence callbacks passed on the way to the end fire too. DOTween's
            // Complete() with no argument skips a sequence's internal callbacks, and only its
            // Complete(true) overload fires them; this stub has no such overload.
            if (t == null || !t._active || t._parent != null || t._complete || t._loops < 0) return;
            t._delayDone = t._delay;
            t.Goto(t._duration * t._loops);
        }
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t._playing = false; return t; }
        public static T Play<T>(this T t) where T : Tween { if (t != null && t._active) t._playing = true; return t; }
        /// <summary>
        /// DOTween's Restart also takes a changeDelayTo argument, which this stub does not have.
        /// </summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t._active || t._parent != null) return;
            t.Rewind();
            if (includeDelay) t._delayDone = 0;
            t._playing = true;
        }
        public static bool IsActive(this Tween t) => t != null && t._active;
        public static bool IsPlaying(this Tween t) => t != null && t._active && t._playing && !t._complete;
    }

    public static class ShortcutExtensions
    {
        static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        static float Snap(float v, bool snapping) => snapping ? Mathf.Round(v) : v;

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Vec3(t, () => t.position, v => t.position = Snap(v, snapping), endValue, duration);
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            DOTween.Float(t, () => t.position.x, x => { var p = t.position; p.x = Snap(x, snapping); t.position = p; }, endValue, duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Vec3(t, () => t.localPosition, v => t.localPosition = Snap(v, snapping), endValue, duration);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            DOTween.Float(t, () => t.localPosition.x, x => { var p = t.localPosition; p.x = Snap(x, snapping); t.localPosition = p; }, endValue, duration);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            DOTween.Float(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = Snap(y, snapping); t.localPosition = p; }, endValue, duration);
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            DOTween.Float(t, () => t.anchoredPosition.x, x => { var p = t.anchoredPosition; p.x = Snap(x, snapping); t.anchoredPosition = p; }, endValue, duration);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            DOTween.Vec3(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(t, endValue, duration, mode, () => t.rotation, q => t.rotation = q);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(t, endValue, duration, mode, () => t.localRotation, q => t.localRotation = q);
        static Tweener Rotate(Transform t, Vector3 endValue, float duration, RotateMode mode, Func<Quaternion> get, Action<Quaternion> set)
        {
            Quaternion q0 = default; Vector3 e0 = default, end = endValue;
            return new Tweener(t, duration, tw => { q0 = get(); e0 = q0.eulerAngles; end = tw._relative ? e0 + endValue : endValue; }, e =>
            {
                switch (mode)
                {
                    case RotateMode.Fast: set(e == 1 ? Quaternion.Euler(end) : Slerp(q0, Quaternion.Euler(end), e)); break;
                    case RotateMode.FastBeyond360: set(Quaternion.Euler(e == 1 ? end : Vector3.LerpUnclamped(e0, end, e))); break;
                    case RotateMode.WorldAxisAdd: set(Quaternion.Euler(endValue * e) * q0); break;
                    default: set(q0 * Quaternion.Euler(endValue * e)); break;
                }
            });
        }
        /// Shortest-path, unclamped (eases may overshoot).
        static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            var r = Quaternion.Inverse(a) * b;
            if (r.w < 0) r = new Quaternion(-r.x, -r.y, -r.z, -r.w);
            float angle = 2 * (float)Math.Acos(Math.Min(1, r.w)) * Mathf.Rad2Deg;
            return angle < 1e-4f ? b : a * Quaternion.AngleAxis(angle * t, new Vector3(r.x, r.y, r.z));
        }

        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            t.DOShakeScale(duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);
        /// Random offsets (vibrato a second, alternating in sign, `randomness` of 180 fully random),
        /// fading out if asked; ends on the start scale.
        public static Tweener DOShakeScale(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Vector3 s0 = default; Vector3[] pts = null;
            return new Tweener(t, duration, tw =>
            {
                s0 = t.localScale;
                int n = Math.Max(1, (int)(vibrato * duration));
                float mix = Mathf.Clamp(randomness, 0, 180) / 180;
                pts = new Vector3[n + 2];
                for (int i = 1; i <= n; i++)
                {
                    float sign = i % 2 == 1 ? 1 : -1, fade = fadeOut ? 1 - (i - 1f) / n : 1;
                    Func<float> r = () => Mathf.LerpUnclamped(sign, UnityEngine.Random.Range(-1f, 1f), mix);
                    pts[i] = Vector3.Scale(strength, new Vector3(r(), r(), r())) * fade;
                }
            }, e =>
            {
                if (e <= 0 || e >= 1) { t.localScale = s0; return; }
                float x = e * (pts.Length - 1); int i = (int)x;
                t.localScale = s0 + Vector3.LerpUnclamped(pts[i], pts[i + 1], x - i);
            }, Ease.Linear);
        }
        /// Goes toward start + punch and back, vibrating `vibrato` times; elasticity scales the swings back past the start.
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 s0 = default;
            return new Tweener(t, duration, tw => s0 = t.localScale, e =>
            {
                float w = e <= 0 || e >= 1 ? 0 : (1 - e) * Mathf.Sin(e * Mathf.PI * (2 * Math.Max(0, vibrato) + 1));
                t.localScale = s0 + punch * (w < 0 ? w * Mathf.Clamp01(elasticity) : w);
            }, Ease.Linear);
        }
        /// Moves to endValue in a line while hopping numJumps times jumpPower high (world space).
        public static Sequence DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 p0 = default; int jumps = Math.Max(1, numJumps);
            var move = new Tweener(t, duration, tw => p0 = t.position, e =>
            {
                if (e >= 1) { t.position = Snap(endValue, snapping); return; }
                float f = e * jumps % 1;
                var p = Vector3.LerpUnclamped(p0, endValue, e);
                p.y += jumpPower * 4 * f * (1 - f);
                t.position = Snap(p, snapping);
            }, Ease.Linear);
            return DOTween.Sequence().Append(move).SetTarget(t);
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            DOTween.Float(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration);
        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            DOTween.Col(g, () => g.color, c => g.color = c, endValue, duration);
        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) =>
            DOTween.Float(g, () => g.alpha, a => g.alpha = a, endValue, duration);
        public static Tweener DOFade(this AudioSource s, float endValue, float duration) =>
            DOTween.Float(s, () => s.volume, v => s.volume = v, endValue, duration);
        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration) =>
            DOTween.Col(r, () => r.color, c => r.color = c, endValue, duration);
        public static Tweener DOValue(this Slider s, float endValue, float duration, bool snapping = false) =>
            DOTween.Float(s, () => s.value, v => s.value = Snap(v, snapping), endValue, duration);
    }
}
