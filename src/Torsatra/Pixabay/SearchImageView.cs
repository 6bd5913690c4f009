/*
 * Image variant of the search window: it supplies an image-typed view model and limits the save
 * dialog to image files.
 */
using JetBrains.Annotations;
using Torsatra.Pixabay;
using SFB;
using UnityEngine;

namespace Torsatra.Pixabay
{
    public class SearchImageView : SearchView
    {
        private static readonly ExtensionFilter[] pictureFileTypeFilter =
        {
            new ExtensionFilter("Image Files ", "png", "jpg", "jpeg", "tiff", "bmp")
        };

        public SearchImageView()
        {
        }

        protected override ISearchViewModel ViewModel
        {
            // The first read creates the view model and stores it through the inherited setter, so
            // Bind's subscription receives it.
            get => ReactiveViewModel.Value ?? (ViewModel = new SearchViewModel<SearchImageResult>());
        }

        private void Awake()
        {
            base.Awake();
            Extension = pictureFileTypeFilter;
        }
    }
}
