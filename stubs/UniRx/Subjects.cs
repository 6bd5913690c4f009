// Stand-in for UniRx's Subject<T>, ReactiveProperty<T>, ReactiveCommand<T> and Disposable, over System.Reactive's Subject.
using System;
using System.Collections.Generic;
using RxSubject = System.Reactive.Subjects;

namespace UniRx
{
    /// <summary>Hot stream: OnNext goes to everyone subscribed at that moment.</summary>
    public sealed class Subject<T> : IObserver<T>, IObservable<T>
    {
        private readonly RxSubject.Subject<T> inner = new RxSubject.Subject<T>();

        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
    }

    /// <summary>A value whose subscribers get the current value first, then every change (equal values are not sent).</summary>
    public class ReactiveProperty<T> : IObservable<T>
    {
        private readonly RxSubject.Subject<T> changes = new RxSubject.Subject<T>();
        private T value;

        public ReactiveProperty() : this(default(T)) { }
        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                changes.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            return changes.Subscribe(observer);
        }
    }

    /// <summary>Execute sends the parameter to the subscribers.</summary>
    public class ReactiveCommand<T> : IObservable<T>
    {
        private readonly RxSubject.Subject<T> executed = new RxSubject.Subject<T>();

        public void Execute(T parameter) => executed.OnNext(parameter);
        public IDisposable Subscribe(IObserver<T> observer) => executed.Subscribe(observer);
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = System.Reactive.Disposables.Disposable.Empty;
    }
}
