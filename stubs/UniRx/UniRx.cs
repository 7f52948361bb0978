// Stand-in for UniRx: its names forward to the served System.Reactive, with time and frames
// counted on the engine stand-in's frame loop (a virtual-time scheduler advanced each frame).
// Only what src calls. System.Reactive's own types stay out of src's compile references, so the
// subjects, Unit and the awaiter are UniRx's own thin types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;
using RxSubjects = System.Reactive.Subjects;

namespace UniRx
{
    /// <summary>
    /// UniRx's Unit also defines the == and != operators. This stub does not, so comparing two
    /// Units with == does not compile here.
    /// </summary>
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();
        public bool Equals(Unit other) => true;
        public override string ToString() => "()";
    }

    /// The frame loop's side of Rx: a virtual-time scheduler at Time.time, and per-frame work.
    static class FrameLoop
    {
        static readonly DateTimeOffset s_epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        static HistoricalScheduler s_scheduler = new HistoricalScheduler(s_epoch);
        static RxSubjects.Subject<long> s_update = new RxSubjects.Subject<long>();
        static GameObject s_host;
        static FrameLoop()
        {
            Engine.s_frame_hooks += Tick;
            Engine.s_reset_hooks += () =>
            {
                s_scheduler = new HistoricalScheduler(s_epoch);
                s_update = new RxSubjects.Subject<long>();
                s_host = null;
            };
        }
        internal static IScheduler Scheduler => s_scheduler;
        internal static IObservable<long> Update => Rx.Defer(() => s_update);
        static void Tick()
        {
            s_scheduler.AdvanceTo(s_epoch + TimeSpan.FromSeconds(Time.time));
            s_update.OnNext(Time.frameCount);
        }
        /// The hidden object whose coroutines FromCoroutine runs (UniRx's MainThreadDispatcher).
        internal static MonoBehaviour Host
        {
            get
            {
                if (s_host == null)
                {
                    s_host = new GameObject("MainThreadDispatcher");
                    UnityEngine.Object.DontDestroyOnLoad(s_host);
                    s_host.AddComponent<Dispatcher>();
                }
                return s_host.GetComponent<Dispatcher>();
            }
        }
        class Dispatcher : MonoBehaviour { }
    }

    public static class Observable
    {
        static Unit U<T>(T _) => Unit.Default;

        public static IObservable<long> Timer(TimeSpan due) => Rx.Timer(due, FrameLoop.Scheduler);
        public static IObservable<long> Timer(TimeSpan due, TimeSpan period) => Rx.Timer(due, period, FrameLoop.Scheduler);
        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, FrameLoop.Scheduler);
        /// <summary>
        /// In this stub every subscriber gets Time.frameCount, so all of them see the same values.
        /// UniRx's EveryUpdate instead counts 0, 1, 2 and so on, starting afresh for each
        /// subscription.
        /// </summary>
        public static IObservable<long> EveryUpdate() => FrameLoop.Update;
        /// Emits after the given number of frames, then completes.
        public static IObservable<long> TimerFrame(int frames) => Rx.Defer(() =>
        {
            int until = Time.frameCount + Math.Max(frames, 1);
            return FrameLoop.Update.Where(f => f >= until).Take(1).Select(_ => 0L);
        });
        public static IObservable<Unit> NextFrame() => TimerFrame(1).Select(U);
        public static IObservable<Unit> ReturnUnit() => Rx.Return(Unit.Default);
        public static IObservable<T> Return<T>(T value) => Rx.Return(value);
        public static IObservable<T> Empty<T>() => Rx.Empty<T>();
        public static IObservable<T> Throw<T>(Exception e) => Rx.Throw<T>(e);
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);
        public static IObservable<T> Defer<T>(Func<IObservable<T>> factory) => Rx.Defer(factory);
        public static IObservable<T[]> WhenAll<T>(IEnumerable<IObservable<T>> sources) => WhenAll(sources.ToArray());
        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources) =>
            sources.Length == 0 ? Rx.Return(new T[0]) : Rx.Select(Rx.Zip(sources.Select(x => Rx.LastAsync(x))), l => l.ToArray());
        public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources) => WhenAll<Unit>(sources).Select(U);

        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine) =>
            FromCoroutine<Unit>((o, ct) => Run(coroutine(), o, ct));
        public static IObservable<Unit> FromCoroutine(Func<CancellationToken, IEnumerator> coroutine) =>
            FromCoroutine<Unit>((o, ct) => Run(coroutine(ct), o, ct));
        /// The coroutine runs on the dispatcher and reports through the observer itself.
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine) => Rx.Create<T>(o =>
        {
            var cts = new CancellationTokenSource();
            var c = FrameLoop.Host.StartCoroutine(coroutine(o, cts.Token));
            return System.Reactive.Disposables.Disposable.Create(() => { cts.Cancel(); if (c != null) c._stopped = true; });
        });
        static IEnumerator Run(IEnumerator e, IObserver<Unit> o, CancellationToken ct)
        {
            yield return e;
            if (!ct.IsCancellationRequested) { o.OnNext(Unit.Default); o.OnCompleted(); }
        }

        /// An async operation's progress, then its end.
        public static IObservable<float> ToObservable(this AsyncOperation op) =>
            op == null ? throw new ArgumentNullException(nameof(op)) : FromCoroutine<float>((o, ct) => Progress(op, o, ct));
        static IEnumerator Progress(AsyncOperation op, IObserver<float> o, CancellationToken ct)
        {
            while (!op.isDone && !ct.IsCancellationRequested) { o.OnNext(op.progress); yield return null; }
            if (ct.IsCancellationRequested) yield break;
            o.OnNext(op.progress);
            o.OnCompleted();
        }

        // ---- operators
        public static IObservable<T> Where<T>(this IObservable<T> s, Func<T, bool> p) => Rx.Where(s, p);
        public static IObservable<R> Select<T, R>(this IObservable<T> s, Func<T, R> f) => Rx.Select(s, f);
        public static IObservable<R> SelectMany<T, R>(this IObservable<T> s, Func<T, IObservable<R>> f) => Rx.SelectMany(s, f);
        public static IObservable<R> SelectMany<T, R>(this IObservable<T> s, IObservable<R> other) => Rx.SelectMany(s, _ => other);
        /// After the source completes, the observable made from its last value (none: completes).
        public static IObservable<R> ContinueWith<T, R>(this IObservable<T> s, Func<T, IObservable<R>> f) =>
            Rx.SelectMany(Rx.TakeLast(s, 1), f);
        public static IObservable<R> ContinueWith<T, R>(this IObservable<T> s, IObservable<R> other) => ContinueWith(s, _ => other);
        public static IObservable<T> Do<T>(this IObservable<T> s, Action<T> a) => Rx.Do(s, a);
        public static IObservable<T> Do<T>(this IObservable<T> s, Action<T> a, Action<Exception> e) => Rx.Do(s, a, e);
        public static IObservable<T> Do<T>(this IObservable<T> s, Action<T> a, Action<Exception> e, Action c) => Rx.Do(s, a, e, c);
        public static IObservable<T> DoOnError<T>(this IObservable<T> s, Action<Exception> e) => Rx.Do(s, _ => { }, e);
        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> s, Action c) => Rx.Do(s, _ => { }, c);
        public static IObservable<T> Finally<T>(this IObservable<T> s, Action a) => Rx.Finally(s, a);
        public static IObservable<T> Take<T>(this IObservable<T> s, int n) => Rx.Take(s, n);
        public static IObservable<T> TakeWhile<T>(this IObservable<T> s, Func<T, bool> p) => Rx.TakeWhile(s, p);
        public static IObservable<T> Skip<T>(this IObservable<T> s, int n) => Rx.Skip(s, n);
        public static IObservable<T> First<T>(this IObservable<T> s) => Rx.FirstAsync(s);
        public static IObservable<T> First<T>(this IObservable<T> s, Func<T, bool> p) => Rx.FirstAsync(s, p);
        public static IObservable<T> Last<T>(this IObservable<T> s) => Rx.LastAsync(s);
        public static IObservable<T> Concat<T>(this IObservable<T> s, params IObservable<T>[] others) => Rx.Concat(new[] { s }.Concat(others));
        public static IObservable<T> Repeat<T>(this IObservable<T> s) => Rx.Repeat(s);
        public static IObservable<T> Repeat<T>(this IObservable<T> s, int n) => Rx.Repeat(s, n);
        public static IObservable<T> Delay<T>(this IObservable<T> s, TimeSpan t) => Rx.Delay(s, t, FrameLoop.Scheduler);
        public static IObservable<T> DelayFrame<T>(this IObservable<T> s, int frames) => Rx.Create<T>(o =>
            s.Subscribe(
                x => TimerFrame(frames).Subscribe(_ => o.OnNext(x)),
                e => TimerFrame(frames).Subscribe(_ => o.OnError(e)),
                () => TimerFrame(frames).Subscribe(_ => o.OnCompleted())));
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> s, TimeSpan t) => Rx.Buffer(s, t, FrameLoop.Scheduler);
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> s) => Rx.ObserveOn(s, FrameLoop.Scheduler);
        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> s) => Rx.Select(s, U);
        public static IObservable<T> Catch<T, E>(this IObservable<T> s, Func<E, IObservable<T>> h) where E : Exception => Rx.Catch(s, h);
        public static IObservable<T> Merge<T>(this IObservable<T> s, params IObservable<T>[] others) => Rx.Merge(new[] { s }.Concat(others));

        /// Awaiting an observable gives its last value when it completes.
        public static ObservableAwaiter<T> GetAwaiter<T>(this IObservable<T> s) => new ObservableAwaiter<T>(s);
        public static IDisposable AddTo(this IDisposable d, Component c)
        {
            if (c == null) { d.Dispose(); return d; }
            var t = c.GetComponent<DisposeOnDestroy>() ?? c.gameObject.AddComponent<DisposeOnDestroy>();
            t._list.Add(d);
            return d;
        }
        public static IDisposable AddTo(this IDisposable d, GameObject go) => AddTo(d, go.transform);
        public static T AddTo<T>(this T d, ICollection<IDisposable> list) where T : IDisposable { list.Add(d); return d; }
    }

    /// UniRx's lambda Subscribe: an OnError with no handler is thrown, as in UniRx.
    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> s) => s.Subscribe(new Observer<T>(_ => { }, e => throw e, () => { }));
        public static IDisposable Subscribe<T>(this IObservable<T> s, Action<T> n) => s.Subscribe(new Observer<T>(n, e => throw e, () => { }));
        public static IDisposable Subscribe<T>(this IObservable<T> s, Action<T> n, Action<Exception> e) => s.Subscribe(new Observer<T>(n, e, () => { }));
        public static IDisposable Subscribe<T>(this IObservable<T> s, Action<T> n, Action c) => s.Subscribe(new Observer<T>(n, e => throw e, c));
        public static IDisposable Subscribe<T>(this IObservable<T> s, Action<T> n, Action<Exception> e, Action c) => s.Subscribe(new Observer<T>(n, e, c));
        class Observer<T> : IObserver<T>
        {
            readonly Action<T> _n; readonly Action<Exception> _e; readonly Action _c;
            public Observer(Action<T> n, Action<Exception> e, Action c) { _n = n; _e = e; _c = c; }
            public void OnNext(T v) => _n(v);
            public void OnError(Exception e) => _e(e);
            public void OnCompleted() => _c();
        }
    }

    /// Disposes what was added to it when its object is destroyed (UniRx's AddTo).
    public class DisposeOnDestroy : MonoBehaviour
    {
        internal readonly List<IDisposable> _list = new List<IDisposable>();
        void OnDestroy() { foreach (var d in _list) d.Dispose(); _list.Clear(); }
    }

    public sealed class ObservableAwaiter<T> : INotifyCompletion
    {
        readonly RxSubjects.AsyncSubject<T> _subject = new RxSubjects.AsyncSubject<T>();
        internal ObservableAwaiter(IObservable<T> s) { s.Subscribe(_subject); }
        public bool IsCompleted => _subject.IsCompleted;
        public T GetResult() => _subject.GetResult();
        public void OnCompleted(Action k) => _subject.OnCompleted(k);
        /// The awaiter awaits as itself, as UniRx's AsyncSubject does.
        public ObservableAwaiter<T> GetAwaiter() => this;
    }

    public interface ISubject<T> : IObserver<T>, IObservable<T> { }

    public class Subject<T> : ISubject<T>
    {
        readonly RxSubjects.SubjectBase<T> _s;
        public Subject() : this(new RxSubjects.Subject<T>()) { }
        internal Subject(RxSubjects.SubjectBase<T> s) { _s = s; }
        public bool HasObservers => _s.HasObservers;
        public void OnNext(T v) => _s.OnNext(v);
        public void OnError(Exception e) => _s.OnError(e);
        public void OnCompleted() => _s.OnCompleted();
        public IDisposable Subscribe(IObserver<T> o) => _s.Subscribe(o);
    }

    public class BehaviorSubject<T> : Subject<T>
    {
        readonly RxSubjects.BehaviorSubject<T> _b;
        public BehaviorSubject(T value) : this(new RxSubjects.BehaviorSubject<T>(value)) { }
        BehaviorSubject(RxSubjects.BehaviorSubject<T> b) : base(b) { _b = b; }
        public T Value => _b.Value;
    }

    /// Keeps the last value and the end, for subscribers early or late.
    public class AsyncSubject<T> : Subject<T>
    {
        public AsyncSubject() : base(new RxSubjects.AsyncSubject<T>()) { }
    }

    /// Keeps every value and the end, for subscribers early or late.
    public class ReplaySubject<T> : Subject<T>
    {
        public ReplaySubject() : base(new RxSubjects.ReplaySubject<T>()) { }
    }

    /// A value that notifies its subscribers at once and on every change.
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        T _value;
        readonly RxSubjects.Subject<T> _changes = new RxSubjects.Subject<T>();
        public ReactiveProperty() { }
        public ReactiveProperty(T value) { _value = value; }
        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                _changes.OnNext(value);
            }
        }
        public IDisposable Subscribe(IObserver<T> o) => Rx.StartWith(_changes, _value).Subscribe(o);
        public override string ToString() => _value?.ToString();
    }
}
