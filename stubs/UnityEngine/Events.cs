// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners (AddListener) and the
// persistent calls a scene wires (AddPersistentListener: a target, a public method name and an
// optional argument, which Instantiate points at the copy), invoked persistent first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<(object target, string method, object arg, bool has_arg)> _persistent = new List<(object, string, object, bool)>();
        /// What the Unity scene wires in the inspector: target.method() or target.method(arg).
        public void AddPersistentListener(Object target, string method) => _persistent.Add((target, method, null, false));
        public void AddPersistentListener(Object target, string method, object arg) => _persistent.Add((target, method, arg, true));
        internal UnityEventBase CloneWith(Func<object, object> map)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            e._persistent = _persistent.Select(p => (map(p.target), p.method, map(p.arg), p.has_arg)).ToList();
            return e;
        }
        protected void InvokePersistent(object[] args)
        {
            foreach (var (target, method, arg, has_arg) in _persistent.ToList())
            {
                if (target is Object o && !o) continue;
                var mi = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == (has_arg ? 1 : args.Length));
                if (mi == null) { Debug.LogError("Missing method " + method + " on " + target); continue; }
                Engine.Call(() => mi.Invoke(target, has_arg ? new[] { arg } : args));
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> _calls = new List<UnityAction>();
        public void AddListener(UnityAction a) => _calls.Add(a);
        public void RemoveListener(UnityAction a) => _calls.Remove(a);
        public void RemoveAllListeners() => _calls.Clear();
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (var c in _calls.ToList()) c();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) => _calls.Add(a);
        public void RemoveListener(UnityAction<T0> a) => _calls.Remove(a);
        public void RemoveAllListeners() => _calls.Clear();
        public void Invoke(T0 v)
        {
            InvokePersistent(new object[] { v });
            foreach (var c in _calls.ToList()) c(v);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1>> _calls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> a) => _calls.Add(a);
        public void RemoveListener(UnityAction<T0, T1> a) => _calls.Remove(a);
        public void RemoveAllListeners() => _calls.Clear();
        public void Invoke(T0 a, T1 b)
        {
            InvokePersistent(new object[] { a, b });
            foreach (var c in _calls.ToList()) c(a, b);
        }
    }
}
