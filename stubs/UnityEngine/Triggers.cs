// Stands in for the physics engines' trigger contacts (Physics, Physics2D), and nothing more: once
// a frame, after the coroutines, two enabled colliders of active objects (both 3D or both 2D)
// whose bounds overlap are in contact. A new contact sends OnTriggerEnter (OnTriggerEnter2D) and a
// lost one OnTriggerExit (OnTriggerExit2D) to the scripts of both objects, each given the other
// collider. A collider's bounds are its object's rect (the RectTransform's world corners), or its
// position alone. No rigidbodies, layers or collision responses.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    static class Triggers
    {
        static HashSet<(Component, Component)> s_contacts = new HashSet<(Component, Component)>();

        static Triggers()
        {
            Engine.s_frame_hooks += Step;
            Engine.s_reset_hooks += () => s_contacts.Clear();
        }
        /// Makes sure the step runs once a collider exists.
        internal static void Start() { }

        static void Step()
        {
            var now = new HashSet<(Component, Component)>();
            Overlaps(Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList(), now);
            Overlaps(Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList(), now);
            var before = s_contacts;
            s_contacts = now;
            foreach (var (a, b) in now.Where(p => !before.Contains(p)).ToList()) Send(a, b, "OnTriggerEnter");
            foreach (var (a, b) in before.Where(p => !now.Contains(p)).ToList()) Send(a, b, "OnTriggerExit");
        }

        static void Overlaps<T>(List<T> colliders, HashSet<(Component, Component)> contacts) where T : Component
        {
            var bounds = colliders.Select(Bounds).ToList();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (colliders[i].gameObject != colliders[j].gameObject && bounds[i].Overlaps(bounds[j]))
                        contacts.Add((colliders[i], colliders[j]));
        }

        static Rect Bounds(Component c)
        {
            if (!(c.transform is RectTransform rt)) return new Rect(c.transform.position.x, c.transform.position.y, 0, 0);
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            float x0 = corners.Min(p => p.x), x1 = corners.Max(p => p.x), y0 = corners.Min(p => p.y), y1 = corners.Max(p => p.y);
            return new Rect(x0, y0, x1 - x0, y1 - y0);
        }

        static void Send(Component a, Component b, string message)
        {
            if (a is Collider2D) message += "2D";
            Deliver(a, b, message);
            Deliver(b, a, message);
        }

        static void Deliver(Component to, Component other, string message)
        {
            if (!to) return;
            foreach (var mb in to.GetComponents<MonoBehaviour>().Where(m => m.isActiveAndEnabled))
            {
                var mi = mb.GetType().GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { other is Collider2D ? typeof(Collider2D) : typeof(Collider) }, null);
                if (mi != null) Engine.Call(() => mi.Invoke(mb, new object[] { other }));
            }
        }
    }
}
