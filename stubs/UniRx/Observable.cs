// Stand-in for UniRx.Observable: the factories and operators src calls, each handed to System.Reactive and run synchronously (no thread pool).
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);
        public static IObservable<T> Defer<T>(Func<IObservable<T>> factory) => Rx.Defer(factory);
        public static IObservable<T> Empty<T>() => Rx.Empty<T>();
        public static IObservable<T> Return<T>(T value) => Rx.Return(value);
        public static IObservable<T> Throw<T>(Exception error) => Rx.Throw<T>(error);

        /// <summary>Runs the function at once on the calling (main) thread; the result is kept for subscribers.</summary>
        public static IObservable<T> Start<T>(Func<T> function) => Rx.Start(function, ImmediateScheduler.Instance);

        /// <summary>Everything already runs on the main thread, so the stream is passed through.</summary>
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) => source;

        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source) =>
            Rx.Create<T>(observer =>
            {
                foreach (var item in source) observer.OnNext(item);
                observer.OnCompleted();
                return Disposable.Empty;
            });

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) => Rx.SelectMany(source, selector);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.TakeUntil(source, other);
        public static IObservable<IList<T>> ToList<T>(this IObservable<T> source) => Rx.ToList(source);

        /// <summary>On an error of type TException: calls onError, then subscribes to the source again.</summary>
        public static IObservable<T> OnErrorRetry<T, TException>(this IObservable<T> source, Action<TException> onError)
            where TException : Exception
        {
            IObservable<T> retrying = null;
            retrying = Rx.Catch(source, (TException error) =>
            {
                onError(error);
                return retrying;
            });
            return retrying;
        }
    }
}
