/*
 * Takes a SearchFilter through a reactive command and publishes the filter as an observable
 * IDictionarable<string, string>.
 */
using System;
using UniRx;

namespace Torsatra.Pixabay {
    public interface IFilterViewModel {
        ReactiveCommand<SearchFilter> DefineFilter { get; }
        IObservable<IDictionarable<string, string>> FilterAsObservable();
    }
}
