using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UniRx;
using UnityEngine;

namespace FenlaBex.Extension
{
    /// <summary>
    /// Helpers for the async games: the direct children of a Transform as GameObjects, Transforms
    /// or one of their components (children without it are skipped), playing a sound to its end,
    /// and starting a task without awaiting it.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// The direct children, active or not, in order, that match the filter (null: all).
        /// </summary>
        public static List<T> FindChildren<T>(this Transform self, Func<T, bool> filter = null)
        {
            var list = new List<T>();
            for (int i = 0; i < self.childCount; i++)
            {
                var child = self.GetChild(i);
                var e = child.gameObject is T go ? go : child.GetComponent<T>();
                if (e != null && (filter == null || filter(e)))
                {
                    list.Add(e);
                }
            }
            return list;
        }

        /// <summary>
        /// The first direct child that matches, or null.
        /// </summary>
        public static T FindChild<T>(this Transform self, Func<T, bool> filter)
        {
            return self.FindChildren(filter).FirstOrDefault();
        }

        public static void ChildrenForEach<T>(this Transform self, Action<T, int, List<T>> action)
        {
            var list = self.FindChildren<T>();
            for (int i = 0; i < list.Count; i++)
            {
                action(list[i], i, list);
            }
        }

        public static void ChildrenForEach<T>(this Transform self, Action<T, int> action)
        {
            self.ChildrenForEach<T>((e, i, a) => action(e, i));
        }

        public static void ChildrenForEach<T>(this Transform self, Action<T> action)
        {
            self.ChildrenForEach<T>((e, i, a) => action(e));
        }

        public static void ChildrenForEach(this Transform self, Action<Transform> action)
        {
            self.ChildrenForEach<Transform>(action);
        }

        /// <summary>
        /// Plays the source's clip; awaiting the result waits until it has stopped playing. Where
        /// RootScene is imported in the same scope, a call without a clip takes this one (the other
        /// would need its default argument), so AwaitExtensions.WaitPlay is then called by name.
        /// </summary>
        public static IObservable<Unit> WaitPlay<T>(this T self) where T : AudioSource
        {
            self.Play();
            return Observable.EveryUpdate().First(_ => !self.isPlaying).AsUnitObservable();
        }

        /// <summary>
        /// Runs the task on without awaiting it; an exception it ends with is logged.
        /// </summary>
        public static async void WrapErrors(this Task self)
        {
            try
            {
                await self;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
