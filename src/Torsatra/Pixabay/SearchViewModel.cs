/*
 * Adapts PixabayManager.Singleton to a view: the two commands forward every executed value to the
 * manager, and the query methods expose the manager's streams with nulls filtered out. Only T =
 * SearchImageResult is served; any other T gets streams that fail at once with an "is unsupported"
 * error.
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace Torsatra.Pixabay
{
    public class SearchViewModel<T> : ISearchViewModel where T : ISearchResult<IEnumerable<ICellData>>
    {
        private readonly ReactiveCommand<string> defineApiKeyCommand = new ReactiveCommand<string>();
        private readonly ReactiveCommand<ISearchArgument> searchCommand = new ReactiveCommand<ISearchArgument>();

        public SearchViewModel()
        {
            var manager = PixabayManager.Singleton;

            // The commands are wired at construction, so values executed right after creation
            // already reach the manager.
            DefineApiKey.Subscribe(manager.DefineApiKey);
            Search.Subscribe(manager.Search);
        }

        public ReactiveCommand<string> DefineApiKey => defineApiKeyCommand;

        public ReactiveCommand<ISearchArgument> Search => searchCommand;

        public IObservable<string> ApiKeyAsObservable()
        {
            return PixabayManager.Singleton.ApiKeyAsObservable();
        }

        public IObservable<IEnumerable<ICellData>> SearchResultAsObservable()
        {
            if (typeof(T) == typeof(SearchImageResult))
            {
                // Null results are dropped, so Bind's FillList never receives null.
                return PixabayManager.Singleton.SearchImageResultAsObservable().Where(item => item != null);
            }

            return Observable.Throw<IEnumerable<ICellData>>(new Exception(typeof(T).Name + " is unsupported"));
        }

        public IObservable<IDictionarable<string, string>> FilterAsObservable()
        {
            if (typeof(T) == typeof(SearchImageResult))
            {
                return PixabayManager.Singleton.ImageFilterAsObservable().Where(item => item != null);
            }

            return Observable.Throw<IDictionarable<string, string>>(new Exception(typeof(T).Name + " is unsupported"));
        }
    }
}
