// Stand-in for UniRx's component-bound operators (TakeUntilDestroy, TakeUntilDisable, RepeatUntilDestroy) and their hidden trigger components.
using System;
using System.Reactive;
using System.Reactive.Disposables;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;
using RxSubject = System.Reactive.Subjects;

namespace UniRx
{
    public static partial class Observable
    {
        /// <summary>Ends the stream when the target's GameObject is destroyed (at once if it already is).</summary>
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target) =>
            Rx.TakeUntil(source, DestroySignal(target));

        /// <summary>Ends the stream when the target's GameObject is disabled or destroyed.</summary>
        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target) =>
            Rx.TakeUntil(source, target == null ? Rx.Return(Unit.Default) : Trigger<ObservableEnableTrigger>(target).OnDisableAsObservable());

        /// <summary>
        /// Subscribes to the source again each time it completes, until the target is destroyed.
        /// A source that completes while being subscribed ends the repeat (it would loop forever).
        /// </summary>
        public static IObservable<T> RepeatUntilDestroy<T>(this IObservable<T> source, Component target)
        {
            var destroyed = DestroySignal(target);
            return Rx.Create<T>(observer =>
            {
                var current = new SerialDisposable();
                var stop = destroyed.Subscribe(_ =>
                {
                    current.Dispose();
                    observer.OnCompleted();
                });

                Action subscribe = null;
                subscribe = () =>
                {
                    var subscribing = true;
                    var completedAtOnce = false;
                    current.Disposable = source.Subscribe(observer.OnNext, observer.OnError, () =>
                    {
                        if (subscribing) completedAtOnce = true;
                        else subscribe();
                    });
                    subscribing = false;
                    if (completedAtOnce) observer.OnCompleted();
                };
                if (!current.IsDisposed) subscribe();

                return new CompositeDisposable(stop, current);
            });
        }

        private static IObservable<Unit> DestroySignal(Component target) =>
            target == null ? Rx.Return(Unit.Default) : Trigger<ObservableDestroyTrigger>(target).OnDestroyAsObservable();

        private static T Trigger<T>(Component target) where T : Component
        {
            var found = target.gameObject.GetComponent<T>();
            return found != null ? found : target.gameObject.AddComponent<T>();
        }
    }

    /// <summary>
    /// Fires when its GameObject is destroyed. The stream belongs to this very instance (checked by
    /// instance id), so a copy made by Instantiate starts with a fresh one.
    /// </summary>
    internal sealed class ObservableDestroyTrigger : MonoBehaviour
    {
        private int owner;
        private bool destroyed;
        private RxSubject.Subject<Unit> onDestroy;

        private void Own()
        {
            if (owner == GetInstanceID()) return;
            owner = GetInstanceID();
            destroyed = false;
            onDestroy = new RxSubject.Subject<Unit>();
        }

        internal IObservable<Unit> OnDestroyAsObservable()
        {
            Own();
            return destroyed ? Rx.Return(Unit.Default) : onDestroy;
        }

        private void OnDestroy()
        {
            Own();
            destroyed = true;
            onDestroy.OnNext(Unit.Default);
            onDestroy.OnCompleted();
        }
    }

    /// <summary>Fires each time its GameObject is disabled (also on destroy).</summary>
    internal sealed class ObservableEnableTrigger : MonoBehaviour
    {
        private int owner;
        private RxSubject.Subject<Unit> onDisable;

        internal IObservable<Unit> OnDisableAsObservable()
        {
            if (owner != GetInstanceID())
            {
                owner = GetInstanceID();
                onDisable = new RxSubject.Subject<Unit>();
            }
            return onDisable;
        }

        private void OnDisable()
        {
            if (owner == GetInstanceID()) onDisable.OnNext(Unit.Default);
        }
    }
}
