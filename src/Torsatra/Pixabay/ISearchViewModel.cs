/*
 * Commands take an API key string and search arguments, while observables publish the key, the
 * result cells and the filter.
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace Torsatra.Pixabay
{
    public interface ISearchViewModel
    {
        ReactiveCommand<string> DefineApiKey { get; }
        ReactiveCommand<ISearchArgument> Search { get; }
        IObservable<string> ApiKeyAsObservable();
        IObservable<IEnumerable<ICellData>> SearchResultAsObservable();
        IObservable<IDictionarable<string, string>> FilterAsObservable();
    }
}
