/*
 * Exposes a UnityWebRequest as a UniRx observable of progress, data and response events. The
 * public GetResponse runs the private coroutine through WrapEnumerator inside
 * Observable.FromCoroutine and logs errors as warnings. The coroutine attaches an upload handler
 * for the body and a custom download handler whose callbacks buffer or forward each chunk. It then
 * polls the request once per frame to report upload progress and ends with one ResponseData
 * followed by OnCompleted. One UploadEvent and one DownloadEvent instance are changed and re-sent
 * on every update, so a subscriber that stores them sees later values.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UniRx;
using FenlaBex;
using Newtonsoft.Json.Linq;

public static class NetworkHelper
{
    /// <summary>
    /// Empty base type; subscribers tell events apart by their runtime type.
    /// </summary>
    public class ResponseEvent
    {
    }
    public class UploadEvent : ResponseEvent
    {
        public bool is_done;
        public int total;
        public int sent;
    }
    public class DownloadEvent : ResponseEvent
    {
        public bool is_done;
        public int total;
        public int received;
    }
    public class DataEvent : ResponseEvent
    {
        public byte[] data;
    }
    public class ResponseData : ResponseEvent
    {
        public int status_code;
        public string content_type;
        public byte[] data;
    }
    /// <summary>
    /// Forwards Unity's download callbacks to delegates; when the data delegate returns false,
    /// Unity aborts the download.
    /// </summary>
    private class DownloadHandlerCustom : DownloadHandlerScript
    {
        private Action<int>                 _cb_len;
        private Func<byte[], int, bool>     _cb_data;
        private Action                      _cb_done;

        public DownloadHandlerCustom(Action<int> cb_len, Func<byte[], int, bool> cb_data,Action cb_done)
        {
            _cb_len = cb_len;
            _cb_data = cb_data;
            _cb_done = cb_done;
        }

        protected override void ReceiveContentLength(int contentLength)
        {
            _cb_len(contentLength);
        }
        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            return _cb_data(data, dataLength);
        }
        protected override void CompleteContent()
        {
            _cb_done();
        }
    }

    public static UnityWebRequest CreateRequest(string url, string method)
    {
        return new UnityWebRequest(url, method) { timeout = 30 };
    }

    private static IEnumerator GetResponse(IObserver<ResponseEvent> observer, CancellationToken cancellationToken, UnityWebRequest req, byte[] data, string content_type, bool buffer_data)
    {
        if (cancellationToken.IsCancellationRequested)
            yield break;

        UploadEvent ue = new UploadEvent();
        DownloadEvent de = new DownloadEvent();

        // A body is attached only when the caller set no upload handler; otherwise ue.total stays
        // 0, so the first poll already marks the upload done.
        if (req.uploadHandler == null && data != null)
        {
            ue.total = data.Length;
            UploadHandlerRaw uh = new UploadHandlerRaw(data);
            if (content_type != null)
                uh.contentType = content_type;
            req.uploadHandler = uh;
        }
        // Receives bytes only when buffer_data is true and this method installs the download
        // handler; otherwise ResponseData.data is an empty array.
        MemoryStream ms = new MemoryStream();
        if (req.downloadHandler == null)
        {
            req.downloadHandler = new DownloadHandlerCustom(
                (int len) => { try { de.total = len; } catch (Exception ex) { observer.OnError(ex); } },
                (byte[] buf, int len) =>
                {
                    try
                    {
                        if (cancellationToken.IsCancellationRequested)
                            return false;

                        if (len > 0)
                        {
                            if (buffer_data)
                            {
                                ms.Write(buf, 0, len);
                            }
                            else
                            {
                                // Copied so each DataEvent holds exactly len bytes in its own
                                // array.
                                byte[] data_copy = new byte[len];
                                Buffer.BlockCopy(buf, 0, data_copy, 0, len);
                                observer.OnNext(new DataEvent { data = data_copy });
                            }
                        }

                        // Example: Content-Length 1000 with chunks of 400 and 600 emits received
                        // 400, then received 1000 with is_done set, and later chunks emit nothing.
                        // With no reported length, total stays 0 and the first chunk marks it
                        // done.
                        de.received += len;
                        if (!de.is_done)
                        {
                            if (de.received >= de.total)
                                de.is_done = true;
                            observer.OnNext(de);
                        }
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                    }

                    // Returns true even after reporting an exception, so the download keeps
                    // running.
                    return true;
                },
                () =>
                {
                }
            );
        }

        req.SendWebRequest();

        while (!req.isDone)
        {
            if (cancellationToken.IsCancellationRequested)
                yield break;

            // uploadedBytes is a ulong and is narrowed to int here.
            ue.sent = (int)req.uploadedBytes;
            if (!ue.is_done)
            {
                if (ue.sent >= ue.total)
                    ue.is_done = true;
                observer.OnNext(ue);
            }

            yield return null;
        }

        // Only network-level failures throw, and WrapEnumerator turns the exception into OnError;
        // HTTP error statuses still arrive as a ResponseData carrying their status_code.
        if (req.isNetworkError)
            throw new Exception(req.error);

        observer.OnNext(
            new ResponseData {
                status_code = (int)req.responseCode,
                content_type = req.GetResponseHeader("Content-Type"),
                data = ms.ToArray(),
            }
        );
        observer.OnCompleted();
    }

    /// <summary>
    /// Steps the inner coroutine by hand so an exception from MoveNext goes to observer.OnError
    /// instead of escaping. The inner enumerator is disposed on error, at its normal end and on
    /// cancellation, and cancellation stops it without calling OnCompleted.
    /// </summary>
    private static IEnumerator WrapEnumerator<T>(IEnumerator enumerator, IObserver<T> observer, CancellationToken cancellationToken)
    {
        var hasNext = false;

        do
        {
            try
            {
                hasNext = enumerator.MoveNext();
            }
            catch (Exception ex)
            {
                try
                {
                    observer.OnError(ex);
                }
                finally
                {
                    (enumerator as IDisposable)?.Dispose();
                }
                yield break;
            }

            yield return enumerator.Current;
        }
        while (hasNext && !cancellationToken.IsCancellationRequested);

        (enumerator as IDisposable)?.Dispose();
    }

    public static IObservable<ResponseEvent> GetResponse(UnityWebRequest req, byte[] data, string content_type, bool buffer_data)
    {
        // DoOnError only logs; the error still reaches subscribers.
        return Observable.FromCoroutine<ResponseEvent>(
            (observer, cancellationToken) => WrapEnumerator<ResponseEvent>(GetResponse(observer, cancellationToken, req, data, content_type, buffer_data), observer, cancellationToken)
        ).DoOnError(
            ex => Debug.LogWarning("NetworkHelper: " + ex)
        );
    }
}
