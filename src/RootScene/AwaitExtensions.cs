using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace RootScene
{
    public static class AwaitExtensions
    {
        /// <summary>
        /// Lets a tween be awaited. The task completes only through onComplete, so a tween killed
        /// before finishing leaves the await pending.
        /// </summary>
        public static TaskAwaiter<Tween> GetAwaiter(this Tween self)
        {
            var taskSource = new TaskCompletionSource<Tween>();
            // 添加Tween的结束事件
            TweenCallback setResult = null;
            setResult = () =>
            {
                // 回调完成后，清除结束事件
                self.onComplete -= setResult;
                taskSource.SetResult(self);
            };
            self.onComplete += setResult;

            return taskSource.Task.GetAwaiter();
        }

        /// <summary>
        /// Plays the source's clip (or the clip given, which becomes its clip); the task completes
        /// when the clip has played to its end.
        /// </summary>
        public static Task WaitPlay(this AudioSource self, AudioClip clip = null)
        {
            var taskSource = new TaskCompletionSource<bool>();
            if (clip != null) self.clip = clip;
            self.Play();
            Observable.Timer(TimeSpan.FromSeconds(self.clip != null ? self.clip.length : 0))
                .Subscribe(_ => taskSource.SetResult(true));
            return taskSource.Task;
        }
    }
}
