// Stand-in for UniRx's UnityEvent.AsObservable and the UI components' OnValueChangedAsObservable (current value first, then each change).
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent) =>
            Rx.Create<T>(observer =>
            {
                UnityAction<T> listener = observer.OnNext;
                unityEvent.AddListener(listener);
                return System.Reactive.Disposables.Disposable.Create(() => unityEvent.RemoveListener(listener));
            });

        public static IObservable<int> OnValueChangedAsObservable(this Dropdown dropdown) =>
            CurrentThenChanges(() => dropdown.value, dropdown.onValueChanged);

        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle) =>
            CurrentThenChanges(() => toggle.isOn, toggle.onValueChanged);

        private static IObservable<T> CurrentThenChanges<T>(Func<T> current, UnityEvent<T> changed) =>
            Rx.Create<T>(observer =>
            {
                observer.OnNext(current());
                return changed.AsObservable().Subscribe(observer);
            });
    }
}
