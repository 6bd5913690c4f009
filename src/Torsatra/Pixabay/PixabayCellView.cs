/*
 * Drives one cell of the search results list: it shows a texture at the texture's own aspect
 * ratio, shows an action panel while the pointer is over the cell, and passes wheel scrolling on
 * to the enclosing ScrollRect. Assigning CellData rebuilds the action panel's option list, and
 * choosing an option raises the single callback set through SetOptionSelectAction with that
 * option's URL. Visibility and the loading indicator are kept as two separate flags, and the
 * indicator shows only while both are on.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Torsatra.Pixabay {
	public class PixabayCellView : MonoBehaviour, ICellView, IPointerEnterHandler, IPointerExitHandler, IScrollHandler {
		private const string THUMBNAIL_ID_FORMAT = "thumb-video-{0}";
		
		private ICellData cellData;
		private ScrollRect scroll;
		
		[SerializeField]
		private GameObject actionPanel;

		[SerializeField]
		private GameObject activityIndicator;
        
		[SerializeField]
		private RawImage libraryElementImage;
        
		[SerializeField]
		private RectTransform localTransform;

		[SerializeField]
		private AspectRatioFitter aspectRatioFitter;

		private ICellView cellViewImplementation;
		
		private readonly OptionClickEvent onOptionClick = new OptionClickEvent();
		private bool isActivityIndicatorIsActive = true;
		private bool isVisible = true;

		#region Setter/getter
		/// <summary>
		/// Example: if IsActivityIndicatorActive is set true while IsVisible was last set false,
		/// the indicator stays hidden; setting IsVisible true later turns it on, because each
		/// setter checks the other's stored flag.
		/// </summary>
		public bool IsVisible {
			set {
				isVisible = value;
				libraryElementImage.transform.parent.gameObject.SetActive(value);
				activityIndicator.SetActive(isActivityIndicatorIsActive && value);
			}
		}
            
        public RectTransform LocalTransform => localTransform;

		public ICellData CellData {
			get => cellData;
			set {
				cellData = value;
				InitContextMenu();
			}
		}

		public string ThumbnailId => string.Format(THUMBNAIL_ID_FORMAT, CellData.Id);

		public Texture2D Texture {
			set {
				libraryElementImage.texture = value;
				// The float cast avoids integer division, so a 640 by 427 texture gives about 1.5
				// rather than 1.
				aspectRatioFitter.aspectRatio = (float) value.width / value.height;
			}
		}

		public void SetScrollRect(ScrollRect scrollRect) => scroll = scrollRect;

		public void SetOptionSelectAction(Action<string> callback) {
			// Clears earlier listeners so only the latest callback fires.
			onOptionClick.RemoveAllListeners();
			onOptionClick.AddListener(callback.Invoke);
		}
		
        public bool IsActivityIndicatorActive {
            set {
                isActivityIndicatorIsActive = value;
                activityIndicator.SetActive(isVisible && value);
            }   
        }
        #endregion

		#region Delegates
		public void OnPointerEnter(PointerEventData eventData) {
			// The panel stays hidden when the pointer enters over the loading indicator itself.
			if (!eventData.pointerCurrentRaycast.gameObject.Equals(activityIndicator)) {
				actionPanel.SetActive(true);
			}
		}

		public void OnPointerExit(PointerEventData eventData) {
			actionPanel.SetActive(false);
		}

		public void OnScroll(PointerEventData eventData) {
			// SetScrollRect must be called first, because scroll is only assigned there.
			scroll.OnScroll(eventData);
		}
		#endregion

		#region ServiceMethods
		private void InitContextMenu() {
			// The index the context menu passes back selects an entry of the current DownloadData,
			// and that entry's URL goes to the callback.
			actionPanel.GetComponent<ICellContext>().Set(cellData.DownloadData, index => {
				onOptionClick.Invoke(cellData.DownloadData[index].Url);
			});
		}

		private class OptionClickEvent : UnityEvent<string> { }

        #endregion
    }
}
