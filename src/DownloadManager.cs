/*
 * Shares one asset download among all callers by keeping a BehaviorSubject per asset name, which
 * replays the latest progress or path event to each new subscriber. A failed download is removed
 * from the table, so a later call starts it again. A successful one stays, so later calls get its
 * path at once. DownloadMulti merges several such streams into one ReplaySubject that reports
 * summed progress and, at the end, all paths in input order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public static class DownloadManager{
    private static Dictionary<string, IObservable<DownloadEvent>> s_dict = new Dictionary<string, IObservable<DownloadEvent>>();

    public class DownloadEvent
    {
        public int[] progress;
        public string path;
    }
    public class DownloadMultiEvent
    {
        public int[] progress;
        public string[] paths;
    }
    public static IObservable<DownloadEvent> Download(string asset){
        //判断有无重复下载
        BehaviorSubject<DownloadEvent> bs = null;
        IObservable<DownloadEvent> task;
        lock(s_dict)
        {
            s_dict.TryGetValue(asset, out task);
            // A second caller for the same asset gets the existing subject and immediately sees
            // its latest event.
            if (task != null) return task;
            // The initial event reports 0 of 10000 with no path; a null path marks every progress
            // event, and only the final event carries a path.
            bs = new BehaviorSubject<DownloadEvent>(new DownloadEvent(){
                progress = new int[]{0, 10000},
                path = null
            });
            s_dict.Add(asset, bs);
        }

        CacheHelper.DownloadAsset(asset, (a, b) => bs.OnNext(new DownloadEvent(){
            progress = new int[]{a, b}
        })).Subscribe(path => bs.OnNext(new DownloadEvent(){
            progress = null, path = path
        }), ex => {
            lock(s_dict)
            {
                s_dict.Remove(asset);
            }
            bs.OnError(ex);
        }, () => { });
        return bs;
    }


    public static IObservable<DownloadMultiEvent> DownloadMulti(IEnumerable<string> assets){
        // Each total starts at 1, not 0, so the summed ratio never divides by zero before real
        // sizes arrive; e.g. two assets start out as 0 of 2.
        int[] cur = Enumerable.Repeat(0, assets.Count()).ToArray();
        int[] total = Enumerable.Repeat(1, assets.Count()).ToArray();

        List<IObservable<DownloadEvent>> tasks = new List<IObservable<DownloadEvent>>();

        int index = 0;
        ReplaySubject<DownloadMultiEvent> s = new ReplaySubject<DownloadMultiEvent>();
        foreach(var asset in assets){
            int _index = index;
            // Each shared stream is delivered one frame later, and Take(1) ends it at its first
            // path event; the shared subject itself never completes in this code, so WhenAll needs
            // that cut-off.
            tasks.Add(Download(asset)
             .DelayFrame(1)
             .Do(de => {
                if(de.path == null)
                {
                    cur[_index] = de.progress[0];
                    total[_index] = de.progress[1];
                    s.OnNext(new DownloadMultiEvent(){
                        progress = new int[]{cur.Sum(), total.Sum()}
                    });
                }
             })
             .Where(de => de.path != null)
             .Take(1)
            );
            index++;
        }

        // WhenAll emits the path events in task order, so the paths line up with the input; an
        // error in any download errors the combined subject.
        Observable.WhenAll(tasks).Subscribe(des => s.OnNext(new DownloadMultiEvent(){
            progress = null, paths = des.Select(x => x.path).ToArray()
        }), ex => s.OnError(ex), () => s.OnCompleted());
        return s;
    }
}
