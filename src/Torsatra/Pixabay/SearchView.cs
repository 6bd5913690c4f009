/*
 * Drives a Unity search window: queries go to the current view model as search commands, and each
 * result it publishes rebuilds a scrolling grid of cells that download their thumbnails. Awake
 * wires the scroll handler and calls Bind, which subscribes to results and resubscribes when the
 * view model changes or a search fails. cellList tracks the live cells under content, and the
 * placeholder hides while cells exist. Picking a download option asks for a save path and
 * downloads off the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Torsatra.UI;
using SFB;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Torsatra.Pixabay
{
    public abstract class SearchView : MonoBehaviour, IWindowHidden
    {
        [SerializeField]
        private InputField queryField;

        [SerializeField]
        private GameObject filterView;

        [SerializeField]
        private GameObject cellTemplate;

        [SerializeField]
        private Transform content;

        [SerializeField]
        private Text placeholder;

        [SerializeField]
        private ScrollRect scrollZone;

        /// <summary>
        /// One entry per live cell, matched to results by CellData.Id; entries leave only through
        /// RemoveCell, which also destroys the GameObject.
        /// </summary>
        private readonly List<ICellView> cellList = new List<ICellView>();
        protected readonly ReactiveProperty<ISearchViewModel> ReactiveViewModel = new ReactiveProperty<ISearchViewModel>();
        /// <summary>
        /// File-type filter for the save dialog, set by subclasses, as SearchImageView does after
        /// base.Awake.
        /// </summary>
        protected ExtensionFilter[] Extension;

        protected SearchView()
        {
        }

        /// <summary>
        /// Windows download call that blocks until the file is written; the caller and callback
        /// arguments are passed as 0.
        /// </summary>
        [DllImport("urlmon.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int URLDownloadToFile(int pCaller, string szUrl, string szFileName, int dwReserved, int lpfnCb);

        [NotNull]
        protected virtual ISearchViewModel ViewModel
        {
            get => ReactiveViewModel.Value;
            set => ReactiveViewModel.Value = value;
        }

        protected virtual void Bind()
        {
            // Skip(1) drops the value present now, so this fires only when a different view model
            // is set later.
            var onChanged = ReactiveViewModel.Skip(1).DistinctUntilChanged();

            // Captured once, at bind time; the weak reference keeps the error dialogs from holding
            // that view model alive, and their callbacks do nothing once it is collected.
            var weakController = new WeakReference(ViewModel);

            // TakeUntil ends the current view model's result subscription on a change, and
            // RepeatUntilDestroy resubscribes to the value the property replays, until this object
            // is destroyed; OnErrorRetry runs the handler and resubscribes, so a failed search
            // doesn't end the binding.
            ReactiveViewModel.Where(viewModel => viewModel != null).SelectMany(viewModel => viewModel.SearchResultAsObservable()).TakeUntil(onChanged).RepeatUntilDestroy(this).OnErrorRetry((Exception exception) =>
            {
                // For a rejected key, the key dialog opens prefilled with the stored key;
                // confirming saves the new key and reruns the failed search with its original
                // argument, and cancelling does nothing.
                if (exception is InvalidKeySearchException invalidException)
                {
                    if (weakController.Target is ISearchViewModel currentViewModel)
                    {
                        currentViewModel.ApiKeyAsObservable().TakeUntilDestroy(this).Take(1).Subscribe(apiKey =>
                        {
                            PopupMessageDialog.ConstructPixabayEnterKeyDialog(apiKey, newApiKey =>
                            {
                                var viewModel = weakController.Target as ISearchViewModel;

                                if (viewModel == null)
                                {
                                    return;
                                }

                                viewModel.DefineApiKey.Execute(newApiKey);
                                viewModel.Search.Execute(invalidException.SearchArgument);
                            }, () => { }).Show();
                        });
                    }
                }
                else
                {
                    // Prefers the raw text of a wrapped WWW error over the outer exception
                    // message.
                    var exceptionMessage = exception.InnerException is WWWErrorException www ? www.RawErrorMessage : exception.Message;
                    PopupMessageDialog.ConstructOneButtonDialogWindow().SetButtonData("Close").SetTitle("Error").SetMessage(exceptionMessage).Show();
                }
            }).Subscribe(FillList);
        }

        protected virtual void Search(string query, int page)
        {
            var weakController = new WeakReference(ViewModel);

            // Reads the current filter once and sends it with the query as a single search
            // command; if the view model has been collected by then, nothing is sent.
            ViewModel.FilterAsObservable().Take(1).Subscribe(filter =>
            {
                var viewModel = weakController.Target as ISearchViewModel;

                if (viewModel == null)
                {
                    return;
                }

                viewModel.Search.Execute(new SearchArgument(query, page, filter));
            });
        }

        [UsedImplicitly]
        public void SearchClick()
        {
            Search(queryField.text, 1);
        }

        [UsedImplicitly]
        public void OpenLoginLink()
        {
            Application.OpenURL("https://pixabay.com/accounts/login/");
        }

        public void ShowWindow()
        {
            gameObject.SetActive(true);

            // Opening always starts with the filter panel closed.
            if (filterView.activeSelf)
            {
                filterView.SetActive(false);
            }
        }

        public void HideWindow()
        {
            // Hiding takes two steps when the filter panel is open: the first call only closes the
            // panel, and a second call hides the window.
            if (filterView.activeSelf)
            {
                filterView.SetActive(false);
            }
            else if (gameObject.activeInHierarchy)
            {
                gameObject.SetActive(false);
            }
        }

        [UsedImplicitly]
        public void ChangeKeyClick()
        {
            var weakController = new WeakReference(ViewModel);

            // Same key dialog as the error path in Bind, but saving the key starts no search.
            ViewModel.ApiKeyAsObservable().TakeUntilDestroy(this).Take(1).Subscribe(apiKey =>
            {
                PopupMessageDialog.ConstructPixabayEnterKeyDialog(apiKey, newApiKey =>
                {
                    var viewModel = weakController.Target as ISearchViewModel;

                    if (viewModel != null)
                    {
                        viewModel.DefineApiKey.Execute(newApiKey);
                    }
                }, () => { }).Show();
            });
        }

        protected void Awake()
        {
            scrollZone.onValueChanged.AddListener(CheckElementsVisibility);
            Bind();
        }

        protected void FillList([NotNull] IEnumerable<ICellData> result)
        {
            LoadPixabayPreviewImages(result);
        }

        private ICellView CreateCell(int id)
        {
            // The cell is spawned under content and named after the result id; registering it in
            // cellList and hiding the placeholder keep both in step with the grid.
            var newCell = Instantiate(cellTemplate, content, false);
            newCell.name = id.ToString();
            newCell.SetActive(true);

            var cell = newCell.GetComponent<ICellView>();
            cellList.Add(cell);
            cell.SetScrollRect(scrollZone);

            if (placeholder.gameObject.activeSelf)
            {
                placeholder.gameObject.SetActive(false);
            }

            return cell;
        }

        private void LoadPixabayPreviewImages([NotNull] IEnumerable<ICellData> dataList)
        {
            var list = dataList.ToList();
            // Removal runs before adding, so surviving cells keep their loaded thumbnails. AddItems
            // puts kept and new cells in the result's order.
            RemoveRedundantItems(list);
            AddItems(list);
        }

        private void RemoveRedundantItems([NotNull] IEnumerable<ICellData> dataList)
        {
            // Cells are collected first and removed afterwards, because RemoveCell changes
            // cellList, and changing a List during its foreach throws.
            var redundantItems = new List<ICellView>();

            var list = dataList.ToList();

            foreach (var cell in cellList)
            {
                if (list.All(data => data.Id != cell.CellData.Id))
                {
                    redundantItems.Add(cell);
                }
            }

            foreach (var item in redundantItems)
            {
                var cell = item as MonoBehaviour;
                cell.StopAllCoroutines();
                // RemoveCell shows the placeholder again when no cell is left.
                RemoveCell(item);
            }
        }

        private void AddItems([NotNull] IEnumerable<ICellData> dataList)
        {
            foreach (var cellData in dataList)
            {
                var id = cellData.Id;

                if (cellList.Any(element => element.CellData.Id == id))
                {
                    // A kept cell moves to the end, where new cells go, so cells follow the result.
                    ((Component)cellList.First(element => element.CellData.Id == id)).transform.SetAsLastSibling();
                    continue;
                }

                // New cells get the download action and data before Init, which reads
                // CellData.ThumbnailUrl to start the thumbnail request.
                var cell = CreateCell(id);
                cell.SetOptionSelectAction(RequestActionDialog);
                cell.CellData = cellData;
                Init(cell);
            }
        }

        protected void DownloadVideoNative([NotNull] string url, [NotNull] string savePath, [CanBeNull] Action callback)
        {
            // Only the first result is used; a false result shows a failure dialog and skips the
            // callback, which runs only after a successful download.
            DownloadVideoAsync(url, savePath).Take(1).Subscribe(success =>
            {
                if (!success)
                {
                    PopupMessageDialog.ConstructOneButtonDialogWindow().SetMessage("Failed to download media file").Show();
                    return;
                }

                if (callback != null)
                {
                    callback();
                }
            });
        }

        private static bool DownloadUrl(string stringUrl, string filePath)
        {
            // URLDownloadToFile returns an HRESULT, so 0 (S_OK) is success and any other code is
            // failure.
            return URLDownloadToFile(0, stringUrl, filePath, 0, 0) == 0;
        }

        private static IObservable<bool> DownloadVideoAsync(string url, string savePath)
        {
            // The blocking download runs on a background thread, and the result comes back on
            // Unity's main thread, where the dialogs can be shown.
            return Observable.Start(() => DownloadUrl(url, savePath)).ObserveOnMainThread();
        }

        protected virtual void RequestActionDialog(string url)
        {
            var additionalUrl = url + "&download=1";
            Debug.Log(additionalUrl);
            // The save dialog opens in the user's Documents folder with no default name and the
            // subclass's filter; an empty path means the user cancelled, and nothing is
            // downloaded.
            var path = StandaloneFileBrowser.SaveFilePanel("Save As…", Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), string.Empty, Extension);

            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            DownloadVideoNative(additionalUrl, path, null);
        }

        private void CheckElementsVisibility(Vector2 scrollOffset)
        {
            var scrollRect = scrollZone.GetComponent<RectTransform>();

            foreach (var cell in cellList)
            {
                var corners = new Vector3[4];
                cell.LocalTransform.GetWorldCorners(corners);

                var isCellVisible = false;

                // Tests corners 0 and 2, the bottom-left and top-right; the cell counts as visible
                // if either lies inside the scroll area, checked without a camera, so world
                // positions are read as screen positions.
                for (var i = 0; i < 2; i++)
                {
                    var screenPoint = RectTransformUtility.WorldToScreenPoint(null, corners[i * 2]);

                    if (!RectTransformUtility.RectangleContainsScreenPoint(scrollRect, screenPoint))
                    {
                        continue;
                    }

                    isCellVisible = true;

                    break;
                }

                cell.IsVisible = isCellVisible;
            }
        }

        private void Init([NotNull] ICellView cell)
        {
            var weakCell = new WeakReference(cell);

            // On success the thumbnail texture is shown and the activity indicator stopped; on
            // failure the cell is removed from the grid.
            ObservableWWW.GetWWW(new Uri(cell.CellData.ThumbnailUrl).AbsoluteUri).Subscribe(www =>
            {
                var localView = weakCell.Target as Behaviour;

                // The cell is held weakly, and Unity's overloaded == makes a destroyed cell
                // compare equal to null, so a cell removed while loading, or one that is inactive,
                // is left alone.
                if (localView == null || localView.gameObject == null || !localView.gameObject.activeSelf)
                {
                    return;
                }

                var view = localView as ICellView;

                view.Texture = www.texture;
                view.IsActivityIndicatorActive = false;
            }, message =>
            {
                var view = weakCell.Target as ICellView;

                // A cell that a new search destroyed compares equal to null only as a Unity object.
                if ((view as Object) == null)
                {
                    return;
                }

                view.IsActivityIndicatorActive = false;
                // A cell whose thumbnail failed is dropped, which shows the placeholder again if
                // it was the last.
                RemoveCell(view);
            });
        }

        private void RemoveCell([NotNull] ICellView cell)
        {
            cellList.Remove(cell);
            var cellBehaviour = cell as Behaviour;
            // Destroy takes effect at the end of the frame, but the cell has already left
            // cellList, so the next result won't match it.
            Destroy(cellBehaviour.gameObject);

            if (cellList.Count == 0)
            {
                placeholder.gameObject.SetActive(true);
            }
        }
    }
}
