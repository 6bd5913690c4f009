/*
 * Links the filter view to PixabayManager. Filters executed on DefineFilter go straight to the
 * manager's DefineFilter, and FilterAsObservable relays the manager's image filter stream with
 * null items removed.
 */
using System;
using JetBrains.Annotations;
using UniRx;

namespace Torsatra.Pixabay
{
    public class ImageFilterViewModel : IFilterViewModel
    {
        private readonly ReactiveCommand<SearchFilter> defineFilterCommand = new ReactiveCommand<SearchFilter>();

        public ImageFilterViewModel()
        {
            DefineFilter.Subscribe(PixabayManager.Singleton.DefineFilter);
        }

        public ReactiveCommand<SearchFilter> DefineFilter
        {
            get
            {
                return this.defineFilterCommand;
            }
        }

        public IObservable<IDictionarable<string, string>> FilterAsObservable()
        {
            return PixabayManager.Singleton
                .ImageFilterAsObservable()
                .Where(item => null != item);
        }
    }
}
