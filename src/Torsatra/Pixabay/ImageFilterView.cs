/*
 * Keeps the image search filter controls and the current filter in step, in both directions. Awake
 * fills each dropdown with the keys of a PixabayManager collection. OnEnable subscribes to the
 * view model's filter stream, which SetData applies to the controls. It also subscribes to each
 * control; a change there clones the current Filter, alters one field and sends the copy through
 * ViewModel.DefineFilter, which forwards it to PixabayManager.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.Pixabay
{
    public class ImageFilterView: MonoBehaviour, IFilterView
    {
        //Search parameters
        [SerializeField] private Dropdown categoryDropdown;
        [SerializeField] private Toggle editorsChoiceToggle;
        [SerializeField] private Dropdown imageTypeDropdown;
        [SerializeField] private Dropdown languageDropdown;
        [SerializeField] private InputField minHeightField;
        [SerializeField] private InputField minWidthField;
        [SerializeField] private Dropdown orderDropdown;
        [SerializeField] private Dropdown orientationDropdown;
        [SerializeField] private Toggle safeSearchToggle;
        
        private IFilterViewModel viewModel;

        /// <summary>
        /// The filter last applied by SetData. Handlers clone it, so the shown instance is never
        /// changed in place, and SetData compares new filters with it by reference.
        /// </summary>
        public ICloneable Filter { get; private set; }

        public IFilterViewModel ViewModel
        {
            get
            {
                // Created on first use. Its constructor subscribes to PixabayManager.Singleton, so
                // that singleton must exist by then.
                return viewModel ?? (viewModel = new ImageFilterViewModel());
            }
        }

        /// <summary>
        /// Subscriptions are rebuilt on every enable, and TakeUntilDisable ends each one on
        /// disable, so they do not pile up.
        /// </summary>
        private void OnEnable()
        {
            // OnEnable runs after Awake, so the dropdown options already exist when a filter
            // selects indices in them.
            ViewModel
                .FilterAsObservable()
                .TakeUntilDisable(this)
                .Subscribe(data =>
                {
                    SetData((ICloneable)data);
                });

            languageDropdown
                .OnValueChangedAsObservable()
                .Skip(1)
                .TakeUntilDisable(this)
                .Subscribe(value =>
                {
                    var newFilter = (SearchImageFilter)Filter.Clone();
                    // Index to option text to collection value. The text is a key because Awake
                    // built the options from these same collections; for example, option 2 shows
                    // the third key and looks up its value.
                    newFilter.Language = PixabayManager.Singleton.LanguageCollection[languageDropdown.options[value].text];
                    ViewModel.DefineFilter.Execute(newFilter);
                });

            imageTypeDropdown
                .OnValueChangedAsObservable()
                .Skip(1)
                .TakeUntilDisable(this)
                .Subscribe(value =>
                {
                    var newFilter = (SearchImageFilter)Filter.Clone();
                    newFilter.TypeOfImage = PixabayManager.Singleton.ImageTypeCollection[imageTypeDropdown.options[value].text];
                    ViewModel.DefineFilter.Execute(newFilter);
                });

            orientationDropdown
                .OnValueChangedAsObservable()
                .Skip(1)
                .TakeUntilDisable(this)
                .Subscribe(value =>
                {
                    var newFilter = (SearchImageFilter)Filter.Clone();
                    newFilter.Orientation = PixabayManager.Singleton.ImageOrientationCollection[orientationDropdown.options[value].text];
                    ViewModel.DefineFilter.Execute(newFilter);
                });

            categoryDropdown
                .OnValueChangedAsObservable()
                .Skip(1)
                .TakeUntilDisable(this)
                .Subscribe(value =>
                {
                    var newFilter = (SearchImageFilter)Filter.Clone();
                    newFilter.Category = PixabayManager.Singleton.CategoryCollection[categoryDropdown.options[value].text];
                    ViewModel.DefineFilter.Execute(newFilter);
                });

            orderDropdown
                .OnValueChangedAsObservable()
                .Skip(1)
                .TakeUntilDisable(this)
                .Subscribe(value =>
                {
                    var newFilter = (SearchImageFilter)Filter.Clone();
                    newFilter.SortOrder = PixabayManager.Singleton.SortOrderCollection[orderDropdown.options[value].text];
                    ViewModel.DefineFilter.Execute(newFilter);
                });

            // onEndEdit fires only when editing ends and emits nothing on subscribe, so no Skip is
            // needed.
            minWidthField
                .onEndEdit
                .AsObservable()
                .TakeUntilDisable(this)
                .Subscribe(value =>
                {
                    var newFilter = (SearchImageFilter)Filter.Clone();
                    int val = 0;
                    // A failed parse leaves 0. "640" sets 640, while "", "abc" or a number beyond
                    // int range all set 0.
                    int.TryParse(value, out val);
                    newFilter.MinimalWidth = val;
                    ViewModel.DefineFilter.Execute(newFilter);
                });

            minHeightField
                .onEndEdit
                .AsObservable()
                .TakeUntilDisable(this)
                .Subscribe(value =>
                {
                    var newFilter = (SearchImageFilter)Filter.Clone();
                    int val = 0;
                    int.TryParse(value, out val);
                    newFilter.MinimalHeight = val;
                    ViewModel.DefineFilter.Execute(newFilter);
                });

            // The toggles are optional and may be left unassigned in the inspector. Each is
            // checked here and again in SetData.
            if (editorsChoiceToggle != null)
            {
                editorsChoiceToggle
                    .OnValueChangedAsObservable()
                    .Skip(1)
                    .TakeUntilDisable(this)
                    .Subscribe(value =>
                    {
                        var newFilter = (SearchImageFilter)Filter.Clone();
                        newFilter.EditorsChoice = value;
                        ViewModel.DefineFilter.Execute(newFilter);
                    });
            }

            if (safeSearchToggle != null)
            {
                safeSearchToggle
                    .OnValueChangedAsObservable()
                    .Skip(1)
                    .TakeUntilDisable(this)
                    .Subscribe(value =>
                    {
                        var newFilter = (SearchImageFilter)Filter.Clone();
                        newFilter.IsSafeSearch = value;
                        ViewModel.DefineFilter.Execute(newFilter);
                    });
            }
        }

        private void Awake()
        {
            var manager = PixabayManager.Singleton;
            // Options are the collection keys in enumeration order. SetData finds the selected
            // index with IndexOf over Values, which relies on Values keeping that same order.
            languageDropdown.options = manager.LanguageCollection.Select(item => new Dropdown.OptionData(item.Key)).ToList();
            imageTypeDropdown.options = manager.ImageTypeCollection.Select(item => new Dropdown.OptionData(item.Key)).ToList();
            orientationDropdown.options = manager.ImageOrientationCollection.Select(item => new Dropdown.OptionData(item.Key)).ToList();
            categoryDropdown.options = manager.CategoryCollection.Select(item => new Dropdown.OptionData(item.Key)).ToList();
            orderDropdown.options = manager.SortOrderCollection.Select(item => new Dropdown.OptionData(item.Key)).ToList();
        }

        private void SetData(ICloneable filter)
        {
            PixabayManager manager = PixabayManager.Singleton;

            //Image parameters
            SearchImageFilter imageFilter = filter as SearchImageFilter;
            // Filters of any other type leave the controls unchanged.
            if (imageFilter == null)
            {
                return;
            }

            // A filter already shown is ignored; a new instance updates the controls. Filter is
            // assigned first, as setting a control here fires the handlers above, which clone it.
            if (!ReferenceEquals(Filter, filter))
            {
                Filter = filter;

                // IndexOf gives -1 when the value is absent from the collection.
                int index = manager.LanguageCollection.Values.ToList().IndexOf(imageFilter.Language);
                // Assigning a different value fires that dropdown's handler above, which clones
                // the new Filter and sends it back through DefineFilter. Only differing values are
                // assigned.
                if (languageDropdown.value != index)
                {
                    languageDropdown.value = index;
                }

                index = manager.ImageTypeCollection.Values.ToList().IndexOf(imageFilter.TypeOfImage);
                if (imageTypeDropdown.value != index)
                {
                    imageTypeDropdown.value = index;
                }

                index = manager.ImageOrientationCollection.Values.ToList().IndexOf(imageFilter.Orientation);
                if (orientationDropdown.value != index)
                {
                    orientationDropdown.value = index;
                }
                
                index = manager.CategoryCollection.Values.ToList().IndexOf(imageFilter.Category);
                if (categoryDropdown.value != index)
                {
                    categoryDropdown.value = index;
                }

                index = manager.SortOrderCollection.Values.ToList().IndexOf(imageFilter.SortOrder);
                if (orderDropdown.value != index)
                {
                    orderDropdown.value = index;
                }

                // Numbers are shown with ToString, so 0 appears as "0". Text that already matches
                // is left alone.
                string val = imageFilter.MinimalWidth.ToString();
                if (!minWidthField.text.Equals(val))
                {
                    minWidthField.text = val;
                }

                val = imageFilter.MinimalHeight.ToString();
                if (!minHeightField.text.Equals(val))
                {
                    minHeightField.text = val;
                }

                if (editorsChoiceToggle != null)
                {
                    // Toggles are set without comparison. A changed isOn fires the toggle's
                    // handler above, in the same way as a dropdown.
                    editorsChoiceToggle.isOn = imageFilter.EditorsChoice;
                }

                if (safeSearchToggle != null)
                {
                    safeSearchToggle.isOn = imageFilter.IsSafeSearch;
                }
            }
        }
    }
}
