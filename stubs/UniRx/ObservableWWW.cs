// Stand-in for UniRx.ObservableWWW and WWWErrorException: each subscription makes a WWW request and polls it on the frame loop.
using System;
using System.Collections;
using System.Reactive.Disposables;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class ObservableWWW
    {
        /// <summary>The response text; an HTTP or network error arrives as WWWErrorException.</summary>
        public static IObservable<string> Get(string url) => Fetch(url, www => www.text);

        /// <summary>The finished WWW itself; an error arrives as WWWErrorException.</summary>
        public static IObservable<WWW> GetWWW(string url) => Fetch(url, www => www);

        private static IObservable<T> Fetch<T>(string url, Func<WWW, T> result) =>
            Rx.Create<T>(observer =>
            {
                var cancel = new BooleanDisposable();
                MainThreadDispatcher.Run(Poll(new WWW(url), observer, result, cancel));
                return cancel;
            });

        // The answer comes in a later frame, never during Subscribe, as with Unity's WWW.
        private static IEnumerator Poll<T>(WWW www, IObserver<T> observer, Func<WWW, T> result, BooleanDisposable cancel)
        {
            do
            {
                yield return null;
                if (cancel.IsDisposed) yield break;
            } while (!www.isDone);

            if (!string.IsNullOrEmpty(www.error))
            {
                observer.OnError(new WWWErrorException(www, www.bytes == null ? string.Empty : www.text));
                yield break;
            }
            observer.OnNext(result(www));
            observer.OnCompleted();
        }
    }

    public class WWWErrorException : Exception
    {
        public WWWErrorException(WWW www, string text) : base(www.error)
        {
            WWW = www;
            RawErrorMessage = www.error;
            Text = text ?? string.Empty;
        }

        public WWW WWW { get; }
        /// <summary>WWW.error, e.g. "400 Bad Request".</summary>
        public string RawErrorMessage { get; }
        /// <summary>The response body.</summary>
        public string Text { get; }

        public override string ToString() => RawErrorMessage + " " + Text;
    }

    /// <summary>A hidden object that runs UniRx's coroutines on the frame loop; made again if a reset destroyed it.</summary>
    internal sealed class MainThreadDispatcher : MonoBehaviour
    {
        private static MainThreadDispatcher instance;

        internal static void Run(IEnumerator routine)
        {
            if (instance == null)
            {
                var host = new GameObject("MainThreadDispatcher");
                DontDestroyOnLoad(host);
                instance = host.AddComponent<MainThreadDispatcher>();
            }
            instance.StartCoroutine(routine);
        }
    }
}
